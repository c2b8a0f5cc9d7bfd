using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map (LevelSelector): level states, unlocking in turn, the final level, selecting and starting a level.
/// </summary>
public class WorldMapTests
{
    static LevelNode Node(string a_Level)
    {
        return GameObject.Find("LevelGrid").transform.Find(a_Level).GetComponent<LevelNode>();
    }

    static LevelState Saved(string a_Level)
    {
        return SaveStateManager.Instance().GetState(a_Level);
    }

    /// <summary>The prefab copies a node shows, e.g. "NodeLocked", with "#N" when it carries its number mesh.</summary>
    static string Shown(string a_Level)
    {
        string shown = "";
        foreach (Transform t in Node(a_Level).transform)
        {
            if (t.name.EndsWith("(Clone)"))
            {
                shown += t.name.Replace("(Clone)", "") + (t.Find("levelnode_root/levelnode_body/Number(Clone)") != null ? "#" : "") + " ";
            }
        }
        return shown.Trim();
    }

    /// <summary>Builds the map; a_Before runs after the scene's Awake and before any Start.</summary>
    static void OpenMap(Action a_Before = null)
    {
        Application.LoadLevel("LevelSelector");
        Engine.Frame();
        a_Before?.Invoke();
        Engine.Frame();
    }

    static Vector3 ScreenAt(string a_Level)
    {
        return Camera.main.WorldToScreenPoint(Node(a_Level).transform.position);
    }

    static void Click(Vector3 a_At)
    {
        Input.mousePosition = a_At;
        Engine.Frame();
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    static void Tap(Vector3 a_At)
    {
        Input.SetTouches(new Touch { fingerId = 0, tapCount = 1, position = a_At, phase = TouchPhase.Began });
        Engine.Frame();
        Input.SetTouches(new Touch { fingerId = 0, tapCount = 1, position = a_At, phase = TouchPhase.Ended });
        Engine.Frame();
        Input.SetTouches();
        Engine.Frame();
    }

    [Fact]
    public void FinishingALevelReturnsToTheMapWithTheNextLevelUnlocking()
    {
        var game = new Game();
        game.Press(KeyCode.Return, 2);
        game.Send("GUI", "Play");
        Engine.Run(2);
        Assert.Equal("Tutorial", Application.loadedLevelName);
        // Both birds of the tutorial through the goal.
        foreach (char c in "RRRRRRRRRDDDRRRRRRR")
        {
            game.Press(c == 'R' ? KeyCode.RightArrow : KeyCode.DownArrow, 0.5f);
        }
        for (int i = 0; i < 900 && Application.loadedLevelName != "LevelSelector"; ++i)
        {
            Engine.Frame();
        }
        Engine.Frame();
        Assert.Equal("LevelSelector", Application.loadedLevelName);

        // The completion shows once and is saved settled; the neighbour waits for its turn.
        Assert.Equal(LevelState.Completed, Node("Tutorial").CurrentLevelState);
        Assert.Equal(LevelState.Completed, Saved("Tutorial"));
        Assert.Equal("NodeJustCompleted#", Shown("Tutorial"));
        Assert.Equal(LevelState.JustUnlocked, Node("Start_02").CurrentLevelState);
        Assert.Equal("", Shown("Start_02"));
        Assert.Equal(new Point2DI(0, 0), Game.Find<LevelGrid>().GetSelected());

        Engine.Run(0.6f);
        Assert.Equal(LevelState.Unlocked, Node("Start_02").CurrentLevelState);
        Assert.Equal(LevelState.Unlocked, Saved("Start_02"));
        Assert.Equal("NodeJustUnlocked#", Shown("Start_02"));
        Assert.Equal(LevelState.Locked, Node("Start_03").CurrentLevelState);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void AFreshSaveOpensOnlyTheDefaultLevels()
    {
        var game = new Game();
        OpenMap();
        Engine.Run(1);
        Assert.Equal(LevelState.Unlocked, Node("Tutorial").CurrentLevelState);
        Assert.Equal("NodeUnlocked#", Shown("Tutorial"));
        // One digit: one quad.
        Assert.Equal(4, Node("Tutorial").transform.Find("NodeUnlocked(Clone)/levelnode_root/levelnode_body/Number(Clone)")
            .GetComponent<MeshFilter>().mesh.vertices.Length);
        foreach (string level in new[] { "Start_02", "Start_03" })
        {
            Assert.Equal(LevelState.Locked, Node(level).CurrentLevelState);
            Assert.Equal("NodeLocked", Shown(level));
        }
        // No level was played: the selector starts on m_StartLevel.
        Assert.Equal(new Point2DI(0, 0), Game.Find<LevelGrid>().GetSelected());
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void LockedNodesCannotBeSelectedOrStarted()
    {
        var game = new Game();
        OpenMap();
        Engine.Run(1);
        LevelGrid grid = Game.Find<LevelGrid>();
        game.Press(KeyCode.RightArrow);
        Assert.Equal(new Point2DI(0, 0), grid.GetSelected());
        Input.mousePosition = ScreenAt("Start_02");
        Engine.Run(0.5f);
        Assert.Equal(new Point2DI(0, 0), grid.GetSelected());
        Click(ScreenAt("Start_02"));
        Tap(ScreenAt("Start_03"));
        game.Press(KeyCode.UpArrow);
        Assert.Equal("LevelSelector", Application.loadedLevelName);
        Assert.Null(GameObject.Find("ClickEffectUnlocked(Clone)"));

        // Accept on the open node starts it; a second start is ignored.
        Camera cam = Camera.main;
        Input.SetKey(KeyCode.Return, true);
        Engine.Frame();
        Input.SetKey(KeyCode.Return, false);
        Click(ScreenAt("Tutorial"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<KillWhenAudioParticleDone>(), k => k.name == "ClickEffectUnlocked(Clone)");
        Vector4 remembered = SaveStateManager.Instance().m_LastWorldCamPos;
        Assert.Equal(cam.orthographicSize, remembered.w);
        Assert.Equal(cam.transform.localPosition.x, remembered.x, 3);
        Animator clicked = Node("Tutorial").transform.Find("NodeUnlocked(Clone)/levelnode_root/levelnode_body").GetComponent<Animator>();
        Assert.Equal(Animator.StringToHash("clicked"), clicked.GetCurrentAnimatorStateInfo(0).shortNameHash);
        Engine.Run(2);
        Assert.Equal("Tutorial", Application.loadedLevelName);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheFinalLevelUnlocksOnlyWithAllItsRequirements()
    {
        var game = new Game();
        SaveStateManager.Instance().SetState("Tutorial", LevelState.Unlocked);
        SaveStateManager.Instance().SetState("Start_02", LevelState.JustCompleted);
        OpenMap();
        Engine.Run(1);
        Assert.Equal(LevelState.Locked, Saved("Start_03"));
        // The completion raises only neighbours below JustUnlocked.
        Assert.Equal("NodeUnlocked#", Shown("Tutorial"));
        Assert.Equal(LevelState.Completed, Saved("Start_02"));
        Assert.Equal("NodeLocked", Shown("Start_03"));

        // Every requirement completed: the save unlocks the final; the node shows it from the next visit.
        SaveStateManager.Instance().SetState("Tutorial", LevelState.Completed);
        OpenMap();
        Engine.Run(1);
        Assert.Equal(LevelState.JustUnlocked, Saved("Start_03"));
        OpenMap();
        Assert.Equal(LevelState.JustUnlocked, Node("Start_03").CurrentLevelState);
        Engine.Run(1);
        Assert.Equal(LevelState.Unlocked, Saved("Start_03"));
        Assert.Equal("NodeJustUnlocked#", Shown("Start_03"));
        Animator anim = Node("Start_03").transform.Find("FinalLevelAnim").GetComponent<Animator>();
        Assert.True(anim.GetBool("1Skip") && anim.GetBool("2Skip") && anim.GetBool("allSkip"));

        // Open now: once the map's intro has played, hovering selects it, with the selector's sound, and a click starts it.
        game.Press(KeyCode.Escape, 1.5f);
        Input.mousePosition = ScreenAt("Start_03");
        Engine.Frame();
        Assert.Equal(new Point2DI(2, 1), Game.Find<LevelGrid>().GetSelected());
        Assert.True(GameObject.Find("SelectorMoveSound(Clone)").GetComponent<AudioSource>().isPlaying);
        Click(ScreenAt("Start_03"));
        Engine.Run(2);
        Assert.Equal("Start_03", Application.loadedLevelName);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheMapPlaysItsIntroUntilALevelIsStartedFromItThenKeepsItsView()
    {
        var game = new Game();
        SaveStateManager.Instance().SetState("Start_02", LevelState.Unlocked);
        OpenMap();
        // Locked: the first key plays the intro and selects nothing; selection starts once it has played.
        game.Press(KeyCode.RightArrow, 0.5f);
        Assert.True(Camera.main.GetComponent<Animation>().isPlaying);
        Assert.Equal(new Point2DI(0, 0), Game.Find<LevelGrid>().GetSelected());
        Engine.Run(1);
        game.Press(KeyCode.RightArrow);
        Assert.Equal(new Point2DI(1, 0), Game.Find<LevelGrid>().GetSelected());

        // The zoom it starts a level with is saved and comes back after a restart, with no intro.
        game.Press(KeyCode.PageUp);
        float size = Camera.main.orthographicSize;
        game.Press(KeyCode.Return, 2);
        Application.Quit();
        new Game(game.Dir).Load("LevelSelector");
        Assert.Equal(size, Camera.main.orthographicSize, 3);
        Assert.DoesNotContain("map locked", Picture.Draw());
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheFinalNodesFlagsFollowItsRequirements()
    {
        var game = new Game();
        void Flags(float a_After, string a_Set) { Engine.Run(a_After); Assert.Contains("flags:" + a_Set + "\n", Picture.Draw()); }
        // Tutorial completed on this visit: its Done flag after the unlock delay, no all-flag.
        SaveStateManager.Instance().SetState("Tutorial", LevelState.JustCompleted);
        OpenMap();
        Flags(0, "");
        Flags(0.6f, "1Done");

        // Then Start_02: Skip for the Tutorial at once, Done for Start_02, then allCompleted after the longer delay.
        SaveStateManager.Instance().SetState("Start_02", LevelState.JustCompleted);
        OpenMap();
        Flags(0, "1Skip");
        Flags(0.6f, "1Skip,2Done");
        Flags(0.5f, "allCompleted,1Skip,2Done");
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void HiddenNodesAreSkipped()
    {
        var game = new Game();
        SaveStateManager.Instance().SetState("Tutorial", LevelState.JustCompleted);
        // Start_02 full-only on the limited edition, Start_03 naming a level not in the build.
        OpenMap(() =>
        {
            SaveStateManager.Instance().IsFull = false;
            Node("Start_02").m_FullOnly = true;
            Node("Start_03").m_Level = "NoSuchLevel";
        });
        Engine.Run(1);
        foreach (string level in new[] { "Start_02", "Start_03" })
        {
            Assert.False(Node(level).gameObject.activeSelf);
            Assert.Equal("", Shown(level));
        }
        Assert.Equal(LevelState.Completed, Node("Tutorial").CurrentLevelState);
        Assert.DoesNotContain("Start_02", Picture.Draw());

        LevelGrid grid = Game.Find<LevelGrid>();
        game.Press(KeyCode.RightArrow);
        Assert.Equal(new Point2DI(0, 0), grid.GetSelected());
        Click(Camera.main.WorldToScreenPoint(grid.transform.position + new Vector3(1, 0, 0)));
        Engine.Run(1);
        Assert.Equal("LevelSelector", Application.loadedLevelName);
        Assert.Empty(game.Errors);
    }
}
