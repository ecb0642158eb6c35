/*
 * Lets the player choose a player count (2 or 4) and a target score (100, 200 or 300) before a
 * fresh match. Every entry resets the toggles to 2 players and 100 points, then attaches handlers
 * that only play a click sound. Submit resets the per-match fields of GAME_HOST_DATA and records
 * the processing game. It then fills in the player count, score limit and starting hand size from
 * the toggles. Finally it opens the game scene for the mode that MainMenuScene stored earlier.
 */
using MyClasses.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MatchSettingsPopup : MyUGUIPopup
{
    Toggle m_Players2Button;
    Toggle m_Players4Button;
    Toggle m_Points100Button;
    Toggle m_Points200Button;
    Toggle m_Points300Button;
    MyUGUIButton m_OKButton;
    MyUGUIButton m_BackButton;

    public MatchSettingsPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id, prefabName, isFloat, isRepeatable)
    {

    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        m_Players2Button = GameObject.FindObject("Container/PlayersAmount/Player2Button").GetComponent<Toggle>();
        m_Players4Button = GameObject.FindObject("Container/PlayersAmount/Player4Button").GetComponent<Toggle>();
        m_Points100Button = GameObject.FindObject("Container/MatchPoints/Points100Button").GetComponent<Toggle>();
        m_Points200Button = GameObject.FindObject("Container/MatchPoints/Points200Button").GetComponent<Toggle>();
        m_Points300Button = GameObject.FindObject("Container/MatchPoints/Points300Button").GetComponent<Toggle>();
        m_OKButton = GameObject.FindObject("Container/OKButton").GetComponent<MyUGUIButton>();
        m_BackButton = GameObject.FindObject("Container/BackButton").GetComponent<MyUGUIButton>();
    }
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        // The defaults are set before any listeners are attached, and OnUGUIExit removed the
        // previous ones. So this reset plays no click sounds.
        m_Players2Button.isOn = true;
        m_Players4Button.isOn = false;
        m_Points100Button.isOn = true;
        m_Points200Button.isOn = false;
        m_Points300Button.isOn = false;
        m_Players2Button.onValueChanged.AddListener(OnClickPlayers2);
        m_Players4Button.onValueChanged.AddListener(OnClickPlayers4);
        m_Points100Button.onValueChanged.AddListener(OnClickPoints100);
        m_Points200Button.onValueChanged.AddListener(OnClickPoints200);
        m_Points300Button.onValueChanged.AddListener(OnClickPoints300);
        m_OKButton.OnEventPointerClick.AddListener(OnClickSubmit);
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
        m_Players2Button.onValueChanged.RemoveAllListeners();
        m_Players4Button.onValueChanged.RemoveAllListeners();
        m_Points100Button.onValueChanged.RemoveAllListeners();
        m_Points200Button.onValueChanged.RemoveAllListeners();
        m_Points300Button.onValueChanged.RemoveAllListeners();
        m_OKButton.OnEventPointerClick.RemoveAllListeners();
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

    /// <summary>
    /// These handlers ignore the value and fire for both on and off changes. OnClickSubmit reads
    /// the choice from each toggle's isOn instead.
    /// </summary>
    private void OnClickPlayers2(bool value)
    {
        MyClasses.MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
    }
    private void OnClickPlayers4(bool value)
    {
        MyClasses.MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
    }
    private void OnClickPoints100(bool value)
    {
        MyClasses.MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
    }
    private void OnClickPoints200(bool value)
    {
        MyClasses.MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
    }
    private void OnClickPoints300(bool value)
    {
        MyClasses.MySoundManager.Instance.PlaySFX("Sounds/sfx_click");
    }
    private void OnClickSubmit(PointerEventData arg0)
    {
        // Fresh-match state: nextPlayer -1, both scores zero and isPlayedGame false. SIMPLE_INIT
        // picks the fresh-start load mode rather than LOAD_FROM_DATA.
        CGameSetting.GAME_HOST_DATA.nextPlayer = -1;
        CGameSetting.GAME_HOST_DATA.playerScore = 0;
        CGameSetting.GAME_HOST_DATA.botScore = 0;
        CGameSetting.GAME_HOST_DATA.isPlayedGame = false;
        CGameSetting.GAME_LOAD_MODE = ELoadMode.SIMPLE_INIT;
        // The mode is recorded through SaveProcessingGame before the player count, score limit and
        // hand size below are assigned.
        CGameSetting.SaveProcessingGame(CGameSetting.GAME_HOST_DATA.gameMode);

        // Four players is chosen whenever the 2-player toggle is off, whatever the 4-player toggle
        // shows.
        if (m_Players2Button.isOn)
        {
            CGameSetting.GAME_HOST_DATA.amountPlayers = 2;
        }
        else
        {
            CGameSetting.GAME_HOST_DATA.amountPlayers = 4;
        }


        // The first toggle that is on decides; for example, 200 on gives maxScore 200. If none is
        // on, maxScore keeps its previous value.
        if (m_Points100Button.isOn)
        {
            CGameSetting.GAME_HOST_DATA.maxScore = 100;
        }
        else if (m_Points200Button.isOn)
        {
            CGameSetting.GAME_HOST_DATA.maxScore = 200;
        }
        else if (m_Points300Button.isOn)
        {
            CGameSetting.GAME_HOST_DATA.maxScore = 300;
        }

        // Starting hand: 7 for two players and 5 for four, following the same 2-player test as
        // above.
        if (m_Players2Button.isOn)
        {
            CGameSetting.GAME_HOST_DATA.firstDrawCards = 7;
        }
        else
        {
            CGameSetting.GAME_HOST_DATA.firstDrawCards = 5;
        }

        // default goes with ALL_FIVES, so an unlisted mode opens the All Fives scene.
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
