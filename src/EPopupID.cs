namespace MyClasses.UI
{
    /// <summary>
    /// The game's popups; each names its class and its view under Popups/.
    /// </summary>
    public enum EPopupID
    {
        DialogConfirmPopup,
        MatchSettingsPopup,
        MatchStartContinuePopup,
        RulesPopup,
        SettingsPopup,
        StatisticPopup,
        WinGamePopup,
        LoseGamePopup,
        MatchResultPopup,
        RatingPopup
    }
}
