/*
 * Runs the All Fives variant on top of CHost, which keeps the rest of the turn flow. After each
 * turn that is not a pass, the open board total is scored when it is a positive multiple of five.
 * The points go to the mover's team, a "+N" label flies from the board to that team's score, and
 * reaching maxScore ends the match after the deck animation. At the end of a hand, leftover pips
 * are rounded to fives and the difference goes to the side with fewer. nextPlayer is cleared on a
 * blocked hand and kept otherwise, and it decides in CheckStartFirstPlayer who opens the next
 * hand.
 */
using UnityEngine;

public class CHostAllFives : CHost
{
    /// <summary>
    /// The TitlePanel transform is the local space the score label animates in.
    /// </summary>
    protected Transform m_TitleTransform;
    protected UnityEngine.UI.Text m_AdditiveScoreText;
    protected TAnimated m_TAnimated;

    public CHostAllFives()
    {
    }

    public override void OnInitGame()
    {
        base.OnInitGame();

        m_TitleTransform = MyClasses.MyUtilities.FindObjectInAllLayers(this.gameObject, "TitlePanel").transform;
        m_AdditiveScoreText = MyClasses.MyUtilities.FindObjectInAllLayers(this.gameObject, "AdditiveScoreText").GetComponent<UnityEngine.UI.Text>();
        // The label starts hidden and is shown only while a scoring animation runs.
        m_AdditiveScoreText.gameObject.SetActive(false);
        m_TAnimated = MyClasses.MyUtilities.FindObjectInAllLayers(this.gameObject, "AdditiveScoreText").GetComponent<TAnimated>();
    }

    public override void SetupLoadMode() {
        // These board flags are set before the base setup runs: four-direction play and a points
        // display are on, and board fitting is off.
        m_Board.use4Direction = true;
        m_Board.needFitBoard = false;
        m_Board.needDisplayPoints = true;

        base.SetupLoadMode();
    }

    public override void CheckStartFirstPlayer() {
        //If you are the first turn => you just in time
        //First shuffle, not go to next player, always in the same index
        if (m_Board.playingDominoes.Count == 0 && nextPlayer < 0) {
            CheckLargestPointsPlayer();
        }
        else {
            CheckNextPlayer();
        }
    }

    #region PLAYER CALLBACK
    public override void OnPlayerFirstStartTurn()
    {
        // This is the same test as CheckStartFirstPlayer: the opener of a fresh hand plays this
        // mode's first turn, and any other turn goes through the normal start.
        if (m_Board.playingDominoes.Count == 0 && nextPlayer < 0) {
            m_CurrentPlayer = GetPlayerCurrentTurn();
            m_CurrentPlayer.OnPlayFirstTurn(mode);
        }
        else {
            OnPlayerStartTurn();
        }
    }

    public override void OnPlayerEndTurn()
    {
        m_CurrentPlayer = GetPlayerCurrentTurn();
        // A pass cannot score, so the scoring and the win checks below are skipped.
        if (m_CurrentPlayer.isPassThisTurn) {
            base.OnPlayerEndTurn();
            return;
        }

        // For example, open ends totalling 15 give the mover +15, while a total of 12 or of 0
        // scores nothing.
        int iScore = m_Board.GetPointsWithFree();
        if (iScore > 0 && iScore % 5 == 0) {
            m_AdditiveScoreText.text = string.Format("+{0}", iScore);
            m_AdditiveScoreText.gameObject.SetActive(true);
            
            // If the team is neither PLAYER nor BOT, the target stays the host's own transform and
            // no score is added.
            Transform trTarget = this.transform;
            if (m_CurrentPlayer.data.team == CPlayerData.ETeam.PLAYER) {
                playerScore += iScore;
                trTarget = m_PlayerScoreText.transform;
            }
            else if (m_CurrentPlayer.data.team == CPlayerData.ETeam.BOT) {
                botScore += iScore;
                trTarget = m_BotScoreText.transform;
            }
            MyClasses.MySoundManager.Instance.PlaySFX("Sounds/sfx_point", 0f);
            // The label travels from the board's position, converted into TitlePanel local space,
            // to the scoring team's score text. When it lands it hides, both displays reload with
            // the new score and SFX volume returns to 1.
            m_TAnimated.SetLocalTransformWith(m_AdditiveScoreText.transform,
                                              .25f,
                                              m_TitleTransform.InverseTransformPoint(m_Board.transform.position),
                                              trTarget.localPosition,
                                              .5f,
                                              () => {
                m_AdditiveScoreText.gameObject.SetActive(false);
                this.OnLoadPlayerDisplay();
                this.OnLoadGameDisplay();
                MyClasses.MySoundManager.Instance.VolumeSFX = 1f;
            });

            m_Board.HighlightFreeDominoes();
        }

        // The win check runs at once, without waiting for the label to land. The player is tested
        // first, so the player wins if both sides reach maxScore.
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
            base.OnPlayerEndTurn();
        }
    }
    #endregion

    #region GAME CALLBACKS
    public override void OnEndGame() {
        base.OnEndGame();

        // Worked example: the player holds 12 pips and the bot 23. Rounding to fives gives 10 and
        // 25, so the bot keeps its excess of 15 and the player's side becomes 0. Scores are
        // credited crosswise, so the player gains the 15 left in the bot's hand.
        int iPlayerPoints = GetPointsOnHandWith(CPlayerData.ETeam.PLAYER);
        int iBotPoints = GetPointsOnHandWith(CPlayerData.ETeam.BOT);

        int iPlayerFives = Mathf.RoundToInt(iPlayerPoints / 5f) * 5;
        int iBotFives = Mathf.RoundToInt(iBotPoints / 5f) * 5;

        if (iPlayerFives - iBotFives > 0) {
            iPlayerPoints = Mathf.RoundToInt((iPlayerFives - iBotFives) / 5f) * 5;
            iBotPoints = 0;
        }
        else if (iBotFives - iPlayerFives > 0) {
            iBotPoints = Mathf.RoundToInt((iBotFives - iPlayerFives) / 5f) * 5;
            iPlayerPoints = 0;
        }
        else {
            // Equal rounded totals cancel out, and nobody gains points.
            iPlayerPoints = 0;
            iBotPoints = 0;
        }

        playerScore += iBotPoints;
        botScore += iPlayerPoints;

        // Every branch first clears the board with the deck animation, and only then moves on to
        // the win, the loss or the next hand.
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

        m_MaxScoreText.text = string.Format("All fives to {0}", maxScore);
        // The board value shown is the same open-end total that OnPlayerEndTurn scores on.
        m_GameValuesText.text = string.Format("BONEYARD: {0}\nBOARD: {1}", m_Deck.GetBoneYard(), m_Board.GetPointsWithFree());
    }
    #endregion

    #region UPDATE NEXT USER
    public override void OnBlockEnd()
    {
        base.OnBlockEnd();

        // A blocked hand clears nextPlayer, so the opener of the next hand is picked by largest
        // points.
        nextPlayer = -1;
    }

    public override void OnNonBlockEnd()
    {
        base.OnNonBlockEnd();
        // After a normal end, the current turn is kept as the next player, so
        // CheckStartFirstPlayer continues from it.
        nextPlayer = GetTurn();
    }
    #endregion

    #region GAME CONDITION
    public override bool CheckIsEndGame()
    {        
        //AllFive end
        return base.CheckIsEndGame();
    }
    #endregion
}
