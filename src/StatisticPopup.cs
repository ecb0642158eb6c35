/*
 * Displays play statistics for the All Fives, Draw and Block modes. On each entry it rebuilds the
 * three text blocks from the counters CGameSetting returns, so the figures are current every time
 * the popup opens. The back button and back key step back through the UI manager, and the click
 * listener is removed on exit so openings do not stack it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MyClasses.UI;

public class StatisticPopup : MyUGUIPopup
{
    /// <summary>
    /// One text block per game mode, each filled by GetStatistic.
    /// </summary>
    Text m_AllFivesText;
    Text m_DrawText;
    Text m_BlockText;
    MyUGUIButton m_BackButton;

    public StatisticPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false)
                    : base(id, prefabName, isFloat, isRepeatable) { }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        this.m_AllFivesText = MyClasses.MyUtilities.FindObject(this.GameObject, "Container/AllFivesText").GetComponent<Text>();
        this.m_DrawText = MyClasses.MyUtilities.FindObject(this.GameObject, "Container/DrawText").GetComponent<Text>();
        this.m_BlockText = MyClasses.MyUtilities.FindObject(this.GameObject, "Container/BlockText").GetComponent<Text>();
        this.m_BackButton = MyClasses.MyUtilities.FindObject(this.GameObject, "Container/BackButton").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        //Load Statistic
        this.m_AllFivesText.text = GetStatistic(EGameMode.ALL_FIVES);
        this.m_DrawText.text = GetStatistic(EGameMode.DRAW);
        this.m_BlockText.text = GetStatistic(EGameMode.BLOCK);

        this.m_BackButton.OnEventPointerClick.AddListener(OnClickBack);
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

        this.m_BackButton.OnEventPointerClick.RemoveAllListeners();
    }

    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }

    public override void OnUGUIBackKey()
    {
        MyUGUIManager.Instance.Back();
    }

    void OnClickBack(PointerEventData arg0)
    {
        MyUGUIManager.Instance.Back();
    }

    /// <summary>
    /// Builds four lines of text for one mode. Wins and losses below 1 show as a plain 0, while 1
    /// or more are padded to two digits. For example, 7 wins and 0 losses give GAME WON: 07 and
    /// GAME LOSE: 0, and 12 stays 12. Rounds played and the highest score are printed unpadded.
    /// </summary>
    public string GetStatistic(EGameMode gameMode)
    {
        int played = CGameSetting.GetStatisticPlayed(gameMode);
        int won = CGameSetting.GetStatisticWin(gameMode);
        int lost = CGameSetting.GetStatisticLose(gameMode);
        int highestScore = CGameSetting.GetStatisticHighestScore(gameMode);

        return string.Format("ROUNDS PLAYED: {0}\nGAME WON: {1}\nGAME LOSE: {2}\nHIGHEST SCORE: {3}", played, won < 1 ? "0" : won.ToString("d2"), lost < 1 ? "0" : lost.ToString("d2"), highestScore);
    }
}
