/*
 * Displays one domino tile in the UI. It keeps its own copy of the tile's CDominoData, shows the
 * tile's sprite on a child image named DragImage, and tints that image for focus. Awake runs
 * InitDomino, which must find the DragImage child before Set, Refresh or SetFocus are used.
 * SetLocalTransformWith runs a delayed, linear move and rotation on fixed-update steps, ignores
 * new requests until the current one ends, then calls back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class CDomino : MonoBehaviour
{
    [Header("Values")]
    [SerializeField] protected CDominoData m_Value;

    [Header("Display")]
    [SerializeField] protected Image       m_DisplayImage;
    [SerializeField] protected bool        m_IsFocus;

    protected RectTransform                m_RectTransform;
    /// <summary>
    /// True while a move coroutine runs; it blocks new moves until the coroutine clears it at the
    /// end.
    /// </summary>
    protected bool                         m_IsSetMove = false;

    /// <summary>
    /// Reused for every step, so moves advance once per physics step rather than once per frame.
    /// </summary>
    protected WaitForFixedUpdate           m_WaitTo    = new WaitForFixedUpdate();

    public CDominoData value { get { return m_Value; }
        set { m_Value = value; }
    }
    public Image displayImg { get { return m_DisplayImage; }
        protected set { m_DisplayImage = value; }
    }
    public bool isFocus { get { return m_IsFocus; }
        // Setting isFocus also recolours the image through SetFocus.
        set { m_IsFocus = value; SetFocus(value); }
    }

    protected virtual void Awake()
    {
        InitDomino();
    }

    protected virtual void Start()
    {
        
    }

    /// <summary>
    /// Needs a child named DragImage that has an Image component.
    /// </summary>
    public virtual void InitDomino()
    {
        m_RectTransform = this.transform as RectTransform;
        m_DisplayImage  = this.transform.Find("DragImage").GetComponent<Image>();
    }

    public virtual void Clear()
    {

    }

    /// <summary>
    /// Ignores null. Stores a copy, so later changes to the caller's data do not alter this tile;
    /// the sprite itself is shared.
    /// </summary>
    public virtual void Set(int index, CDominoData data)
    {
        if (data == null) { return; }

        m_DisplayImage.sprite = data.sprite;
        m_Value = new CDominoData(data);
    }

    public virtual void Refresh()
    {
        if (m_Value == null) { return; }

        m_DisplayImage.sprite = m_Value.sprite;
    }

    public virtual bool isSingle()
    {
        // True for tiles with two different values, such as 2-5; isDouble is its exact opposite.
        return m_Value.upValue != m_Value.downValue; 
    }

    public virtual bool isDouble()
    {
        return m_Value.upValue == m_Value.downValue; 
    }

    public virtual void SetLocalPosition(Vector3 value)
    {
        m_RectTransform.localPosition = value;
    }

    /// <summary>
    /// Only one move runs at a time: a call made while m_IsSetMove is set is dropped, and its
    /// callback never runs. Each move lasts 0.3 seconds after the delay.
    /// </summary>
    public virtual void SetLocalTransformWith(float delay, Vector3 position_start, Vector3 position_end, Vector3 rotate_start, Vector3 rotate_end, Action callback)
    {
        if (m_IsSetMove) { return; }
        m_IsSetMove = true;
        StartCoroutine(HandleSetTransformWith(delay, position_start, position_end, rotate_start, rotate_end, 0.3f, callback));
    }

    public virtual void SetLocalTransformWith(Vector3 position_start, Vector3 position_end, Vector3 rotate_start, Vector3 rotate_end, Action callback)
    {
        // Uses a 0.1 second delay.
        SetLocalTransformWith(0.1f, position_start, position_end, rotate_start, rotate_end, callback);
    }

    protected IEnumerator HandleSetTransformWith(float wait, Vector3 position_start, Vector3 position_end, Vector3 rotate_start, Vector3 rotate_end, float time, Action callback)
    {
        // One fixed step passes before the delay count starts, even when the delay is zero.
        yield return m_WaitTo;

        // The delay is counted down in fixed steps, so 0.1 seconds at a fixedDeltaTime of 0.02
        // takes about five steps.
        float curTime = wait;
        while (curTime > 0f)
        {
            yield return m_WaitTo;
            curTime -= Time.fixedDeltaTime;
        }

        curTime = 0f;
        Vector3 position = position_start;
        Vector3 rotate   = rotate_start;
        while (curTime < time)
        {
            // Linear in time: with time 0.3, the tile is halfway after 0.15 seconds. Euler angles
            // are lerped per axis, so going from 350 to 10 degrees turns back through 180 rather
            // than the short 20 degrees.
            position = Vector3.Lerp(position_start, position_end, curTime / time);
            rotate   = Vector3.Lerp(rotate_start, rotate_end, curTime / time);
            SetLocalPosition(position);
            SetRotationV3(rotate);

            yield return m_WaitTo;
            curTime += Time.fixedDeltaTime;
        }

        // The loop stops before the fraction reaches 1, so the end pose is set exactly here.
        SetLocalPosition(position_end);
        SetRotationV3(rotate_end);

        m_IsSetMove = false;
        if (callback != null) { callback(); }
    }

    public virtual void SetFocus(bool value)
    {
        m_IsFocus = value;
        m_DisplayImage.color = CGameSetting.GetFocusColor(value, CGameSetting.DOMINO_STYLE_SELECTED);
    }

    public virtual void SetHighlight(bool value)
    {
        
    }

    public virtual Vector3 GetLocalPosition()
    {
        return m_RectTransform.localPosition;
    }

    public virtual void SetRotationV3(Vector3 value)
    {
        // Sets the world rotation, not the local one, from Euler angles.
        m_RectTransform.rotation = Quaternion.Euler(value);
    }

    public virtual Vector3 GetRotationV3()
    {
        // Unity reports angles in 0 to 360, so a tile set to -90 reads back as 270.
        return m_RectTransform.rotation.eulerAngles;
    }

    public virtual Quaternion GetRotation()
    {
        return m_RectTransform.rotation;
    }

    public virtual int GetPoints()
    {
        // Sum of both halves, such as 11 for 5-6.
        return m_Value.Sum();
    }

    public virtual void SetActive(bool value)
    {

    }

    /// <summary>
    /// base.Equals is UnityEngine.Object's, so only the same Unity object counts as equal; tiles
    /// with the same values are still different.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType()) { return false; }
        return base.Equals(obj);
    }

    /// <summary>
    /// Built from the tile values: 3-5 gives (17 × 23 + 3) × 23 + 5 = 9067. Equal objects share
    /// their values, so they also share this hash.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 17;
        hash = hash * 23 + m_Value.upValue.GetHashCode();
        hash = hash * 23 + m_Value.downValue.GetHashCode();
        return hash;
    }
}
