/*
 * Serializable holder for board state: the int sideNeedFit, the played dominoes and the
 * currentSize and fitSize strings, starting as zero, an empty list and empty strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CBoardData
{
    public int               sideNeedFit;
    public List<CDominoData> playingDominoes;
    public string            currentSize;
    public string            fitSize;

    public CBoardData()
    {
        this.currentSize = string.Empty;
        this.fitSize     = string.Empty;
        this.sideNeedFit = 0;

        this.playingDominoes = new List<CDominoData>();
    }
}
