/*
 * Asks the player to rate the app. The choices lead to two outcomes. Remind Me Later, Cancel and
 * the hardware back key call PlayerHoldRating to defer the request. Rate It Now and No Thanks call
 * PlayerWasRating. Every choice then closes the popup through the manager. MainMenuScene shows
 * this popup only when CGameSetting.IsNeedRating returns true.
 */
using MyClasses.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RatingPopup : MyUGUIPopup
{
    MyUGUIButton m_RemindMeLaterButton;
    MyUGUIButton m_RateItNowButton;
    MyUGUIButton m_NoThanksButton;
    MyUGUIButton m_CancelButton;

    public RatingPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id, prefabName, isFloat, isRepeatable)
    {

    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();
        m_RemindMeLaterButton = GameObject.FindObject("Container/ButtonGroup/RemindMeLaterButton").GetComponent<MyUGUIButton>();
        m_RateItNowButton = GameObject.FindObject("Container/ButtonGroup/RateItNowButton").GetComponent<MyUGUIButton>();
        m_NoThanksButton = GameObject.FindObject("Container/ButtonGroup/NoThanksButton").GetComponent<MyUGUIButton>();
        m_CancelButton = GameObject.FindObject("Container/CancelButton").GetComponent<MyUGUIButton>();
    }
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        m_RemindMeLaterButton.OnEventPointerClick.AddListener(OnClickRemindMeLater);
        m_RateItNowButton.OnEventPointerClick.AddListener(OnClickRateItNow);
        m_NoThanksButton.OnEventPointerClick.AddListener(OnClickNoThanks);
        m_CancelButton.OnEventPointerClick.AddListener(OnClickBack);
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
        m_RemindMeLaterButton.OnEventPointerClick.RemoveAllListeners();
        m_RateItNowButton.OnEventPointerClick.RemoveAllListeners();
        m_NoThanksButton.OnEventPointerClick.RemoveAllListeners();
        m_CancelButton.OnEventPointerClick.RemoveAllListeners();
    }
    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }
    public override void OnUGUIBackKey()
    {
        // The hardware back key is treated the same as Remind Me Later and Cancel.
        CGameSetting.PlayerHoldRating();
        MyUGUIManager.Instance.Back();
    }

    private void OnClickRemindMeLater(PointerEventData arg0)
    {
        CGameSetting.PlayerHoldRating();
        MyUGUIManager.Instance.Back();
    }
    private void OnClickRateItNow(PointerEventData arg0)
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
        CGameSetting.PlayerWasRating();
        MyUGUIManager.Instance.Back();
    }
    private void OnClickNoThanks(PointerEventData arg0)
    {
        CGameSetting.PlayerWasRating();
        MyUGUIManager.Instance.Back();
    }
    private void OnClickBack(PointerEventData arg0)
    {
        CGameSetting.PlayerHoldRating();
        MyUGUIManager.Instance.Back();
    }
}
