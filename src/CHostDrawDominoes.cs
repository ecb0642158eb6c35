/*
 * Runs the Draw variant on CHost, with a two-direction, fitted board and no points display. When
 * the board is empty and nextPlayer is below zero, the largest-points holder opens; otherwise the
 * next player in order does. Only the first turn of a game goes through OnPlayFirstTurn, and a
 * save follows it. At the end of a hand the side with fewer pips gains the difference, and
 * reaching maxScore ends the match after the board animation.
 */
using UnityEngine;

public class CHostDrawDominoes : CHost
{
    #region CTOR
    public CHostDrawDominoes() {
    }
    #endregion

    #region SETUP GAME
    public override void OnInitGame()
    {
        base.OnInitGame();
    }

    public override void SetupLoadMode() {
        // These board flags are set before the base setup runs.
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
    public override void OnPlayerFirstStartTurn()
    {
        // While isPlayedGame is false, the current player makes the mode's opening play; after
        // that, turns go through the normal start.
        if (!isPlayedGame) {
            m_CurrentPlayer = GetPlayerCurrentTurn();
            m_CurrentPlayer.OnPlayFirstTurn(mode);

            m_YourTurnText.SetActive(m_CurrentPlayer.data.playerName == "Steve");
        }
        else {
            OnPlayerStartTurn();
        }

        OnSaveGame();
    }
    #endregion

    #region GAME CALLBACKS
    public override void OnEndGame() {
        base.OnEndGame();

        int iPlayerPoint = GetPointsOnHandWith(CPlayerData.ETeam.PLAYER);
        int iBotPoint = GetPointsOnHandWith(CPlayerData.ETeam.BOT);

        // For example, if the player holds 5 pips and the bot 17, the player gains 12 and the bot
        // nothing.
        playerScore += Mathf.Max(0, iBotPoint - iPlayerPoint);
        botScore += Mathf.Max(0, iPlayerPoint - iBotPoint);

        // The player is tested first, so the player wins if both sides reach maxScore. Each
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

        m_MaxScoreText.text = string.Format("Draw to {0}", maxScore);
        // Only the boneyard count is shown, since this mode keeps no board total.
        m_GameValuesText.text = string.Format("BONEYARD: {0}", m_Deck.GetBoneYard());
    }
    #endregion

    #region HELPER
    public override void UpdateNextPlayer()
    {
        base.UpdateNextPlayer();
    }
    #endregion

    #region GAME CONDITION
    public override bool CheckIsEndGame()
    {
        return base.CheckIsEndGame();
    }
    #endregion
}
