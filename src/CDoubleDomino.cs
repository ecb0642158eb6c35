using UnityEngine;

/// <summary>
/// The spinner of All Fives, the first double laid: besides its up and down ends it takes a tile
/// on its left and right sides.
/// </summary>
public class CDoubleDomino : CSingleDomino
{
    [Header("Side Connects")]
    [SerializeField]
    protected CSingleDomino m_LeftConnect;
    [SerializeField]
    protected CSingleDomino m_RightConnect;

    public override CSingleDomino leftConnect
    {
        set
        {
            m_LeftConnect = value;
            m_Value.leftConnectName = value == null ? string.Empty : value.name;
        }
        get { return m_LeftConnect; }
    }
    public override CSingleDomino rightConnect
    {
        set
        {
            m_RightConnect = value;
            m_Value.rightConnectName = value == null ? string.Empty : value.name;
        }
        get { return m_RightConnect; }
    }

    public override void Clear()
    {
        base.Clear();
        leftConnect = null;
        rightConnect = null;
    }

    /// <summary>
    /// A tile fits a free side as it fits a free end.
    /// </summary>
    public override bool IsCanConnect(CDominoData data)
    {
        if (base.IsCanConnect(data))
        {
            return true;
        }
        bool isMatch = m_Value.upValue == data.upValue || m_Value.upValue == data.downValue;
        return isMatch && (m_LeftConnect == null || m_RightConnect == null);
    }
}
