/*
 * Shows the end-of-match result popup: SetResult writes both players' names, hand and total scores
 * into text elements and keeps the host object it is given. OnUGUIInit finds those elements and
 * the two buttons once, so it must run before SetResult or the enter hooks use them. Each enter
 * wires the buttons and each exit unwires them. Continue resets and restarts the game through the
 * stored host, then closes the popup. Back, like the device back key, goes to the main menu scene.
 */
using MyClasses.UI;
using UnityEngine.UI;

public class MatchResultPopup : MyUGUIPopup
{
    public MatchResultPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id, prefabName, isFloat, isRepeatable)
    {
    }
    private Text m_MatchResult;
    private Text m_PlayerNameText;
    private Text m_BotNameText;
    private Text m_PlayerHandText;
    private Text m_BotHandText;
    private Text m_PlayerTotalText;
    private Text m_BotTotalText;
    private MyUGUIButton m_ContinueButton;
    private MyUGUIButton m_BackButton;
    /// <summary>
    /// Set only by SetResult and null before that, in which case Continue does nothing.
    /// </summary>
    private CHost m_Host;

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        // Texts are looked up by object name, while the buttons below use paths under Container.
        m_MatchResult = MyClasses.MyUtilities.FindObjectInAllLayers(this.GameObject, "MatchResultText").GetComponent<Text>();
        m_PlayerNameText = MyClasses.MyUtilities.FindObjectInAllLayers(this.GameObject, "PlayerNameText").GetComponent<Text>();
        m_BotNameText = MyClasses.MyUtilities.FindObjectInAllLayers(this.GameObject, "BotNameText").GetComponent<Text>();
        m_PlayerHandText = MyClasses.MyUtilities.FindObjectInAllLayers(this.GameObject, "PlayerHandText").GetComponent<Text>();
        m_BotHandText = MyClasses.MyUtilities.FindObjectInAllLayers(this.GameObject, "BotHandText").GetComponent<Text>();
        m_PlayerTotalText = MyClasses.MyUtilities.FindObjectInAllLayers(this.GameObject, "PlayerTotalText").GetComponent<Text>();
        m_BotTotalText = MyClasses.MyUtilities.FindObjectInAllLayers(this.GameObject, "BotTotalText").GetComponent<Text>();

        m_ContinueButton = MyClasses.MyUtilities.FindObject(this.GameObject, "Container/ContinueButton").GetComponent<MyUGUIButton>();
        m_BackButton = MyClasses.MyUtilities.FindObject(this.GameObject, "Container/BackButton").GetComponent<MyUGUIButton>();
    }
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        // Listeners are added on every enter, so they must be removed on exit to avoid duplicates.
        m_ContinueButton.OnEventPointerClick.AddListener(OnClickContinue);
        m_BackButton.OnEventPointerClick.AddListener(OnClickBack);
        MyClasses.MySoundManager.Instance.PlaySFX("Sounds/sfx_click", 0f);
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
        // Without this, a second enter would run each click handler twice.
        m_ContinueButton.OnEventPointerClick.RemoveAllListeners();
        m_BackButton.OnEventPointerClick.RemoveAllListeners();
    }
    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }
    /// <summary>
    /// Same action as the Back button.
    /// </summary>
    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene, false, true, null, null, null);
    }
    private void OnClickContinue(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // With no host the click is ignored and the popup stays open.
        if (m_Host != null)
        {
            m_Host.OnClearGame();
            // Fresh host data is built from the stored game setting after the old game is cleared.
            m_Host.data = new CHostData(CGameSetting.GAME_HOST_DATA);

            // The load mode is set before OnInitGame and OnStartGame are called.
            CGameSetting.GAME_LOAD_MODE = ELoadMode.SIMPLE_INIT;

            m_Host.OnInitGame();
            m_Host.OnStartGame();

            // Closes the popup only after the new game has started.
            MyUGUIManager.Instance.Back();
        }
    }

    private void OnClickBack(UnityEngine.EventSystems.PointerEventData arg0)
    {
        MyUGUIManager.Instance.ShowScene(ESceneID.MainMenuScene, false, true, null, null, null);
    }
    /// <summary>
    /// Writes to fields set in OnUGUIInit, so that must run first; scores show as plain integers,
    /// e.g. 21 becomes "21".
    /// </summary>
    public virtual void SetResult(string result, string playerName, string botName, int playerOnHand, int botOnHand, int playerTotal, int botTotal, CHost host)
    {
        m_MatchResult.text = result;
        m_PlayerNameText.text = playerName;
        m_BotNameText.text = botName;
        m_PlayerHandText.text = playerOnHand.ToString();
        m_BotHandText.text = botOnHand.ToString();
        m_PlayerTotalText.text = playerTotal.ToString();
        m_BotTotalText.text = botTotal.ToString();
        m_Host = host;
    }
}
