using System;

/// <summary>
/// Starts the game with the host's part played here: one typed command a line from standard input,
/// until the input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var host = new Host(Console.Out);
        Console.WriteLine("Zombie survival, played by typed commands. " + Host.Help);
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            host.Run(line);
        }
    }
}
