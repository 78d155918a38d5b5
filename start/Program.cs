using System;

/// <summary>
/// The console host: boots the game, then reads one command a line from standard input (click,
/// tap, drag, pinch, down/move/up, key, wait, scene, tree, quit) and prints what the game does.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var host = new GameHost();
        host.Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!host.Execute(line))
                break;
        }
        return 0;
    }
}
