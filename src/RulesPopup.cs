/*
 * Shows the game's rules text in a scrolling popup. The text asset is read from Resources once per
 * instance and kept in m_RulesStr, so later openings reuse it. The back button and the back key
 * both step back through the UI manager. The click listener added on entry is cleared on exit, so
 * repeated openings do not stack handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MyClasses.UI;

public class RulesPopup : MyUGUIPopup
{
    Text m_RulesText;
    MyUGUIButton m_BackButton;
    /// <summary>
    /// Starts empty, and the empty value means the text has not been loaded yet.
    /// </summary>
    string m_RulesStr = string.Empty;

    public RulesPopup(EPopupID id, string prefabName, bool isFloat = false, bool isRepeatable = false)
                    : base(id, prefabName, isFloat, isRepeatable) { }

    public override void OnUGUIInit()
    {
        base.OnUGUIInit();

        this.m_RulesText = MyClasses.MyUtilities.FindObject(this.GameObject, "Container/ScrollView/Viewport/Content/RulesText").GetComponent<Text>();
        this.m_BackButton = MyClasses.MyUtilities.FindObject(this.GameObject, "Container/BackButton").GetComponent<MyUGUIButton>();
    }

    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();

        //Load Rules
        if (string.IsNullOrEmpty(m_RulesStr))
        {
            // An empty rules file leaves m_RulesStr empty, so this load runs again on every entry.
            m_RulesStr = Resources.Load<TextAsset>("Rules/rules").text;
        }

        m_RulesText.text = m_RulesStr;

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
}
