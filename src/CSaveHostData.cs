/*
 * Serializable save record holding the host state, the board data and domino lists for the desk,
 * the player and three bot slots.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class CSaveHostData
{
    public CHostData host;
    public List<CDominoData> desk;
    public CBoardData board;
    public List<CDominoData> player;
    public List<CDominoData> bot_1;
    public List<CDominoData> bot_2;
    public List<CDominoData> bot_3;

    public CSaveHostData() {
    }
}
