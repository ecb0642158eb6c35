namespace MyClasses.UI
{
    /// <summary>
    /// The game's scenes; each names its class and its view under Scenes/.
    /// </summary>
    public enum ESceneID
    {
        LoadingScene,
        MainMenuScene,
        GameAllFivesScene,
        GameDrawScene,
        GameBlockScene,
        MatchResultScene
    }
}
