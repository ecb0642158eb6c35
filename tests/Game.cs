using System;
using System.IO;
using System.Linq;
using MyClasses.UI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game started as the host starts it, in a data folder of its own, with its prints caught.
/// </summary>
public sealed class Game : IDisposable
{
    readonly TextWriter m_Console = Console.Out;
    readonly StringWriter m_Output = new StringWriter();
    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "dominoes-tests", Guid.NewGuid().ToString("N"));
    public Host Host { get; private set; }

    public Game(int seed = 1)
    {
        Environment.SetEnvironmentVariable(Application.DataFolderVariable, DataFolder);
        Console.SetOut(m_Output);
        UnityEngine.Random.InitState(seed);
        Restart();
    }

    /// <summary>A new start of the program on the same saved data.</summary>
    public void Restart()
    {
        typeof(CGameSetting).TypeInitializer.Invoke(null, null);
        Host = Host.Start();
    }

    /// <summary>Runs the lines and returns what they printed.</summary>
    public string Run(params string[] lines)
    {
        int start = m_Output.GetStringBuilder().Length;
        foreach (var line in lines) { Host.Run(line); }
        Assert.Empty(Engine.Errors);
        return m_Output.ToString().Substring(start);
    }

    /// <summary>All that the game printed so far.</summary>
    public string Output { get { return m_Output.ToString(); } }

    public MyUGUIScene Scene { get { return MyUGUIManager.Instance.CurrentScene; } }
    public MyUGUIPopup Popup { get { return MyUGUIManager.Instance.Popups.LastOrDefault(); } }
    public CHost Table { get { return UnityEngine.Object.FindObjectOfType<CHost>(); } }
    public CBoard Board { get { return UnityEngine.Object.FindObjectOfType<CBoard>(); } }
    public CPlayer Me { get { return Table.players[0]; } }

    /// <summary>
    /// Plays the person's turn as a person would through the host: a bright tile that fits and then
    /// the end it fits, or a face-down tile from the boneyard; else lets time pass.
    /// </summary>
    public void Step()
    {
        var table = Table;
        if (table == null || !table.isGamePlaying || !Me.IsPlaying()) { Run("wait 0.5"); return; }
        var tile = Me.onHand.FirstOrDefault(t => t.isFocus && Board.IsOnHandCanPlay(t));
        if (tile == null)
        {
            Run(Host.Find("DominoOnDeck") != null ? "click DominoOnDeck" : "wait 0.1", "wait 0.4");
            return;
        }
        var end = Board.GetAvailableDomino(tile.value).FirstOrDefault();
        Run("click " + tile.name, "click " + (end == null ? "Board" : end.name), "wait 0.5");
    }

    /// <summary>Plays on until done holds; with continueHands, each hand's result is passed by Continue.</summary>
    public void PlayUntil(Func<bool> done, bool continueHands = false)
    {
        for (int i = 0; i < 5000 && !done(); i++)
        {
            if (continueHands && Popup is MatchResultPopup) { Run("click ContinueButton"); }
            else { Step(); }
        }
        Assert.True(done());
    }

    public void Dispose()
    {
        Console.SetOut(m_Console);
        Engine.Reset();
        if (Directory.Exists(DataFolder)) { Directory.Delete(DataFolder, true); }
    }
}
