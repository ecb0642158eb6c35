/*
 * Runs the main menu, with three game-mode buttons plus rules and settings buttons. On enter, the
 * menu applies the background style and wires the buttons. It then checks for an interrupted game:
 * if one was recorded and has save data, the menu jumps straight into that mode's game scene in
 * load-from-data mode. Otherwise the menu clears the marker, plays its intro trigger and may ask
 * for a rating. The mode buttons write GAME_HOST_DATA.gameMode before opening a popup, and the
 * match popups later read that value to choose the scene. The back key asks for confirmation
 * before quitting.
 */
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuScene : MyUGUIScene
{
    Image m_Background;
    MyUGUIButton m_AllFivesButton;
    MyUGUIButton m_DrawButton;
    MyUGUIButton m_BlockButton;
    MyUGUIButton m_RulesButton;
    MyUGUIButton m_SettingButton;

    /// <summary>
    /// This is the Animator on "Container". It gets the "IsLoaded" trigger only when the menu stays
    /// up rather than resuming a game. It is null-checked before use.
    /// </summary>
    Animator m_Animator;

    public MainMenuScene(MyClasses.UI.ESceneID id, string prefabName, bool isInitWhenLoadScene, bool isHideHUD = false, float fadeInDuration = 0.5f, float fadeOutDuration = 0.5f) : base(id, prefabName, isInitWhenLoadScene, isHideHUD, fadeInDuration, fadeOutDuration)
    {

    }
    public override void OnUGUIInit()
    {
        base.OnUGUIInit();
        m_Background = GameObject.GetComponent<Image>();
        m_AllFivesButton = GameObject.FindObject("Container/ButtonGroup/DominoesAllFivesButton").GetComponent<MyUGUIButton>();
        m_DrawButton = GameObject.FindObject("Container/ButtonGroup/DominoesDrawButton").GetComponent<MyUGUIButton>();
        m_BlockButton = GameObject.FindObject("Container/ButtonGroup/DominoesBlockButton").GetComponent<MyUGUIButton>();
        m_RulesButton = GameObject.FindObject("Container/RulesButton").GetComponent<MyUGUIButton>();
        m_SettingButton = GameObject.FindObject("Container/SettingButton").GetComponent<MyUGUIButton>();
        m_Animator = GameObject.FindObject("Container").GetComponent<Animator>();
    }
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        LoadSettingStyle();
        m_AllFivesButton.OnEventPointerClick.AddListener(OnClickAllFives);
        m_DrawButton.OnEventPointerClick.AddListener(OnClickDraw);
        m_BlockButton.OnEventPointerClick.AddListener(OnClickBlock);
        m_RulesButton.OnEventPointerClick.AddListener(OnClickRules);
        m_SettingButton.OnEventPointerClick.AddListener(OnClickSetting);

        // Example: if the interrupted mode is DRAW and it has save data, gameMode becomes DRAW and
        // the load mode becomes LOAD_FROM_DATA. GameDrawScene is then shown, and the intro trigger
        // and rating check are skipped.
        var interruptGame = CGameSetting.GetInterruptGame();
        if (interruptGame != EGameMode.NONE)
        {
            if (CGameSetting.HasSaveGame(interruptGame))
            {
                CGameSetting.GAME_HOST_DATA.gameMode = interruptGame;
                CGameSetting.GAME_LOAD_MODE = ELoadMode.LOAD_FROM_DATA;
                switch (interruptGame)
                {
                    // default sits with ALL_FIVES, so any mode value not listed here opens the All
                    // Fives scene.
                    default:
                    case EGameMode.ALL_FIVES:
                        MyUGUIManager.Instance.ShowScene(ESceneID.GameAllFivesScene);
                        break;
                    case EGameMode.DRAW:
                        MyUGUIManager.Instance.ShowScene(ESceneID.GameDrawScene);
                        break;
                    case EGameMode.BLOCK:
                        MyUGUIManager.Instance.ShowScene(ESceneID.GameBlockScene);
                        break;
                }
            }
            else
            {
                // A marker was recorded but there is no save data for it. Resetting it to NONE
                // sends later entries down the normal path.
                CGameSetting.SaveInterruptGame(EGameMode.NONE);
                if (m_Animator!=null)
                {
                    m_Animator.SetTrigger("IsLoaded");
                }
                ShowRatingIfNeeded();
            }
        }
        else
        {
            if (m_Animator != null)
            {
                m_Animator.SetTrigger("IsLoaded");
            }
            ShowRatingIfNeeded();
        }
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
        m_AllFivesButton.OnEventPointerClick.RemoveAllListeners();
        m_DrawButton.OnEventPointerClick.RemoveAllListeners();
        m_BlockButton.OnEventPointerClick.RemoveAllListeners();
        m_RulesButton.OnEventPointerClick.RemoveAllListeners();
        m_SettingButton.OnEventPointerClick.RemoveAllListeners();
    }
    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }
    public override void OnUGUIBackKey()
    {
        var confirm = MyUGUIManager.Instance.ShowPopup(EPopupID.DialogConfirmPopup) as DialogConfirmPopup;
        // NO and the back callback both call the dialog's OnUGUIBackKey, which closes it through
        // MyUGUIManager.Back. YES calls Application.Quit and then resets the interrupt marker to
        // NONE.
        confirm.Show("GAME END ?", "Do you really want to quit the game ?", "NO", () => { confirm.OnUGUIBackKey(); }, "YES", () => { Application.Quit(); CGameSetting.SaveInterruptGame(EGameMode.NONE); }, () => { confirm.OnUGUIBackKey(); });
    }

    private void OnClickAllFives(PointerEventData arg0)
    {
        // The mode is set before any popup opens. MatchStartContinuePopup and MatchSettingsPopup
        // use GAME_HOST_DATA.gameMode to load and open the right game scene.
        CGameSetting.GAME_HOST_DATA.gameMode = EGameMode.ALL_FIVES;

        // If the mode has an in-progress game, the player chooses to start a new one or continue.
        // Otherwise the menu goes straight to the match settings.
        if (CGameSetting.HasProcessingGame(EGameMode.ALL_FIVES))
        {
            MyUGUIManager.Instance.ShowPopup(EPopupID.MatchStartContinuePopup);
        }
        else
        {
            MyUGUIManager.Instance.ShowPopup(EPopupID.MatchSettingsPopup);
        }
    }
    private void OnClickDraw(PointerEventData arg0)
    {
        CGameSetting.GAME_HOST_DATA.gameMode = EGameMode.DRAW;

        if (CGameSetting.HasProcessingGame(EGameMode.DRAW))
        {
            MyUGUIManager.Instance.ShowPopup(EPopupID.MatchStartContinuePopup);
        }
        else
        {
            MyUGUIManager.Instance.ShowPopup(EPopupID.MatchSettingsPopup);
        }
    }
    private void OnClickBlock(PointerEventData arg0)
    {
        CGameSetting.GAME_HOST_DATA.gameMode = EGameMode.BLOCK;

        if (CGameSetting.HasProcessingGame(EGameMode.BLOCK))
        {
            MyUGUIManager.Instance.ShowPopup(EPopupID.MatchStartContinuePopup);
        }
        else
        {
            MyUGUIManager.Instance.ShowPopup(EPopupID.MatchSettingsPopup);
        }
    }
    private void OnClickRules(PointerEventData arg0)
    {
        MyUGUIManager.Instance.ShowPopup(EPopupID.RulesPopup);
    }
    private void OnClickSetting(PointerEventData arg0)
    {
        var settings = MyUGUIManager.Instance.ShowPopup(EPopupID.SettingsPopup) as SettingsPopup;
        // Removing before adding leaves exactly one LoadSettingStyle subscription, however many
        // times the settings popup is opened. A settings update then reapplies the background
        // once.
        settings.OnUpdate -= LoadSettingStyle;
        settings.OnUpdate += LoadSettingStyle;
    }

    /// <summary>
    /// Asks for a rating while the person has neither rated nor declined and has played more rounds
    /// than when last asked to be reminded.
    /// </summary>
    private void ShowRatingIfNeeded()
    {
        if (CGameSetting.IsNeedRating())
        {
            MyUGUIManager.Instance.ShowPopup(EPopupID.RatingPopup);
        }
    }

    /// <summary>
    /// This matches LoadingScene's version: the sprite path comes from the selected background
    /// style. If loading fails or there is no Image, the current sprite stays.
    /// </summary>
    public void LoadSettingStyle()
    {
        var backgroundPath = CGameSetting.GetBackgroundStylePaths(CGameSetting.BACKGROUND_STYLE_SELECTED);
        var background = MyResourceManager.LoadSprite(backgroundPath);
        if (background != null && m_Background != null)
        {
            m_Background.sprite = background;
        }
    }
}
