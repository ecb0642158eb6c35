/*
 * Checks the main menu's rating prompt and its back-key quit dialog by driving the game through
 * scripted commands. PlayARound is the shared step. It starts a Draw match, dismisses whichever
 * start popup appears, plays until the result and returns to the menu. Each test can then count
 * finished rounds and see whether the rating popup follows. The rating test restarts mid-way, so
 * its checks after Restart depend on state that lasts past a restart.
 */
using Xunit;

public class MenuTests
{
    /// <summary>Plays one more round of Draw and goes back to the main menu from its result.</summary>
    static void PlayARound(Game game)
    {
        game.Run("click DominoesDrawButton");
        // When a Draw match is already saved, starting one shows the continue popup; otherwise OK
        // dismisses the popup of a fresh match.
        game.Run(game.Popup is MatchStartContinuePopup ? "click ContinueButton" : "click OKButton");
        game.PlayUntil(() => game.Popup is MatchResultPopup);
        game.Run("click BackButton");
        // The rating check runs only once the menu is back, so each round must end here.
        Assert.IsType<MainMenuScene>(game.Scene);
    }

    [Fact]
    public void TheMenuAsksForARatingAfterMoreRoundsUntilRatedAndPuttingItOffWaitsForTheNext()
    {
        using (var game = new Game(30))
        {
            game.Run("wait 3");
            Assert.Null(game.Popup);

            PlayARound(game);
            Assert.IsType<RatingPopup>(game.Popup);
            // The back key only puts the request off: after a restart the menu stays quiet until
            // one more round is played.
            game.Run("back");
            Assert.Null(game.Popup);
            game.Restart();
            game.Run("wait 3");
            Assert.Null(game.Popup);

            PlayARound(game);
            Assert.IsType<RatingPopup>(game.Popup);
            // Rating now opens the store page, and the last round below checks that no further
            // request follows.
            Assert.Contains("OpenURL: market://details?id=com.example.dominoes", game.Run("click RateItNowButton"));
            Assert.Null(game.Popup);
            PlayARound(game);
            Assert.Null(game.Popup);
        }
    }

    [Fact]
    public void NoThanksEndsTheAskingAndRemindMeLaterPutsItOff()
    {
        using (var game = new Game(30))
        {
            game.Run("wait 3");
            PlayARound(game);
            // Remind-me-later closes the popup and asks again after the next round; No-thanks
            // stops the asking for good.
            game.Run("click RemindMeLaterButton");
            Assert.Null(game.Popup);
            PlayARound(game);
            game.Run("click NoThanksButton");
            PlayARound(game);
            Assert.Null(game.Popup);
        }
    }

    [Fact]
    public void TheBackKeyOnTheMenuAsksBeforeQuitting()
    {
        using (var game = new Game())
        {
            game.Run("wait 3", "back");
            Assert.Contains("Title: \"GAME END ?\"", game.Run("show"));
            // The left button cancels quitting; the right one confirms it.
            game.Run("click ButtonLeft");
            Assert.Null(game.Popup);
            Assert.False(game.Host.IsQuitting);

            game.Run("back", "click ButtonRight");
            Assert.True(game.Host.IsQuitting);
            // Quitting from the menu leaves no interrupted game mode recorded.
            Assert.Equal(EGameMode.NONE, CGameSetting.GetInterruptGame());
        }
    }
}
