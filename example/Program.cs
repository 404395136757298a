// The example does the engine's part for the game's scripts: it builds the scene that they expect,
// runs the frames and passes typed input on, one command a line (see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    // The example's levels, each 2 by 2 from node 6 to node 2: no rules; marked node 4, marked
    // edge 1-2 and closed edge 3-4; touch spot 3 once, A spot 0 and B spot 2.
    public static readonly Action<TaskRenderer>[] ExampleLevels =
    {
        Level,
        t => { Level(t); t.markedNodes = new[] { 4 }; t.markedEdges = new[] { 102 }; t.closedEdges = new[] { 304 }; },
        t => { Level(t); t.touchSpotIDs = new[] { 3 }; t.touchSpotCount = new[] { 1 }; t.typeAs = new[] { 0 }; t.typeBs = new[] { 2 }; },
    };

    // The scene's buttons, by the command that clicks them.
    public static readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();

    static void Level(TaskRenderer level)
    {
        level.width = 2;
        level.height = 2;
        level.startNode = 6;
        level.exitNode = 2;
    }

    public static GameController BuildScene(params Action<TaskRenderer>[] levels)
    {
        Engine.Reset();
        Buttons.Clear();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();

        // Inactive until its fields are set, since its Awake reads them.
        GameObject controller = new GameObject("GameController") { tag = "GameController" };
        controller.SetActive(false);
        GameController gm = controller.AddComponent<GameController>();
        controller.AddComponent<ParticleSystem>();
        gm.ad = new GameObject("AdManager").AddComponent<AdManager>();
        OpenUrlManager urls = new GameObject("OpenUrlManager").AddComponent<OpenUrlManager>();
        gm.startCircle = Circle("StartCircle", 1f, 0.01f);
        gm.innerCircle = Circle("InnerCircle", 0.5f, 0.005f);

        GameObject canvas = new GameObject("Canvas");
        gm.levelText = Child("LevelText", canvas, true).AddComponent<TextMeshProUGUI>();
        gm.repeat = AddButton("Repeat", canvas, true, gm.ResetLevel);
        Child("ThanksText", canvas, false);
        gm.ad.skip = gm.skip = AddButton("Skip", canvas, false, gm.ad.ShowRewarded);
        gm.tabContinue = Child("TabContinue", canvas, false);
        gm.panel = Child("Panel", canvas, false);
        gm.panel.AddComponent<RectTransform>();
        gm.swipe = Child("Swipe", canvas, false);
        AddButton("Menu", canvas, true, gm.HandleMenuButton);
        AddButton("Close", gm.panel, true, gm.ClosePanel);
        AddButton("Store", gm.panel, true, urls.OpenGameSite);
        AddButton("Privacy", gm.panel, true, urls.OpenPP);

        gm.backgroundColor = new Color(0.1f, 0.1f, 0.15f);
        gm.gridColor = new Color(0.4f, 0.4f, 0.45f);
        gm.markedColor = new Color(1f, 0.75f, 0.2f);
        gm.solutionColor = new Color(1f, 1f, 1f);
        gm.introLevel = levels.Select((level, i) =>
        {
            GameObject levelObject = new GameObject("Level " + (i + 1));
            levelObject.SetActive(false);
            level(levelObject.AddComponent<TaskRenderer>());
            return levelObject;
        }).ToArray();
        gm.hexaLevel = gm.touchLevel = gm.hexaTouchLevel = gm.world1 = gm.hexaABLevel = gm.touchABLevel = gm.finalLevel = new GameObject[0];
        controller.SetActive(true);
        return gm;
    }

    static GameObject Circle(string name, float width, float startWidth)
    {
        GameObject circle = new GameObject(name);
        circle.AddComponent<LineRenderer>();
        CircleRenderer renderer = circle.AddComponent<CircleRenderer>();
        renderer.Width = width;
        renderer.actualWidth = startWidth;
        return circle;
    }

    static GameObject Child(string name, GameObject parent, bool shown)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.SetActive(shown);
        return child;
    }

    static GameObject AddButton(string name, GameObject parent, bool shown, Action click)
    {
        GameObject button = Child(name, parent, shown);
        Buttons[name.ToLower()] = button.AddComponent<Button>();
        Buttons[name.ToLower()].onClick.AddListener(click);
        return button;
    }

    // One command, then one second of game time at 60 frames a second. A swipe presses the
    // pointer, moves it 30 pixels over three frames and releases it; a tap presses and releases.
    public static void Run(string command)
    {
        int dx = command == "right" ? 10 : command == "left" ? -10 : 0;
        int dy = command == "up" ? 10 : command == "down" ? -10 : 0;
        bool swipe = dx != 0 || dy != 0;
        if (Buttons.TryGetValue(command, out Button button))
        {
            button.OnPointerClick();
        }
        for (int frame = 0; frame < 60; frame++)
        {
            int moved = Math.Min(frame, 3);
            Input.mouseButtons[0] = swipe ? frame <= 3 : command == "tap" && frame == 0;
            Input.mousePosition = new Vector3(400 + dx * moved, 400 + dy * moved, 0);
            Engine.Frame();
        }
    }

    // The level text, the current level's nodes drawn in the solution colour, and what is shown.
    public static string Status(GameController gm)
    {
        IEnumerable<int> path = new int[0];
        if (gm.counter < gm.introLevel.Length)
        {
            TaskRenderer level = gm.getCurrentLvl();
            path = Enumerable.Range(0, (level.width + 1) * (level.height + 1))
                .Where(id => level.transform.Find("Node " + id)?.GetComponent<LineRenderer>().startColor == gm.solutionColor);
        }
        GameObject thanks = GameObject.Find("Canvas").transform.Find("ThanksText").gameObject;
        IEnumerable<string> shown = new[] { gm.skip, gm.tabContinue, gm.panel, thanks, gm.swipe }
            .Where(o => o.activeSelf).Select(o => o.name);
        return gm.levelText.text + " | path:" + string.Concat(path.Select(id => " " + id))
            + " | shown:" + string.Concat(shown.Select(name => " " + name));
    }

    public static void Main()
    {
        GameController gm = BuildScene(ExampleLevels);
        // The game's first second: its first frames bring up level and ads before any input.
        Run("");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line.Trim());
            Console.WriteLine(Status(gm));
        }
        Engine.Quit();
    }
}
