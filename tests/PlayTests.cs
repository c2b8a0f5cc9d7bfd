/*
 * Drives the example's levels through Game and checks what they show. Play makes a fresh Game,
 * loads a level and presses keys; Keys presses each letter for a second of play. Results are read
 * back as text through Row, which picks a line of Picture.Draw counted from the bottom, and
 * through Fx, which counts live effect copies. Grid and Bird are looked up again on every use, so
 * they follow the scene a test loads when it reassigns game mid-test. Each test ends by asserting
 * that nothing but plain Log messages was logged.
 */
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level of the example: moves, pushes, falls, eating, deaths, portals, the goal, hole slots and the finish.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Found again on each access, so it never points into a scene that a later Play has replaced.
    /// </summary>
    static GridLogic Grid => Game.Find<GridLogic>();
    /// <summary>
    /// The bird the camera currently follows; after a Tab press this returns the other bird, which
    /// is why tests capture Head(Bird) before switching.
    /// </summary>
    static Snake Bird => Game.Find<GameCameraMovement>().m_CurSnake.GetComponent<Snake>();
    static Animator Head(Snake a_Bird) => a_Bird.GetComponentInChildren<SnakeHead>().GetComponent<Animator>();
    /// <summary>
    /// First throws if no vertex animator's folder ends with "Tail".
    /// </summary>
    static VertexAnimator Tail(Snake a_Bird) => a_Bird.GetComponentsInChildren<VertexAnimator>().First(v => v.m_AnimFolder.EndsWith("Tail"));

    /// <summary>Row y (0 at the bottom) of the picture's grid.</summary>
    static string Row(int a_Y)
    {
        int h = (int)Grid.m_Height;
        return Picture.Draw().Split('\n')[h - a_Y];
    }

    /// <summary>Live copies of a prefab (effects live 0.2 s).</summary>
    static int Fx(string a_Name)
    {
        // Only objects found at this moment count, so tests press with 0 seconds and read Fx
        // before the 0.2 s lifetime runs out.
        return Object.FindObjectsOfType<GameObject>().Count(g => g.name == a_Name + "(Clone)");
    }

    /// <summary>Arrow keys by their first letter (R L U D), T for Tab, Z for undo; a second each.</summary>
    static Game Play(string a_Level, string a_Keys = "")
    {
        Game game = new Game();
        game.Load(a_Level);
        Keys(game, a_Keys);
        return game;
    }

    static void Keys(Game a_Game, string a_Keys)
    {
        foreach (char k in a_Keys)
        {
            // Any character other than R, L, U, D or T presses Z.
            a_Game.Press(k == 'R' ? KeyCode.RightArrow : k == 'L' ? KeyCode.LeftArrow : k == 'U' ? KeyCode.UpArrow
                : k == 'D' ? KeyCode.DownArrow : k == 'T' ? KeyCode.Tab : KeyCode.Z);
        }
    }

    /// <summary>Plays up to a second until the effect shows.</summary>
    static bool Until(string a_Fx)
    {
        // Stops at the first frame the effect exists, so it is still alive when the caller counts
        // it. The recount returns false if 60 frames pass without it.
        for (int i = 0; i < 60 && Fx(a_Fx) == 0; ++i)
        {
            Engine.Frame();
        }
        return Fx(a_Fx) > 0;
    }

    [Fact]
    public void TutorialPlayedToItsFinish()
    {
        // After eight moves one of the two birds has left through the goal, so AllSnakesInGoal is
        // not yet complete.
        Game game = Play("Tutorial", "RRRRRRRR");
        Assert.Equal("#.........G#", Row(1));
        Assert.Empty(Object.FindObjectsOfType<Food>());
        Assert.Single(Object.FindObjectsOfType<Snake>());
        Assert.False(Game.Find<AllSnakesInGoal>().Completed());
        Keys(game, "RRRRRRRR");
        Assert.Equal("#.........G#", Row(1));
        Assert.Empty(Object.FindObjectsOfType<Snake>());
        // The state is JustCompleted as soon as the last bird is in; the switch to the map only
        // comes after four more seconds.
        Assert.Equal(LevelState.JustCompleted, SaveStateManager.Instance().GetState("Tutorial"));
        Engine.Run(4);
        Assert.Equal("LevelSelector", Application.loadedLevelName);

        StringWriter xml = new StringWriter();
        // The log is matched as substrings, so these checks depend on the attribute order and
        // quoting that XmlTextWriter writes.
        DataTracker.Instance().GetRoot().WriteOut(new XmlTextWriter(xml));
        string log = xml.ToString();
        Assert.Contains("Event=\"Started level\" Level=\"Tutorial\"", log);
        Assert.Contains("Event=\"Completed move\" Step=\"15\"", log);
        Assert.Contains("Event=\"Completed\"", log);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void LevelStartSpawnsFruitInTurnAndEatingGrowsTheTail()
    {
        Game game = new Game();
        Application.LoadLevel("Tutorial");
        // At 0.3 s no fruit spawn has started yet. At 0.6 s one has, with its effect, and 0.25 s
        // later the second: the fruits appear in turn.
        Engine.Run(0.3f);
        Animation[] spawns = Object.FindObjectsOfType<FruitLegacyController>().Select(f => f.GetComponent<Animation>()).ToArray();
        Assert.Equal(0, spawns.Count(a => a.isPlaying));
        Assert.Equal(0, Grid.MaxStep);
        Engine.Run(0.3f);
        Assert.Equal(1, spawns.Count(a => a.isPlaying));
        Assert.Equal(1, Fx("FruitSpawnFX"));
        Engine.Run(0.25f);
        Assert.Equal(2, spawns.Count(a => a.isPlaying));
        Engine.Run(1);

        Snake bird = Bird;
        Food fruit = Object.FindObjectsOfType<Food>().First(f => Grid.GetPosition(f.gameObject).X == 4);
        bool onGridWhenEaten = false;
        // Records, at the moment of eating, whether the eater is this bird and the fruit still
        // occupies cell (4,1). This shows the callback fires before the grid drops the fruit.
        fruit.m_EatCallback += eater => onGridWhenEaten = eater == bird.gameObject && Grid.WhatOccupies(new Point2DI(4, 1)).Contains(fruit.gameObject);
        Keys(game, "RR");
        Assert.True(onGridWhenEaten);
        // A destroyed Unity object converts to false.
        Assert.False(fruit);
        Assert.Equal("#.aaA..o..g#", Row(1));
        // Offsets from the head: eating one fruit grew the bird from two cells to three, trailing
        // left.
        Assert.Equal(new[] { "0,0", "-1,0", "-2,0" }, IOccupier.GetShape(bird.gameObject).Select(p => p.X + "," + p.Y));
        Assert.Equal(3, bird.transform.GetChild(0).childCount);

        // Bird b drops onto the first fruit and eats it turning down, its tail straight behind: the tail's next
        // move starts from its own straight pose.
        game = Play("Tutorial", "TRRD");
        Assert.Equal("#aA.B..o..g#", Row(1));
        // With the speed at 0.01 and a press of 0 seconds, the tail's mesh is read right after its
        // next move has begun.
        Bird.BroadcastMessage("SetSpeed", 0.01f);
        MeshFilter tail = Tail(Bird).GetComponent<MeshFilter>();
        Assert.Equal(0f, tail.mesh.vertices[1].y); // the middle vertex: 0 straight, 0.25 left, -0.25 right
        game.Press(KeyCode.RightArrow, 0);
        // Compared to two decimal places.
        Assert.Equal(0f, tail.mesh.vertices[1].y, 2);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void RefusedMovesAndSwitchingBirds()
    {
        Game game = Play("Tutorial");
        Animator head = Head(Bird);
        foreach (KeyCode k in new[] { KeyCode.LeftArrow, KeyCode.DownArrow })
        {
            // Each refused key is pressed with 0 seconds so its one effect is counted. The half
            // second lets it expire before the next key, so each count is 1, and MaxStep stays 0.
            game.Press(k, 0);
            Assert.Equal(1, Fx("InvalidMoveFX"));
            Engine.Run(0.5f);
        }
        Assert.Equal("#aA.o..o..g#", Row(1));
        Assert.Equal(0, Grid.MaxStep);

        Keys(game, "T");
        // The bird left by Tab sleeps and the new one is awake.
        Assert.True(head.GetBool("sleeping"));
        Assert.False(Head(Bird).GetBool("sleeping"));
        Keys(game, "R");
        Assert.Equal("#.bB.......#", Row(4));
        // Tab returns to bird a, which wakes; U moves its head up to row 2.
        Keys(game, "TU");
        Assert.False(head.GetBool("sleeping"));
        Assert.Equal("#.A........#", Row(2));
        Assert.True(head.GetBool("SquashBeak"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void AStepResolvesWhenTheBodyAnimationsEnd()
    {
        Game game = Play("Tutorial");
        Bird.BroadcastMessage("SetSpeed", 1f); // the clips then last 16 frames
        // A tenth of a second in, the step is still unresolved and CurrentStep is 0.
        game.Press(KeyCode.RightArrow, 0.1f);
        Assert.False(Grid.IsResolved());
        Assert.Equal(0, Grid.CurrentStep);
        Assert.Contains(Bird.GetComponentsInChildren<VertexAnimator>(), v => v.Playing);
        Assert.Equal(1f, Head(Bird).GetFloat("direction")); // straight_to_straight
        // Two right presses moved the bird only one cell, and 0.2 s later the step has resolved.
        game.Press(KeyCode.RightArrow, 0.2f);
        Assert.Equal("#.aAo..o..g#", Row(1));
        Assert.True(Grid.IsResolved());
        Assert.Equal(1, Grid.CurrentStep);
        Assert.DoesNotContain(Bird.GetComponentsInChildren<VertexAnimator>(), v => v.Playing);

        // A clip that a completion handler plays next is kept.
        VertexAnimator tail = Tail(Bird);
        string ended = null;
        // The guard plays a new clip only from the first completion, so later completions neither
        // overwrite ended nor restart it.
        tail.m_AnyAnimationCompleted += a_Anim => { if (ended == null) { ended = a_Anim; tail.Play("straight_to_left", VertexAnimator.PlayMode.ToEnd); } };
        game.Press(KeyCode.UpArrow, 0.3f);
        Assert.StartsWith("straight_to_", ended);
        Assert.True(tail.Playing);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void BirdsPushBoxesAndBirdsUntilAWallStopsThem()
    {
        Game game = Play("Start_03", "TR");
        Assert.Equal("##########.bbB%%#.#......#", Row(3));
        // The pushed row already reaches the wall, so this push is refused and MaxStep stays at
        // the one move made.
        game.Press(KeyCode.RightArrow, 0);
        Assert.Equal(1, Fx("InvalidMoveFX"));
        Engine.Run(1);
        Assert.Equal("##########.bbB%%#.#......#", Row(3));
        Assert.Equal(1, Grid.MaxStep);

        // Bird b drops onto the first fruit; bird a comes under it and lifts it.
        game = Play("Tutorial", "TRRTRRU");
        Assert.Equal("###bB......#", Row(3));
        Assert.Equal("#...A......#", Row(2));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void BoxesAndBirdsFallCellByCellAndLand()
    {
        Game game = Play("Start_02", "RR");
        GameObject box = Object.FindObjectOfType<BoxLogic>().gameObject;
        game.Press(KeyCode.RightArrow, 0);
        string cells = "";
        // Records the box's row each frame until it lands. Distinct collapses repeats, so "321"
        // means it passed rows 3, 2 and 1 in order. Single-digit rows keep each entry one
        // character.
        for (int i = 0; i < 40 && Fx("BoxImpactFX") == 0; ++i)
        {
            cells += Grid.GetPosition(box).Y;
            Engine.Frame();
        }
        Assert.Equal("321", string.Concat(cells.Distinct()));
        // The landing frame still belongs to step 2; the grid reaches step 3 once it settles.
        Assert.Equal(2, Grid.CurrentStep);
        Engine.Run(1);
        Assert.Equal("#....@%..G.#", Row(1));
        Assert.Equal(3, Grid.CurrentStep);

        // Bird b walks over the boxes and walls of its ledge, then drops three cells to the floor.
        game = Play("Start_03", "TURRRRRRRR");
        Assert.Equal("##########@.......bbB....#", Row(4));
        Animator head = Head(Bird);
        game.Press(KeyCode.RightArrow, 0.05f);
        Assert.True(head.GetBool("Falling"));
        Assert.True(Until("FallImpactFX"));
        // Three copies of the impact effect are alive at once.
        Assert.Equal(3, Fx("FallImpactFX"));
        Assert.False(head.GetBool("Falling"));
        Engine.Run(1);
        Assert.Equal("#aaA.___.########^#bbB@..#", Row(1));
        Assert.Equal(10, Grid.CurrentStep);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void SpikesAndTheDeathLineKillAndTheStepIsLoadedAgain()
    {
        // Bird b goes down the spike shaft head first and falls onto the spike.
        Game game = Play("Start_03", "TURRRRRD");
        // Keys "TURRRRRD" make seven moves, because Tab is not one. After the death the rows,
        // CurrentStep and MaxStep are all back at 7, so the deadly move leaves no step behind.
        string[] before = { Row(4), Row(3), Row(2) };
        Color b = Bird.m_SnakeColor;
        game.Press(KeyCode.DownArrow, 0);
        Assert.True(Until("SpikedFX"));
        Assert.True(Bird.IsDead());
        Assert.Equal(0, Fx("FellOffFX"));
        Engine.Run(1);
        Assert.Equal(before, new[] { Row(4), Row(3), Row(2) });
        Assert.Equal(7, Grid.CurrentStep);
        Assert.Equal(7, Grid.MaxStep);
        Assert.Equal(b, Bird.m_SnakeColor);
        // The reloaded bird sits exactly on its grid cell.
        Assert.Equal((Vector3)Grid.GetPosition(Bird.gameObject), Bird.transform.localPosition);
        Assert.Empty(game.Errors);

        // Down from the ledge, past the blocked portal to the pit: a head at the bottom row may not go
        // below it, and a bird that nothing holds falls past it and dies.
        game = Play("Start_03", "TU" + new string('R', 11) + "D");
        Assert.Equal("#aaA.___.########^#...bb.#", Row(1));
        Assert.Equal("#######################B.#", Row(0));
        game.Press(KeyCode.DownArrow, 0);
        // The head is on the bottom row, so down is refused.
        Assert.Equal(1, Fx("InvalidMoveFX"));
        Engine.Run(1);
        game.Press(KeyCode.RightArrow, 0);
        Assert.True(Until("FellOffFX"));
        Assert.Equal(0, Fx("SpikedFX"));
        Engine.Run(1);
        Assert.Equal("#######################B.#", Row(0));
        Assert.Equal(13, Grid.MaxStep);
        Assert.Equal(b, Bird.m_SnakeColor);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void APortalCarriesABirdThatFitsAtTheOtherEndAndHoldsBackOneThatDoesNot()
    {
        // Bird b enters the top left portal heading left: its body fits to the right of the other end.
        Game game = Play("Start_03", "TUL");
        Animation top = GameObject.Find("Portal1/TeleportAnimator").GetComponent<Animation>();
        Animation bottom = GameObject.Find("Portal2/TeleportAnimator").GetComponent<Animation>();
        // Moves U and L made steps 1 and 2. During the teleport the step stays unresolved, and it
        // becomes 3 once the bird is out.
        game.Press(KeyCode.LeftArrow, 0.1f);
        Assert.True(top.IsPlaying("Teleport01"));
        Assert.False(Grid.IsResolved());
        Engine.Run(0.3f);
        Assert.True(bottom.IsPlaying("Teleport02"));
        Assert.Equal(2, Grid.CurrentStep);
        Engine.Run(1);
        Assert.Equal("##########@..............#", Row(4));
        Assert.Equal("#aaA.___.########^#...Bbb#", Row(1));
        Assert.Equal(3, Grid.CurrentStep);

        // Coming from the left into the bottom one, its body would stand in the wall left of the top one.
        game = Play("Start_03", "TU" + new string('R', 9));
        game.Press(KeyCode.RightArrow, 0);
        // Read with 0 seconds, while every effect from the attempt is alive.
        Assert.Equal(2, Fx("PortalBlockedFX2"));
        Assert.Equal(1, Fx("PortalFreeFX2"));
        Assert.Equal(1, Fx("TeleportFailedFX2"));
        Engine.Run(1);
        Assert.Equal("##########@..............#", Row(4));
        Assert.Equal("#aaA.___.########^#.bbB..#", Row(1));
        Assert.Equal(11, Grid.CurrentStep);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheGoalIsOpenOnlyWhileNoFruitIsLeft()
    {
        Game game = Play("Tutorial", "RR");
        WormGoal goal = Game.Find<WormGoal>();
        Assert.False(goal.m_Open);
        // The second fruit is eaten, so the goal opens. Undo restores that fruit (o) and shuts it,
        // and eating it again reopens it.
        Keys(game, "RRR");
        Assert.True(goal.m_Open);
        Assert.Equal("#...aaaA..G#", Row(1));
        Keys(game, "Z");
        Assert.False(goal.m_Open);
        Assert.Equal("#...aaAo..g#", Row(1));
        Keys(game, "R");
        Assert.True(goal.m_Open);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheLevelEndsWhenBirdsFillEveryHoleSlot()
    {
        Game game = Play("Start_03");
        // Set after loading, so completing this level again must keep Completed rather than
        // JustCompleted, unlike the tutorial.
        SaveStateManager.Instance().SetState("Start_03", LevelState.Completed); // finished before: it stays so
        WormPartGoalSlot[] slots = Object.FindObjectsOfType<WormPartGoalSlot>();
        // The slots counted as filled before each of the first three rights are 0, 0 and 1, and 2
        // after the third.
        foreach (int filled in new[] { 0, 0, 1 })
        {
            Assert.Equal(filled, slots.Count(s => s.IsComplete()));
            Keys(game, "R");
        }
        Assert.Equal(2, slots.Count(s => s.IsComplete()));
        Assert.Equal("#...aaA_.########^#...@..#", Row(1));
        Keys(game, "R");
        Assert.Equal(LevelState.Completed, SaveStateManager.Instance().GetState("Start_03"));
        // The map loads four seconds after the finish.
        Engine.Run(4);
        Assert.Equal("LevelSelector", Application.loadedLevelName);
        Assert.Empty(game.Errors);
    }
}
