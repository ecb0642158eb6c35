/*
 * Lets the player pick one of three domino styles and one of three backgrounds, switch sound, and
 * open the statistics, rules or a consent page. Widgets are found once in OnUGUIInit. Each entry
 * sets the toggles from CGameSetting before adding listeners, and each exit removes all of them,
 * so the order Init, Enter, Exit must hold. Choices are written straight into CGameSetting. The
 * OnOpen, OnUpdate and OnClose callbacks let the code that shows the popup react on entry, on each
 * style change and on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MyClasses.UI;
using System;
using MyClasses;

public class SettingsPopup : MyUGUIPopup
{
    /// <summary>
    /// Toggles for domino style indices 0, 1 and 2, in that order.
    /// </summary>
    Toggle m_STY_1Button;
    Toggle m_STY_2Button;
    Toggle m_STY_3Button;
    /// <summary>
    /// Toggles for background indices 0, 1 and 2. They use the same child names as the style
    /// toggles, so the parent path is what tells them apart.
    /// </summary>
    Toggle m_BG_1Button;
    Toggle m_BG_2Button;
    Toggle m_BG_3Button;
    MyUGUIButton m_BackButton;
    MyUGUIButton m_CancelButton;
    MyUGUIButton m_StatisticsButton;
    MyUGUIButton m_RulesButton;
    MyUGUIButton m_ConsentAndPrivacyButton;
    Toggle m_SoundOnOffButton;

    /// <summary>
    /// Optional callbacks. OnOpen runs once entry is fully set up, OnUpdate after each style or
    /// background change, and OnClose after exit has removed the listeners.
    /// </summary>
    public Action OnOpen;
    public Action OnUpdate;
    public Action OnClose;

    public SettingsPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false)
                    : base(id, prefabName, isFloat, isRepeatable) { }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        this.m_STY_1Button = MyUtilities.FindObject(this.GameObject, "Container/StyleGroup/Style_1Button").GetComponent<Toggle>();
        this.m_STY_2Button = MyUtilities.FindObject(this.GameObject, "Container/StyleGroup/Style_2Button").GetComponent<Toggle>();
        this.m_STY_3Button = MyUtilities.FindObject(this.GameObject, "Container/StyleGroup/Style_3Button").GetComponent<Toggle>();

        this.m_BG_1Button = MyUtilities.FindObject(this.GameObject, "Container/BackgroundGroup/Style_1Button").GetComponent<Toggle>();
        this.m_BG_2Button = MyUtilities.FindObject(this.GameObject, "Container/BackgroundGroup/Style_2Button").GetComponent<Toggle>();
        this.m_BG_3Button = MyUtilities.FindObject(this.GameObject, "Container/BackgroundGroup/Style_3Button").GetComponent<Toggle>();

        this.m_BackButton = MyUtilities.FindObjectInAllLayers(this.GameObject, "BackButton").GetComponent<MyUGUIButton>();
        this.m_CancelButton = MyUtilities.FindObjectInAllLayers(this.GameObject, "CancelButton").GetComponent<MyUGUIButton>();
        this.m_StatisticsButton = MyUtilities.FindObjectInAllLayers(this.GameObject, "StatisticsButton").GetComponent<MyUGUIButton>();
        this.m_RulesButton = MyUtilities.FindObjectInAllLayers(this.GameObject, "RulesButton").GetComponent<MyUGUIButton>();
        this.m_SoundOnOffButton = MyUtilities.FindObjectInAllLayers(this.GameObject, "SoundOnOffButton").GetComponent<Toggle>();
        this.m_ConsentAndPrivacyButton = MyUtilities.FindObject(this.GameObject, "Container/ConsentAndPrivacyButton").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        // Load setting
        this.m_STY_1Button.isOn = CGameSetting.DOMINO_STYLE_SELECTED == 0;
        this.m_STY_2Button.isOn = CGameSetting.DOMINO_STYLE_SELECTED == 1;
        this.m_STY_3Button.isOn = CGameSetting.DOMINO_STYLE_SELECTED == 2;

        this.m_BG_1Button.isOn = CGameSetting.BACKGROUND_STYLE_SELECTED == 0;
        this.m_BG_2Button.isOn = CGameSetting.BACKGROUND_STYLE_SELECTED == 1;
        this.m_BG_3Button.isOn = CGameSetting.BACKGROUND_STYLE_SELECTED == 2;


        // init event
        this.m_BG_1Button.onValueChanged.AddListener(OnClickBG_1);
        this.m_BG_2Button.onValueChanged.AddListener(OnClickBG_2);
        this.m_BG_3Button.onValueChanged.AddListener(OnClickBG_3);

        this.m_STY_1Button.onValueChanged.AddListener(OnClickSTY_1);
        this.m_STY_2Button.onValueChanged.AddListener(OnClickSTY_2);
        this.m_STY_3Button.onValueChanged.AddListener(OnClickSTY_3);

        this.m_BackButton.OnEventPointerClick.AddListener(OnClickBack);
        // Cancel and Back both just step back. Neither undoes anything, since each handler has
        // already stored its choice the moment it fired.
        this.m_CancelButton.OnEventPointerClick.AddListener(OnClickBack);
        this.m_StatisticsButton.OnEventPointerClick.AddListener(OnClickStatistics);
        this.m_RulesButton.OnEventPointerClick.AddListener(OnClickRules);

        // load sound
        this.m_SoundOnOffButton.isOn = CGameSetting.SETTING_SOUND_ON_OFF;
        this.m_SoundOnOffButton.onValueChanged.AddListener(OnSoundOnOff);

        m_ConsentAndPrivacyButton.OnEventPointerClick.AddListener(OnClickConsentAndPrivacy);
        // trigger OnOpen event
        OnOpen?.Invoke();
    }

    public override bool OnUGUIVisible()
    {
        return base.OnUGUIVisible();
    }

    public override void OnUGUIUpdate(float deltaTime)
    {

    }

    public override void OnUGUIExit()
    {
        base.OnUGUIExit();

        // Removing the listeners is needed because entry adds them again on every opening. Without
        // this, each change would run its handler once per past opening. Removing them before
        // OnClose also means toggle changes made from OnClose reach no handler.
        this.m_STY_1Button.onValueChanged.RemoveAllListeners();
        this.m_STY_2Button.onValueChanged.RemoveAllListeners();
        this.m_STY_3Button.onValueChanged.RemoveAllListeners();

        this.m_BG_1Button.onValueChanged.RemoveAllListeners();
        this.m_BG_2Button.onValueChanged.RemoveAllListeners();
        this.m_BG_3Button.onValueChanged.RemoveAllListeners();

        this.m_BackButton.OnEventPointerClick.RemoveAllListeners();
        this.m_CancelButton.OnEventPointerClick.RemoveAllListeners();
        this.m_StatisticsButton.OnEventPointerClick.RemoveAllListeners();
        this.m_RulesButton.OnEventPointerClick.RemoveAllListeners();

        this.m_SoundOnOffButton.onValueChanged.RemoveAllListeners();

        m_ConsentAndPrivacyButton.OnEventPointerClick.RemoveAllListeners();
        OnClose?.Invoke();

        // Only OnUpdate and OnClose are dropped. OnOpen stays assigned across openings, so a
        // caller must set the other two again before each opening.
        OnUpdate = null;
        OnClose = null;
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.Back();
    }

    #region OnClick events

    /// <summary>
    /// Only the toggle turned on stores its style, plays the click and fires OnUpdate; the one its
    /// group turns off does nothing.
    /// </summary>
    void OnClickSTY_1(bool value)
    {
        if (!value) return;
        CGameSetting.DOMINO_STYLE_SELECTED = 0;
        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
        OnUpdate?.Invoke();
    }

    void OnClickSTY_2(bool value)
    {
        if (!value) return;
        CGameSetting.DOMINO_STYLE_SELECTED = 1;
        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
        OnUpdate?.Invoke();
    }

    void OnClickSTY_3(bool value)
    {
        if (!value) return;
        CGameSetting.DOMINO_STYLE_SELECTED = 2;
        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
        OnUpdate?.Invoke();
    }

    /// <summary>
    /// Background handlers follow the same pattern, storing index 0, 1 or 2 when turned on.
    /// </summary>
    void OnClickBG_1(bool value)
    {
        if (!value) return;
        CGameSetting.BACKGROUND_STYLE_SELECTED = 0;
        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
        OnUpdate?.Invoke();
    }

    void OnClickBG_2(bool value)
    {
        if (!value) return;
        CGameSetting.BACKGROUND_STYLE_SELECTED = 1;
        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
        OnUpdate?.Invoke();
    }

    void OnClickBG_3(bool value)
    {
        if (!value) return;
        CGameSetting.BACKGROUND_STYLE_SELECTED = 2;
        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
        OnUpdate?.Invoke();
    }

    void OnClickBack(PointerEventData arg0)
    {
        MyUGUIManager.Instance.Back();
    }

    void OnClickStatistics(PointerEventData arg0)
    {
        MyUGUIManager.Instance.ShowPopup(EPopupID.StatisticPopup);
    }

    void OnClickRules(PointerEventData arg0)
    {
        MyUGUIManager.Instance.ShowPopup(EPopupID.RulesPopup);
    }

    void OnClickConsentAndPrivacy(PointerEventData arg0)
    {
        // Hands the consent and privacy page to the platform's URL handler. The popup itself stays
        // open.
        Application.OpenURL("https://privacy.example/consent-and-privacy");
    }

    void OnSoundOnOff(bool value)
    {
        // The value is saved in CGameSetting and also pushed to the sound manager's IsEnableSFX.
        // The click is played only after that update.
        CGameSetting.SETTING_SOUND_ON_OFF = value;

        MyClasses.MySoundManager.Instance.IsEnableSFX = CGameSetting.SETTING_SOUND_ON_OFF;

        MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
    }

    #endregion
}
