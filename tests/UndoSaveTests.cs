/*
 * Tests undo, redo, restart, leaving for the map, the save and the play log across sessions. Board
 * renders the grid as a string, so a test can store snapshots after each move and compare them.
 * Tutorial starts a game, optionally in an earlier folder, and plays into the tutorial. Restarting
 * in the same folder brings back the save and the level's step history.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

/// <summary>Undo, redo, restart, back to the map, and the save file across runs.</summary>
public class UndoSaveTests
{
    /// <summary>
    /// This list is static and never cleared, so a colour keeps the same letter in every call and
    /// every test. The first colour seen becomes 'a', the next 'b'.
    /// </summary>
    static readonly List<Color> s_Birds = new List<Color>();

    /// <summary>The level's cells read through GridLogic: a letter a bird (by colour), o fruit, . anything else.</summary>
    static string Board()
    {
        GridLogic grid = Game.Find<GridLogic>();
        StringBuilder sb = new StringBuilder();
        // Rows run from y = 0 and each ends with '/'. For example, a 2 x 1 grid holding a bird and
        // then fruit reads "ao/".
        for (int y = 0; y < grid.m_Height; ++y)
        {
            for (int x = 0; x < grid.m_Width; ++x)
            {
                List<GameObject> gos = grid.WhatOccupies(new Point2DI(x, y));
                // Only the first Snake among a cell's occupants is used, and it takes precedence
                // over fruit.
                Snake bird = gos.Select(o => o.GetComponent<Snake>()).FirstOrDefault(s => s != null);
                if (bird != null && !s_Birds.Contains(bird.m_SnakeColor))
                {
                    s_Birds.Add(bird.m_SnakeColor);
                }
                sb.Append(bird != null ? (char)('a' + s_Birds.IndexOf(bird.m_SnakeColor)) : gos.Any(o => o.GetComponent<Food>() != null) ? 'o' : '.');
            }
            sb.Append('/');
        }
        return sb.ToString();
    }

    static Color Selected()
    {
        return Game.Find<GameCameraMovement>().m_CurSnake.GetComponent<Snake>().m_SnakeColor;
    }

    static Game Tutorial(string a_Dir = null)
    {
        Game game = new Game(a_Dir);
        game.Press(KeyCode.Return, 2);
        game.Send("GUI", "Play");
        Engine.Run(2);
        Assert.Equal("Tutorial", Application.loadedLevelName);
        return game;
    }

    [Fact]
    public void MovesUndoTwiceRedoAndRestartOnTheBoard()
    {
        Game game = Tutorial();
        GridLogic grid = Game.Find<GridLogic>();
        List<string> boards = new List<string> { Board() };
        for (int i = 0; i < 3; ++i)
        {
            game.Press(KeyCode.RightArrow);
            boards.Add(Board());
        }
        Assert.Equal(3, grid.CurrentStep);
        // Four distinct snapshots show that the start and each of the three moves all differ.
        Assert.Equal(4, boards.Distinct().Count());

        // The key and the message give two undos, taking step 3 back to 1. The UndoFX is spawned
        // under the Undo button.
        game.Press(KeyCode.Z);
        GameObject.Find("GameUIRoot").SendMessage("Undo");
        Assert.NotNull(GameObject.Find("Undo").transform.Find("UndoFX(Clone)"));
        Engine.Run(1);
        Assert.Equal(1, grid.CurrentStep);
        Assert.Equal(boards[1], Board());

        game.Send("GameUIRoot", "Redo");
        Assert.Equal(2, grid.CurrentStep);
        Assert.Equal(boards[2], Board());

        // Restart returns to step 0 but keeps MaxStep at 3, so the later redo still has a step to
        // replay.
        game.Press(KeyCode.R);
        Assert.Equal(0, grid.CurrentStep);
        Assert.Equal(boards[0], Board());
        Assert.Equal(3, grid.MaxStep);

        // Nothing below step 0; a restart at step 0 still reloads it, and redo goes on from there.
        game.Send("GameUIRoot", "Undo");
        GameObject.Find("GameUIRoot").SendMessage("Restart");
        Assert.NotNull(GameObject.Find("RestartFX(Clone)"));
        Engine.Run(1);
        Assert.Equal(0, grid.CurrentStep);
        Assert.Equal(boards[0], Board());
        game.Send("GameUIRoot", "Redo");
        Assert.Equal(boards[1], Board());
        Assert.NotNull(Game.Find<GameCameraMovement>().m_CurSnake);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void DeathOnTheFirstMoveBringsTheBirdBackAndRecordsNoStep()
    {
        string[] old = LevelScenes.Layouts["Start_03"];
        // The layout for Start_03 is static, so it is replaced only inside this try, and the
        // finally block restores it.
        LevelScenes.Layouts["Start_03"] = new[] { "#######", "#.....#", "#aA.oG#", "##..###" };
        try
        {
            Game game = new Game();
            game.Load("Start_03");
            GridLogic grid = Game.Find<GridLogic>();
            string start = Board();
            // The first move walks the bird over the hole; it falls to the death line.
            game.Press(KeyCode.RightArrow, 3);
            // The board, the step and MaxStep are all unchanged, and the bird is alive again.
            Assert.Equal(start, Board());
            Assert.Equal(0, grid.CurrentStep);
            Assert.Equal(0, grid.MaxStep);
            Assert.False(Game.Find<GameCameraMovement>().m_CurSnake.GetComponent<Snake>().IsDead());
            Assert.Empty(game.Errors);
        }
        finally
        {
            LevelScenes.Layouts["Start_03"] = old;
        }
    }

    [Fact]
    public void UndoSelectsTheStepsBirdAndANewMoveDropsLaterSteps()
    {
        Game game = Tutorial();
        GridLogic grid = Game.Find<GridLogic>();
        string start = Board();
        // Tab switches to the other bird before the first move. A second Tab switches back for the
        // second move.
        game.Press(KeyCode.Tab);
        Color second = Selected();
        game.Press(KeyCode.RightArrow);
        game.Press(KeyCode.Tab);
        Color first = Selected();
        Assert.NotEqual(first, second);
        game.Press(KeyCode.RightArrow);
        string afterBoth = Board();

        // Each undo reselects the bird that made the undone step.
        game.Press(KeyCode.Z);
        Assert.Equal(1, grid.CurrentStep);
        Assert.Equal(second, Selected());
        game.Press(KeyCode.Z);
        Assert.Equal(first, Selected());

        // After undoing to step 1, the other bird's move replaces the old step 2.
        game.Send("GameUIRoot", "Redo");
        game.Press(KeyCode.RightArrow);
        Assert.Equal(2, grid.CurrentStep);
        Assert.Equal(2, grid.MaxStep);
        string replaced = Board();
        Assert.NotEqual(afterBoth, replaced);
        // At MaxStep there is nothing to redo, so the board stays as it is.
        game.Send("GameUIRoot", "Redo");
        Assert.Equal(replaced, Board());
        game.Press(KeyCode.R);
        Assert.Equal(start, Board());
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void QuitAndRestartKeepLevelStatesSettingsAndTheLevelsHistory()
    {
        Game game = Tutorial();
        string save = Path.Combine(game.Dir, "SavesDir", "main.sav");
        GridLogic grid = Game.Find<GridLogic>();
        SaveStateManager.Instance().SetState("Start_02", LevelState.Completed);
        SaveStateManager.Instance().m_ValMap["Music"] = "False";
        List<string> boards = new List<string>();
        for (int i = 0; i < 3; ++i)
        {
            game.Press(KeyCode.RightArrow);
            boards.Add(Board());
        }
        // Pausing writes the save as quitting does.
        Application.Pause(true);
        Assert.True(File.Exists(save));
        // No ".tmp" file is left after the save is written.
        Assert.False(File.Exists(save + ".tmp"));
        // Undoing after the pause makes step 2 the step that the quit saves.
        game.Press(KeyCode.Z);
        Application.Quit();
        Assert.Empty(game.Errors);

        game = Tutorial(game.Dir);
        grid = Game.Find<GridLogic>();
        SaveStateManager ssm = SaveStateManager.Instance();
        Assert.Equal(LevelState.Completed, ssm.GetState("Start_02"));
        Assert.Equal("False", ssm.m_ValMap["Music"]);
        Assert.Equal("Tutorial", ssm.LastLevelLoaded);
        // The restart restores step 2 with MaxStep 3, so the earlier redo history is still
        // available.
        Assert.Equal(2, grid.CurrentStep);
        Assert.Equal(3, grid.MaxStep);
        Assert.Equal(boards[1], Board());
        game.Send("GameUIRoot", "Redo");
        Assert.Equal(boards[2], Board());
        game.Press(KeyCode.Z);
        game.Press(KeyCode.Z);
        Assert.Equal(boards[0], Board());

        // The saved history is used once: the level opened again starts afresh.
        game.Send("GameUIRoot", "BackToMap");
        Engine.Run(1);
        Assert.Equal("LevelSelector", Application.loadedLevelName);
        game.Load("Tutorial");
        Assert.Equal(0, Game.Find<GridLogic>().CurrentStep);
        Assert.Equal(0, Game.Find<GridLogic>().MaxStep);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TheSessionsStampsAreWrittenToThePlayLogWhenTheProgramEnds()
    {
        Game game = Tutorial();
        game.Press(KeyCode.RightArrow);
        game.Press(KeyCode.RightArrow);
        game.Press(KeyCode.Z);
        Application.Quit(); // mid-level: quitting closes the level's stamp
        Scenes.End();
        // Single fails unless exactly one play log file was written to the folder.
        XElement root = XElement.Load(Directory.GetFiles(game.Dir, "playdata-*.xml").Single());
        XElement level = root.Elements().Single(e => (string)e.Attribute("Event") == "Started level");
        Assert.Equal("Tutorial", (string)level.Attribute("Level"));
        // The level's first child is skipped, and the rest are its events with their steps, in
        // order.
        Assert.Equal("Completed move 1,Completed move 2,Stepped 1", string.Join(",", level.Elements().Skip(1).Select(e => e.Attribute("Event").Value + " " + e.Attribute("Step").Value)));
        Assert.NotEqual("12:00:00 AM", (string)level.Attribute("EndTime"));
        Assert.NotEqual("12:00:00 AM", (string)root.Attribute("EndTime"));
    }

    [Fact]
    public void AnUnreadableSaveIsLoggedAndTheGameStartsFresh()
    {
        string dir = Path.Combine(Path.GetTempPath(), "gametest_" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "SavesDir"));
        File.WriteAllText(Path.Combine(dir, "SavesDir", "main.sav"), "garbage");
        List<string> logs = new List<string>();
        // A separate handler captures every message, because game.Errors records only messages
        // that are not of type Log.
        System.Action<LogType, string> log = (type, msg) => logs.Add(msg);
        Debug.Logged += log;
        Game game = Tutorial(dir);
        Debug.Logged -= log;
        Assert.Contains(logs, l => l.StartsWith("SaveState: "));
        // The unreadable save is logged with a "SaveState: " prefix, and the game starts with no
        // saved level states.
        Assert.Empty(SaveStateManager.Instance().m_SavedStates);
        Assert.Equal(0, Game.Find<GridLogic>().CurrentStep);
        Assert.Equal(0, Game.Find<GridLogic>().MaxStep);
        game.Press(KeyCode.RightArrow);
        Assert.Equal(1, Game.Find<GridLogic>().CurrentStep);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void NothingUndoesRestartsOrLeavesOnceTheLevelIsFinished()
    {
        Game game = new Game();
        game.Load("Start_03");
        GridLogic grid = Game.Find<GridLogic>();
        for (int i = 0; i < 4; ++i)
        {
            game.Press(KeyCode.RightArrow);
        }
        // Four Right presses finish Start_03, which leaves it JustCompleted.
        Assert.Equal(LevelState.JustCompleted, SaveStateManager.Instance().GetState("Start_03"));
        int step = grid.CurrentStep;
        string done = Board();
        GameObject gui = GameObject.Find("GameUIRoot");
        foreach (string method in new[] { "Undo", "Restart", "Redo", "BackToMap" })
        {
            // All four messages are sent in the same frame, before any time runs.
            gui.SendMessage(method);
        }
        // BackToMap would open the map after a 0.1 s fade; the finish fade waits longer.
        Engine.Run(1.2f);
        Assert.Equal("Start_03", Application.loadedLevelName);
        Assert.Equal(step, grid.CurrentStep);
        Assert.Equal(done, Board());
        // The R key is held for one frame without any further run, so the key path is checked as
        // well as the message.
        Input.SetKey(KeyCode.R, true);
        Engine.Frame();
        Input.SetKey(KeyCode.R, false);
        Assert.Equal(step, grid.CurrentStep);
        Assert.Equal(done, Board());
        Assert.Empty(game.Errors);
    }
}
