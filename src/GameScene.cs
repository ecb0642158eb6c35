using MyClasses;
using MyClasses.UI;
using UnityEngine.EventSystems;

/// <summary>
/// What the three game scenes share: the host at the scene's root plays a match of its mode while
/// the scene is shown, and is cleared when it is left.
/// </summary>
public class GameScene : MyUGUIScene
{
    protected CHost m_Host;
    protected MyUGUIButton m_SettingButton;

    public GameScene(ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f) : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {

    }
    public override void OnUGUIInit()
    {
        base.OnUGUIInit();
        m_Host = GameObject.GetComponent<CHost>();
        m_SettingButton = MyUtilities.FindObjectInAllLayers(GameObject, "SettingButton").GetComponent<MyUGUIButton>();
    }
    /// <summary>
    /// The host takes a copy of the match set up in CGameSetting, then deals or loads it.
    /// </summary>
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        m_SettingButton.OnEventPointerClick.AddListener(OnClickSetting);
        m_Host.data = new CHostData(CGameSetting.GAME_HOST_DATA);
        m_Host.OnInitGame();
        m_Host.OnStartGame();
    }
    public override void OnUGUIExit()
    {
        base.OnUGUIExit();
        m_SettingButton.OnEventPointerClick.RemoveAllListeners();
        m_Host.OnClearGame();
    }
    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene);
    }

    private void OnClickSetting(PointerEventData arg0)
    {
        var settings = MyUGUIManager.Instance.ShowPopup(EPopupID.SettingsPopup) as SettingsPopup;
        settings.OnUpdate -= m_Host.ReloadSetting;
        settings.OnUpdate += m_Host.ReloadSetting;
    }
}
