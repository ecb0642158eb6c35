/*
 * Plays matches end to end through the Game harness, feeding the host text lines such as wait,
 * click, drag and show and checking the table, board, hands and printed screen. Each test seeds
 * the random generator so the deal repeats, picks a mode on the menu, runs any setting lines and
 * confirms with OKButton. The using block disposes the Game, which resets the engine and deletes
 * its data folder, so every test starts without a save; the seeds named in comments hold only for
 * the deals they produce.
 */
using System.Linq;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Three seconds of game time pass before the mode button is clicked; setting lines run between
    /// that choice and OKButton, and with none given, Run only checks that no engine error was
    /// logged.
    /// </summary>
    static Game Start(int seed, string modeButton, params string[] settings)
    {
        var game = new Game(seed);
        game.Run("wait 3", "click " + modeButton);
        game.Run(settings);
        game.Run("click OKButton");
        return game;
    }

    [Theory]
    [InlineData("DominoesAllFivesButton", typeof(CHostAllFives), 2, 7)]
    [InlineData("DominoesAllFivesButton", typeof(CHostAllFives), 4, 5)]
    [InlineData("DominoesDrawButton", typeof(CHostDrawDominoes), 2, 7)]
    [InlineData("DominoesDrawButton", typeof(CHostDrawDominoes), 4, 5)]
    [InlineData("DominoesBlockButton", typeof(CHostBlock), 2, 7)]
    [InlineData("DominoesBlockButton", typeof(CHostBlock), 4, 5)]
    public void EachModeDealsAndGivesTheFirstTurnToTheHighestTile(string modeButton, System.Type host, int players, int tiles)
    {
        // The two-player case passes wait 0 as a setting line that changes nothing, so both player
        // counts go through the same Start call.
        using (var game = Start(2, modeButton, players == 4 ? "click Player4Button" : "wait 0"))
        {
            var table = game.Table;
            Assert.IsType(host, table);
            Assert.Equal(players, table.players.Length);
            Assert.All(table.players, p => Assert.Equal(tiles, p.onHand.Count));
            // The set has 28 tiles, so 2 players with 7 each leave 14 in the boneyard and 4
            // players with 5 each leave 8.
            Assert.Equal(28 - players * tiles, UnityEngine.Object.FindObjectOfType<CDeck>().Count);
            // The highest rank held by anyone must be in the hand of the player whose turn it is,
            // which is how the test sees that the first turn went to that holder.
            int best = table.players.Select(p => p.onHand.Max(t => t.value.Rank())).Max();
            Assert.Equal(best, table.GetPlayerCurrentTurn().onHand.Max(t => t.value.Rank()));
            if (players == 4)
            {
                // Seat 2 joins the person's team and seat 3 the bot's.
                Assert.Equal(CPlayerData.ETeam.PLAYER, table.players[2].data.team);
                Assert.Equal(CPlayerData.ETeam.BOT, table.players[3].data.team);
            }
        }
    }

    [Fact]
    public void AClickedTileIsLaidOnTheClickedEndAndTheBotAnswers()
    {
        // Seed 3: the bot opens with 6-6 and the person holds 2-4 and 5-6.
        using (var game = Start(3, "DominoesAllFivesButton"))
        {
            game.Run("wait 10");
            Assert.Equal(new[] { "Domino-6_6" }, game.Board.playingDominoes.Select(d => d.name));
            Assert.Contains("YOUR TURN", game.Run("show"));

            // 2-4 has no 6, so clicking it and then 6-6 lays nothing and the hand stays at seven.
            game.Run("click Domino-2_4", "click Domino-6_6");
            Assert.Single(game.Board.playingDominoes);
            Assert.Equal(7, game.Me.onHand.Count);

            game.Run("click Domino-5_6", "click Domino-6_6");
            var laid = game.Board.playingDominoes[1];
            Assert.Equal("Domino-5_6", laid.name);
            Assert.Equal(game.Board.playingDominoes[0], laid.anchor);
            Assert.Equal(6, game.Me.onHand.Count);

            // After five seconds the bot has laid one more tile: its seven went to five over its
            // two plays, and the turn is back with the person.
            game.Run("wait 5");
            Assert.Equal(3, game.Board.playingDominoes.Count);
            Assert.Equal(5, game.Table.players[1].onHand.Count);
            Assert.True(game.Me.IsPlaying());
        }
    }

    [Fact]
    public void ADraggedTileIsLaidOnTheEndItIsDroppedOn()
    {
        using (var game = Start(3, "DominoesAllFivesButton"))
        {
            game.Run("wait 10", "drag Domino-5_6 Domino-6_6");
            Assert.Equal("Domino-5_6", game.Board.playingDominoes[1].name);
            Assert.DoesNotContain(game.Me.onHand, t => t.name == "Domino-5_6");
            Assert.Null(UnityEngine.Object.FindObjectOfType<CUIGroupDomino>().activeObject);
        }
    }

    [Fact]
    public void WhoCannotPlayDrawsFromTheBoneyardByClickingFaceDownTiles()
    {
        using (var game = Start(5, "DominoesDrawButton"))
        {
            // Plays on until the person is on turn with no tile that fits, so the boneyard is open
            // to them.
            game.PlayUntil(() => game.Table.isGamePlaying && game.Me.IsPlaying() && !game.Me.CheckCanPlay());
            var deck = UnityEngine.Object.FindObjectOfType<CDeck>();
            int hand = game.Me.onHand.Count, boneyard = deck.Count;
            Assert.Contains("DominoOnDeck", game.Run("show"));

            game.Run("click DominoOnDeck");
            Assert.Equal(hand + 1, game.Me.onHand.Count);
            Assert.Equal(boneyard - 1, deck.Count);

            // Opened again while that pick still locks it, the boneyard takes a click once unlocked.
            int picks = 0;
            deck.CloseDeck();
            deck.OpenDeck(() => picks++);
            // picks stays at 1 only if the reopened deck took this single click and called the new
            // callback once.
            game.Run("wait 0.3", "click DominoOnDeck");
            Assert.Equal(1, picks);
        }
    }

    [Fact]
    public void InBlockWhoCannotPlayPasses()
    {
        using (var game = Start(3, "DominoesBlockButton"))
        {
            // Block mode has no boneyard, so a person with no fitting tile passes; PlayUntil runs
            // until that flag is set.
            game.PlayUntil(() => game.Me.isPassThisTurn);
            int hand = game.Me.onHand.Count;
            Assert.Contains("PASS", game.Run("show"));
            Assert.Null(Host.Find("DominoOnDeck"));

            // After a second the turn has moved on and the pass drew nothing.
            game.Run("wait 1");
            Assert.False(game.Me.IsPlaying());
            Assert.Equal(hand, game.Me.onHand.Count);
        }
    }

    [Fact]
    public void AllFivesScoresOpenEndsThatMakeAMultipleOfFive()
    {
        // Seed 22: the person opens with 5-5, the spinner, whose ends total 10.
        using (var game = Start(22, "DominoesAllFivesButton"))
        {
            game.Run("wait 5");
            var spinner = Assert.IsType<CDoubleDomino>(game.Board.playingDominoes.Single());
            Assert.Equal("Domino-5_5", spinner.name);
            Assert.Equal(10, game.Table.playerScore);
            Assert.Equal(0, game.Table.botScore);
            Assert.Contains("PlayerScoreText: \"10\"", game.Run("show"));
        }
    }

    [Fact]
    public void TheSpinnerTakesTilesOnItsSidesOnceBothEndsAreTaken()
    {
        using (var game = Start(10, "DominoesAllFivesButton"))
        {
            game.Run("wait 5");
            var spinner = Assert.IsType<CDoubleDomino>(game.Board.playingDominoes[0]);
            // The spinner takes a side tile only after its up and down ends are filled, so
            // reaching a left connection proves both were taken.
            game.PlayUntil(() => spinner.leftConnect != null);
            Assert.NotNull(spinner.upConnect);
            Assert.NotNull(spinner.downConnect);
            Assert.Equal(spinner, spinner.leftConnect.anchor);
            // Only one side is taken, so the right side is still open and the spinner still
            // accepts a tile of its own value.
            Assert.Null(spinner.rightConnect);
            Assert.True(spinner.IsCanConnect(spinner.value));
        }
    }

    [Fact]
    public void ASelectedTileShowsThePointsItWouldMake()
    {
        // Seed 3: on 6-6, whose ends count 12, a 5-6 would leave 12 + 5.
        using (var game = Start(3, "DominoesAllFivesButton"))
        {
            game.Run("wait 10", "click Domino-5_6");
            Assert.Contains("PointsDisplayPrefab: \"17\"", game.Run("show"));
        }
    }

    [Fact]
    public void AtTheEndOfAHandTheHandsShowThenContinueDealsAgainWithTheScoresKept()
    {
        using (var game = Start(30, "DominoesDrawButton"))
        {
            game.PlayUntil(() => game.Popup is MatchResultPopup);
            var screen = game.Run("show");
            Assert.Contains("MatchResultText: \"END OF HAND\"", screen);
            Assert.Contains("FinalScoreText: \"FINAL SCORE: 5\"", screen);
            Assert.Contains("PlayerTotalText: \"7\"", screen);

            // Continue closes the popup and deals a new hand of seven each on an empty board,
            // keeping the person's 7 points.
            game.Run("click ContinueButton");
            Assert.Null(game.Popup);
            Assert.Equal(7, game.Table.playerScore);
            Assert.All(game.Table.players, p => Assert.Equal(7, p.onHand.Count));
            Assert.Empty(game.Board.playingDominoes);

            game.PlayUntil(() => game.Popup is MatchResultPopup);
            game.Run("click BackButton");
            Assert.IsType<MainMenuScene>(game.Scene);
        }
    }

    [Fact]
    public void AtTheEndOfAMatchTheResultSceneOffersAnotherMatchTheMenuAndSettings()
    {
        using (var game = Start(2, "DominoesAllFivesButton", "click Player4Button"))
        {
            // With continueHands each hand result is passed by clicking Continue, so play runs
            // through every hand until the match result scene.
            game.PlayUntil(() => game.Scene is MatchResultScene, continueHands: true);
            Assert.IsType<WinGamePopup>(game.Popup);
            Assert.Contains("SFX: Sounds/sfx_win", game.Output);
            Assert.Contains("MatchResultText: \"YOU WIN\"", game.Run("show"));

            game.Run("click SettingButton");
            Assert.IsType<SettingsPopup>(game.Popup);
            // Back closes the settings popup; Continue then starts a new match in the same mode
            // with scores at zero and four players kept.
            game.Run("click BackButton", "click ContinueButton");
            Assert.IsType<GameAllFivesScene>(game.Scene);
            Assert.Equal(0, game.Table.playerScore);
            Assert.Equal(4, game.Table.players.Length);

        }
    }

    [Fact]
    public void ALostMatchPlaysItsSoundAndBackGoesToTheMenu()
    {
        using (var game = Start(3, "DominoesAllFivesButton"))
        {
            game.PlayUntil(() => game.Scene is MatchResultScene, continueHands: true);
            Assert.IsType<LoseGamePopup>(game.Popup);
            Assert.Contains("SFX: Sounds/sfx_lose", game.Output);

            game.Run("click BackButton");
            Assert.IsType<MainMenuScene>(game.Scene);
            // Going back after a lost match leaves no saved All Fives game to resume.
            Assert.False(CGameSetting.HasSaveGame(EGameMode.ALL_FIVES));
        }
    }
}
