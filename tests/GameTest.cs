// Starts each test as the start does, from empty prefs and with the ad stand-in unswitched: Home is
// loaded through the example's own scenes, and the test drives it with the start's own commands.
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;
using CharacterController = BrinoTra.CharacterController;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    // What the scripts logged and the stand-ins printed.
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(output);
        PlayerPrefs.Open(null);
        AdRequest.noFill = false;
        RewardBasedVideoAd.earnReward = false;
        NextStart();
    }

    // A new run of the game, which keeps the prefs.
    protected static void NextStart()
    {
        Engine.Reset();
        Program.Begin("levels");
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command);
    }

    protected static GameObject Find(string name) { return Engine.Find(name); }

    protected static CharacterController Hero() { return Engine.Active.Select(o => o.GetComponent<CharacterController>()).First(c => c); }

    protected static Vector3Int HeroCell()
    {
        Vector3 p = Hero().transform.position;
        return new Vector3Int((int)Math.Floor(p.x), (int)Math.Floor(p.y), 0);
    }

    protected int Count(string line) { return output.ToString().Split('\n').Count(l => l.TrimEnd() == line); }
}
