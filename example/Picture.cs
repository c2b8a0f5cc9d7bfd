// The start: draws the running scene as text (grid cells, world map nodes, camera, visible widgets and texts).
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Picture
{
    static GridLogic s_Grid;
    static readonly Dictionary<Color, char> s_Letters = new Dictionary<Color, char>();

    /// <summary>
    /// The scene name; the level grid or the world map nodes with the camera; then the active
    /// buttons without a label, toggles, popup lists, labels and text meshes.
    /// </summary>
    public static string Draw()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("== ").Append(Application.loadedLevelName).Append(" ==\n");
        GridLogic grid = Object.FindObjectOfType<GridLogic>();
        LevelGrid map = Object.FindObjectOfType<LevelGrid>();
        if (grid != null)
        {
            DrawGrid(grid, sb);
        }
        if (map != null)
        {
            DrawMap(map, sb);
        }
        Camera cam = Camera.main;
        if ((grid != null || map != null) && cam != null)
        {
            Vector3 at = cam.transform.position;
            sb.Append(string.Format(CultureInfo.InvariantCulture, "camera {0:0.00} {1:0.00} size {2:0.00}\n", at.x, at.y, cam.orthographicSize));
        }
        // The map's lock, a private field as an inspector shows it.
        LevelSelectorCamera selector = Object.FindObjectOfType<LevelSelectorCamera>();
        if (selector != null && (bool)typeof(LevelSelectorCamera).GetField("m_Locked", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(selector))
        {
            sb.Append(selector.GetComponent<Animation>().isPlaying ? "map locked: intro playing\n" : "map locked: a key or touch plays the intro\n");
        }
        foreach (GoalPointerArt arrow in Object.FindObjectsOfType<GoalPointerArt>())
        {
            if (arrow.m_Shown)
            {
                Vector3 p = arrow.transform.position;
                sb.Append(string.Format(CultureInfo.InvariantCulture, "goal arrow {0:0.00} {1:0.00} angle {2:0}\n", p.x, p.y, arrow.transform.eulerAngles.z));
            }
        }
        List<string> hints = LevelScenes.VisibleHints();
        if (hints.Count > 0)
        {
            sb.Append("hints: ").Append(string.Join(" ", hints)).Append('\n');
        }
        List<string> buttons = new List<string>();
        foreach (UIButton b in Object.FindObjectsOfType<UIButton>())
        {
            // A button with a label shows through its label.
            if (b.gameObject.activeInHierarchy && b.GetComponentInChildren<UILabel>() == null)
            {
                buttons.Add(b.name);
            }
        }
        if (buttons.Count > 0)
        {
            sb.Append("buttons: ").Append(string.Join(" ", buttons)).Append('\n');
        }
        foreach (UIToggle t in Object.FindObjectsOfType<UIToggle>())
        {
            Text(sb, "toggle", t.gameObject, t.value ? "on" : "off");
        }
        foreach (UIPopupList p in Object.FindObjectsOfType<UIPopupList>())
        {
            Text(sb, "popup", p.gameObject, p.value + " of " + string.Join(", ", p.items));
        }
        foreach (UILabel l in Object.FindObjectsOfType<UILabel>())
        {
            Text(sb, "label", l.gameObject, l.text);
        }
        foreach (TextMesh m in Object.FindObjectsOfType<TextMesh>())
        {
            Text(sb, "text", m.gameObject, m.text);
        }
        Settings(sb);
        return sb.ToString();
    }

    /// <summary>
    /// What the menus change that no widget shows: the selected widget, the muted sound, the screen
    /// (while a settings overlay is open), the grid overlay, and the transition clouds while they show.
    /// </summary>
    static void Settings(StringBuilder a_Sb)
    {
        GameObject selected = UICamera.selectedObject;
        if (selected != null && selected.activeInHierarchy)
        {
            UILabel label = selected.GetComponentInChildren<UILabel>();
            Text(a_Sb, "selected", selected, label != null && label.text.Length > 0 ? label.text : selected.name);
        }
        List<string> muted = new List<string>(DarkTonic.MasterAudio.MasterAudio.MutedPlaylists);
        muted.AddRange(DarkTonic.MasterAudio.MasterAudio.MutedBuses);
        if (muted.Count > 0)
        {
            a_Sb.Append("muted: ").Append(string.Join(", ", muted)).Append('\n');
        }
        if (GameObject.Find("SettingsOverlay") != null)
        {
            a_Sb.Append(string.Format("screen {0}x{1} {2}  antialiasing {3}  quality {4}\n", Screen.width, Screen.height,
                Screen.fullScreen ? "fullscreen" : "window", QualitySettings.antiAliasing, QualitySettings.names[QualitySettings.GetQualityLevel()]));
        }
        TitleScreenCamera title = Object.FindObjectOfType<TitleScreenCamera>();
        if (title != null && title.logo != null)
        {
            Transform logo = title.logo.transform;
            a_Sb.Append(string.Format(CultureInfo.InvariantCulture, "logo at {0:0.00} {1:0.00} scale {2:0.00}\n", logo.position.x, logo.position.y, logo.localScale.x));
        }
        GameObject grid = GameObject.Find("Grid");
        if (grid != null && grid.GetComponent<MeshFilter>() != null)
        {
            a_Sb.Append("grid overlay: ").Append(grid.GetComponent<MeshFilter>().sharedMesh.triangles.Length / 6).Append(" lines\n");
        }
        GameObject cloud = GameObject.Find("CloudUL(Clone)");
        if (cloud != null && Camera.main != null)
        {
            Vector2 d = cloud.transform.position - Camera.main.transform.position;
            a_Sb.Append(string.Format(CultureInfo.InvariantCulture, "clouds {0:0.00} from the centre\n", d.magnitude));
        }
        CreditsTimingCoordinator fx = Object.FindObjectOfType<CreditsTimingCoordinator>();
        if (fx != null)
        {
            // The credits: the height of each shown entry, the firework trails flying and whether the hidden effects show.
            a_Sb.Append("credits at");
            foreach (CreditsTextMeshEntry e in Object.FindObjectsOfType<CreditsTextMeshEntry>())
            {
                a_Sb.Append(string.Format(CultureInfo.InvariantCulture, " {0} {1:0.00}", e.name, e.transform.position.y));
            }
            int trails = Object.FindObjectsOfType<LevelDoneRocketTrailMovement>().Length;
            a_Sb.Append("  fireworks ").Append(trails).Append("  effects ").Append(fx.GetComponentsInChildren<ParticleSystem>().Length > 0 ? "on" : "off").Append('\n');
        }
    }

    static void Text(StringBuilder a_Sb, string a_Kind, GameObject a_GO, string a_Text)
    {
        if (a_GO.activeInHierarchy && !string.IsNullOrEmpty(a_Text))
        {
            Transform parent = a_GO.transform.parent;
            a_Sb.Append(a_Kind).Append(' ').Append(parent != null ? parent.name + "/" : "").Append(a_GO.name)
                .Append(": ").Append(a_Text.Replace("\n", " / ")).Append('\n');
        }
    }

    /// <summary>
    /// A bird's letter, given per colour in the order the birds are first seen in this level, so
    /// it stays the same through undo, death and reload.
    /// </summary>
    static char Letter(Snake a_Snake)
    {
        if (!s_Letters.TryGetValue(a_Snake.m_SnakeColor, out char c))
        {
            c = (char)('a' + s_Letters.Count % 26);
            s_Letters[a_Snake.m_SnakeColor] = c;
        }
        return c;
    }

    /// <summary>
    /// The character of the highest ranked thing in the cell: bird, box, fruit, spike, goal,
    /// portal, slot, wall, plant or other occupier. Things that fill no cell (no IOccupier, no goal) are
    /// not drawn.
    /// </summary>
    static char Cell(GridLogic a_Grid, Point2DI a_Cell)
    {
        char best = '.';
        int rank = 0;
        foreach (GameObject go in a_Grid.WhatOccupies(a_Cell))
        {
            char c;
            int r;
            Snake snake = go.GetComponent<Snake>();
            if (snake != null)
            {
                c = Letter(snake);
                if ((a_Grid.GetPosition(go) + IOccupier.GetShape(go)[0]).Equals(a_Cell))
                {
                    c = char.ToUpperInvariant(c);
                }
                r = 9;
            }
            else if (go.GetComponent<BoxLogic>() != null) { c = '%'; r = 8; }
            else if (go.GetComponent<Food>() != null) { c = 'o'; r = 7; }
            else if (go.GetComponent<Spike>() != null) { c = '^'; r = 6; }
            else if (go.GetComponent<WormGoal>() != null) { c = go.GetComponent<WormGoal>().m_Open ? 'G' : 'g'; r = 5; }
            else if (go.GetComponent<Portal>() != null) { c = '@'; r = 4; }
            else if (go.GetComponent<WormPartGoalSlot>() != null) { c = '_'; r = 3; }
            else if (go.GetComponent<StaticOccupier>() != null) { c = '#'; r = 2; }
            else if (go.GetComponent<StaticTransparentOccupier>() != null) { c = '*'; r = 1; }
            else if (go.GetComponent<IOccupier>() != null) { c = '?'; r = 1; }
            else { continue; }
            if (r > rank)
            {
                best = c;
                rank = r;
            }
        }
        return best;
    }

    static void DrawGrid(GridLogic a_Grid, StringBuilder a_Sb)
    {
        if (a_Grid != s_Grid)
        {
            s_Grid = a_Grid;
            s_Letters.Clear();
        }
        foreach (Snake s in a_Grid.GetComponentsInChildren<Snake>())
        {
            Letter(s);
        }
        for (int y = (int)a_Grid.m_Height - 1; y >= 0; --y)
        {
            for (int x = 0; x < (int)a_Grid.m_Width; ++x)
            {
                a_Sb.Append(Cell(a_Grid, new Point2DI(x, y)));
            }
            a_Sb.Append('\n');
        }
        GameCameraMovement cam = Object.FindObjectOfType<GameCameraMovement>();
        string bird = cam != null && cam.m_CurSnake != null ? Letter(cam.m_CurSnake.GetComponent<Snake>()).ToString() : "-";
        bool finished = true;
        foreach (MonoBehaviour goal in a_Grid.GetComponents<MonoBehaviour>())
        {
            // IGoal is internal to the game, so its three kinds are asked one by one.
            if (goal is TakeAllFoodGoal f && !f.Completed() || goal is AllSnakesInGoal s && !s.Completed()
                || goal is FillAllWormHolesGoal w && !w.Completed())
            {
                finished = false;
            }
        }
        a_Sb.Append("step ").Append(a_Grid.CurrentStep).Append('/').Append(a_Grid.MaxStep).Append("  bird ").Append(bird)
            .Append("  resolved ").Append(a_Grid.IsResolved() ? "yes" : "no").Append("  finished ").Append(finished ? "yes" : "no").Append('\n');
    }

    static void DrawMap(LevelGrid a_Map, StringBuilder a_Sb)
    {
        Point2DI selected = null;
        try
        {
            selected = a_Map.GetSelected();
        }
        catch (System.NullReferenceException)
        {
            // No selector yet (before Start), or no node held the level to start on.
        }
        foreach (LevelNode node in a_Map.GetComponentsInChildren<LevelNode>())
        {
            Point2DI at = new Point2DI(node.transform.localPosition);
            a_Sb.Append(at.Equals(selected) ? "> " : "  ").Append(node.Level).Append(' ').Append(node.CurrentLevelState)
                .Append(" (").Append(at.X).Append(',').Append(at.Y).Append(')');
            // The prefabs the node shows, each with its number mesh if it has one.
            foreach (Transform shown in node.transform)
            {
                if (shown.name.EndsWith("(Clone)"))
                {
                    a_Sb.Append(' ').Append(shown.name.Replace("(Clone)", ""));
                    if (shown.Find("levelnode_root/levelnode_body/Number(Clone)") != null)
                    {
                        a_Sb.Append(" #").Append(node.m_Number);
                    }
                }
            }
            // The final level's animator flags that LastLevelUnlock has set.
            LastLevelUnlock last = node.GetComponent<LastLevelUnlock>();
            if (last != null)
            {
                Animator anim = node.transform.GetChild(0).GetComponent<Animator>();
                List<string> flags = new List<string> { "allSkip", "allCompleted" };
                for (int i = 1; i <= last.m_Levels.Count; ++i)
                {
                    flags.Add(i + "Skip");
                    flags.Add(i + "Done");
                }
                a_Sb.Append(" flags:").Append(string.Join(",", flags.FindAll(f => anim.GetBool(f))));
            }
            a_Sb.Append('\n');
        }
    }
}
