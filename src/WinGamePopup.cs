/*
 * Base popup for a finished match, also used for a loss through LoseGamePopup. Init finds its
 * texts and buttons, and the scene that shows it calls SetResult to fill the headline, both side
 * labels and both totals. Entry attaches the button listeners and plays the result sound through
 * the overridable PlaySounds. Continue resets the stored match and loads the scene for the current
 * game mode. Back and the back key go to the main menu, and Setting opens the settings popup.
 */
using MyClasses;
using MyClasses.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WinGamePopup : MyUGUIPopup
{
    /// <summary>
    /// Protected so subclasses such as LoseGamePopup work with the same widgets.
    /// </summary>
    protected Text m_MatchResult;
    protected Text m_PlayerNameText;
    protected Text m_BotNameText;
    protected Text m_PlayerTotalText;
    protected Text m_BotTotalText;
    protected MyUGUIButton m_ContinueButton;
    protected MyUGUIButton m_BackButton;
    protected MyUGUIButton m_SettingButton;

    public WinGamePopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false)
                : base(id, prefabName, isFloat, isRepeatable) { }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        this.m_MatchResult = MyUtilities.FindObject(this.GameObject, "Container/MatchResultText").GetComponent<Text>();
        this.m_PlayerNameText = MyUtilities.FindObjectInAllLayers(this.GameObject, "PlayerNameText").GetComponent<Text>();
        this.m_BotNameText = MyUtilities.FindObjectInAllLayers(this.GameObject, "BotNameText").GetComponent<Text>();
        this.m_PlayerTotalText = MyUtilities.FindObjectInAllLayers(this.GameObject, "PlayerTotalText").GetComponent<Text>();
        this.m_BotTotalText = MyUtilities.FindObjectInAllLayers(this.GameObject, "BotTotalText").GetComponent<Text>();
        this.m_ContinueButton = MyUtilities.FindObject(this.GameObject, "Container/ContinueButton").GetComponent<MyUGUIButton>();
        this.m_BackButton = MyUtilities.FindObject(this.GameObject, "Container/BackButton").GetComponent<MyUGUIButton>();
        this.m_SettingButton = MyUtilities.FindObject(this.GameObject, "Container/SettingButton").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        this.m_ContinueButton.OnEventPointerClick.AddListener(OnClickContinue);
        this.m_BackButton.OnEventPointerClick.AddListener(OnClickBack);
        this.m_SettingButton.OnEventPointerClick.AddListener(OnClickSetting);

        // PlaySounds is virtual, so a subclass changes the result sound without touching the
        // listener setup. It stops all sound effects first, so only the result sound plays.
        PlaySounds();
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
        // Entry adds these listeners again on every opening, so they must be cleared here to avoid
        // duplicate clicks.
        this.m_ContinueButton.OnEventPointerClick.RemoveAllListeners();
        this.m_BackButton.OnEventPointerClick.RemoveAllListeners();
        this.m_SettingButton.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    /// <summary>
    /// The back key goes straight to the main menu, the same as the Back button, rather than
    /// stepping back through the UI manager.
    /// </summary>
    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene);
    }

    protected virtual void OnClickContinue(PointerEventData arg0)
    {
        // Sets the next player to -1 and both scores to 0, then saves with ELoadMode.SIMPLE_INIT.
        // The saved game for this mode therefore holds none of the finished match's scores.
        CGameSetting.GAME_HOST_DATA.nextPlayer = -1;
        CGameSetting.GAME_HOST_DATA.playerScore = 0;
        CGameSetting.GAME_HOST_DATA.botScore = 0;

        CGameSetting.GAME_LOAD_MODE = ELoadMode.SIMPLE_INIT;
        CGameSetting.SaveProcessingGame(CGameSetting.GAME_HOST_DATA.gameMode);

        switch (CGameSetting.GAME_HOST_DATA.gameMode)
        {
            // default shares the ALL_FIVES branch, so any mode value other than DRAW or BLOCK
            // opens the All Fives scene.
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

    protected virtual void OnClickBack(PointerEventData arg0)
    {
        MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene);
    }

    protected virtual void OnClickSetting(PointerEventData arg0)
    {
        MyUGUIManager.Instance.ShowPopup(EPopupID.SettingsPopup);
    }

    /// <summary>
    /// Totals are written with plain ToString, so a score of 5 shows as 5 with no padding.
    /// </summary>
    public virtual void SetResult(string result, string playerName, string botName, int playerTotal, int botTotal)
    {
        this.m_MatchResult.text = result;
        this.m_PlayerNameText.text = playerName;
        this.m_BotNameText.text = botName;
        this.m_PlayerTotalText.text = playerTotal.ToString();
        this.m_BotTotalText.text = botTotal.ToString();
    }

    public virtual void PlaySounds()
    {
        MySoundManager.Instance.StopAllSFXs();
        MySoundManager.Instance.PlaySFX("Sounds/sfx_win");
    }
}
