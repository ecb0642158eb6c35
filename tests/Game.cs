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

    public MyUGUIScene Scene { get { return MyUGUIManager.Instance.CurrentScene; } }
    public MyUGUIPopup Popup { get { return MyUGUIManager.Instance.Popups.LastOrDefault(); } }
    public CHost Table { get { return UnityEngine.Object.FindObjectOfType<CHost>(); } }

    public void Dispose()
    {
        Console.SetOut(m_Console);
        Engine.Reset();
        if (Directory.Exists(DataFolder)) { Directory.Delete(DataFolder, true); }
    }
}
