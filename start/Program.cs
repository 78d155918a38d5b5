using System;

/// <summary>The console host; the start of the game comes with the framework's main controller.</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Console.WriteLine("The game's start is not written yet.");
        return 0;
    }
}
