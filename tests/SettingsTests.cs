/*
 * Checks the settings popup: the style and background toggle groups, the sound switch, and the
 * buttons leading to statistics, rules and the consent page. Assertions read the text of the
 * "show" command, which lists elements with their image paths, toggle states and texts. Changes
 * are therefore checked as the player sees them. Some tests restart and repeat a check, so a
 * choice must be stored and not only applied to the current screen.
 */
using System.IO;
using MyClasses;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void StylesAndBackgroundsKeepOneChoiceApplyAtOnceAndOutlastARestart()
    {
        using (var game = new Game())
        {
            game.Run("wait 3", "click SettingButton", "click Container/StyleGroup/Style_3Button", "click Container/BackgroundGroup/Style_2Button");
            // Clicking the already chosen background again must leave it on, so each group keeps
            // exactly one choice.
            game.Run("click Container/BackgroundGroup/Style_2Button");
            var screen = game.Run("show");
            Assert.Contains("MainMenuScene [Images/Backgrounds/background_2]", screen);
            // Carriage returns are stripped so the multi-line match works with either line ending.
            Assert.Contains("StyleGroup\n      Style_1Button (off)\n      Style_2Button (off)\n      Style_3Button (on)", screen.Replace("\r", ""));
            Assert.Contains("BackgroundGroup\n      Style_1Button (off)\n      Style_2Button (on)\n      Style_3Button (off)", screen.Replace("\r", ""));

            game.Restart();
            game.Run("wait 3", "click SettingButton");
            // The third style button stores 2, so the stored style counts from zero.
            Assert.Equal(2, CGameSetting.DOMINO_STYLE_SELECTED);
            screen = game.Run("show");
            Assert.Contains("MainMenuScene [Images/Backgrounds/background_2]", screen);
            Assert.Contains("Style_3Button (on)", screen);
        }
    }

    [Fact]
    public void InAGameTheTilesBacksAndTableChangeAtOnce()
    {
        using (var game = new Game(3))
        {
            // The wait lets the match deal and play a little, so tiles are in hand and on the
            // board before the settings change.
            game.Run("wait 3", "click DominoesAllFivesButton", "click OKButton", "wait 10");
            game.Run("click SettingButton", "click Container/StyleGroup/Style_2Button", "click Container/BackgroundGroup/Style_3Button", "click BackButton");
            var screen = game.Run("show");
            Assert.Contains("PlayPanel [Images/Backgrounds/background_3]", screen);
            // Face images and tile backs must all switch to the second style, and no path of the
            // former artwork may remain.
            Assert.Contains("Domino-5_6\n          DragImage [Images/domino-style-2/domino_5x6]", screen.Replace("\r", ""));
            Assert.Contains("Domino-6_6\n        DragImage [Images/domino-style-2/domino_6x6]", screen.Replace("\r", ""));
            Assert.Contains("DragImage [Images/domino-style-2/domino_back]", screen);
            Assert.DoesNotContain("domino-612x612", screen);
        }
    }

    [Fact]
    public void SoundOffSilencesTheEffectsAndTheLoadingScreenAppliesIt()
    {
        using (var game = new Game())
        {
            game.Run("wait 3", "click SettingButton");
            // Each click reports the sound it plays, so a missing SFX line shows the effects are
            // off.
            Assert.Contains("SFX: Sounds/sfx_click", game.Run("click Container/StyleGroup/Style_2Button"));
            game.Run("click SoundOnOffButton");
            Assert.DoesNotContain("SFX", game.Run("click Container/StyleGroup/Style_1Button"));

            // The flag is forced on before restarting, so finding it off afterwards shows that
            // loading applied the stored setting.
            MySoundManager.Instance.IsEnableSFX = true;
            game.Restart();
            game.Run("wait 3");
            Assert.False(MySoundManager.Instance.IsEnableSFX);
            game.Run("click SettingButton");
            Assert.DoesNotContain("SFX", game.Run("click Container/StyleGroup/Style_2Button"));
            // Turning sound back on plays the click of that very button.
            Assert.Contains("SFX: Sounds/sfx_click", game.Run("click SoundOnOffButton"));
        }
    }

    [Fact]
    public void SettingsOpensStatisticsRulesAndTheConsentAddressAndBackOrCancelCloseIt()
    {
        using (var game = new Game())
        {
            game.Run("wait 3", "click SettingButton", "click StatisticsButton");
            Assert.IsType<StatisticPopup>(game.Popup);
            // The popup's Back button and the device back key both close a popup.
            game.Run("click BackButton", "click RulesButton");
            Assert.IsType<RulesPopup>(game.Popup);
            game.Run("back");
            Assert.Contains("OpenURL: https://privacy.example/consent-and-privacy", game.Run("click ConsentAndPrivacyButton"));
            // Cancel on the consent step closes it without leaving another popup open.
            game.Run("click CancelButton");
            Assert.Null(game.Popup);
            // The settings popup's own Back button closes it too.
            game.Run("click SettingButton", "click BackButton");
            Assert.Null(game.Popup);
        }
    }

    [Fact]
    public void StatisticsCountTheRoundsWinsAndHighestScoreAsTheHostsPlayThem()
    {
        using (var game = new Game(2))
        {
            game.Run("wait 3", "click DominoesAllFivesButton", "click Player4Button", "click OKButton");
            int hands = 0;
            // Hands are played until the match result scene appears, and each hand's result popup
            // is counted as one round played.
            while (!(game.Scene is MatchResultScene))
            {
                game.PlayUntil(() => game.Popup is MatchResultPopup || game.Scene is MatchResultScene);
                if (game.Popup is MatchResultPopup) { hands++; game.Run("click ContinueButton"); }
            }
            game.Run("click SettingButton", "click StatisticsButton");
            var screen = game.Run("show");
            // The All Fives text is matched exactly as displayed, with the counted rounds, one
            // win, no loss and a best score of 100.
            Assert.Contains("AllFivesText: \"ROUNDS PLAYED: " + hands + "\\nGAME WON: 01\\nGAME LOSE: 0\\nHIGHEST SCORE: 100\"", screen);
            // Draw was never played, so its counters must stay at zero, kept apart from those of
            // All Fives.
            Assert.Contains("DrawText: \"ROUNDS PLAYED: 0\\nGAME WON: 0\\nGAME LOSE: 0\\nHIGHEST SCORE: 0\"", screen);
        }
    }

    [Fact]
    public void RulesShowTheRulesText()
    {
        using (var game = new Game())
        {
            game.Run("wait 3", "click RulesButton");
            // The expected text comes from the rules file itself, with newlines escaped the way
            // the show output writes them.
            var rules = File.ReadAllText(Path.Combine(UnityEngine.Resources.Root, "Rules", "rules.txt"));
            Assert.StartsWith("DOMINOES", rules);
            Assert.Contains("RulesText: \"" + rules.Replace("\n", "\\n") + "\"", game.Run("show"));
        }
    }
}
