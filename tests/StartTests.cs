/*
 * Checks that a fresh start shows the loading scene, still shows it one second in, and reaches the
 * main menu with its game mode, rules and settings buttons by the third second.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartPassesThroughLoadingToTheMainMenu()
    {
        using (var game = new Game())
        {
            Assert.IsType<LoadingScene>(game.Scene);
            game.Run("wait 1");
            Assert.IsType<LoadingScene>(game.Scene);
            var screen = game.Run("wait 2", "show");
            Assert.IsType<MainMenuScene>(game.Scene);
            foreach (var button in new[] { "DominoesAllFivesButton", "DominoesDrawButton", "DominoesBlockButton", "RulesButton", "SettingButton" })
            {
                Assert.Contains(button, screen);
            }
        }
    }
}
