/*
 * Shown from the main menu when the chosen mode already has a game in progress. Start New opens
 * the match settings popup. Continue sets the load mode according to whether save data exists,
 * then opens that mode's game scene. Back and the hardware back key both close it through the
 * manager. It relies on GAME_HOST_DATA.gameMode having been set before it opened.
 */
using MyClasses.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MatchStartContinuePopup : MyUGUIPopup
{
    MyUGUIButton m_StartNewButton;
    MyUGUIButton m_ContinueButton;
    MyUGUIButton m_BackButton;

    public MatchStartContinuePopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id, prefabName, isFloat, isRepeatable)
    {

    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        m_StartNewButton = GameObject.FindObject("Container/StartNewButton").GetComponent<MyUGUIButton>();
        m_ContinueButton = GameObject.FindObject("Container/ContinueButton").GetComponent<MyUGUIButton>();
        m_BackButton = GameObject.FindObject("Container/BackButton").GetComponent<MyUGUIButton>();
    }
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        m_StartNewButton.OnEventPointerClick.AddListener(OnClickStartNew);
        m_ContinueButton.OnEventPointerClick.AddListener(OnClickContinue);
        m_BackButton.OnEventPointerClick.AddListener(OnClickBack);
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
        m_StartNewButton.OnEventPointerClick.RemoveAllListeners();
        m_ContinueButton.OnEventPointerClick.RemoveAllListeners();
        m_BackButton.OnEventPointerClick.RemoveAllListeners();
    }
    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }
    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.Back();
    }

    private void OnClickStartNew(PointerEventData arg0)
    {
        // The settings popup opens over this one and gameMode is left unchanged, so submitting
        // settings starts a new match in the same mode.
        MyUGUIManager.Instance.ShowPopup(EPopupID.MatchSettingsPopup);
    }
    private void OnClickContinue(PointerEventData arg0)
    {
        // Continue enters the game even without save data, but in SIMPLE_INIT mode instead of
        // LOAD_FROM_DATA.
        if (CGameSetting.HasSaveGame(CGameSetting.GAME_HOST_DATA.gameMode))
        {
            CGameSetting.GAME_LOAD_MODE = ELoadMode.LOAD_FROM_DATA;
        }
        else
        {
            CGameSetting.GAME_LOAD_MODE = ELoadMode.SIMPLE_INIT;
        }

        // default goes with ALL_FIVES, so an unlisted mode falls back to the All Fives scene.
        switch (CGameSetting.GAME_HOST_DATA.gameMode)
        {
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
    private void OnClickBack(PointerEventData arg0)
    {
        MyUGUIManager.Instance.Back();
    }
}
