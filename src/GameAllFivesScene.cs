/*
 * Gives ESceneID.GameAllFivesScene its own class; it passes every constructor argument to
 * GameScene and adds nothing.
 */
using MyClasses.UI;

public class GameAllFivesScene : GameScene
{
    public GameAllFivesScene(ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f) : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {

    }
}
