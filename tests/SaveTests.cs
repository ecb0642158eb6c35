/*
 * Checks that a match in progress is saved and restored exactly: through the back key, through a
 * restart, and from a save of a finished hand. State flattens board, hands, boneyard, scores and
 * turn into one string. A test records that string before leaving and compares it after loading.
 * PlayAWhile sets up an All Fives match far enough in that tiles lie on the board and the local
 * player is to move. One test also round-trips the deck and board through TinyJSON directly.
 */
using System.Globalization;
using System.Linq;
using MyClasses.UI;
using Xunit;

public class SaveTests
{
    /// <summary>What a restored match must give back: board, hands, boneyard, scores and turn.</summary>
    static string State(Game game)
    {
        var table = game.Table;
        // Each board tile contributes its name, anchor and local position, so a tile restored at
        // the right anchor but the wrong spot still fails the comparison.
        return string.Join(" | ",
            string.Join(",", game.Board.playingDominoes.Select(d => d.name + "@" + d.value.anchorName + d.transform.localPosition)),
            string.Join(";", table.players.Select(p => string.Join(",", p.onHand.Select(t => t.name)))),
            string.Join(",", UnityEngine.Object.FindObjectOfType<CDeck>().dominoes.Select(d => d.GetName())),
            table.playerScore + "-" + table.botScore, table.GetTurn());
    }

    static Game PlayAWhile()
    {
        var game = new Game(4);
        game.Run("wait 3", "click DominoesAllFivesButton", "click OKButton");
        // Five tiles on the board plus the local player's turn makes the save hold a mid-match
        // position with a move pending.
        game.PlayUntil(() => game.Board.playingDominoes.Count >= 5 && game.Me.IsPlaying());
        return game;
    }

    [Fact]
    public void AMatchLeftWithTheBackKeyContinuesFromItsSave()
    {
        using (var game = PlayAWhile())
        {
            var before = State(game);
            var json = CGameSetting.LoadSaveGame(EGameMode.ALL_FIVES);
            // The raw JSON must carry no sprite key, and must still load as host data below.
            Assert.DoesNotContain("sprite\"", json);
            Assert.IsType<CSaveHostData>(TinyJSON.JSON.Load(json).Make<CSaveHostData>());

            // Back leaves the match; choosing All Fives again offers to continue, and backing out
            // of that popup leaves the menu free.
            game.Run("back", "click DominoesAllFivesButton");
            Assert.IsType<MainMenuScene>(game.Scene);
            Assert.IsType<MatchStartContinuePopup>(game.Popup);
            game.Run("click BackButton");
            Assert.Null(game.Popup);

            game.Run("click DominoesAllFivesButton", "click StartNewButton");
            Assert.IsType<MatchSettingsPopup>(game.Popup);
            // Backing out of the match settings returns to the continue popup, whose Continue
            // button resumes the saved match.
            game.Run("click BackButton", "click ContinueButton");
            Assert.IsType<GameAllFivesScene>(game.Scene);
            Assert.Equal(before, State(game));

            var deck = UnityEngine.Object.FindObjectOfType<CDeck>();
            var boneyard = TinyJSON.JSON.Dump(deck.SaveToObject());
            var board = TinyJSON.JSON.Dump(game.Board.SaveToObject());
            // The board is cleared first, so the state compared afterwards comes from the two JSON
            // strings and not from tiles left in place.
            game.Board.ClearBoard();
            deck.LoadFromString(boneyard);
            game.Board.LoadFromString(board);
            Assert.Equal(before, State(game));

            // Playing on shows the restored match still runs, not only that it looks the same.
            game.PlayUntil(() => game.Board.playingDominoes.Count >= 7);
        }
    }

    [Fact]
    public void AMatchRunningWhenTheGameEndedResumesAtOnceOnTheNextStart()
    {
        // A decimal comma in the device's language must not split the saved positions.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The finally block restores the culture even when an assertion throws, so later tests
        // keep the original one.
        try
        {
            using (var game = PlayAWhile())
            {
                var before = State(game);
                // Restarting straight from the running match must skip the menu and go directly
                // back into the All Fives scene.
                game.Restart();
                game.Run("wait 3");
                Assert.IsType<GameAllFivesScene>(game.Scene);
                Assert.Equal(before, State(game));
            }
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void ASaveOfAnEndedHandStartsANewHandWithTheScoresKept()
    {
        using (var game = new Game(30))
        {
            game.Run("wait 3", "click DominoesDrawButton", "click OKButton");
            game.PlayUntil(() => game.Popup is MatchResultPopup);
            // The save written when the result popup shows must carry gameState 5; loading it
            // below must start a new hand.
            Assert.Contains("\"gameState\":5", CGameSetting.LoadSaveGame(EGameMode.DRAW));

            game.Restart();
            game.Run("wait 3");
            Assert.IsType<GameDrawScene>(game.Scene);
            // The score of 7 survives, while the board is empty, each player holds a fresh 7 tiles
            // and 14 remain in the boneyard.
            Assert.Equal(7, game.Table.playerScore);
            Assert.Empty(game.Board.playingDominoes);
            Assert.All(game.Table.players, p => Assert.Equal(7, p.onHand.Count));
            Assert.Equal(14, UnityEngine.Object.FindObjectOfType<CDeck>().Count);

            // A load that finds no save for its mode deals afresh.
            game.Run("back");
            // With the save deleted but the load mode still asking for data, showing the scene
            // directly must fall back to dealing.
            CGameSetting.DeleteSaveGame(EGameMode.DRAW);
            CGameSetting.GAME_LOAD_MODE = ELoadMode.LOAD_FROM_DATA;
            MyUGUIManager.Instance.ShowScene(ESceneID.GameDrawScene);
            game.Run("wait 1");
            Assert.All(game.Table.players, p => Assert.Equal(7, p.onHand.Count));
        }
    }

    [Fact]
    public void LeavingWhileADroppedTileStillMovesLetsTheBotsOfTheNextMatchPlay()
    {
        using (var game = new Game(1))
        {
            game.Run("wait 3", "click DominoesDrawButton", "click OKButton");
            // The board must already hold a tile and the local player must be able to play, so the
            // dragged tile has a place to go.
            game.PlayUntil(() => game.Me.IsPlaying() && game.Me.CheckCanPlay() && game.Board.playingDominoes.Count > 0);
            var tile = game.Me.onHand.First(t => t.isFocus && game.Board.IsOnHandCanPlay(t));
            // Leaving right after the drag ends the match while the tile is still moving, and a
            // fresh Draw match starts at once.
            game.Run("drag " + tile.name, "back", "click DominoesDrawButton", "click StartNewButton", "click OKButton");
            Assert.False(game.Me.IsPlaying());

            // After the wait the bots must have placed exactly one tile and handed the turn back,
            // so the leftover move did not block them.
            game.Run("wait 12");
            Assert.Single(game.Board.playingDominoes);
            Assert.True(game.Me.IsPlaying());
        }
    }
}
