using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings and data shared by the screens: the match being set up, the chosen styles and sound,
/// the saved match of each mode, the statistics and the rating answer. What outlasts a restart is
/// kept in PlayerPrefs.
/// </summary>
public static class CGameSetting
{
    #region RUNTIME DATA
    /// <summary>
    /// The match that the next game scene plays; the host mirrors its scores here.
    /// </summary>
    public static CHostData GAME_HOST_DATA = new CHostData();
    public static ELoadMode GAME_LOAD_MODE = ELoadMode.SIMPLE_INIT;
    /// <summary>
    /// Hands values from one screen to the next, e.g. the match result to MatchResultScene.
    /// </summary>
    public static Dictionary<string, object> GAME_REMAIN_DATA = new Dictionary<string, object>();

    static Dictionary<string, List<object>> m_Caches = new Dictionary<string, List<object>>();
    #endregion

    #region STYLES
    static readonly string[] m_DominoesStylePaths = { "Images/domino-612x612", "Images/domino-style-2", "Images/domino-style-3" };
    static readonly string[] m_BackgroundStylePaths = { "Images/Backgrounds/background_1", "Images/Backgrounds/background_2", "Images/Backgrounds/background_3" };

    public static int DOMINO_STYLE_SELECTED
    {
        get { return PlayerPrefs.GetInt("DOMINO_STYLE_SELECTED", 0); }
        set { PlayerPrefs.SetInt("DOMINO_STYLE_SELECTED", value); }
    }

    public static int BACKGROUND_STYLE_SELECTED
    {
        get { return PlayerPrefs.GetInt("BACKGROUND_STYLE_SELECTED", 0); }
        set { PlayerPrefs.SetInt("BACKGROUND_STYLE_SELECTED", value); }
    }

    public static bool SETTING_SOUND_ON_OFF
    {
        get { return PlayerPrefs.GetInt("SETTING_SOUND_ON_OFF", 1) == 1; }
        set { PlayerPrefs.SetInt("SETTING_SOUND_ON_OFF", value ? 1 : 0); }
    }

    /// <summary>
    /// The folder of a style's tile faces and backs; an unknown style gives the nearest one.
    /// </summary>
    public static string GetDominoesStylePaths(int style)
    {
        return m_DominoesStylePaths[Math.Max(0, Math.Min(style, m_DominoesStylePaths.Length - 1))];
    }

    public static string GetBackgroundStylePaths(int style)
    {
        return m_BackgroundStylePaths[Math.Max(0, Math.Min(style, m_BackgroundStylePaths.Length - 1))];
    }

    /// <summary>
    /// A tile that can be played shows in full colour, any other is greyed.
    /// </summary>
    public static Color GetFocusColor(bool isFocus, int style)
    {
        return isFocus ? Color.white : new Color(0.6f, 0.6f, 0.6f, 1f);
    }

    public static Color GetHighlightColor(int style)
    {
        return new Color(1f, 0.85f, 0.2f, 1f);
    }

    public static Color GetHighlightOtherColor(int style)
    {
        return new Color(0.4f, 1f, 0.4f, 0.6f);
    }
    #endregion

    #region SAVE GAME
    public static void SaveGame(EGameMode mode, string json)
    {
        PlayerPrefs.SetString("SAVE_GAME_" + mode, json);
    }

    public static string LoadSaveGame(EGameMode mode)
    {
        return PlayerPrefs.GetString("SAVE_GAME_" + mode, string.Empty);
    }

    public static bool HasSaveGame(EGameMode mode)
    {
        return !string.IsNullOrEmpty(LoadSaveGame(mode));
    }

    public static void DeleteSaveGame(EGameMode mode)
    {
        PlayerPrefs.DeleteKey("SAVE_GAME_" + mode);
    }

    /// <summary>
    /// Marks a match of this mode as under way, so the menu offers to continue it.
    /// </summary>
    public static void SaveProcessingGame(EGameMode mode)
    {
        PlayerPrefs.SetInt("PROCESSING_GAME_" + mode, 1);
    }

    public static bool HasProcessingGame(EGameMode mode)
    {
        return PlayerPrefs.GetInt("PROCESSING_GAME_" + mode, 0) == 1;
    }

    public static void DeleteProcessingGame(EGameMode mode)
    {
        PlayerPrefs.DeleteKey("PROCESSING_GAME_" + mode);
    }

    /// <summary>
    /// The mode whose match was left running; NONE after a clean exit.
    /// </summary>
    public static void SaveInterruptGame(EGameMode mode)
    {
        PlayerPrefs.SetInt("INTERRUP_GAME", (int)mode);
    }

    public static EGameMode GetInterruptGame()
    {
        return (EGameMode)PlayerPrefs.GetInt("INTERRUP_GAME", (int)EGameMode.NONE);
    }
    #endregion

    #region STATISTICS
    public static void SaveStatisticPlayed(EGameMode mode) { Increase("STATISTIC_PLAYED_" + mode); }
    public static void SaveStatisticWin(EGameMode mode) { Increase("STATISTIC_WIN_" + mode); }
    public static void SaveStatisticLose(EGameMode mode) { Increase("STATISTIC_LOSE_" + mode); }

    /// <summary>
    /// Only a score above the kept one replaces it.
    /// </summary>
    public static void SaveStatisticHighestScore(EGameMode mode, int score)
    {
        if (score > GetStatisticHighestScore(mode))
        {
            PlayerPrefs.SetInt("STATISTIC_HIGHEST_SCORE_" + mode, score);
        }
    }

    public static int GetStatisticPlayed(EGameMode mode) { return PlayerPrefs.GetInt("STATISTIC_PLAYED_" + mode, 0); }
    public static int GetStatisticWin(EGameMode mode) { return PlayerPrefs.GetInt("STATISTIC_WIN_" + mode, 0); }
    public static int GetStatisticLose(EGameMode mode) { return PlayerPrefs.GetInt("STATISTIC_LOSE_" + mode, 0); }
    public static int GetStatisticHighestScore(EGameMode mode) { return PlayerPrefs.GetInt("STATISTIC_HIGHEST_SCORE_" + mode, 0); }

    static void Increase(string key)
    {
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key, 0) + 1);
    }
    #endregion

    #region RATING
    /// <summary>
    /// Remind me later: asks again once more rounds have been played than now.
    /// </summary>
    public static void PlayerHoldRating()
    {
        PlayerPrefs.SetInt("RATING_REMIND_PLAYED", GetStatisticPlayedAllModes());
    }

    /// <summary>
    /// Rated, or declined: the asking ends.
    /// </summary>
    public static void PlayerWasRating()
    {
        PlayerPrefs.SetInt("RATING_DONE", 1);
    }

    public static bool IsNeedRating()
    {
        return PlayerPrefs.GetInt("RATING_DONE", 0) == 0
            && GetStatisticPlayedAllModes() > PlayerPrefs.GetInt("RATING_REMIND_PLAYED", 0);
    }

    static int GetStatisticPlayedAllModes()
    {
        return GetStatisticPlayed(EGameMode.ALL_FIVES) + GetStatisticPlayed(EGameMode.DRAW) + GetStatisticPlayed(EGameMode.BLOCK);
    }
    #endregion

    #region CACHE
    /// <summary>
    /// Puts an object in the pool of that key; an object stands in the pool once.
    /// </summary>
    public static void SetCache(string key, object value)
    {
        List<object> pool;
        if (!m_Caches.TryGetValue(key, out pool))
        {
            pool = new List<object>();
            m_Caches[key] = pool;
        }
        if (value != null && !pool.Contains(value)) { pool.Add(value); }
    }

    /// <summary>
    /// Hands out an object of the pool and takes it from the pool; null when there is none. A
    /// destroyed object is dropped.
    /// </summary>
    public static object GetCache(string key)
    {
        List<object> pool;
        if (!m_Caches.TryGetValue(key, out pool)) { return null; }
        while (pool.Count > 0)
        {
            object value = pool[0];
            pool.RemoveAt(0);
            if (!(value is UnityEngine.Object) || (UnityEngine.Object)value != null) { return value; }
        }
        return null;
    }
    #endregion
}
