using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and PlayerPrefs are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game played through the example's scene, the stand-in's frames and its input.
public class GameTests
{
    /// <summary>
    /// Collects printed lines such as "RewardBasedVideoAd shown" and "Opening ..." for the tests to
    /// search.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with no saved count, no
    /// failing loads, an empty ad log and its own output.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        StandInAd.Reset();
        Console.SetOut(output);
    }

    /// <summary>
    /// A negative saved value, -1 by default, writes no key; with no levels given, the example's
    /// three are used.
    /// </summary>
    private static GameController Begin(int saved = -1, params Action<TaskRenderer>[] levels)
    {
        if (saved >= 0)
        {
            PlayerPrefs.SetInt("Zaeler", saved);
        }
        GameController gm = Program.BuildScene(levels.Length > 0 ? levels : Program.ExampleLevels);
        Program.Run("");
        return gm;
    }

    private static string Play(GameController gm, params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
        return Program.Status(gm);
    }

    /// <summary>
    /// Runs frames without changing Input, so whatever was last set stays held.
    /// </summary>
    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    private static int Logged(string entry)
    {
        return StandInAd.Log.Count(l => l == entry);
    }

    [Fact]
    public void NewPlayerStartsAtLevelOneAndAReturningOneResumes()
    {
        GameController gm = Begin();
        // A new player sees the swipe hint, and the path is only the start node 6.
        Assert.Equal("LEVEL 1 | path: 6 | shown: Swipe", Program.Status(gm));
        Assert.Equal(gm.backgroundColor, GameObject.FindWithTag("MainCamera").GetComponent<Camera>().backgroundColor);

        // A saved count of 2 shows as LEVEL 3, and a returning player gets no swipe hint.
        gm = Begin(2);
        Assert.Equal("LEVEL 3 | path: 6 | shown:", Program.Status(gm));
    }

    [Fact]
    public void SwipesDrawRetractAndAreBlocked()
    {
        GameController gm = Begin(1);
        // The circles have grown from their 0.01 start width to 1. Start node 6 is in row 2, so
        // its y is -2 * 2 = -4, and exit node 2 is at x 2 * 2 = 4.
        Assert.Equal(1f, gm.startCircle.GetComponent<CircleRenderer>().actualWidth);
        Assert.Equal(-4f, gm.startCircle.GetComponent<LineRenderer>().GetPosition(0).y);
        Assert.Equal(new Vector3(4, 0, 0), gm.getCurrentLvl().transform.Find("Exit").GetComponent<LineRenderer>().GetPosition(0));

        // A step right from 6 reaches 7, and left goes back onto 6, which retracts. The status
        // lists path ids in ascending order, not along the line.
        Assert.Equal("LEVEL 2 | path: 6 7 | shown:", Play(gm, "right"));
        Assert.Equal("LEVEL 2 | path: 6 | shown:", Play(gm, "left"));
        // The closed edge 3-4 blocks, and so does the line itself from 4 to 3.
        Assert.Equal("LEVEL 2 | path: 3 6 | shown:", Play(gm, "up", "right"));
        // From head 3: up to 0, right to 1, down to 4, and then the step left to 3 is refused.
        Assert.Equal("LEVEL 2 | path: 0 1 3 4 6 | shown:", Play(gm, "up", "right", "down", "left"));
    }

    [Fact]
    public void TheRulesDecideAtTheExit()
    {
        GameController gm = Begin();
        // The path 6, 3, 0, 1, 2 reaches the exit of the rule-free level 1. The controller object,
        // which carries the particles, is expected at x 4.5 against the exit node's 4.
        Play(gm, "up", "up", "right", "right");
        Assert.True(gm.getCurrentLvl().Solved());
        Assert.Equal(new Vector3(4.5f, 0, 0), gm.transform.position);

        gm = Begin(1);
        Play(gm, "", "", "", "", "", "", "", "", "", "");
        // Path 6, 3, 0, 1, 2 walks marked edge 1-2 but misses marked node 4, so the level stays
        // unsolved and Skip shows.
        Assert.Equal("LEVEL 2 | path: 0 1 2 3 6 | shown: Skip", Play(gm, "up", "up", "right", "right"));
        Assert.False(gm.getCurrentLvl().Solved());
        // Two lefts and two downs retract to 6, then 6, 7, 4, 1, 2 passes node 4 and edge 1-2.
        Play(gm, "left", "left", "down", "down", "right", "up", "up", "right");
        Assert.True(gm.getCurrentLvl().Solved());
    }

    [Fact]
    public void ATapOnTheTabContinues()
    {
        GameController gm = Begin();
        gm.getCurrentLvl().SetSolved();
        Frames(30);
        Assert.False(gm.tabContinue.activeSelf);
        Play(gm, "menu");
        Assert.True(gm.tabContinue.activeSelf);

        // Holding the button straight into one frame acts as the tap, so the circles' reset width
        // can be checked a single frame later.
        Input.mouseButtons[0] = true;
        Frames(1);
        Assert.Equal(0.01f, gm.startCircle.GetComponent<CircleRenderer>().actualWidth);
        Assert.Equal("LEVEL 2 | path: 6 | shown: Panel Swipe", Play(gm, ""));
        Assert.Equal(1, PlayerPrefs.GetInt("Zaeler"));
        // The panel opened by the menu press is still shown, and the new level is not playable.
        Assert.False(gm.getCurrentLvl().Playable);
    }

    [Fact]
    public void RepeatTakesTheLineBack()
    {
        GameController gm = Begin();
        Play(gm, "up", "up");
        // Repeat retracts both steps, back to the start node.
        Assert.Equal("LEVEL 1 | path: 6 | shown: Swipe", Play(gm, "repeat"));
    }

    [Fact]
    public void TheMenuStopsPlayUntilItCloses()
    {
        GameController gm = Begin();
        Play(gm, "up");
        // While the panel shows, neither the swipe nor repeat changes the path, and the skip
        // button is not interactable.
        Assert.Equal("LEVEL 1 | path: 3 6 | shown: Panel Swipe", Play(gm, "menu", "up", "repeat"));
        Assert.False(gm.skip.GetComponent<Button>().interactable);

        // A second menu press closes the panel, so repeat works; the Close button likewise gives
        // play back.
        Assert.Equal("LEVEL 1 | path: 6 | shown: Swipe", Play(gm, "menu", "repeat"));
        Assert.Equal("LEVEL 1 | path: 0 3 6 | shown: Swipe", Play(gm, "menu", "close", "up", "up"));
        Assert.True(gm.skip.GetComponent<Button>().interactable);
    }

    [Fact]
    public void ARewardedVideoSkipsTheLevel()
    {
        GameController gm = Begin(1);
        // The skip button is hidden, so its click does nothing and no tab appears.
        Assert.Equal("LEVEL 2 | path: 0 1 2 3 6 | shown:", Play(gm, "up", "up", "right", "right", "skip"));

        Play(gm, "repeat", "", "", "", "", "", "");
        Assert.Equal("LEVEL 2 | path: 0 1 2 3 6 | shown: Skip", Play(gm, "up", "up", "right", "right"));
        Assert.Equal("LEVEL 2 | path: 0 1 2 3 6 | shown: TabContinue", Play(gm, "skip"));
        Assert.Contains("RewardBasedVideoAd shown", output.ToString());
        Assert.Equal("LEVEL 3 | path: 6 | shown:", Play(gm, "tap"));
        Assert.True(gm.ad.RewardIsLoaded());
    }

    // Solves levels until the count reaches last; the counts at which an interstitial showed.
    private List<int> InterstitialsUpTo(GameController gm, int last)
    {
        int Shown() => output.ToString().Split('\n').Count(l => l == "InterstitialAd shown");
        List<int> shownAt = new List<int>();
        // Each round marks the current level solved, lets a second pass, taps, and records the
        // count if an interstitial printed meanwhile.
        while (gm.counter < last)
        {
            int before = Shown();
            gm.getCurrentLvl().SetSolved();
            Play(gm, "", "tap");
            if (Shown() > before)
            {
                shownAt.Add(gm.counter);
            }
        }
        return shownAt;
    }

    [Fact]
    public void InterstitialsShowAtThePickedCounts()
    {
        // Sixteen copies of the rule-free level let the count climb to 14 without running out of
        // levels.
        Action<TaskRenderer>[] levels = Enumerable.Repeat(Program.ExampleLevels[0], 16).ToArray();
        List<int> shownAt = InterstitialsUpTo(Begin(-1, levels), 14);
        // The counts vary between runs, so only ranges are checked: the first interstitial comes
        // at 8 to 10 and the next 2 to 4 later.
        Assert.InRange(shownAt[0], 8, 10);
        Assert.InRange(shownAt[1] - shownAt[0], 2, 4);

        // From a saved 5 up to 8, exactly one interstitial shows, at count 7 or 8.
        Assert.InRange(InterstitialsUpTo(Begin(5, levels), 8).Single(), 7, 8);

        StandInAd.Reset();
        StandInAd.FailLoads = true;
        Begin();
        // With loads failing, the first second logs two interstitial loads.
        Assert.Equal(2, Logged("InterstitialAd load"));
    }

    [Fact]
    public void TheBannerLoadsOnceAndGoesAtTheEnd()
    {
        StandInAd.FailLoads = true;
        Begin();
        // A failing banner is loaded twice in the first second, but a successful one only once,
        // even after another second.
        Assert.Equal(2, Logged("BannerView load"));

        StandInAd.Reset();
        Play(Begin(), "");
        Assert.Equal(1, Logged("BannerView load"));
        Engine.Quit();
        Assert.Equal(1, Logged("BannerView destroyed"));
        Assert.Equal(1, Logged("InterstitialAd destroyed"));
    }

    [Fact]
    public void TheStorePageAndPrivacyPolicyOpen()
    {
        // The menu shows the panel, whose children include the Store and Privacy buttons, so their
        // clicks reach the URL manager.
        Play(Begin(), "menu", "store", "privacy");
        string[] opened = output.ToString().Split('\n').Where(l => l.StartsWith("Opening ")).ToArray();
        Assert.Equal(2, opened.Length);
        Assert.StartsWith("Opening market://details?id=", opened[0]);
        Assert.StartsWith("Opening https://", opened[1]);
    }

    [Fact]
    public void TheGameEndsAtTheCount250()
    {
        GameController gm = Begin(249, Enumerable.Repeat(Program.ExampleLevels[0], 250).ToArray());
        // After the count reaches 250, counter is no longer below the 250 levels, so the path is
        // empty and only ThanksText shows.
        Assert.Equal("LEVEL 250 | path: | shown: ThanksText", Play(gm, "up", "up", "right", "right", "tap"));
        Assert.False(gm.repeat.activeSelf);
        Assert.False(gm.levelText.gameObject.activeSelf);
        Assert.False(gm.startCircle.activeSelf);
        Assert.False(gm.GetComponent<ParticleSystem>().isPlaying);
    }
}
