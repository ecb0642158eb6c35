/*
 * Holds one group's name, defaulting to GROUP_DOMINOES, and two CDomino references, an active one
 * and a selected one, as serialized Unity fields exposed through plain properties.
 */
using UnityEngine;

public class CUIGroupDomino : MonoBehaviour
{
    [SerializeField]
    protected CDomino m_ActiveObject;
    [SerializeField]
    protected CDomino m_SelectObject;
    [SerializeField]
    protected string m_GroupName = "GROUP_DOMINOES";
    public string groupName
    {
        set { m_GroupName = value; }
        get { return m_GroupName; }
    }
    public CDomino activeObject
    {
        set { m_ActiveObject = value; }
        get { return m_ActiveObject; }
    }
    public CDomino selectObject
    {
        set { m_SelectObject = value; }
        get { return m_SelectObject; }
    }
}
