using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A tile in a player's hand. A click selects it for the board's next click; a drag carries its
/// image over the board, which takes the drop.
/// </summary>
public class CDominoOnHand : CDomino, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum EDominoState
    {
        NONE = 0,
        DRAG
    }

    [Header("Hand")]
    [SerializeField] protected CPlayer      m_Owner;
    [SerializeField] protected ScrollRect   m_ScrollRectContent;
    [SerializeField] protected EDominoState m_DState = EDominoState.NONE;

    public CPlayer owner { get { return m_Owner; } set { m_Owner = value; } }
    public ScrollRect scrollRectContent { get { return m_ScrollRectContent; } set { m_ScrollRectContent = value; } }
    public EDominoState dState { get { return m_DState; } set { m_DState = value; } }
    /// <summary>
    /// The image follows the pointer while dragging; the tile itself stays in the hand.
    /// </summary>
    public Transform dragObject { get { return m_DisplayImage.transform; } }

    public override void Clear()
    {
        base.Clear();
        m_DState = EDominoState.NONE;
        dragObject.localPosition = Vector3.zero;
    }

    public virtual void SetScaleDisplayImage(float x, float y)
    {
        dragObject.localScale = new Vector3(x, y, 1f);
    }

    public override void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    /// <summary>
    /// Only a focused tile of the player whose turn it is can be picked.
    /// </summary>
    protected virtual bool CanPick()
    {
        return m_IsFocus && m_Owner != null && m_Owner.IsPlaying();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        CUIGroupDomino group = FindObjectOfType<CUIGroupDomino>();
        if (group == null || !CanPick()) { return; }
        group.selectObject = this;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        CUIGroupDomino group = FindObjectOfType<CUIGroupDomino>();
        if (group == null || !CanPick()) { return; }
        m_DState = EDominoState.DRAG;
        group.activeObject = this;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_DState != EDominoState.DRAG) { return; }
        dragObject.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (m_DState != EDominoState.DRAG) { return; }
        m_DState = EDominoState.NONE;
        dragObject.localPosition = Vector3.zero;
        CUIGroupDomino group = FindObjectOfType<CUIGroupDomino>();
        if (group != null && group.activeObject == this) { group.activeObject = null; }
    }
}
