/*
 * Serializable record for one domino: its two values, its sprite and sprite name, and string
 * fields for placement and for links to neighbouring tiles. The copy constructor copies every
 * field and shares the sprite reference. Helpers give the pip sum, a rank for ordering, and a name
 * of the form Domino-up_down that is used to look tiles up.
 */
using System;
using UnityEngine;

[Serializable]
public class CDominoData
{
    protected Sprite m_Sprite;
    public string    spriteName;
    public int       playIndex;
    public string    anchorName = string.Empty;
    public int       upValue;
    public int       downValue;
    public string    upConnectName = string.Empty;
    public string    downConnectName = string.Empty;
    public string    leftConnectName = string.Empty;
    public string    rightConnectName = string.Empty;
    public string    position = string.Empty;
    public string    rotation = string.Empty;
    public bool      isPinner;
    public bool      isAnchorRotated;

    public CDominoData()
    {
        this.sprite = null;
        this.spriteName = string.Empty;
        this.playIndex = -1;
        this.upValue = 0;
        this.downValue = 0;
        this.anchorName = string.Empty;
        this.upConnectName = string.Empty;
        this.downConnectName = string.Empty;
        this.leftConnectName = string.Empty;
        this.rightConnectName = string.Empty;
        this.position = string.Empty;
        this.rotation = string.Empty;
        this.isPinner = false;
    }

    public CDominoData(CDominoData data)
    {
        // The sprite reference is shared, not cloned.
        this.sprite = data.sprite;
        this.spriteName = data.spriteName;
        this.playIndex = data.playIndex;
        this.upValue = data.upValue;
        this.downValue = data.downValue;
        this.anchorName = data.anchorName;
        this.upConnectName = data.upConnectName;
        this.downConnectName = data.downConnectName;
        this.leftConnectName = data.leftConnectName;
        this.rightConnectName = data.rightConnectName;
        this.position = data.position;
        this.rotation = data.rotation;
        this.isPinner = data.isPinner;
        this.isAnchorRotated = data.isAnchorRotated;
    }

    public Sprite sprite    { get { return m_Sprite; } set { m_Sprite = value; } }
    public bool isSingle()  { return upValue != downValue; }
    public bool isDouble()  { return upValue == downValue; }
    public int Sum()        { return upValue + downValue;  }

    /// <summary>
    /// Doubles 1-1 to 6-6 rank 991 to 996, above any sum (at most 12), with higher doubles ranking
    /// higher. Every other tile, 0-0 included, ranks by its sum, so 3-3 gives 993 and 5-6 gives 11.
    /// </summary>
    public int Rank()
    {
        if (upValue == 1 && downValue == 1) { return 991; }
        if (upValue == 2 && downValue == 2) { return 992; }
        if (upValue == 3 && downValue == 3) { return 993; }
        if (upValue == 4 && downValue == 4) { return 994; }
        if (upValue == 5 && downValue == 5) { return 995; }
        if (upValue == 6 && downValue == 6) { return 996; }

        return this.Sum();
    }

    /// <summary>
    /// For 2 and 4 this gives "Domino-2_4"; the order of the values matters, so a 4-2 record gets a
    /// different name.
    /// </summary>
    public string GetName() { return string.Format("Domino-{0}_{1}", upValue, downValue); }

    /// <summary>
    /// Equality is by reference, so two records with the same values are still different objects.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType()) { return false; }
        return base.Equals(obj);
    }

    /// <summary>
    /// Value-based: 1-6 gives (17 × 23 + 1) × 23 + 6 = 9022.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 17;
        hash = hash * 23 + upValue.GetHashCode();
        hash = hash * 23 + downValue.GetHashCode();
        return hash;
    }
}
