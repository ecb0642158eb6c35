/*
 * Runs the Block variant on CHost and replaces the turn loop itself. Each start turn either plays
 * a domino and updates the next player, or passes. Each end turn checks whether the hand is over
 * before starting the next turn. A hand ends when some player's hand is empty or when no player
 * can play. The side with fewer pips then gains the difference, and reaching maxScore ends the
 * match after the board animation. State is saved at each turn step.
 */
using UnityEngine;

public class CHostBlock : CHost
{
    #region CTOR
    public CHostBlock() {
    }
    #endregion

    #region SETUP GAME
    public override void OnInitGame()
    {
        base.OnInitGame();
    }

    public override void SetupLoadMode() {
        // These board flags are set before the base setup runs: two-direction play and board
        // fitting are on, and the points display is off.
        m_Board.use4Direction = false;
        m_Board.needFitBoard = true;
        m_Board.needDisplayPoints = false;
        
        base.SetupLoadMode();
    }

    public override void CheckStartFirstPlayer()
    {
        //If you are the first turn => you just in time
        //First shuffle, not go to next player, always in the same index
        if (m_Board.playingDominoes.Count == 0 && nextPlayer < 0) {
            CheckLargestPointsPlayer();
        }
        else {
            CheckNextPlayer();
        }
    }
    #endregion

    #region PLAYER CALLBACK
    public override void OnPlayerFirstStartTurn() {
        // isPlayedGame becomes true in OnPlayerStartTurn, so only the very first turn of a game
        // makes the opening play; later calls, including after a reload, take a normal turn.
        if (!isPlayedGame) {
            m_CurrentPlayer = GetPlayerCurrentTurn();
            m_CurrentPlayer.OnPlayFirstTurn(mode);

            // The your-turn prompt shows only when the current player's name equals this literal.
            m_YourTurnText.SetActive(m_CurrentPlayer.data.playerName == "Steve");
        }
        else {
            OnPlayerStartTurn();
        }

        OnSaveGame();
    }

    public override void OnPlayerStartTurn()
    {
        // After a hand ends, m_OnGamePlaying is false, so turn calls that arrive late do nothing.
        if (!m_OnGamePlaying) {
            return;
        }

        m_CurrentPlayer = GetPlayerCurrentTurn();
        m_CurrentPlayer.OnStartTurn();

        m_YourTurnText.SetActive(m_CurrentPlayer.data.playerName == "Steve");

        //Calling to play card OR passing
        bool bPlayCard = m_CurrentPlayer.CheckCanPlay();

        //Logic at here
        if (bPlayCard) {
            // Only a player who plays moves nextPlayer on; a pass leaves it unchanged and hides
            // the prompt.
            m_CurrentPlayer.OnPlayTurn();

            //Update for the next player
            UpdateNextPlayer();
        }
        else {
            m_CurrentPlayer.OnPassTurn();

            m_YourTurnText.SetActive(false);
        }

        OnLoadPlayerDisplay();

        // The state is marked UPDATE and as played before saving, so a reload resumes mid-game.
        gameState = EGameState.UPDATE;
        isPlayedGame = true;
        OnSaveGame();
    }

    public override void OnPlayerEndTurn() {
        if (!m_OnGamePlaying) {
            return;
        }

        // turnIndex counts finished turns. After an end it is set to -999, and OnEndGame is
        // invoked by name one second later.
        turnIndex++;
        if (CheckIsEndGame()) {
            m_OnGamePlaying = false;
            turnIndex = -999;

            Invoke("OnEndGame", 1f);
        }
        else {
            //Next turn player
            OnPlayerStartTurn();

            OnSaveGame();
        }
    }
    #endregion

    #region GAME CALLBACKS
    public override void OnEndGame() {
        base.OnEndGame();

        // For example, if the player holds 8 pips and the bot 20, the player gains 12 and the bot
        // nothing; equal hands give nobody points.
        int iPlayerPoint = GetPointsOnHandWith(CPlayerData.ETeam.PLAYER);
        int iBotPoint = GetPointsOnHandWith(CPlayerData.ETeam.BOT);
        playerScore += Mathf.Max(0, iBotPoint - iPlayerPoint);
        botScore += Mathf.Max(0, iPlayerPoint - iBotPoint);

        // The player is tested first, so the player wins if both sides reach maxScore. Every
        // outcome waits for the deck animation.
        if (playerScore >= maxScore) {
            m_Board.MoveAllDominoesToDeckAnim(() => {
                OnWinGame();
            });
        }
        else if (botScore >= maxScore) {
            m_Board.MoveAllDominoesToDeckAnim(() => {
                OnLoseGame();
            });
        }
        else {
            m_Board.MoveAllDominoesToDeckAnim(() => {
                OnEndOfHand();
            });
        }

        //For saving
        CGameSetting.SaveInterruptGame(EGameMode.NONE);
    }
    #endregion

    #region GAME DISPLAY
    public override void OnLoadGameDisplay()
    {
        base.OnLoadGameDisplay();

        m_MaxScoreText.text = string.Format("Block to {0}", maxScore);
        // Block shows no per-turn values, so the info line is blanked.
        m_GameValuesText.text = string.Empty;
    }
    #endregion

    #region HELPER
    public override void UpdateNextPlayer()
    {
        base.UpdateNextPlayer();
    }
    #endregion

    #region GAME CONDITION
    /// <summary>
    /// Players are checked in order. The first one with an empty hand ends the hand at once through
    /// OnNonBlockEnd. Otherwise the hand is blocked only if nobody can play. For example, if no
    /// hand is empty and the first player can still play, the result is false and no end callback
    /// runs.
    /// </summary>
    public override bool CheckIsEndGame() {
        CPlayer player = null;
        bool bIsBlockEnd = true;

        for (int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];

            if (player.onHand.Count == 0) {
                Debug.Log("On end game: One of players onhand == 0");

                OnNonBlockEnd();
                return true;
            }

            // The &= keeps the flag true only while every player checked so far is unable to play.
            bIsBlockEnd &= !player.CheckCanPlay();
        }

        if (bIsBlockEnd) { 
            Debug.Log("On end game: Both players can not play");
            OnBlockEnd();
        }
        return bIsBlockEnd;
    }
    #endregion
}
