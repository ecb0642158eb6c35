/*
 * Runs one domino match. It finds the deck, board, score labels and player panels under this
 * object, then either deals a fresh hand or rebuilds the table from a JSON save. It drives turns,
 * ends a hand when a hand is empty or the boneyard is empty and every player is blocked, scores
 * hands by team, and reports a win or a loss. State lives in m_Data, and several setters copy
 * values into CGameSetting.GAME_HOST_DATA. Call OnInitGame before OnStartGame; after that, each
 * turn runs OnPlayerStartTurn and then OnPlayerEndTurn, and OnSaveGame stores a snapshot at each
 * step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Meets ISavableObject through the LoadFromObject/LoadFromString and SaveToObject/SaveToString
/// pairs at the end, which write and read one CSaveHostData snapshot.
/// </summary>
public class CHost : MonoBehaviour, ISavableObject {
    #region PROPERTIES
    [Header("Data")]
    [SerializeField]
    protected CHostData m_Data;

    [Header("Players")]
    [SerializeField]
    protected CPlayer m_CurrentPlayer;
    [SerializeField]
    protected CPlayer[] m_Players;
    [SerializeField]
    protected CDeck m_Deck;
    [SerializeField]
    protected CBoard m_Board;
    [SerializeField]
    protected bool m_OnGamePlaying;

    [Header("UI")]
    [SerializeField]
    protected Text m_PlayerScoreText;
    [SerializeField]
    protected Text m_BotScoreText;
    [SerializeField]
    protected Text m_MaxScoreText;
    [SerializeField]
    protected Text m_GameValuesText;
    [SerializeField]
    protected GameObject m_YourTurnText;
    [SerializeField]
    protected Image m_PlayBGImage;

    //Events
    [Header("Events")]
    public UnityEvent OnEventStartGame;
    public UnityEvent OnEventEndGame;

    /// <summary>
    /// Scratch snapshot for save and load; SaveToObject replaces it with a new instance on each
    /// call.
    /// </summary>
    protected CSaveHostData m_SaveObject = new CSaveHostData();
    #endregion

    #region GET SET
    public CHostData data {
        get { return m_Data; }
        set { m_Data = value; }
    }

    public CPlayer[] players {
        get { return m_Players; }
        protected set { m_Players = value; }
    }

    public EGameMode mode {
        get { return m_Data.gameMode; }
        set { m_Data.gameMode = value; }
    }

    public bool isGamePlaying {
        get { return m_OnGamePlaying; }
        protected set { m_OnGamePlaying = value; }
    }

    public int turnIndex {
        get { return m_Data.turnIndex; }
        set { m_Data.turnIndex = value; }
    }

    public int amountPlayers {
        get { return m_Data.amountPlayers; }
        set { m_Data.amountPlayers = value; }
    }

    /// <summary>
    /// The setter writes three places: m_Data, the global host data, and the highest-score
    /// statistic for the current mode.
    /// </summary>
    public int playerScore {
        get { return m_Data.playerScore; }
        protected set 
        { 
            m_Data.playerScore = value;
            CGameSetting.GAME_HOST_DATA.playerScore = value;
            // Every assignment goes through this call, including the reset to 0 in OnWinGame and
            // OnLoseGame; SaveStatisticHighestScore decides which value is kept.
            CGameSetting.SaveStatisticHighestScore(this.mode, value);
        }
    }

    /// <summary>
    /// Mirrors into the global host data like playerScore, but records no statistic.
    /// </summary>
    public int botScore {
        get { return m_Data.botScore; }
        protected set 
        { 
            m_Data.botScore = value;
            CGameSetting.GAME_HOST_DATA.botScore = value;
        }
    }

    public int maxScore {
        get { return m_Data.maxScore; }
        protected set
        {
            m_Data.maxScore = value;
            CGameSetting.GAME_HOST_DATA.maxScore = value;
        }
    }

    /// <summary>
    /// Number of dominoes dealt to each player by OnStartDrawAllPlayers and handed to each player
    /// in OnLoadInitGame.
    /// </summary>
    public int firstDrawCards {
        get { return m_Data.firstDrawCards; }
    }

    /// <summary>
    /// Set to seat 0 by CheckStartFirstPlayer and to the seat that just played by UpdateNextPlayer.
    /// </summary>
    public int nextPlayer {
        get { return m_Data.nextPlayer; }
        set 
        { 
            m_Data.nextPlayer = value;
            CGameSetting.GAME_HOST_DATA.nextPlayer = value;
        }
    }

    /// <summary>
    /// Unlike the mirrored properties, it writes only to m_Data.
    /// </summary>
    public EGameState gameState {
        get { return m_Data.gameState; }
        set { m_Data.gameState = value; }
    }

    /// <summary>
    /// Decides in OnPlayerFirstStartTurn whether the special first-turn routine runs;
    /// OnPlayerStartTurn sets it true once any turn has begun.
    /// </summary>
    public bool isPlayedGame {
        get { return m_Data.isPlayedGame; }
        set
        {
            m_Data.isPlayedGame = value;
            CGameSetting.GAME_HOST_DATA.isPlayedGame = value;
        }
    }
    #endregion

    #region ==========UNITY CYCLE==========
    protected virtual void Awake() {
    }

    protected virtual void Start() {
    }
    #endregion

    #region INIT
    /// <summary>
    /// Setup that must run before OnStartGame. Every reference is looked up by object name under
    /// this host, so renaming a scene object breaks the lookup.
    /// </summary>
    public virtual void OnInitGame() {
        m_Deck = GetComponentInChildren<CDeck>();
        m_Board = GetComponentInChildren<CBoard>();
        // The board keeps its own deck reference, so it must get the deck found just above.
        m_Board.deck = m_Deck;

        m_PlayerScoreText = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PlayerScoreText").GetComponent<Text>();
        m_BotScoreText = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotScoreText").GetComponent<Text>();
        m_MaxScoreText = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "MaxScoreText").GetComponent<Text>();
        m_GameValuesText = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "GameValuesText").GetComponent<Text>();

        m_YourTurnText = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "YourTurnText");
        m_PlayBGImage = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PlayPanel").GetComponent<Image>();

        string backgroundPath = CGameSetting.GetBackgroundStylePaths(CGameSetting.BACKGROUND_STYLE_SELECTED);
        Sprite sprite = MyClasses.MyResourceManager.LoadSprite(backgroundPath, true);
        // If the selected background cannot be loaded, the current sprite stays.
        if(sprite != null) m_PlayBGImage.sprite = sprite;

        // SetupLoadMode sets the state to LOAD, and the line below overwrites it with INIT, so a
        // restored game also leaves init in the INIT state.
        SetupLoadMode();

        gameState = EGameState.INIT;
    }
    /// <summary>
    /// Chooses between a fresh deal and a restore based on the global load mode.
    /// </summary>
    public virtual void SetupLoadMode() {
        gameState = EGameState.LOAD;
        switch(CGameSetting.GAME_LOAD_MODE) {
            case ELoadMode.SIMPLE_INIT: OnLoadInitGame(); break;

            case ELoadMode.LOAD_FROM_DATA:
                string json = CGameSetting.LoadSaveGame(this.mode);
                // With no stored save for this mode, the game falls back to a fresh deal, which the
                // start then deals as a simple init.
                if(string.IsNullOrEmpty(json)) {
                    // OnStartGame reads the global load mode again, so switching it here makes the
                    // start deal cards instead of resuming.
                    CGameSetting.GAME_LOAD_MODE = ELoadMode.SIMPLE_INIT;
                    OnLoadInitGame();
                }
                else LoadFromString(json);
                break;
        }
    }
    /// <summary>
    /// Load init game
    /// </summary>
    public virtual void OnLoadInitGame() {
        // A fresh deck is built and then shuffled before any player draws from it.
        m_Deck.InitDeck();
        m_Deck.ShuffleDeck();

        m_Board.InitBoard();

        //PLAYERS
        m_Players = new CPlayer[amountPlayers];

        // Two-player table: the human sits against BotPanel (2), and the two side panels are
        // hidden.
        if(amountPlayers == 2) {
            m_Players[0] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PlayerPanel").GetComponent<CPlayer>();
            m_Players[0].gameObject.SetActive(true);
            m_Players[0].team = CPlayerData.ETeam.PLAYER;
            m_Players[0].LoadAdditionObject(this.gameObject, "PlayerDisplayRoot");

            m_Players[1] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (2)").GetComponent<CPlayer>();
            m_Players[1].gameObject.SetActive(true);
            m_Players[1].team = CPlayerData.ETeam.BOT;
            m_Players[1].LoadAdditionObject(this.gameObject, "Bot_1DisplayRoot");

            CPlayer bot_2 = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (1)").GetComponent<CPlayer>();
            bot_2.gameObject.SetActive(false);
            CPlayer bot_3 = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (3)").GetComponent<CPlayer>();
            bot_3.gameObject.SetActive(false);

        } else if(amountPlayers == 4) {
            m_Players[0] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PlayerPanel").GetComponent<CPlayer>();
            m_Players[0].gameObject.SetActive(true);
            m_Players[0].team = CPlayerData.ETeam.PLAYER;
            m_Players[0].LoadAdditionObject(this.gameObject, "PlayerDisplayRoot");

            m_Players[1] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (1)").GetComponent<CPlayer>();
            m_Players[1].gameObject.SetActive(true);
            m_Players[1].team = CPlayerData.ETeam.BOT;
            m_Players[1].LoadAdditionObject(this.gameObject, "Bot_2DisplayRoot");

            m_Players[2] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (2)").GetComponent<CPlayer>();
            m_Players[2].gameObject.SetActive(true);
            // This bot panel joins team PLAYER, making it the human's partner; GetPointsOnHandWith
            // and the four-seat merge in ShowBoard depend on this pairing.
            m_Players[2].team = CPlayerData.ETeam.PLAYER;
            m_Players[2].LoadAdditionObject(this.gameObject, "Bot_1DisplayRoot");

            m_Players[3] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (3)").GetComponent<CPlayer>();
            m_Players[3].gameObject.SetActive(true);
            m_Players[3].team = CPlayerData.ETeam.BOT;
            m_Players[3].LoadAdditionObject(this.gameObject, "Bot_3DisplayRoot");
        }

        CPlayer player = null;
        // Each player gets the host, deck, board, deal size and mode before InitPlayer runs.
        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            player.host = this;
            player.deck = m_Deck;
            player.board = m_Board;
            player.firstDominoesOnHand = firstDrawCards;
            player.mode = this.mode;
            player.InitPlayer();
        }

        OnLoadPlayerDisplay();
        OnLoadGameDisplay();
    }

    /// <summary>
    /// Empty hook for subclasses; it is called after most state changes.
    /// </summary>
    public virtual void OnLoadGameDisplay() {

    }
    /// <summary>
    /// Refreshes only the two team score labels; the max score label is not written here.
    /// </summary>
    public virtual void OnLoadPlayerDisplay() {
        m_PlayerScoreText.text = playerScore.ToString();
        m_BotScoreText.text = botScore.ToString();
    }
    #endregion

    #region START
    /// <summary>
    /// Start game
    /// </summary>
    public virtual void OnStartGame() {
        m_OnGamePlaying = true;
        m_YourTurnText.SetActive(false);

        switch(CGameSetting.GAME_LOAD_MODE) {
            case ELoadMode.SIMPLE_INIT:
            default:
                // The deal must come before CheckStartFirstPlayer and the first turn, because the
                // first turn plays from these hands.
                OnStartDrawAllPlayers();
                CheckStartFirstPlayer();
                OnPlayerFirstStartTurn();
                break;
            case ELoadMode.LOAD_FROM_DATA:
                OnPlayerFirstStartTurn();
                break;
        }

        // Listeners run before the state becomes START and before the first save.
        if(OnEventStartGame != null) OnEventStartGame.Invoke();

        gameState = EGameState.START;

        OnSaveGame();
        OnLoadPlayerDisplay();
        OnLoadGameDisplay();
    }
    /// <summary>
    /// Always gives the first turn to seat 0 and resets both the turn counter and next player;
    /// CheckLargestPointsPlayer is not used here.
    /// </summary>
    public virtual void CheckStartFirstPlayer() {
        turnIndex = 0;
        nextPlayer = 0;
    }
    /// <summary>
    /// Writes the JSON snapshot for this mode and flags the mode as interrupted and in progress;
    /// OnWinGame and OnLoseGame remove these records.
    /// </summary>
    public virtual void OnSaveGame() {
        CGameSetting.SaveGame(this.mode, SaveToString());
        CGameSetting.SaveInterruptGame(this.mode);
        CGameSetting.SaveProcessingGame(this.mode);
    }
    #endregion

    #region END
    /// <summary>
    /// End game
    /// </summary>
    public virtual void OnClearGame() {
        // Cancels pending delayed calls, such as OnEndGame or ShowEndOfHandPanel, so they cannot
        // fire on a cleared table.
        this.CancelInvoke();
        this.StopAllCoroutines();
        // Read before ClearBoard runs, while the board still holds the dominoes played this hand.
        isPlayedGame = m_Board.playingDominoes.Count > 0;

        m_Deck.ClearDeck();
        m_Board.ClearBoard();

        CPlayer player = null;
        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            player.ClearPlayer();
        }

        // Mode NONE records that no game is interrupted.
        CGameSetting.SaveInterruptGame(EGameMode.NONE);

        m_OnGamePlaying = false;
    }
    /// <summary>
    /// Runs one second after OnSetEndGame through Invoke. A turn counter of -999 makes CheckTurn
    /// false for everyone and GetPlayerCurrentTurn fall back to seat 0.
    /// </summary>
    public virtual void OnEndGame() {
        turnIndex = -999;
        if(OnEventEndGame != null) OnEventEndGame.Invoke();
        m_OnGamePlaying = false;
        m_YourTurnText.SetActive(false);

        isPlayedGame = true;
        gameState = EGameState.END;
    }
    /// <summary>
    /// Puts the result, seat count, both scores and this host into GAME_REMAIN_DATA before the
    /// result scene opens. The scores are read here, before the reset to 0 below.
    /// </summary>
    public virtual void OnWinGame() {
        CGameSetting.GAME_REMAIN_DATA["MATCH_RESULT"] = true;
        CGameSetting.GAME_REMAIN_DATA["AMOUNT_PLAYERS"] = amountPlayers;
        CGameSetting.GAME_REMAIN_DATA["PLAYER_SCORE"] = playerScore;
        CGameSetting.GAME_REMAIN_DATA["BOT_SCORE"] = botScore;
        CGameSetting.GAME_REMAIN_DATA["HOST"] = this;

        MyClasses.UI.MyUGUIManager.Instance.ShowScene(MyClasses.UI.ESceneID.MatchResultScene, false, true);

        // A won match removes its save, so the next load of this mode finds no JSON and deals
        // fresh.
        CGameSetting.DeleteSaveGame(this.mode);
        CGameSetting.DeleteProcessingGame(this.mode);

        CGameSetting.SaveStatisticWin(this.mode);
        CGameSetting.SaveInterruptGame(EGameMode.NONE);

        // These setters also push the zeros into the global host data and the high-score
        // statistic.
        playerScore = 0;
        botScore = 0;
        m_OnGamePlaying = false;
        m_YourTurnText.SetActive(false);

        isPlayedGame = false;
        gameState = EGameState.END;
    }
    /// <summary>
    /// Same as OnWinGame, but it records a false result and the lose statistic.
    /// </summary>
    public virtual void OnLoseGame() {
        CGameSetting.GAME_REMAIN_DATA["MATCH_RESULT"] = false;
        CGameSetting.GAME_REMAIN_DATA["AMOUNT_PLAYERS"] = amountPlayers;
        CGameSetting.GAME_REMAIN_DATA["PLAYER_SCORE"] = playerScore;
        CGameSetting.GAME_REMAIN_DATA["BOT_SCORE"] = botScore;
        CGameSetting.GAME_REMAIN_DATA["HOST"] = this;

        MyClasses.UI.MyUGUIManager.Instance.ShowScene(MyClasses.UI.ESceneID.MatchResultScene, false, true);

        CGameSetting.DeleteSaveGame(this.mode);
        CGameSetting.DeleteProcessingGame(this.mode);

        CGameSetting.SaveStatisticLose(this.mode);
        CGameSetting.SaveInterruptGame(EGameMode.NONE);

        playerScore = 0;
        botScore = 0;
        m_OnGamePlaying = false;
        m_YourTurnText.SetActive(false);

        isPlayedGame = false;
        gameState = EGameState.END;
    }

    /// <summary>
    /// The board with the remaining hands appears at once; the result popup follows three seconds
    /// later, and the game is saved right away.
    /// </summary>
    public virtual void OnEndOfHand() {
        ShowBoard();
        //Call Stats
        CGameSetting.SaveStatisticPlayed(CGameSetting.GAME_HOST_DATA.gameMode);
        // Invoke looks the method up by name, so this string must match ShowEndOfHandPanel
        // exactly.
        this.Invoke("ShowEndOfHandPanel", 3f);
        OnSaveGame();
    }
    public virtual void ShowBoard() {
        // Two seats use the singular labels; four seats use team labels.
        string player_name = amountPlayers == 2 ? "YOU" : "OUR";
        string bot_name = amountPlayers == 2 ? "HIM" : "THEIR";

        int player_points = this.GetPointsOnHandWith(CPlayerData.ETeam.PLAYER);
        int bot_points = this.GetPointsOnHandWith(CPlayerData.ETeam.BOT);
        string text = string.Empty;
        // DRAW mode rounds each team's pips to the nearest multiple of 5 before taking the
        // difference. For example, 12 becomes 10 (12/5=2.4→2) and 13 becomes 15 (2.6→3), giving a
        // final score of 5.
        if(this.mode == EGameMode.DRAW) {
            int player_score = Mathf.RoundToInt(player_points / 5f) * 5;
            int bot_score = Mathf.RoundToInt(bot_points / 5f) * 5;

            int final_score = Mathf.Abs(player_score - bot_score);

            text = string.Format("FINAL SCORE: {0}",
                final_score);
        } else {
            // Other modes take the raw difference, for example 18 and 7 give 11.
            int final_score = Mathf.Abs(player_points - bot_points);

            text = string.Format("FINAL SCORE: {0}",
                final_score);
        }


        if(amountPlayers == 2) {
            m_Board.ShowLastDominoes(
                player_name,
                bot_name,
                text,
                m_Players[0].onHand,
                m_Players[1].onHand
                );
        } else {
            // With four seats, partners' hands are merged so the board shows one hand per team:
            // seats 0 and 2 against seats 1 and 3.
            m_Board.ShowLastDominoes(
                player_name,
                bot_name,
                text,
                MergeDominoesOnHand(m_Players[0].onHand, m_Players[2].onHand),
                MergeDominoesOnHand(m_Players[1].onHand, m_Players[3].onHand)
                );
        }
    }
    /// <summary>
    /// Reached through the three-second Invoke; it returns early if the host was deactivated before
    /// the delay ran out.
    /// </summary>
    public virtual void ShowEndOfHandPanel() {
        if(!(this.gameObject.activeInHierarchy))
            return;

        string player_name = amountPlayers == 2 ? "YOU" : "OUR";
        string bot_name = amountPlayers == 2 ? "HIM" : "THEIR";

        MatchResultPopup panel = MyClasses.UI.MyUGUIManager.Instance.ShowPopup(MyClasses.UI.EPopupID.MatchResultPopup) as MatchResultPopup;
        int player_points = this.GetPointsOnHandWith(CPlayerData.ETeam.PLAYER);
        int bot_points = this.GetPointsOnHandWith(CPlayerData.ETeam.BOT);
        if(this.mode == EGameMode.DRAW) {
            // Uses the same rounding to multiples of 5 as ShowBoard, but the popup gets both team
            // totals instead of their difference.
            player_points = Mathf.RoundToInt(player_points / 5f) * 5;
            bot_points = Mathf.RoundToInt(bot_points / 5f) * 5;
        }
        // The running match scores and this host go to the popup together with this hand's points.
        panel.SetResult("END OF HAND", player_name, bot_name, player_points, bot_points, playerScore, botScore, this);

        OnLoadPlayerDisplay();
    }
    #endregion

    #region PLAY GAME
    public virtual void OnPlayerFirstStartTurn() {
        // Before any turn of this game has run, the current seat plays its opening move for the
        // mode; a resumed game that was already under way goes through the normal turn start
        // instead.
        if(!isPlayedGame) {
            m_CurrentPlayer = GetPlayerCurrentTurn();
            m_CurrentPlayer.OnPlayFirstTurn(this.mode);
            // The "your turn" banner shows only when the current player's name equals the literal
            // in this line.
            m_YourTurnText.SetActive(m_CurrentPlayer.data.playerName == "Steve");
        } else {
            OnPlayerStartTurn();
        }

        OnSaveGame();
        OnLoadGameDisplay();
    }
    /// <summary>
    /// Starts the current seat's turn. The seat may first draw; its callback then plays, records
    /// that seat in nextPlayer, or passes and hides the banner.
    /// </summary>
    public virtual void OnPlayerStartTurn() {
        if(!m_OnGamePlaying) return;

        m_CurrentPlayer = GetPlayerCurrentTurn();
        m_YourTurnText.SetActive(m_CurrentPlayer.data.playerName == "Steve");
        m_CurrentPlayer.OnStartTurn();
        // The lines after this call do not wait for the callback, so the state, played flag and
        // save below can come before the seat's move.
        m_CurrentPlayer.OpenDrawADomino((bool canPlay) => {
            if(canPlay) {
                m_CurrentPlayer.OnPlayTurn();
                // nextPlayer becomes the seat that just played, not the one after it.
                UpdateNextPlayer();
            } else {
                m_CurrentPlayer.OnPassTurn();
                m_YourTurnText.SetActive(false);
            }
        });

        gameState = EGameState.UPDATE;

        isPlayedGame = true;

        OnSaveGame();
        OnLoadGameDisplay();
    }
    /// <summary>
    /// Event fire when player end turn
    /// </summary>
    public virtual void OnPlayerEndTurn() {
        if(!m_OnGamePlaying) return;

        if(CheckEndOfHand()) OnSetEndGame();
        else if(CheckEndOfBoneyard() && CheckBothCanNotPlay()) OnSetEndGame();
        else {
            turnIndex++;
            OnPlayerStartTurn();

            // OnPlayerStartTurn has already saved; this saves again after it returns.
            OnSaveGame();
        }
        // The points display is hidden after every turn end, including ones that end the hand.
        m_Board.EnablePointsDisplay(false);
        OnLoadGameDisplay();
    }
    /// <summary>
    /// If game end
    /// </summary>
    protected virtual void OnSetEndGame() {
        m_OnGamePlaying = false;
        turnIndex = -999;
        this.Invoke("OnEndGame", 1f);
    }
    #endregion

    #region DRAW CARDS EACH PLAYER
    /// <summary>
    /// Draw at the first of hand
    /// </summary>
    public virtual void OnStartDrawAllPlayers() {
        CPlayer player = null;
        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            player.turnIndex = i;
            for(int j = 0; j < firstDrawCards; j++) {
                player.DrawRandomADomino();
            }
        }
        OnLoadPlayerDisplay();
        OnLoadGameDisplay();
    }
    #endregion

    #region EVENT END
    /// <summary>
    /// Both player can not play
    /// </summary>
    public virtual void OnBlockEnd() {
    }
    public virtual void OnNonBlockEnd() {
    }
    #endregion

    #region CHECKERS
    /// <summary>
    /// GetTurn maps the turn counter to a seat index, so nextPlayer always stays within
    /// 0..amountPlayers-1.
    /// </summary>
    public virtual void UpdateNextPlayer() {
        nextPlayer = GetTurn();
    }
    /// <summary>
    /// Check if game is end
    /// </summary>
    /// <returns>true = end : false = playing</returns>
    public virtual bool CheckIsEndGame() {
        CPlayer player = null;
        bool isBlockEnd = true;
        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            if(player.onHand.Count == 0) {
                Debug.Log("On end game: One of players onhand == 0");
                OnNonBlockEnd();
                return true;
            }
            isBlockEnd &= !player.CheckCanPlay();
        }
        if(isBlockEnd) {
            Debug.Log("On end game: Both players can not play");
            OnBlockEnd();
        }
        return isBlockEnd;
    }
    public virtual bool CheckEndOfBoneyard() {
        return m_Deck.Count == 0;
    }
    /// <summary>
    /// Stops at the first empty hand and fires OnNonBlockEnd once; used first by OnPlayerEndTurn.
    /// </summary>
    public virtual bool CheckEndOfHand() {
        CPlayer player = null;
        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            if(player.onHand.Count == 0) {
                Debug.Log("On end game: One of players onhand == 0");
                OnNonBlockEnd();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Blocked means every seat, all four when four play, reports that it cannot play; a single
    /// playable seat makes the result false.
    /// </summary>
    public virtual bool CheckBothCanNotPlay() {
        CPlayer player = null;
        bool isBlockEnd = true;
        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            isBlockEnd &= !player.CheckCanPlay();
        }
        if(isBlockEnd) {
            Debug.Log("On end game: Both players can not play");
            OnBlockEnd();
        }
        return isBlockEnd;
    }
    /// <summary>
    /// Check who will play next
    /// </summary>
    public virtual void CheckNextPlayer() {
        turnIndex = nextPlayer % amountPlayers;
    }
    /// <summary>
    /// Check player has the max point on hand
    /// </summary>
    public virtual void CheckLargestPointsPlayer() {
        int maxPoint = -9999;
        int turn = -1;
        List<CDominoOnHand> onHand = null;
        for(int i = 0; i < m_Players.Length; i++) {
            onHand = m_Players[i].onHand;
            for(int j = 0; j < onHand.Count; j++) {
                if(maxPoint < onHand[j].value.Rank()) {
                    maxPoint = onHand[j].value.Rank();
                    turn = i;
                }
            }
        }
        if(turn > -1) turnIndex = turn;
    }
    /// <summary>
    /// Check if turnIndex == player index return true
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public virtual bool CheckTurn(CPlayer player) {
        // A negative counter, such as -999 after an end, makes this false for every player.
        if(turnIndex < 0) return false;

        // IndexOf returns -1 for a player outside m_Players, so such a player never matches a
        // seat.
        return System.Array.IndexOf(m_Players, player) == GetTurn();
    }
    public virtual CPlayer GetPlayerCurrentTurn() {
        // With a negative counter, seat 0 is returned instead of indexing with a negative value.
        if(turnIndex < 0) return m_Players[0];

        return m_Players[GetTurn()];
    }
    /// <summary>
    /// turnIndex counts turns across the hand, and the modulo maps it to a seat; for example, 6
    /// with 4 seats is seat 2.
    /// </summary>
    public virtual int GetTurn() {
        return turnIndex % amountPlayers;
    }
    /// <summary>
    /// Adds each seat's hand points to its team total; with four seats this adds the two partners
    /// together.
    /// </summary>
    public virtual int GetPointsOnHandWith(CPlayerData.ETeam team) {
        int result = 0;
        CPlayer player = null;

        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            if(player.data.team == team) result += player.GetPointsOnHand();
        }

        return result;
    }
    #endregion

    #region RELOADS
    /// <summary>
    /// Reapplies the current style choices to the deck, board, every player and the background; the
    /// background sprite keeps its old value if loading fails.
    /// </summary>
    public virtual void ReloadSetting() {
        m_Deck.LoadInitDominoes();
        m_Board.ReloadStyle();

        CPlayer player = null;
        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            player.ReloadStyle();
        }

        string backgroundPath = CGameSetting.GetBackgroundStylePaths(CGameSetting.BACKGROUND_STYLE_SELECTED);
        Sprite sprite = MyClasses.MyResourceManager.LoadSprite(backgroundPath, true);
        if(sprite != null) m_PlayBGImage.sprite = sprite;
    }
    #endregion

    #region HOST FUNC
    /// <summary>
    /// Each argument must be a List&lt;CDominoOnHand&gt;; the as cast gives null for any other
    /// type, and AddRange throws ArgumentNullException on null.
    /// </summary>
    public virtual List<CDominoOnHand> MergeDominoesOnHand(params object[] values) {
        List<CDominoOnHand> onHand = new List<CDominoOnHand>();

        for(int i = 0; i < values.Length; i++) {
            onHand.AddRange(values[i] as List<CDominoOnHand>);
        }

        return onHand;
    }
    #endregion

    #region IO JSON
    //[LOAD]//
    public void LoadFromObject(object value) {
        // The incoming object must be a CSaveHostData; the as cast yields null otherwise.
        m_SaveObject = value as CSaveHostData;

        //Set new game if game ended
        if(m_SaveObject.host != null) {
            // A save from a finished game keeps mode, counts, scores, nextPlayer and flags but not
            // the turn counter. It deals a fresh hand and returns before restoring the deck, board
            // and hands.
            if(m_SaveObject.host.gameState == EGameState.END) {
                m_Data = new CHostData();
                m_Data.gameMode = m_SaveObject.host.gameMode;
                m_Data.amountPlayers = m_SaveObject.host.amountPlayers;
                m_Data.firstDrawCards = m_SaveObject.host.firstDrawCards;
                m_Data.playerScore = m_SaveObject.host.playerScore;
                m_Data.botScore = m_SaveObject.host.botScore;
                m_Data.maxScore = m_SaveObject.host.maxScore;
                m_Data.nextPlayer = m_SaveObject.host.nextPlayer;
                m_Data.isPlayedGame = m_SaveObject.host.isPlayedGame;
                m_Data.gameState = m_SaveObject.host.gameState;
                CGameSetting.GAME_HOST_DATA = new CHostData(m_Data);

                // Makes OnStartGame deal and pick a starter, because the saved hands are not
                // loaded on this path.
                CGameSetting.GAME_LOAD_MODE = ELoadMode.SIMPLE_INIT;
                OnLoadInitGame();

                CGameSetting.SaveInterruptGame(this.mode);
                return;
            } else {
                // Two separate CHostData instances are built from the saved host data, one for
                // m_Data and one for the global setting.
                m_Data = new CHostData(m_SaveObject.host);
                CGameSetting.GAME_HOST_DATA = new CHostData(m_SaveObject.host);
            }
        }

        // The saved "desk" list is the deck's remaining dominoes; the deck is re-initialised
        // before it is loaded.
        if(m_SaveObject.desk != null) {
            m_Deck.InitDeck();
            m_Deck.LoadFromObject(m_SaveObject.desk);
        }

        if(m_SaveObject.board != null) {
            m_Board.InitBoard();
            // The board's deck reference is set again after InitBoard and before the board's
            // dominoes are restored.
            m_Board.deck = m_Deck;
            m_Board.LoadFromObject(m_SaveObject.board);
        }

        //PLAYERS
        m_Players = new CPlayer[amountPlayers];

        // The seat layout matches OnLoadInitGame, so each saved hand list returns to the same
        // panel it was saved from.
        if(amountPlayers == 2) {
            m_Players[0] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PlayerPanel").GetComponent<CPlayer>();
            m_Players[0].gameObject.SetActive(true);
            m_Players[0].team = CPlayerData.ETeam.PLAYER;
            m_Players[0].LoadAdditionObject(this.gameObject, "PlayerDisplayRoot");

            m_Players[1] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (2)").GetComponent<CPlayer>();
            m_Players[1].gameObject.SetActive(true);
            m_Players[1].team = CPlayerData.ETeam.BOT;
            m_Players[1].LoadAdditionObject(this.gameObject, "Bot_1DisplayRoot");

            CPlayer bot_2 = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (1)").GetComponent<CPlayer>();
            bot_2.gameObject.SetActive(false);
            CPlayer bot_3 = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (3)").GetComponent<CPlayer>();
            bot_3.gameObject.SetActive(false);

        } else if(amountPlayers == 4) {
            m_Players[0] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "PlayerPanel").GetComponent<CPlayer>();
            m_Players[0].gameObject.SetActive(true);
            m_Players[0].team = CPlayerData.ETeam.PLAYER;
            m_Players[0].LoadAdditionObject(this.gameObject, "PlayerDisplayRoot");

            m_Players[1] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (1)").GetComponent<CPlayer>();
            m_Players[1].gameObject.SetActive(true);
            m_Players[1].team = CPlayerData.ETeam.BOT;
            m_Players[1].LoadAdditionObject(this.gameObject, "Bot_2DisplayRoot");

            m_Players[2] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (2)").GetComponent<CPlayer>();
            m_Players[2].gameObject.SetActive(true);
            m_Players[2].team = CPlayerData.ETeam.PLAYER;
            m_Players[2].LoadAdditionObject(this.gameObject, "Bot_1DisplayRoot");

            m_Players[3] = MyClasses.MyUtilities.FindObjectInAllLayers(gameObject, "BotPanel (3)").GetComponent<CPlayer>();
            m_Players[3].gameObject.SetActive(true);
            m_Players[3].team = CPlayerData.ETeam.BOT;
            m_Players[3].LoadAdditionObject(this.gameObject, "Bot_3DisplayRoot");
        }

        CPlayer player = null;
        // Unlike the fresh deal, no starting hand size is passed; the hands come from the saved
        // lists below.
        for(int i = 0; i < m_Players.Length; i++) {
            player = m_Players[i];
            player.host = this;
            player.deck = m_Deck;
            player.board = m_Board;
            player.mode = this.mode;
            player.InitPlayer();
        }

        //Load dominoes
        if(m_SaveObject.player != null)
            m_Players[0].LoadFromObject(m_SaveObject.player);

        // Null entries are skipped; two-player saves store null for bot_2 and bot_3, so seats 2
        // and 3 are never indexed.
        if(m_SaveObject.bot_1 != null)
            m_Players[1].LoadFromObject(m_SaveObject.bot_1);

        if(m_SaveObject.bot_2 != null)
            m_Players[2].LoadFromObject(m_SaveObject.bot_2);

        if(m_SaveObject.bot_3 != null)
            m_Players[3].LoadFromObject(m_SaveObject.bot_3);


        //Load ui
        OnLoadPlayerDisplay();
        OnLoadGameDisplay();
    }
    public void LoadFromString(string value) {
        // Parses the text with TinyJSON and maps it to CSaveHostData before restoring.
        LoadFromObject(TinyJSON.JSON.Load(value).Make<CSaveHostData>());
    }

    //[SAVE]//
    public object SaveToObject() {
        m_SaveObject = new CSaveHostData();

        // Stores m_Data itself, not a new instance, so the snapshot holds the live host data.
        m_SaveObject.host = m_Data;
        m_SaveObject.desk = m_Deck.SaveToObject() as List<CDominoData>;
        m_SaveObject.board = m_Board.SaveToObject() as CBoardData;
        m_SaveObject.player = m_Players[0].SaveToObject() as List<CDominoData>;
        m_SaveObject.bot_1 = m_Players[1].SaveToObject() as List<CDominoData>;

        // Two-player saves set the two extra hands to null, which LoadFromObject treats as absent.
        if(amountPlayers == 4) {
            m_SaveObject.bot_2 = m_Players[2].SaveToObject() as List<CDominoData>;
            m_SaveObject.bot_3 = m_Players[3].SaveToObject() as List<CDominoData>;
        } else {
            m_SaveObject.bot_2 = null;
            m_SaveObject.bot_3 = null;
        }
        return m_SaveObject;
    }
    public string SaveToString() {
        // Produces the string OnSaveGame stores and LoadFromString reads back.
        return TinyJSON.JSON.Dump(SaveToObject());
    }
    #endregion
}
