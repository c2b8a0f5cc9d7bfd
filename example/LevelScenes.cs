// The start: builds the level scenes (Tutorial and the other levels of lvlmapping.bin) from short text layouts and
// registers the prefabs that a saved step loads back through Resources.
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static partial class LevelScenes
{
    /// <summary>The levels in lvlmapping.bin order, all of tile set T1.</summary>
    public static readonly string[] Names = { "Tutorial", "Start_02", "Start_03" };

    /// <summary>
    /// One character a cell, top row first: # wall, ^ spike, o fruit, % box, G goal, @ portal (the first two
    /// are a pair), _ hole slot, ! fruit arrow hint (above a fruit), * plant (stands in a cell, blocks nothing),
    /// . empty; a bird is a letter a-f, its head the capital.
    /// </summary>
    public static readonly Dictionary<string, string[]> Layouts = new Dictionary<string, string[]>
    {
        { "Tutorial", new[] {
            "############",
            "#bB........#",
            "###........#",
            "#...!..!...#",
            "#aA.o..o..G#",
            "############" } },
        { "Start_02", new[] {
            "############",
            "#...^......#",
            "#aAo.%.@..*#",
            "######.#####",
            "#....@...G.#",
            "############" } },
        // Right of bird a's room, bird b's: a box chain against a wall, a spike shaft, a drop, a portal whose far end
        // (top left) has no room for a bird coming from the left, and a pit over the death line.
        { "Start_03", new[] {
            "##########################",
            "##########@..............#",
            "##########bbB%%.#.#......#",
            "#........########.#.....*#",
            "#aaA.___.########^#...@..#",
            "#######################..#" } },
    };

    /// <summary>Flattened prefab name (the object's name in a saved step) to its Resources path, as in prefabs.bin.</summary>
    public static readonly Dictionary<string, string> PrefabPaths = new Dictionary<string, string>
    {
        { "Bird", "Prefabs/Bird" }, { "Fruit", "Prefabs/Fruit" }, { "Box", "Prefabs/Box" },
    };

    /// <summary>The VertexAnimator folders of the head, body and tail; PC2.bin lists 13 move clips in each.</summary>
    public static readonly string[] PartFolders = { "Bird/Head", "Bird/Body", "Bird/Tail" };

    static readonly Color[] s_Colors = { new Color(1f, 0.3f, 0.2f, 1f), new Color(0.2f, 0.5f, 1f, 1f), new Color(0.3f, 0.9f, 0.3f, 1f),
        new Color(1f, 0.8f, 0.1f, 1f), new Color(0.7f, 0.3f, 0.9f, 1f), new Color(0.9f, 0.5f, 0.7f, 1f) };

    static GameObject s_Bird, s_Fruit, s_Box;

    public static void Register()
    {
        foreach (string name in Names)
        {
            string level = name;
            Application.RegisterScene(level, -1, () => Build(level));
        }
    }

    /// <summary>The tutorial hints now showing: hint animations that play, and fruit arrows that are active.</summary>
    public static List<string> VisibleHints()
    {
        List<string> hints = new List<string>();
        foreach (TutorialLegacyAnims t in UnityEngine.Object.FindObjectsOfType<TutorialLegacyAnims>())
        {
            if (t.GetComponent<Animation>().isPlaying)
            {
                hints.Add(t.name);
            }
        }
        foreach (FoodArrow a in UnityEngine.Object.FindObjectsOfType<FoodArrow>())
        {
            hints.Add(a.name);
        }
        hints.Sort(StringComparer.Ordinal);
        return hints;
    }

    // ---- building blocks ----

    /// <summary>A one-shot blank effect that removes itself once its short particle burst is over.</summary>
    static GameObject Fx(string a_Name)
    {
        GameObject go = Prefab(a_Name);
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        ps.loop = false;
        ps.duration = 0.2f;
        ps.startLifetime = 0.2f;
        go.AddComponent<KillWhenAnimationParticleDone>();
        return go;
    }

    static List<Point2DI> Cell()
    {
        return new List<Point2DI> { new Point2DI(0, 0) };
    }

    static T Occupier<T>(GameObject a_GO) where T : IOccupier
    {
        T o = a_GO.AddComponent<T>();
        o.m_Shape = Cell();
        return o;
    }

    /// <summary>An Animation holding clips of the given names and lengths.</summary>
    static Animation Clips(GameObject a_GO, params (string, float)[] a_Clips)
    {
        Animation anim = a_GO.AddComponent<Animation>();
        foreach ((string name, float length) in a_Clips)
        {
            Clip(anim, name, length);
        }
        return anim;
    }

    /// <summary>A clip added to the animation under its name, looping or not, with events (function, time, int).</summary>
    static AnimationClip Clip(Animation a_Anim, string a_Name, float a_Length, bool a_Loop = false, params (string, float, int)[] a_Events)
    {
        AnimationClip clip = SceneKit.Clip(a_Name, a_Length, a_Loop, a_Events);
        a_Anim.AddClip(clip, a_Name);
        return clip;
    }

    /// <summary>A tutorial hint: spawn, idle loop and despawn clips driven by TutorialLegacyAnims.</summary>
    static GameObject Hint(string a_Name, Transform a_Parent, float x = 0f, float y = 0f)
    {
        GameObject go = Go(a_Name, a_Parent, x, y, -1f);
        Clips(go, ("spawn", 0.5f), ("idle", 1f), ("despawn", 0.5f));
        TutorialLegacyAnims t = go.AddComponent<TutorialLegacyAnims>();
        t.spawnAnimName = "spawn";
        t.idleAnimName = "idle";
        t.despawnAnimName = "despawn";
        return go;
    }

    /// <summary>Blank art: an empty mesh and a plain material with a 4x4 gradient texture.</summary>
    static void Art(GameObject a_GO, string a_Material)
    {
        a_GO.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        Material mat = new Material(Shader.Find("Unlit"));
        mat.name = a_Material;
        mat.SetTexture("_GradientTex", new Texture2D(4, 4));
        a_GO.AddComponent<MeshRenderer>().sharedMaterial = mat;
    }

    /// <summary>A bird part: SnakeBody posed by point-cache clips of its folder, its transform saved with the step.</summary>
    static GameObject Part(string a_Name, string a_Folder)
    {
        GameObject go = Prefab(a_Name);
        Art(go, "SnakeBodyMat");
        go.AddComponent<VertexAnimator>().m_AnimFolder = a_Folder;
        go.AddComponent<SnakeBody>();
        go.AddComponent<TransformSaver>();
        return go;
    }

    /// <summary>The head's animator: idles and eating on layer 0, LookAround on layer 3, MovementState on layer 4.</summary>
    static void HeadAnimator(GameObject a_GO)
    {
        Animator a = a_GO.AddComponent<Animator>();
        a.AddState("Idles", 0, 2f, "Idles");
        a.AddState("Eat", 0, 0.5f, "eating");
        a.AddTransition(0, null, "Eat", "eat");
        a.AddTransition(0, "Eat", "Idles", null, 0f, true);
        a.AddState("LookAround", 3, 1f, "", true);
        a.AddState("MovementState", 4, 0.2f);
        a.AddState("Squash", 5, 0.2f);
    }

    /// <summary>The prefabs of a level scene; the three kept in saved steps are registered with Resources.</summary>
    static void MakePrefabs()
    {
        GameObject head = Part("BirdHead", PartFolders[0]);
        HeadAnimator(head);
        head.AddComponent<SnakeHead>();
        head.AddComponent<SnakeHeadAnimatorControl>();
        SnakeHeadSleepFX sleep = head.AddComponent<SnakeHeadSleepFX>();
        sleep.sleepFXPrefab = Prefab("SleepFX", typeof(ParticleSystem));
        sleep.localPosOffset = new Vector3(0f, 0.5f, -0.1f);
        SnakeEyeUVcontrol eye = head.AddComponent<SnakeEyeUVcontrol>();
        eye.headMsh = head.transform;
        eye.rightEyeJoint = Go("EyeJoint", head.transform, 0.1f, 0.1f).transform;
        eye.materialName = "SnakeBodyMat";

        s_Bird = Prefab("Bird", typeof(DynamicOccupier), typeof(TransformSaver));
        s_Bird.GetComponent<DynamicOccupier>().m_Pushable = true; // birds push each other; a loaded step puts them back at their cells
        Snake snake = s_Bird.AddComponent<Snake>();
        snake.m_Head = head;
        snake.m_Body = Part("BirdBody", PartFolders[1]);
        snake.m_Tail = Part("BirdTail", PartFolders[2]);
        snake.m_BodyPartsGroup = Prefab("BirdParts");
        snake.m_BeakDirection = new Point2DI(1, 0);
        snake.m_POI = new List<POIEntry> { new POIEntry { m_ID = "Fruit", m_AnimBool = "happy", m_SearchRadius = 3 } };
        snake.m_FallImpactEffect = Fx("FallImpactFX");
        snake.m_SegmentDeathEffect = Fx("SegmentDeathFX");
        snake.m_MoveEffect = Fx("MoveFX");
        snake.m_InvalidMoveEffect = Fx("InvalidMoveFX");
        snake.m_SpikedEffect = Fx("SpikedFX");
        snake.m_FellOffLevelEffect = Fx("FellOffFX");
        snake.m_WakeUpEffect = Fx("WakeUpFX");
        snake.m_FallImpactSoundEffect = Fx("FallImpactSoundFX");

        s_Fruit = Prefab("Fruit", typeof(TransformSaver));
        Occupier<StaticOccupier>(s_Fruit);
        Food food = s_Fruit.AddComponent<Food>();
        food.m_SpawnFX = Fx("FruitSpawnFX");
        food.m_SpawnFXCircle = Fx("FruitSpawnCircleFX");
        food.m_EatenFX = Fx("FruitEatenFX");
        food.m_EatenInitialBurstFX = Fx("FruitBurstFX");
        food.m_FruitColorForFX = new Color32(255, 120, 40, 255);
        s_Fruit.AddComponent<PointOfInterest>().m_ID = "Fruit";
        GameObject fruitArt = Go("FruitAnim", s_Fruit.transform);
        Art(fruitArt, "FruitMat");
        Animation spawn = Clips(fruitArt, ("FruitSpawn", 0.5f));
        spawn.clip = spawn["FruitSpawn"].clip;
        spawn.playAutomatically = false;
        fruitArt.AddComponent<FruitLegacyController>();

        s_Box = Prefab("Box", typeof(TransformSaver), typeof(Animator));
        Occupier<DynamicOccupier>(s_Box).m_Pushable = true;
        BoxLogic box = s_Box.AddComponent<BoxLogic>();
        box.m_FallImpactEffect = Fx("BoxImpactFX");
        box.m_PushedEffectGround = Fx("BoxPushedFX");
        box.m_PushedUpEffect = Fx("BoxPushedUpFX");
        box.m_GibPrefab = Fx("BoxGibFX");
        BoxLattice(s_Box);

        foreach (KeyValuePair<string, string> p in PrefabPaths)
        {
            Resources.Register(p.Value, Prefabs.Find(p.Key).gameObject);
        }
    }

    // ---- the level ----

    static void Build(string a_Level)
    {
        MakePrefabs();
        string[] rows = Layouts[a_Level];
        int w = rows[0].Length, h = rows.Length;

        GameObject gridGO = Root("GridLogic");
        GridLogic grid = gridGO.AddComponent<GridLogic>();
        grid.m_Width = w;
        grid.m_Height = h;
        grid.m_DeathY = -1;
        Root("Achievements").AddComponent<AchievementWorldCompleted>(); // listens for the level's end
        BoxCollider box = gridGO.AddComponent<BoxCollider>();
        box.center = new Vector3((w - 1) / 2f, (h - 1) / 2f, 0f);
        box.size = new Vector3(w, h, 1f);
        bool holes = string.Join("", rows).Contains("_");
        if (holes)
        {
            gridGO.AddComponent<FillAllWormHolesGoal>();
        }
        else
        {
            gridGO.AddComponent<TakeAllFoodGoal>();
            gridGO.AddComponent<AllSnakesInGoal>();
        }

        // Birds first, in letter order, so the first one is selected at the start.
        SortedDictionary<char, List<Point2DI>> birds = new SortedDictionary<char, List<Point2DI>>();
        Dictionary<char, Point2DI> heads = new Dictionary<char, Point2DI>();
        for (int r = 0; r < h; ++r)
        {
            for (int x = 0; x < w; ++x)
            {
                char c = rows[r][x];
                char k = char.ToLowerInvariant(c);
                if (k >= 'a' && k <= 'f')
                {
                    if (!birds.ContainsKey(k))
                    {
                        birds[k] = new List<Point2DI>();
                    }
                    birds[k].Add(new Point2DI(x, h - 1 - r));
                    if (char.IsUpper(c))
                    {
                        heads[k] = new Point2DI(x, h - 1 - r);
                    }
                }
            }
        }
        int colour = 0;
        foreach (KeyValuePair<char, List<Point2DI>> b in birds)
        {
            Point2DI at = heads[b.Key];
            GameObject bird = Place(s_Bird, gridGO.transform, at.X, at.Y);
            bird.GetComponent<Snake>().m_SnakeColor = s_Colors[colour++];
            foreach (Point2DI p in b.Value)
            {
                Go("Part", bird.transform, p.X - at.X, p.Y - at.Y);
            }
        }

        GameObject goal = null;
        List<Portal> portals = new List<Portal>();
        List<GameObject> arrows = new List<GameObject>();
        for (int r = 0; r < h; ++r)
        {
            for (int x = 0; x < w; ++x)
            {
                int y = h - 1 - r;
                switch (rows[r][x])
                {
                    case '#': Occupier<StaticOccupier>(Go("Wall", gridGO.transform, x, y)); break;
                    case '^': Occupier<Spike>(Go("Spike", gridGO.transform, x, y)); break;
                    case 'o': Place(s_Fruit, gridGO.transform, x, y); break;
                    case '%': Place(s_Box, gridGO.transform, x, y); break;
                    case '_': Go("Slot", gridGO.transform, x, y).AddComponent<WormPartGoalSlot>(); break;
                    case '*': Plant(Occupier<StaticTransparentOccupier>(Go("Plant", gridGO.transform, x, y)).gameObject); break;
                    case '!':
                        GameObject arrow = Go("FruitArrow" + (arrows.Count + 1), gridGO.transform, x, y);
                        arrow.AddComponent<FoodArrow>();
                        arrows.Add(arrow);
                        break;
                    case 'G': case 'g': goal = MakeGoal(gridGO.transform, x, y); break;
                    case '@': portals.Add(MakePortal(gridGO.transform, x, y, portals.Count + 1)); break;
                }
            }
        }
        for (int i = 0; i + 1 < portals.Count; i += 2)
        {
            portals[i].m_EndPoint = portals[i + 1].gameObject;
            portals[i + 1].m_EndPoint = portals[i].gameObject;
        }

        Scenery(a_Level, MakeCamera(w, h), w, h);
        Gui();
        if (a_Level == "Tutorial")
        {
            Tutorial(grid, arrows, goal);
        }
        ActivateRoots();
    }

    /// <summary>A scene copy of a prefab at a grid cell, keeping the prefab's (flattened) name.</summary>
    static GameObject Place(GameObject a_Prefab, Transform a_Grid, int x, int y)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(a_Prefab);
        go.name = a_Prefab.name;
        go.transform.parent = a_Grid;
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    static GameObject MakeGoal(Transform a_Grid, int x, int y)
    {
        GameObject go = Go("Goal", a_Grid, x, y);
        go.AddComponent<WormGoal>();
        go.AddComponent<PlaySoundOnEnter>();
        GameObject fx = Go("GoalFX", go.transform, 0f, 0f, 0.1f);
        fx.transform.localScale = Vector3.one * 3f;
        fx.AddComponent<Animator>();
        Goal2UV uv = fx.AddComponent<Goal2UV>();
        uv.thisCol = fx.AddComponent<SphereCollider>();
        uv.goalMat = new Material(Shader.Find("Unlit"));
        uv.goalParticleMat = new Material(Shader.Find("Unlit"));
        uv.fxOpen = Go("OpenFX", fx.transform).AddComponent<ParticleSystem>();
        uv.fxOpenBurst = Go("OpenBurstFX", fx.transform).AddComponent<ParticleSystem>();
        uv.fxClosed = Go("ClosedFX", fx.transform).AddComponent<ParticleSystem>();
        uv.fxOpen.playOnAwake = uv.fxOpenBurst.playOnAwake = false;
        uv.fxOpenBurst.loop = false;
        return go;
    }

    /// <summary>A portal end: Portal with its TeleportAnimator (Teleport01/02 clips) as first child.</summary>
    static Portal MakePortal(Transform a_Grid, int x, int y, int a_Index)
    {
        GameObject go = Go("Portal" + a_Index, a_Grid, x, y);
        GameObject animator = Go("TeleportAnimator", go.transform);
        Clips(animator, ("Teleport01", 0.3f), ("Teleport02", 0.3f)).playAutomatically = false;
        Art(go, "TeleporterMat");
        go.AddComponent<TeleporterSaturation>().targetMesh = go;
        Portal p = go.AddComponent<Portal>();
        p.m_FailedBlocked = Fx("PortalBlockedFX" + a_Index);
        p.m_FailedNotBlocked = Fx("PortalFreeFX" + a_Index);
        p.m_DeactivatedEffect = Prefab("PortalDeactivated" + a_Index);
        p.m_TeleportSoundEffect = Fx("TeleportSoundFX" + a_Index);
        p.m_TeleportFailedEffect = Fx("TeleportFailedFX" + a_Index);
        p.m_DeactivatedEffectJoint = animator.transform;
        return p;
    }

    /// <summary>GameCamera: Camera, GameCameraMovement and the cloud transition, over the middle of the grid.</summary>
    static GameObject MakeCamera(int w, int h)
    {
        GameObject go = Root("GameCamera", (w - 1) / 2f, (h - 1) / 2f, -10f);
        go.tag = "MainCamera";
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = h / 2f;
        GameCameraMovement m = go.AddComponent<GameCameraMovement>();
        m.m_ZoomFactor = 10f;
        m.m_MinZoom = 1.5f;
        m.m_AnimTowardsSnakeFactor = 3f;
        m.m_SnakeGridHelper = Prefab("SnakeGridHelper");
        m.m_SnakeMouseMoveHelper = Prefab("MouseMoveHelper");
        Go("MovingArrow", m.m_SnakeMouseMoveHelper.transform).AddComponent<MeshRenderer>();
        m.m_UndoFailed = Fx("UndoFailedFX");
        m.m_UndoSucceeded = Fx("UndoSucceededFX");
        m.m_RestartLevel = Fx("RestartFX");
        m.m_GoalPointer = Prefab("GoalPointer", typeof(GoalPointerArt));
        Clouds(go);
        return go;
    }

    static void Button(string a_Name, Transform a_Parent, MonoBehaviour a_Target, string a_Method)
    {
        GameObject go = Go(a_Name, a_Parent);
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(a_Target, a_Method));
    }

    /// <summary>
    /// GameUIRoot (GUICallbacks, undo effect) holding GameUIRootJr (undo effect) with the Container of the level
    /// buttons (the undo effect goes under "Undo"), and the inactive SettingsOverlay with the grid toggle.
    /// </summary>
    static void Gui()
    {
        GameObject root = Root("GameUIRoot");
        root.AddComponent<UIRoot>();
        GUICallbacks gui = root.AddComponent<GUICallbacks>();
        GameObject undoFX = Fx("UndoFX");
        root.AddComponent<TriggerEffectOnUndo>().m_Effect = undoFX;
        GameObject jr = Go("GameUIRootJr", root.transform);
        jr.AddComponent<TriggerEffectOnUndo>().m_Effect = undoFX;
        Transform container = Go("Container", jr.transform).transform;
        Button("Undo", container, gui, "Undo");
        Button("Redo", container, gui, "Redo");
        Button("Restart", container, gui, "Restart");
        Button("BackToMap", container, gui, "BackToMap");
        GameObject overlay = Go("SettingsOverlay", root.transform);
        overlay.SetActive(false);
        // SettingsButton opens the overlay with the grid toggle (GridPainter on the root draws the grid), Close shuts it.
        Go("SettingsButton", container).AddComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            { container.gameObject.SetActive(false); overlay.SetActive(true); gui.GUIVisibleChanged(); }));
        Go("Close", overlay.transform).AddComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            { overlay.SetActive(false); container.gameObject.SetActive(true); gui.GUIVisibleChanged(); }));
        GridPainter painter = root.AddComponent<GridPainter>();
        painter.m_Mat = new Material(Shader.Find("Unlit"));
        UIToggle grid = Go("ToggleGrid", overlay.transform).AddComponent<UIToggle>();
        grid.onChange.Add(new EventDelegate(gui, "GridPaintChanged"));
        grid.onChange.Add(new EventDelegate(painter, "CheckBoxChanged"));
    }

    /// <summary>
    /// The tutorial's hints: move hints that give way to camera hints, the fruit arrows, the bird switch hint, the
    /// undo hints for a bird of three cells eating the second fruit, and the goal hint near the goal.
    /// </summary>
    static void Tutorial(GridLogic a_Grid, List<GameObject> a_Arrows, GameObject a_Goal)
    {
        GameObject go = Root("TutorialHints");
        TutorialStuff t = go.AddComponent<TutorialStuff>();
        t.m_GridLogic = a_Grid.gameObject;
        t.moveTutorial = Go("MoveHints", go.transform);
        Hint("MoveHint", t.moveTutorial.transform, 2f, 2f);
        t.camTutorial = Go("CamHints", go.transform);
        Hint("PanHint", t.camTutorial.transform, 5f, 3f);
        Hint("ZoomHint", t.camTutorial.transform, 6f, 3f);
        t.camTutorial.SetActive(false);
        t.fruit1Arrow = a_Arrows[0];
        t.fruit2Arrow = a_Arrows[1];
        Point2DI fruit2 = new Point2DI(a_Arrows[1].transform.localPosition) + new Point2DI(0, -1);
        t.m_FruitCell1 = new Point2DI(a_Arrows[0].transform.localPosition) + new Point2DI(0, -1);
        t.m_FruitCell2 = fruit2;

        GameObject sw = Go("SwitchBird", go.transform);
        sw.AddComponent<SwitchBirdTutorial>();
        Hint("SwitchHint", sw.transform, 2f, 5f);

        List<Point2DI> shape = new List<Point2DI> { new Point2DI(0, 0), new Point2DI(-1, 0), new Point2DI(-2, 0) };
        TriggerStuckFoodUndo stuck = Go("StuckFoodUndo", go.transform).AddComponent<TriggerStuckFoodUndo>();
        stuck.m_FruitCell = fruit2;
        stuck.m_SnakeShapeToTrigger = shape;
        stuck.m_Effect = Prefab("UndoHint", typeof(UndoFireTV));
        RemoveWhenGridLogicSteps remove = stuck.m_Effect.AddComponent<RemoveWhenGridLogicSteps>();
        remove.m_UseTrigger = false;
        Hint("UndoButtonHint", stuck.m_Effect.transform);

        TriggerFoodUndoFireTV fire = Go("FoodUndo", go.transform).AddComponent<TriggerFoodUndoFireTV>();
        fire.m_FruitCell = fruit2;
        fire.m_SnakeShapeToTrigger = new List<Point2DI>(shape);
        Hint("UndoKeyHint", fire.transform, fruit2.X, fruit2.Y + 2);

        Vector3 at = a_Goal.transform.localPosition;
        VisibleInArea area = Go("GoalArea", go.transform).AddComponent<VisibleInArea>();
        area.m_Point = at;
        area.m_HalfWidth = new Vector3(3.5f, 1.5f, 1f);
        Hint("GoalHint", area.transform, at.x, at.y + 1f);
    }
}

/// <summary>The goal arrow's blank art: shown or hidden by the camera's Visible message.</summary>
public class GoalPointerArt : MonoBehaviour
{
    public bool m_Shown;

    void Visible(bool a_Shown)
    {
        m_Shown = a_Shown;
    }
}
