/*
 * Shows a reusable confirmation popup with a title, a body text and two labelled buttons. The
 * caller first opens it through the UI manager and then calls Show to fill in the texts and
 * callbacks. OnUGUIInit looks up the text and button components by their paths under "Container".
 * OnUGUIEnter routes each button's clicks to a private handler, which runs whatever callback Show
 * last stored. OnUGUIExit blanks the title and body and detaches the click handlers, so the same
 * instance can be shown again.
 */
using MyClasses.UI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DialogConfirmPopup : MyUGUIPopup
{
    Text m_TitleText;
    Text m_BodyText;
    Text m_LeftText;
    Text m_RightText;
    MyUGUIButton m_LeftButton;
    MyUGUIButton m_RightButton;
    MyUGUIButton m_BackButton;



    /// <summary>
    /// Show stores these callbacks, and each click handler runs its own one only when it is not
    /// null. Passing null makes that button do nothing. They are not cleared on exit, so they stay
    /// until the next Show replaces them.
    /// </summary>
    Action leftEvent;
    Action rightEvent;
    Action backEvent;

    public DialogConfirmPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false) : base(id, prefabName, isFloat, isRepeatable)
    {

    }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        m_TitleText = GameObject.FindObject("Container/Title").GetComponent<Text>();
        m_BodyText = GameObject.FindObject("Container/Body").GetComponent<Text>();
        m_LeftText = GameObject.FindObject("Container/ButtonLeft/Text").GetComponent<Text>();
        m_RightText = GameObject.FindObject("Container/ButtonRight/Text").GetComponent<Text>();

        m_LeftButton = GameObject.FindObject("Container/ButtonLeft").GetComponent<MyUGUIButton>();
        m_RightButton = GameObject.FindObject("Container/ButtonRight").GetComponent<MyUGUIButton>();
        m_BackButton = GameObject.FindObject("Container/ButtonClose").GetComponent<MyUGUIButton>();
    }
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        // Handlers are added on every enter, and OnUGUIExit removes them with RemoveAllListeners.
        // That pairing stops handlers from piling up when the popup is opened many times.
        m_LeftButton.OnEventPointerClick.AddListener(OnClickLeft);
        m_RightButton.OnEventPointerClick.AddListener(OnClickRight);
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
        // Only the title and body are blanked here. The button labels keep their last text until
        // Show writes them again.
        m_TitleText.text = string.Empty;
        m_BodyText.text = string.Empty;
        m_LeftButton.OnEventPointerClick.RemoveAllListeners();
        m_RightButton.OnEventPointerClick.RemoveAllListeners();
        m_BackButton.OnEventPointerClick.RemoveAllListeners();
    }
    public override bool OnUGUIInvisible()
    {
        return base.OnUGUIInvisible();
    }
    public override void OnUGUIBackKey()
    {
        // The hardware back key closes the popup through the manager and does not run backEvent.
        // backEvent runs only when the close button is clicked.
        MyUGUIManager.Instance.Back();
    }

    private void OnClickLeft(PointerEventData arg0)
    {
        if(leftEvent != null)
        {
            leftEvent();
        }
    }

    private void OnClickRight(PointerEventData arg0)
    {
        if(rightEvent != null)
        {
            rightEvent();
        }
    }

    private void OnClickBack(PointerEventData arg0)
    {
        if(backEvent != null)
        {
            backEvent();
        }
    }

    /// <summary>
    /// This writes to the components found in OnUGUIInit, so it must be called after the popup has
    /// been initialised. MainMenuScene calls it right after ShowPopup returns the instance.
    /// </summary>
    public void Show(string title, string body, string left, Action leftCallback, string right, Action rightCallback, Action backCallback)
    {
        m_TitleText.text = title;
        m_BodyText.text = body;
        m_LeftText.text = left;
        m_RightText.text = right;

        leftEvent = leftCallback;
        rightEvent = rightCallback;
        backEvent = backCallback;
    }
}
