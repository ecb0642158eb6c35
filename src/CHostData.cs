/*
 * Holds the host's serializable match state: mode, turn counter, player count, opening draw size,
 * both scores, the target score, the next player index, whether play has begun and the game state.
 * The parameterless constructor sets two players, seven opening tiles and a target of 100. The
 * copy constructor duplicates every field, and Equals and GetHashCode compare snapshots by value.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CHostData
{
    public EGameMode gameMode = EGameMode.NONE;
    /// <summary>
    /// A value of -1 means no turn has been taken; CHostBlock sets it to -999 once a hand ends.
    /// </summary>
    public int turnIndex = -1;
    public int amountPlayers;
    public int firstDrawCards;
    public int playerScore ;
    public int botScore;
    public int maxScore ;

    //Nguoi danh bai tiep theo trong list m_Players
    public int nextPlayer = -1;

    //Check DrawFirstCount must be called at first
    public bool isPlayedGame;
    public EGameState gameState;
    
    public CHostData() {
        gameMode = EGameMode.NONE;
        turnIndex = -1;
        amountPlayers = 2;
        firstDrawCards = 7;
        playerScore = 0;
        botScore = 0;
        maxScore = 100;
        nextPlayer = -1;
        isPlayedGame = false;
        gameState = EGameState.NONE;
    }

    public CHostData(CHostData value) {
        // A null source leaves only the field initializers: gameMode NONE, turnIndex and
        // nextPlayer -1, and zero or false elsewhere. This differs from the parameterless
        // defaults, for example maxScore 0 instead of 100.
        if (value == null) return;

        this.gameMode = value.gameMode;
        this.turnIndex = value.turnIndex;
        this.amountPlayers = value.amountPlayers;
        this.firstDrawCards = value.firstDrawCards;
        this.playerScore = value.playerScore;
        this.botScore = value.botScore;
        this.maxScore = value.maxScore;
        this.nextPlayer = value.nextPlayer;
        this.isPlayedGame = value.isPlayedGame;
        this.gameState = value.gameState;
    }

    public override bool Equals(object obj) {
        // The exact type check means a derived instance never equals a base one, even when all
        // fields match.
        if (obj == null || GetType() != obj.GetType()) {
            return false;
        }

        CHostData other = (CHostData)obj;
        return gameMode == other.gameMode && turnIndex == other.turnIndex && amountPlayers == other.amountPlayers
            && firstDrawCards == other.firstDrawCards && playerScore == other.playerScore && botScore == other.botScore
            && maxScore == other.maxScore && nextPlayer == other.nextPlayer && isPlayedGame == other.isPlayedGame
            && gameState == other.gameState;
    }

    public override int GetHashCode() {
        unchecked {
            // Only seven of the ten fields feed the hash, leaving out nextPlayer, isPlayedGame and
            // gameState. They are a subset of the fields Equals compares, so equal objects still
            // hash alike.
            int hash = 17;
            hash = (hash * 23) + this.gameMode.GetHashCode();
            hash = (hash * 23) + this.turnIndex.GetHashCode();
            hash = (hash * 23) + this.amountPlayers.GetHashCode();
            hash = (hash * 23) + this.firstDrawCards.GetHashCode();
            hash = (hash * 23) + this.playerScore.GetHashCode();
            hash = (hash * 23) + this.botScore.GetHashCode();
            hash = (hash * 23) + this.maxScore.GetHashCode();
            return hash;
        }
    }
}
