using System;

/// <summary>
/// Starts the game as Unity's player would and reads one command a line until the input ends or the
/// game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var host = Host.Start();
        string line;
        while (!host.IsQuitting && (line = Console.ReadLine()) != null)
        {
            host.Run(line);
        }
        if (host.IsQuitting) { Console.WriteLine("Application.Quit"); }
    }
}
