/*
 * Serializable player identity holding a name and team, compared by value on both fields.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class CPlayerData
{
    public ETeam team = ETeam.NONE;
    public string playerName = "Steve";

    public CPlayerData() { playerName = "Steve"; }
    public CPlayerData(string name)
    {
        playerName = name;
    }
    /// <summary>
    /// Only the name is taken; the team is not copied and stays NONE.
    /// </summary>
    public CPlayerData clone(string name)
    {
        return new CPlayerData(name);
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }
        CPlayerData other = (CPlayerData)obj;
        return playerName == other.playerName && team == other.team;
    }

    public override int GetHashCode()
    {
        // Combines the same two fields Equals compares, so equal objects give equal hashes.
        int hash = 17;
        hash = hash * 23 + playerName.GetHashCode();
        hash = hash * 23 + team.GetHashCode();
        return hash;
    }

    public enum ETeam
    {
        NONE = 0,
        PLAYER,
        BOT
    }
}
