/*
 * Runs the loading scene. Init caches the root Image and stops the screen from sleeping. On enter,
 * the scene applies the selected background sprite and syncs the sound-effects switch with the
 * saved setting. It also starts a coroutine that waits two seconds and then shows the main menu.
 */
using MyClasses;
using MyClasses.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScene : MyUGUIScene
{
    Image m_Background;

    /// <summary>
    /// This one WaitForSeconds instance is reused by HandleEnterMainScene every time the scene is
    /// entered.
    /// </summary>
    WaitForSeconds m_LongTimeWaiting = new WaitForSeconds(2);

    public LoadingScene(MyClasses.UI.ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f) : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {

    }
    public override void OnUGUIInit()
    {
        base.OnUGUIInit();
        m_Background = GameObject.GetComponent<Image>();
        // This is set once at init, and this class never sets it back.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        LoadSettingStyle();
        EnterMainScene();
        MySoundManager.Instance.IsEnableSFX = CGameSetting.SETTING_SOUND_ON_OFF;
    }
    public override bool OnUGUIVisible()
    {
        return base.OnUGUIVisible();
    }
    public override void OnUGUIUpdate(float deltaTime)
    {
        base.OnUGUIUpdate(deltaTime);
    }
    public override void OnUGUIExit()
    {
        base.OnUGUIExit();
    }
    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }
    /// <summary>
    /// The body is empty, so the back key is ignored while loading.
    /// </summary>
    public override void OnUGUIBackKey()
    {

    }

    public virtual IEnumerator HandleEnterMainScene()
    {
        yield return m_LongTimeWaiting;
        MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene);
    }
    public virtual void EnterMainScene()
    {
        MyCoroutiner.Start(HandleEnterMainScene());
    }

    public void LoadSettingStyle()
    {
        var backgroundPath = CGameSetting.GetBackgroundStylePaths(CGameSetting.BACKGROUND_STYLE_SELECTED);
        var background = MyResourceManager.LoadSprite(backgroundPath);
        // If the sprite fails to load or the root has no Image, the current sprite is kept.
        if (background != null && m_Background != null)
        {
            m_Background.sprite = background;
        }
    }
}
