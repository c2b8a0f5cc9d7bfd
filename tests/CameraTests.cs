using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Camera and pointer play in the Tutorial (12x6; bird a at (1..2,1), b at (1..2,4), goal at (10,1)); the MouseTest
// developer aid.
public class CameraTests
{
    static Game Tutorial(int a_Width = 1280)
    {
        Game game = new Game();
        Screen.width = a_Width;
        Screen.height = 720;
        game.Load("Tutorial");
        return game;
    }

    static Camera Cam => Camera.main;

    static Vector3 Px(float x, float y) { return Cam.WorldToScreenPoint(new Vector3(x, y, 0f)); }

    static void Frames(int n, System.Action<int> a_Each)
    {
        for (int i = 1; i <= n; ++i, Engine.Frame())
        {
            a_Each(i);
        }
    }

    // Presses, moves towards a_To over 60 frames, stopping after a_Frames; a full drag lets go.
    static void Drag(Vector3 a_From, Vector3 a_To, int a_Button = 0, int a_Frames = 60)
    {
        Input.mousePosition = a_From;
        Engine.Frame();
        Input.SetMouseButton(a_Button, true);
        Frames(a_Frames, i => Input.mousePosition = Vector3.Lerp(a_From, a_To, i / 60f));
        if (a_Frames == 60) Release(a_Button);
    }

    static void Release(int a_Button = 0)
    {
        Input.SetMouseButton(a_Button, false);
        Engine.Run(1);
    }

    static void Scroll(float a_Amount)
    {
        Input.SetAxis("Mouse ScrollWheel", a_Amount);
        Engine.Frame();
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Engine.Run(1);
    }

    static void Hold(KeyCode a_Key, float a_Seconds)
    {
        Input.SetKey(a_Key, true);
        Engine.Run(a_Seconds);
        Input.SetKey(a_Key, false);
        Engine.Run(1);
    }

    // Fingers touch, move in 10 frames and lift at frame 11, or at a_Lift[i].
    static void Fingers(Vector2[] a_From, Vector2[] a_To, params int[] a_Lift)
    {
        for (int f = 0; f <= 11; ++f)
        {
            List<Touch> touches = new List<Touch>();
            for (int i = 0; i < a_From.Length; ++i)
            {
                int lift = i < a_Lift.Length ? a_Lift[i] : 11;
                TouchPhase phase = f == 0 ? TouchPhase.Began : f == lift ? TouchPhase.Ended : TouchPhase.Moved;
                if (f <= lift)
                {
                    touches.Add(new Touch { fingerId = i, position = Vector2.Lerp(a_From[i], a_To[i], Mathf.Min(f, 10) / 10f), phase = phase });
                }
            }
            Input.SetTouches(touches.ToArray());
            Engine.Frame();
        }
        Input.SetTouches();
        Engine.Run(1);
    }

    static void Swipe(Vector2 a_From, Vector2 a_To) { Fingers(new[] { a_From }, new[] { a_To }); }

    static GameObject[] MoveHelpers()
    {
        return System.Array.FindAll(Object.FindObjectsOfType<GameObject>(), g => g.name == "MouseMoveHelper(Clone)");
    }

    [Fact]
    public void ClickSelectsTheSecondBirdAndADragMovesItTwoCells()
    {
        Game game = Tutorial();
        GameCameraMovement mover = Game.Find<GameCameraMovement>();
        GridLogic grid = Game.Find<GridLogic>();
        GameObject b = grid.WhatOccupies(new Point2DI(2, 4)).Find(o => o.GetComponent<Snake>() != null);
        Drag(Px(2, 4), Px(2, 4));
        Assert.Same(b, mover.m_CurSnake);
        Drag(Px(2, 4), Px(4.5f, 4));
        Assert.Equal(4, grid.GetPosition(b).X);
        Assert.Equal(2, grid.CurrentStep);
        Drag(Px(5, 3), Px(5, 3), 2);
        Assert.Equal(1, grid.CurrentStep);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void ClipKeepsTheViewInsideTheGridAtEveryZoom()
    {
        // On the wider screen the grid's width bounds the view, on the other its height.
        foreach (int width in new[] { 1280, 2400 })
        {
            Game game = Tutorial(width);
            Bounds box = Game.Find<GridLogic>().GetComponent<BoxCollider>().bounds;
            float largest = Mathf.Min(box.extents.y, box.extents.x / Cam.aspect);
            foreach (float size in new[] { 1.5f, 2.2f, 3f, 20f })
            {
                foreach (Vector2 far in new[] { -99 * Vector2.one, 99 * Vector2.one, new Vector2(-99, 99), new Vector2(99, -99) })
                {
                    Cam.orthographicSize = size;
                    Cam.transform.position = new Vector3(far.x, far.y, -10f);
                    Engine.Frame();
                    Vector3 c = Cam.transform.position, half = new Vector3(Cam.orthographicSize * Cam.aspect, Cam.orthographicSize);
                    Assert.Equal(Mathf.Min(size, largest), half.y, 3);
                    for (int k = 0; k < 2; ++k)
                    {
                        float lo = c[k] - half[k], hi = c[k] + half[k];
                        Assert.True(lo > box.min[k] - 0.001f && hi < box.max[k] + 0.001f);
                        // Pushed back just inside: the view touches the edge it was pushed past.
                        Assert.True(size > largest || Mathf.Abs(far[k] < 0 ? lo - box.min[k] : hi - box.max[k]) < 0.001f);
                    }
                }
            }
            Assert.Empty(game.Errors);
        }
    }

    [Fact]
    public void GoalArrowShowsOnlyWhenTheGoalIsOutOfView()
    {
        Game game = Tutorial();
        GameCameraMovement mover = Game.Find<GameCameraMovement>();
        GoalPointerArt arrow = Game.Find<GoalPointerArt>();
        Vector3 goal = Game.Find<WormGoal>().transform.position;
        Assert.False(arrow.m_Shown);

        // The zoom keys zoom in; the camera then eases to bird a and clips at the left: the arrow sits at the right
        // edge less the padding, at the goal's height, in front of the grid, pointing at the goal.
        Hold(KeyCode.Equals, 2);
        Assert.Equal(1.5f, Cam.orthographicSize, 3);
        Assert.True(arrow.m_Shown);
        Vector3 c = Cam.transform.position, at = arrow.transform.position;
        float w = Cam.orthographicSize * Cam.aspect;
        Assert.Equal(new Vector3(c.x + w - mover.m_GoalArrowPadding, goal.y, c.z + 1f).ToString(), at.ToString());
        Assert.Equal(1f, Vector3.Dot(arrow.transform.rotation * Vector3.up, new Vector3(goal.x - at.x, goal.y - at.y).normalized), 3);

        // Just past the view's edge but within the visible distance there is no arrow; beyond it there is.
        mover.m_TargetLookAt = null;
        foreach (float off in new[] { -0.05f, 0.05f })
        {
            Cam.transform.position = new Vector3(goal.x - w - mover.m_GoalArrowVisibleDistance - off, 1f, -10f);
            Engine.Frame();
            Assert.Equal(off > 0, arrow.m_Shown);
        }
        // The pan keys bring the goal into view.
        Hold(KeyCode.L, 2);
        Assert.False(arrow.m_Shown);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void TouchAndDragRules()
    {
        Game game = Tutorial();
        GridLogic grid = Game.Find<GridLogic>();
        Swipe(Px(2, 4), Px(2, 4));
        GameObject b = Game.Find<GameCameraMovement>().m_CurSnake;
        Assert.Equal(new Point2DI(2, 4), grid.GetPosition(b));

        // A swipe of 40 pixels or less does nothing; a longer one moves a cell its way.
        Vector3 from = Px(2, 4);
        Swipe(from, from + new Vector3(40f, 0f));
        Assert.Equal(0, grid.CurrentStep);
        Swipe(from, from + new Vector3(45f, 5f));
        Assert.Equal(3, grid.GetPosition(b).X);

        // Once a second finger has touched, the one left behind does nothing until all have lifted.
        from = Px(3, 4);
        Vector3 down = from - new Vector3(0f, 200f);
        Fingers(new Vector2[] { from, down }, new Vector2[] { from + new Vector3(100f, 0f), down }, 11, 3);
        Assert.Equal(1, grid.CurrentStep);

        // A drag mostly up into the wall tries the other axis once that too goes past a cell. While the button is
        // held the two move helpers show, each arrow placed and scaled by the drag along its axis since the press.
        Drag(Px(3, 4), Px(5.6f, 7.6f), 0, 10);
        List<string> scales = new List<string>();
        foreach (GameObject g in MoveHelpers())
        {
            Transform arrow = g.transform.Find("MovingArrow");
            scales.Add(arrow.localPosition.x.ToString("0.00") + " " + arrow.localScale.ToString());
        }
        scales.Sort();
        Assert.Equal(new[] { "0.39 (0.4, 0.4, 0.4)", "0.54 (0.5, 0.5, 0.5)" }, scales);
        Frames(20, i => Input.mousePosition = Vector3.Lerp(Px(3, 4), Px(5.6f, 7.6f), (i + 10) / 60f));
        Release();
        Assert.Empty(MoveHelpers());
        Assert.Equal(4, grid.GetPosition(b).X);
        Assert.Equal(2, grid.CurrentStep);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void ZoomStaysWithinItsBounds()
    {
        Game game = Tutorial();
        float min = Game.Find<GameCameraMovement>().m_MinZoom, max = 3f;

        // The scroll wheel zooms about the pointer: a little, the point under it stays put; a lot, up to a bound.
        Vector3 pointer = Px(7, 3);
        Input.mousePosition = pointer;
        Scroll(-1f);
        Assert.InRange(Cam.orthographicSize, min + 0.1f, max - 0.1f);
        Assert.Equal(new Vector3(7f, 3f).ToString(), Cam.ScreenToWorldPoint(pointer).ToString());
        Scroll(-20f);
        Assert.Equal(min, Cam.orthographicSize, 3);
        Scroll(20f);
        Assert.Equal(max, Cam.orthographicSize, 3);
        Hold(KeyCode.PageUp, 3);
        Assert.Equal(min, Cam.orthographicSize, 3);
        Hold(KeyCode.PageDown, 3);
        Assert.Equal(max, Cam.orthographicSize, 3);
        // A pinch outward zooms in, inward out.
        Vector2 mid = new Vector2(640f, 360f), near = new Vector2(60f, 0f), wide = new Vector2(560f, 0f);
        Fingers(new[] { mid - near, mid + near }, new[] { mid - wide, mid + wide });
        Assert.Equal(min, Cam.orthographicSize, 3);
        Fingers(new[] { mid - wide, mid + wide }, new[] { mid - near, mid + near });
        Assert.Equal(max, Cam.orthographicSize, 3);
        Assert.Empty(game.Errors);
    }

    static T Put<T>(float x, float y, float z = 0f) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.position = new Vector3(x, y, z);
        return go.AddComponent<T>();
    }

    [Fact]
    public void MouseTestFollowsADragCellByCell()
    {
        Game game = new Game();
        Engine.Reset();
        Screen.width = 1280;
        Screen.height = 720;
        Put<Camera>(0f, 0f, -10f).tag = "MainCamera";

        // MouseTest (a developer aid) follows a drag cell by cell, yellow while dragged, blue once let go.
        GameObject dragged = Put<BoxCollider>(3f, 0f).gameObject;
        dragged.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        dragged.AddComponent<MouseTest>();
        Drag(Px(3f, 0f), Px(1.2f, 2.8f), 0, 59);
        Assert.Equal(new Vector3(1f, 3f, 0f), dragged.transform.position);
        Assert.Equal(Color.yellow, dragged.GetComponent<Renderer>().material.color);
        Release();
        Assert.Equal(Color.blue, dragged.GetComponent<Renderer>().material.color);
        Assert.Empty(game.Errors);
    }
}
