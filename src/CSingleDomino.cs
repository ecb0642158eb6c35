/*
 * A single domino tile in Unity UI that keeps its up and down neighbours and an anchor, the
 * neighbour it is laid against, and mirrors those links' names and its placement into its data
 * record. ConnectWithAnchor sends a tile to its anchor's end point. RotateWithAnchor swings it 90°
 * about a pivot beside the anchor to form a corner. CalculateRemoveCorner straightens the nearest
 * turned ancestor, moves the turn onto a tile below it and reattaches the rest through chained
 * callbacks. The CountTo* methods walk the same anchor chain, and the rest covers end matching,
 * open-end scores and highlighting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CSingleDomino : CDomino
{
    [SerializeField]
    protected Image                 m_HighlightImage;
    [SerializeField]
    protected Animator              m_HighlightAnimator;
    [Header("Connect Points")]
    [SerializeField]
    protected Transform[]           m_Points;
    [Header("Anchor")]
    [SerializeField]
    protected CSingleDomino         m_Anchor;
    [SerializeField]
    protected Vector3               m_CenterToAnchor;
    [SerializeField]
    protected Vector3               m_MoveToAnchor;
    [SerializeField]
    [Header("Connects")]
    protected CSingleDomino[]       m_Connects;
    [SerializeField]
    [Header("Display")]
    protected Vector2               m_Size = new Vector2(108, 198);
    /// <summary>
    /// Shared between CalculateRemoveCorner and its callbacks; it holds this tile and its unturned
    /// ancestors, with the one nearest the turned tile on top.
    /// </summary>
    protected Stack<CSingleDomino>  m_RemoveCornerPath = new Stack<CSingleDomino>();
    public Vector2 size
    {
        set { m_Size = value; }
        get { return m_Size; }
    }
    public Image highlightImage
    {
        protected set { m_HighlightImage = value; }
        get { return m_HighlightImage; }
    }
    public int playIndex
    {
        // Writes through to the data record; index 0 marks the root, as IsRoot checks.
        set { this.value.playIndex = value; }
        get { return value.playIndex; }
    }
    public virtual Transform[] points
    {
        set { m_Points = value; }
        get { return m_Points; }
    }
    public virtual Transform upPoint
    {
        set { m_Points[0] = value; }
        get { return m_Points[0]; }
    }
    public virtual Transform downPoint
    {
        set { m_Points[1] = value; }
        get { return m_Points[1]; }
    }
    public virtual Transform leftPoint
    {
        set { m_Points[2] = value; }
        get { return m_Points[2]; }
    }
    public virtual Transform rightPoint
    {
        set { m_Points[3] = value; }
        get { return m_Points[3]; }
    }
    public virtual CSingleDomino anchor
    {
        set
        {
            // First assignment wins: once an anchor is set, later writes are ignored until Clear
            // nulls the field directly or reselectAnchor overwrites it.
            if (m_Anchor == null)
            {
                m_Anchor = value;
                m_Value.anchorName = value == null ? string.Empty : value.name;
            }
        }
        get { return m_Anchor; }
    }
    public virtual CSingleDomino reselectAnchor
    {
        set
        {
            // Unlike anchor, this replaces an existing anchor unconditionally.
            m_Anchor = value;
            m_Value.anchorName = value == null ? string.Empty : value.name;
        }
        get { return m_Anchor; }
    }
    public virtual CSingleDomino[] connects
    {
        set { m_Connects = value; }
        get { return m_Connects; }
    }
    public virtual CSingleDomino upConnect
    {
        set
        {
            // A non-root tile with no neighbours yet takes the first one linked as its anchor; the
            // root, with playIndex 0, never gets one this way.
            if (playIndex > 0 && m_Connects[0] == null && m_Connects[1] == null)
            {
                anchor = value;
            }
            m_Connects[0] = value;
            m_Value.upConnectName = value == null ? string.Empty : value.name;
        }
        get { return m_Connects[0]; }
    }
    public virtual CSingleDomino downConnect
    {
        set
        {
            if (playIndex > 0 && m_Connects[0] == null && m_Connects[1] == null)
            {
                anchor = value;
            }
            m_Connects[1] = value;
            m_Value.downConnectName = value == null ? string.Empty : value.name;
        }
        get { return m_Connects[1]; }
    }
    public virtual CSingleDomino leftConnect
    {
        // Side links are not kept here: writes are dropped and reads return null, so the side
        // checks in this class never match as written.
        set { }
        get { return null; }
    }
    public virtual CSingleDomino rightConnect
    {
        set { }
        get { return null; }
    }
    protected override void Awake()
    {
        base.Awake();
    }
    public override void InitDomino()
    {
        base.InitDomino();
        // A missing HighlightImage child makes GetComponent run on null and throw; missing point
        // children only leave null slots, which the Get*Point methods turn into Vector3.zero.
        m_HighlightImage = transform.Find("HighlightImage").GetComponent<Image>();
        m_HighlightAnimator = GetComponent<Animator>();
        // Fresh arrays drop any earlier links; m_Points must exist before the side setters below
        // write into it.
        m_Connects = new CSingleDomino[2];
        m_Points = new Transform[4];
        upPoint = transform.Find("UpPoint");
        downPoint = transform.Find("DownPoint");
        leftPoint = transform.Find("LeftPoint");
        rightPoint = transform.Find("RightPoint");
    }
    public override void Clear()
    {
        base.Clear();
        // The field is nulled directly because the anchor setter ignores writes once an anchor is
        // set; the connect setters then blank the mirrored names in the data record.
        m_Anchor = null;
        upConnect = null;
        downConnect = null;
        m_CenterToAnchor = Vector3.zero;
        m_MoveToAnchor = Vector3.zero;
        SetHighlight(false);
        SetOtherHighlight(false);
    }
    public override void Set(int index, CDominoData data)
    {
        base.Set(index, data);
        m_Value.playIndex = index;
        m_Value.spriteName = data.spriteName;
    }
    public virtual void ConnectWithAnchor(Action callback = null)
    {
        // While m_IsSetMove is set the call returns at once and the callback never runs, so any
        // chain waiting on it, as in CalculateRemoveCorner or RepathCorner, stops there.
        if (m_IsSetMove) return;
        Vector3 position = Vector3.zero;
        Vector3 rotation = Vector3.zero;
        // With no anchor the tile is sent to the origin with zero rotation.
        if (m_Anchor != null)
        {
            // With the default 108 by 198 size this gives (108+108)/2 = 108 end to end and
            // (108+198)/2 = 153 for a side link; each scales a unit direction from the anchor.
            float upOrDownConnectPosOffset = (m_Size.x + m_Anchor.size.x) / 2.0f;
            float leftOrRightConnectPosOffset = (m_Size.x + m_Anchor.size.y) / 2.0f;
            // Anchor on our up end: if it touches us with its own up end the tiles meet head to
            // head, so we turn 180° from it; a down-end link keeps its rotation; side links add or
            // subtract 90°.
            if (upConnect != null && upConnect == m_Anchor)
            {
                if (upConnect.upConnect == this)
                {
                    rotation.z = upConnect.GetRotationV3().z + 180.0f;
                    position = upConnect.GetLocalPosition() + upConnect.GetUpPoint() * upOrDownConnectPosOffset;
                }
                if (upConnect.downConnect == this)
                {
                    rotation.z = upConnect.GetRotationV3().z;
                    position = upConnect.GetLocalPosition() + upConnect.GetDownPoint() * upOrDownConnectPosOffset;
                }
                if (upConnect.leftConnect == this)
                {
                    rotation.z = upConnect.GetRotationV3().z + 90.0f;
                    position = upConnect.GetLocalPosition() + upConnect.GetLeftPoint() * leftOrRightConnectPosOffset;
                }
                if (upConnect.rightConnect == this)
                {
                    rotation.z = upConnect.GetRotationV3().z - 90.0f;
                    position = upConnect.GetLocalPosition() + upConnect.GetRightPoint() * leftOrRightConnectPosOffset;
                }
            }
            // Anchor on our down end: an up-to-down link keeps the anchor's rotation, while
            // matching down ends turn 180°.
            if (downConnect != null && downConnect == m_Anchor)
            {
                if (downConnect.upConnect == this)
                {
                    rotation.z = downConnect.GetRotationV3().z;
                    position = downConnect.GetLocalPosition() + downConnect.GetUpPoint() * upOrDownConnectPosOffset;
                }
                if (downConnect.downConnect == this)
                {
                    rotation.z = downConnect.GetRotationV3().z - 180.0f;
                    position = downConnect.GetLocalPosition() + downConnect.GetDownPoint() * upOrDownConnectPosOffset;
                }
                if (downConnect.leftConnect == this)
                {
                    rotation.z = downConnect.GetRotationV3().z - 90.0f;
                    position = downConnect.GetLocalPosition() + downConnect.GetLeftPoint() * leftOrRightConnectPosOffset;
                }
                if (downConnect.rightConnect == this)
                {
                    rotation.z = downConnect.GetRotationV3().z + 90.0f;
                    position = downConnect.GetLocalPosition() + downConnect.GetRightPoint() * leftOrRightConnectPosOffset;
                }
            }
        }
        // Target values, not current ones, are stored, and the corner flag is cleared because the
        // tile now lies straight against its anchor.
        m_Value.position = Utilities.ToV3String(position);
        m_Value.rotation = Utilities.ToV3String(rotation);
        value.isAnchorRotated = false;
        // The callback is handed to SetLocalTransformWith along with the start and target
        // transforms.
        SetLocalTransformWith(GetLocalPosition(), position, GetRotationV3(), rotation, callback);
    }
    public virtual bool RotateWithAnchor()
    {
        // Fails when there is no anchor or the anchor is a double, and the tile stays as it is.
        if (CalculateAnchorCenter())
        {
            // The flag makes this a one-time turn: a second call returns false until
            // ConnectWithAnchor clears it.
            if (!value.isAnchorRotated)
            {
                value.isAnchorRotated = true;
                // handle rotation of this domino
                Vector3 rotation = GetRotationV3();
                // The flag was just set, so this adds 90°.
                rotation.z = value.isAnchorRotated ? rotation.z + 90f : rotation.z + 180f;
                SetRotationV3(rotation);
                // Rotates the stored offset 90° counter-clockwise about z: an offset of (0, 108,
                // 0) from the pivot becomes (-108, 0, 0), swinging the tile around the anchor.
                m_MoveToAnchor = Quaternion.Euler(0.0f, 0.0f, 90.0f) * m_MoveToAnchor;
                // handle set position relative to anchor
                Vector3 position = m_MoveToAnchor + m_CenterToAnchor;
                SetLocalPosition(position);
                m_Value.position = Utilities.ToV3String(position);
                m_Value.rotation = Utilities.ToV3String(rotation);
                return true;
            }
        }
        return false;
    }
    public virtual bool CalculateAnchorCenter()
    {
        // Without a usable anchor both fields collapse to the tile's own position and the caller
        // must not rotate.
        if (m_Anchor == null || m_Anchor.isDouble())
        {
            m_CenterToAnchor = GetLocalPosition();
            m_MoveToAnchor = GetLocalPosition();
            return false;
        }
        // With a 108-wide anchor this is 27, so the pivot sits 27 units from the anchor's centre
        // toward the end this tile touches; a tile on neither end leaves the pivot at the centre.
        float halfLength = m_Anchor.size.x / 4;
        Vector3 offset = Vector3.zero;
        // special: up
        if (m_Anchor.upConnect == this)
        {
            offset = m_Anchor.GetUpPoint() * halfLength;
        }
        // special: down
        if (m_Anchor.downConnect == this)
        {
            offset = m_Anchor.GetDownPoint() * halfLength;
        }
        m_CenterToAnchor = m_Anchor.GetLocalPosition() + offset;
        m_MoveToAnchor = GetLocalPosition() - m_CenterToAnchor;
        return true;
    }
    public virtual bool CalculateCanRotate()
    {
        // Pinner tiles, and tiles whose anchor is missing or a double, cannot take a corner turn.
        if (IsPinner())
        {
            return false;
        }
        if (m_Anchor == null || m_Anchor.isDouble())
        {
            return false;
        }
        return true;
    }
    public virtual void CalculateRemoveCorner(Action completed = null)
    {
        // Root tiles and anchorless tiles return without calling completed.
        if (IsRoot())
        {
            return;
        }
        if (m_Anchor == null)
        {
            return;
        }
        // A turned tile just snaps straight back onto its anchor.
        if (IsAnchorRotated())
        {
            ConnectWithAnchor(completed);
            return;
        }
        // Walks up the anchor chain, stacking this tile and each unturned ancestor, until it meets
        // a turned tile; reaching the root or an anchorless tile first ends the walk with nothing
        // changed and completed never called.
        var now = this;
        m_RemoveCornerPath.Clear();
        m_RemoveCornerPath.Push(this);
        while (now != null)
        {
            if (now.IsRoot())
            {
                break;
            }
            if (now.anchor == null)
            {
                break;
            }
            if (now.IsAnchorRotated())
            {
                // The turned tile is straightened first, then the turn moves to the nearest
                // stacked tile that can rotate and the tiles below reattach one by one. For D→C→B
                // with B turned, the stack holds D and C; B snaps back, C reattaches and turns,
                // then RepathCorner reattaches D and calls completed.
                now.ConnectWithAnchor(() =>
                {
                    CSingleDomino repathObj = m_RemoveCornerPath.Pop();
                    if (repathObj != null)
                    {
                        // Tiles that cannot rotate are dropped from the stack; if none can,
                        // nothing more runs and completed is not called.
                        while (!repathObj.CalculateCanRotate())
                        {
                            if (m_RemoveCornerPath.Count == 0)
                            {
                                repathObj = null;
                                break;
                            }
                            repathObj = m_RemoveCornerPath.Pop();
                        }
                        if (repathObj != null)
                        {
                            repathObj.ConnectWithAnchor(() =>
                            {
                                repathObj.RotateWithAnchor();
                                if (m_RemoveCornerPath.Count > 0)
                                {
                                    RepathCorner(m_RemoveCornerPath, completed);
                                }
                                else if (completed != null)
                                {
                                    completed();
                                }
                            });
                        }
                    }
                });
                break;
            }
            now = now.anchor;
            if (!now.IsAnchorRotated())
            {
                m_RemoveCornerPath.Push(now);
            }
        }
    }
    protected virtual void RepathCorner(Stack<CSingleDomino> path, Action completed = null)
    {
        // Pops and reattaches one tile, recursing from its callback, so tiles settle strictly one
        // after another; path must not be empty, since Stack.Pop throws on an empty stack.
        var obj = path.Pop();
        obj.ConnectWithAnchor(() =>
        {
            if (path.Count > 0)
            {
                RepathCorner(path, completed);
            }
            else if (completed != null)
            {
                completed();
            }
        });
    }
    /// <summary>
    /// Counts anchor steps up to the nearest turned tile, so a turned tile here gives 0 and D→C→B
    /// with B turned gives 2; if none is met the walk runs past the last tile and that step to null
    /// counts too.
    /// </summary>
    public virtual int CountToCorner()
    {
        if (anchor == null)
        {
            return 0;
        }
        int offset = 0;
        var now = this;
        while (now != null)
        {
            if (now.IsAnchorRotated())
            {
                break;
            }
            now = now.anchor;
            offset ++;
        }
        return offset;
    }
    /// <summary>
    /// Counts turned tiles on the path from this tile to the root, both ends included.
    /// </summary>
    public virtual int CountToRootAllCorners()
    {
        if (anchor == null)
        {
            return 0;
        }
        int offset = 0;
        var now = this;
        while (now != null)
        {
            if (now.IsAnchorRotated())
            {
                offset++;
            }
            if (now.IsRoot())
            {
                break;
            }
            now = now.anchor;
        }
        return offset;
    }
    /// <summary>
    /// The same count, but it stops at the first pinner tile, which is included.
    /// </summary>
    public virtual int CountToSpinnerAllCorners()
    {
        if (anchor == null)
        {
            return 0;
        }
        int offset = 0;
        var now = this;
        while (now != null)
        {
            if (now.IsAnchorRotated())
            {
                offset++;
            }
            if (now.IsPinner())
            {
                break;
            }
            now = now.anchor;
        }
        return offset;
    }
    /// <summary>
    /// Counts anchor steps until a root or pinner tile is reached, 0 if this tile is one.
    /// </summary>
    public virtual int CountToSpinnerOrRoot()
    {
        if (anchor == null)
        {
            return 0;
        }
        int offset = 0;
        var now = this;
        while (now != null)
        {
            if (now.IsRoot() || now.IsPinner())
            {
                break;
            }
            now = now.anchor;
            offset++;
        }
        return offset;
    }
    /// <summary>
    /// Steps up to the first pinner; if none is met, the step past the last tile counts as well.
    /// </summary>
    public virtual int CountToSpinner()
    {
        if (anchor == null)
        {
            return 0;
        }
        int offset = 0;
        var now = this;
        while (now != null)
        {
            if (now.IsPinner())
            {
                break;
            }
            now = now.anchor;
            offset ++;
        }
        return offset;
    }
    public virtual int CountToRoot()
    {
        if (anchor == null)
        {
            return 0;
        }
        int offset = 0;
        var now = this;
        while (now != null)
        {
            if (now.IsRoot())
            {
                break;
            }
            now = now.anchor;
            offset ++;
        }
        return offset;
    }
    public virtual bool IsCanConnect(CDominoData data)
    {
        // Only open ends are tested, each against both halves of data: for this 3|5 with the up
        // end taken and data 5|2, the down value 5 equals data.upValue, so the result is true.
        if (upConnect == null)
        {
            if (m_Value.upValue == data.upValue || m_Value.upValue == data.downValue)
            {
                return true;
            }
        }
        if (downConnect == null)
        {
            if (m_Value.downValue == data.upValue || m_Value.downValue == data.downValue)
            {
                return true;
            }
        }
        return false;
    }
    public virtual bool IsDuplicateConnect(CSingleDomino value)
    {
        // Matching goes through Equals, which this class overrides below.
        return Array.IndexOf(m_Connects, value) != -1;
    }
    public virtual bool IsFree()
    {
        return 
            upConnect == null || 
            downConnect == null;
    }
    public virtual bool IsAllFree()
    {
        // Since leftConnect here always returns null, this is true unless a derived class
        // overrides the side links.
        return 
            upConnect == null || 
            downConnect == null || 
            leftConnect == null || 
            rightConnect == null;
    }
    public virtual bool IsPinner()
    {
        // A missing data record counts as not a pinner.
        if (value == null)
        {
            return false;
        }
        return value.isPinner;
    }
    public virtual bool IsRoot()
    {
        return value.playIndex == 0;
    }
    public virtual bool IsAnchorRotated()
    {
        return value.isAnchorRotated;
    }
    public virtual int GetPointsBaseConnect()
    {
        int points = 0;
        // A double with at least one open end scores its full Sum; otherwise each open end scores
        // its own value, so 4|2 with the up end taken gives 2, and a fully linked tile gives 0.
        if (upConnect == null || downConnect == null)
        {
            if (isDouble())
            {
                return value.Sum();
            }
        }
        points += upConnect == null ? m_Value.upValue : 0;
        points += downConnect == null ? m_Value.downValue : 0;
        return points;
    }
    public virtual Vector3 GetSpotBaseConnect()
    {
        // With any open end the tile's own position is returned; when both ends are linked the up
        // branch is taken and the result is the unit direction toward the up point.
        if (upConnect == null || downConnect == null)
        {
            return GetLocalPosition();
        }
        else if (upConnect != null)
        {
            return GetUpPoint();
        }
        else if (downConnect != null)
        {
            return GetDownPoint();
        }
        else if (leftConnect != null)
        {
            return GetLeftPoint();
        }
        else if (rightConnect != null)
        {
            return GetRightPoint();
        }
        return GetLocalPosition();
    }
    public override void SetHighlight(bool value)
    {
        base.SetHighlight(value);
        m_HighlightImage.gameObject.SetActive(value);
        m_HighlightImage.color = CGameSetting.GetHighlightColor(CGameSetting.DOMINO_STYLE_SELECTED);
        m_HighlightAnimator.SetBool("IsHighlight", value);
    }
    public virtual void SetOtherHighlight(bool value)
    {
        // Unlike SetHighlight, the base highlight is left alone; only the image and animator
        // change.
        m_HighlightImage.gameObject.SetActive(value);
        m_HighlightImage.color = CGameSetting.GetHighlightOtherColor(CGameSetting.DOMINO_STYLE_SELECTED);
        m_HighlightAnimator.SetBool("IsHighlight", value);
    }
    public virtual void SetHighlightOneTimes(bool value)
    {
        m_HighlightImage.gameObject.SetActive(value);
        m_HighlightImage.color = new Color32(255, 255, 255, 100);
        m_HighlightAnimator.SetBool("IsHighlight", value);
        // DisableHighlight is invoked by name after half a second, even when value is false, so
        // renaming that method breaks this.
        Invoke("DisableHighlight", 0.5f);
    }
    public void DisableHighlight()
    {
        m_HighlightImage.gameObject.SetActive(false);
        m_HighlightAnimator.SetBool("IsHighlight", false);
    }
    public override void SetLocalPosition(Vector3 value)
    {
        base.SetLocalPosition(value);
    }
    public override void SetRotationV3(Vector3 value)
    {
        base.SetRotationV3(value);
    }
    public virtual Vector3 GetUpPoint()
    {
        if (upPoint == null)
        {
            return Vector3.zero;
        }
        // A unit vector from the RectTransform position toward the up point in world space, so it
        // follows the tile's current rotation; ConnectWithAnchor and CalculateAnchorCenter scale
        // it by distances.
        return (upPoint.position - m_RectTransform.position).normalized;
    }
    public virtual Vector3 GetDownPoint()
    {
        if (downPoint == null)
        {
            return Vector3.zero;
        }
        return (downPoint.position - m_RectTransform.position).normalized;
    }
    public virtual Vector3 GetLeftPoint()
    {
        if (leftPoint == null)
        {
            return Vector3.zero;
        }
        return (leftPoint.position - m_RectTransform.position).normalized;
    }
    public virtual Vector3 GetRightPoint()
    {
        if (rightPoint == null)
        {
            return Vector3.zero;
        }
        return (rightPoint.position - m_RectTransform.position).normalized;
    }
    public virtual int GetFreePointsWith(CDominoData data)
    {
        // Returns the half of data left open after matching: for this 3|5 and data 5|2,
        // data.upValue 5 matches, giving 2. Both halves of this tile are tested whether linked or
        // not, and no match gives 0.
        if (m_Value.upValue == data.upValue || m_Value.downValue == data.upValue)
        {
            return data.downValue;
        }
        if (m_Value.upValue == data.downValue || m_Value.downValue == data.downValue)
        {
            return data.upValue;
        }
        return 0;
    }
    public virtual int GetConnectPointsWith(CDominoData data)
    {
        // Returns the matched half instead, 5 for the same example.
        if (m_Value.upValue == data.upValue || m_Value.downValue == data.upValue)
        {
            return data.upValue;
        }
        if (m_Value.upValue == data.downValue || m_Value.downValue == data.downValue)
        {
            return data.downValue;
        }
        return 0;
    }
    public override bool Equals(object obj)
    {
        // An exact type match is required, so a CSingleDomino never equals an instance of a
        // subtype.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        // The hash comes from the face values only, so tiles with the same faces collide; the
        // order counts, and 3|5 and 5|3 generally hash differently.
        if (m_Value == null)
        {
            return base.GetHashCode();
        }
        int hash = 17;
        hash = hash * 23 + m_Value.upValue.GetHashCode();
        hash = hash * 23 + m_Value.downValue.GetHashCode();
        return hash;
    }
}
