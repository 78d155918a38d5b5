/*
 * Boots a full game in its own data folder, set through GAME_DATA_DIR, and collects every engine
 * print in Output for Printed to check. Run passes host commands on in order. Dispose resets the
 * engine, sends prints to the console again and clears test purchases, but leaves DataDir on disk
 * so a later session can reopen it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CocoPlay;
using Game;
using TabTale;
using UnityEngine;

/// <summary>Boots the game the way the start does, in a fresh data folder, and keeps what it prints.</summary>
public sealed class GameSession : IDisposable
{
    public readonly List<string> Output = new List<string>();
    public readonly GameHost Host = new GameHost();
    public readonly string DataDir;

    public GameSession(string dataDir = null, Action<GameRecordStateModel> seed = null)
    {
        // A fresh GUID per session keeps sessions from reading each other's saved data unless a
        // folder is passed in.
        DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        StoreService.ClearPurchasesForTest();
        Engine.Output = Output.Add;
        if (seed != null)
            seed(new GameRecordStateModel());
        // The collection data is made once a run, from that run's record.
        typeof(GameCollectionData).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        // Boots last, once the folder, purchases, output and collection data are in place.
        Host.Boot();
    }

    public GameGlobalData GlobalData => CocoRoot.GetInstance<GameGlobalData>();
    public GameRecordStateModel Record => CocoRoot.GetInstance<GameRecordStateModel>();

    public void Run(params string[] commands)
    {
        foreach (var command in commands)
            Host.Execute(command);
    }

    public GameObject Find(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    public T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public bool Printed(string line) => Output.Contains(line);

    public void Dispose()
    {
        Engine.Reset();
        Engine.Output = Console.WriteLine;
        StoreService.ClearPurchasesForTest();
    }
}
