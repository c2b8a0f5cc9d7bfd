// The start: builds the menu scenes (splash, title screen, world map, credits) from the project's own components.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using static SceneKit;

public static class MenuScenes
{
    static readonly List<Behaviour> s_Late = new List<Behaviour>();

    /// <summary>
    /// Registers the splash (0), the title screen (1, T1_TitleScreen), LevelSelector, CreditsFromMenu
    /// and the two key-to-title splash variants (SplashAnyKey, SplashToWorldmap).
    /// </summary>
    public static void Register()
    {
        Application.RegisterScene("Splash", 0, Splash);
        Application.RegisterScene("T1_TitleScreen", 1, Title);
        Application.RegisterScene("LevelSelector", -1, LevelSelector);
        Application.RegisterScene("CreditsFromMenu", -1, Credits);
        Application.RegisterScene("SplashAnyKey", -1, SplashAnyKey);
        Application.RegisterScene("SplashToWorldmap", -1, () => { Root("Splash").AddComponent<SplashToWorldmap>(); Done(); });
    }

    // ---- building blocks ----

    /// <summary>Activates the scene's roots in creation order (their Awake and OnEnable run now).</summary>
    static void Done()
    {
        ActivateRoots();
        // Enabled last, so their Start runs after the Start of everything else in the scene.
        foreach (Behaviour b in s_Late)
        {
            b.enabled = true;
        }
        s_Late.Clear();
    }

    /// <summary>A one-shot effect prefab (a short burst and sound) that removes itself when both are done.</summary>
    static GameObject Effect(string a_Name)
    {
        GameObject go = Sound(a_Name);
        Particles(go, false);
        return go;
    }

    static ParticleSystem Particles(GameObject a_Go, bool a_Loop)
    {
        ParticleSystem ps = a_Go.AddComponent<ParticleSystem>();
        ps.loop = a_Loop;
        ps.duration = 0.3f;
        ps.startLifetime = 0.5f;
        return ps;
    }

    static UILabel Label(string a_Name, Transform a_Parent, string a_Text)
    {
        UILabel l = Go(a_Name, a_Parent).AddComponent<UILabel>();
        l.text = a_Text;
        return l;
    }

    /// <summary>A clickable widget: a collider that UICamera hits.</summary>
    static GameObject Widget(string a_Name, Transform a_Parent, float x, float y)
    {
        GameObject go = Go(a_Name, a_Parent, x, y);
        go.AddComponent<BoxCollider>().size = new Vector3(2.4f, 0.4f, 0.1f);
        return go;
    }

    /// <summary>A button whose click runs a_Click.</summary>
    static GameObject Button(string a_Name, Transform a_Parent, float x, float y, EventDelegate a_Click)
    {
        GameObject go = Widget(a_Name, a_Parent, x, y);
        Label("Label", go.transform, a_Name);
        UIButton b = go.AddComponent<UIButton>();
        if (a_Click != null)
        {
            b.onClick.Add(a_Click);
        }
        return go;
    }

    static void Toggle(string a_Name, Transform a_Parent, float y, GUICallbacks a_Target, string a_Method)
    {
        UIToggle t = Widget(a_Name, a_Parent, -4f, y).AddComponent<UIToggle>();
        if (a_Method != null)
        {
            t.onChange.Add(new EventDelegate(a_Target, a_Method));
        }
    }

    /// <summary>The main camera (with UICamera when it shows a GUI) and the cloud transition (four blank cloud prefabs).</summary>
    static GameObject GameCamera(float a_Size, bool a_Gui)
    {
        GameObject go = Root("GameCamera", 0f, 0f, -10f);
        go.tag = "MainCamera";
        Camera cam = go.AddComponent<Camera>();
        cam.orthographicSize = a_Size;
        if (a_Gui)
        {
            go.AddComponent<UICamera>();
        }
        Clouds(go);
        return go;
    }

    /// <summary>The object GUICallbacks looks for before it changes any sound setting.</summary>
    static void Audio()
    {
        Root("MasterAudio").AddComponent<DarkTonic.MasterAudio.MasterAudio>();
    }

    /// <summary>
    /// The GUI root "GUI" (under the camera, so it stays in view) with GUICallbacks: a "Container" with the
    /// menu buttons and an inactive "SettingsOverlay" with the settings toggles, the resolution popup, the
    /// screen and quality lists and the key remap panel "Controls".
    /// </summary>
    static GUICallbacks Gui(GameObject a_Camera, bool a_Title)
    {
        GameObject root = Go("GUI", a_Camera.transform, 0f, 0f, 1f);
        root.AddComponent<UIRoot>();
        GUICallbacks gui = root.AddComponent<GUICallbacks>();
        GameObject container = Go("Container", root.transform);
        GameObject overlay = Go("SettingsOverlay", root.transform);
        overlay.SetActive(false);
        // Opening and closing the settings swaps the two panels, as the menu's buttons do.
        EventDelegate open = new EventDelegate(() => { container.SetActive(false); overlay.SetActive(true); gui.GUIVisibleChanged(); });
        EventDelegate close = new EventDelegate(() => { overlay.SetActive(false); container.SetActive(true); gui.GUIVisibleChanged(); });

        if (a_Title)
        {
            Button("PlayButton", container.transform, 0f, -1f, new EventDelegate(gui, "Play"));
            Button("CreditsButton", container.transform, 0f, -1.6f, new EventDelegate(gui, "GoToCredits"));
            Button("SettingsButton", container.transform, 0f, -2.2f, open);
            Button("QuitButton", container.transform, 0f, -2.8f, new EventDelegate(gui, "QuitGame"));
            // Keys walk the buttons from the first, as they walk the remap rows.
            container.AddComponent<InControlNGUIMapping>();
            Ring(container.transform).GetComponent<UIKeyNavigation>().startsSelected = true;
        }
        else
        {
            Button("SettingsButton", container.transform, -5f, 3.5f, open);
        }

        GameObject menu = Go("SettingsMenu", overlay.transform);
        menu.AddComponent<UIButton>();
        menu.AddComponent<InControlNGUIMapping>();
        Toggle("Music", menu.transform, 3.5f, gui, "MusicState");
        Toggle("Sound", menu.transform, 3f, gui, "SFXState");
        Toggle("ToggleGrid", menu.transform, 2.5f, gui, "GridPaintChanged");
        Toggle("ToggleAA", menu.transform, 2f, gui, "AAState");
        Toggle("ToggleFullscreen", menu.transform, 1.5f, gui, "FullscreenState");
        Button("Close", menu.transform, -4f, -3.5f, close);

        // Resolution popup, its label and its apply button.
        GameObject popup = Go("ResolutionPopup", menu.transform, -4f, 1f);
        popup.AddComponent<UIPopupList>();
        ScreenResolutionChange change = popup.AddComponent<ScreenResolutionChange>();
        Label("DropDownList_Label", popup.transform, string.Empty);
        Button("ApplyButton", menu.transform, -4f, 0.5f, null).AddComponent<ApplyChangesResolution>().messageReceiver = change;

        // Lists of resolutions and quality levels, filled from one item prefab; their tab buttons select the current item.
        GameObject item = Prefab("ListItem", typeof(UIButton), typeof(UIKeyNavigation), typeof(UIDragScrollView));
        item.AddComponent<BoxCollider>().size = new Vector3(2.4f, 0.4f, 0.1f);
        Label("Label", item.transform, string.Empty);
        PopulateScreenSettings screens = List("ScreenList", menu.transform, -1f).AddComponent<PopulateScreenSettings>();
        screens.m_Item = item;
        PopulateQualitySettings quality = List("QualityList", menu.transform, -2.5f).AddComponent<PopulateQualitySettings>();
        quality.m_Item = item;
        Button("ScreenTab", menu.transform, -4f, -0.5f, new EventDelegate(screens, "Clicked"));
        Button("QualityTab", menu.transform, -4f, -2f, new EventDelegate(quality, "Clicked"));

        // One remap row per action, named after it, in the remap menu "Rows" two levels below the panel that
        // holds Back; Up and Down walk the rows, as their key navigation links say.
        GameObject controls = Go("Controls", overlay.transform);
        controls.AddComponent<RemapControlHelper>();
        GameObject rows = Go("Rows", controls.transform);
        rows.AddComponent<UIButton>();
        rows.AddComponent<InControlNGUIMapping>();
        foreach (InControl.PlayerAction action in MappedInput.Instance().Actions)
        {
            GameObject row = Widget(action.Name, rows.transform, 3f, 3.6f - 0.45f * rows.transform.childCount);
            RemapControlls remap = row.AddComponent<RemapControlls>();
            remap.m_RemapGUI = controls;
            remap.m_Menu = rows;
            row.AddComponent<UIButton>().onClick.Add(new EventDelegate(remap, "Remap"));
            Label("Name", row.transform, string.Empty);
            Label("Bound", row.transform, string.Empty);
        }
        Ring(rows.transform);
        Button("Back", controls.transform, 3f, -3.8f, close).AddComponent<InControlNGUIMapping>();
        return gui;
    }

    /// <summary>Gives a_Parent's children key navigation, Up and Down going round them in order; returns the first.</summary>
    static GameObject Ring(Transform a_Parent)
    {
        int n = a_Parent.childCount;
        for (int i = 0; i < n; ++i)
        {
            UIKeyNavigation nav = a_Parent.GetChild(i).gameObject.AddComponent<UIKeyNavigation>();
            nav.onUp = a_Parent.GetChild((i + n - 1) % n).gameObject;
            nav.onDown = a_Parent.GetChild((i + 1) % n).gameObject;
        }
        return a_Parent.GetChild(0).gameObject;
    }

    /// <summary>A scroll view (for its items' drag) inside a panel that SpringPanel moves.</summary>
    static GameObject List(string a_Name, Transform a_Parent, float y)
    {
        GameObject list = Go(a_Name, Go(a_Name + "Panel", a_Parent, 0f, y).transform);
        list.AddComponent<UIScrollView>();
        return list;
    }

    // ---- scenes ----

    /// <summary>Scene 0: the splash restores the saved sound settings and moves on to the title screen.</summary>
    static void Splash()
    {
        Root("Splash").AddComponent<SaveStateRestore>();
        MenuScenery.Startup();
        Audio();
        Done();
    }

    /// <summary>A splash that fades to the last tile set's title screen on a key release.</summary>
    static void SplashAnyKey()
    {
        GameCamera(5f, false);
        Root("Splash").AddComponent<AnyKeyToScene>().m_Camera = "GameCamera";
        Done();
    }

    /// <summary>Scene 1, T1_TitleScreen: logo, title camera, tile set saver and the menu GUI.</summary>
    static void Title()
    {
        Root("Bounds").AddComponent<BoxCollider>().size = new Vector3(40f, 20f, 1f);
        Root("Logo").AddComponent<BoxCollider>().size = new Vector3(16f, 4f, 1f);
        GameObject cam = GameCamera(5f, true);
        cam.AddComponent<TitleScreenCamera>();
        TitleScreenSaver saver = Root("TitleScreenSaver").AddComponent<TitleScreenSaver>();
        saver.m_TileSet = "T1";
        saver.m_TilesetName = "Meadow";
        Audio();
        MenuScenery.Title(cam, Gui(cam, true));
        Done();
    }

    /// <summary>Levels of lvlmapping.bin in file order (a count, then level/tile set pairs).</summary>
    public static List<string> MappedLevels()
    {
        List<string> levels = new List<string>();
        using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(Application.streamingAssetsPath, "lvlmapping.bin"))))
        {
            reader.ReadUInt32();
            while (reader.BaseStream.Position != reader.BaseStream.Length)
            {
                levels.Add(reader.ReadString());
                reader.ReadString();
            }
        }
        return levels;
    }

    /// <summary>A world map node prefab: root, levelnode_root/levelnode_body (where the number goes).</summary>
    static GameObject NodePrefab(string a_Name)
    {
        GameObject go = Prefab(a_Name);
        GameObject body = Go("levelnode_body", Go("levelnode_root", go.transform).transform);
        body.AddComponent<MeshFilter>();
        body.AddComponent<MeshRenderer>();
        // The node's clicked animation: any state goes to "clicked" on the trigger, then back to idle.
        Animator anim = body.AddComponent<Animator>();
        anim.AddState("idle", 0, 2f, "", true);
        anim.AddState("clicked", 0, 0.5f);
        anim.AddTransition(0, null, "clicked", "clicked");
        anim.AddTransition(0, "clicked", "idle", null, 0.1f, true);
        return go;
    }

    /// <summary>
    /// LevelSelector: the levels of lvlmapping.bin in a row from the default-unlocked first level, the last
    /// one set diagonally apart as the final level that needs all others (LastLevelUnlock).
    /// </summary>
    static void LevelSelector()
    {
        List<string> levels = MappedLevels();
        GameObject cam = GameCamera(4f, true);
        // The map's intro animation (LevelSelectorCamera plays it while locked).
        Animation intro = cam.AddComponent<Animation>();
        intro.playAutomatically = false;
        intro.clip = new AnimationClip();
        intro.clip.name = "map_intro";
        // A blank placeholder: the camera dips half a unit and comes back over 1.2 seconds.
        intro.clip.length = 1.2f;
        intro.clip.SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.6f, -0.5f), new Keyframe(1.2f, 0f)));
        intro.AddClip(intro.clip, "map_intro");
        LevelSelectorCamera lsc = cam.AddComponent<LevelSelectorCamera>();
        lsc.m_ClickEffectCompleted = Effect("ClickEffectCompleted");
        lsc.m_ClickEffectUnlocked = Effect("ClickEffectUnlocked");
        lsc.m_ZoomFactor = 10f;
        lsc.m_MinZoom = 2f;
        lsc.m_AnimTowardsSnakeFactor = 3f;

        GameObject unlocked = NodePrefab("NodeUnlocked"), locked = NodePrefab("NodeLocked"), completed = NodePrefab("NodeCompleted");
        GameObject justCompleted = NodePrefab("NodeJustCompleted"), justUnlocked = NodePrefab("NodeJustUnlocked");
        GameObject number = Prefab("Number", typeof(MeshFilter), typeof(MeshRenderer));

        GameObject map = Root("LevelGrid");
        List<GameObject> nodes = new List<GameObject>();
        for (int i = 0; i < levels.Count; ++i)
        {
            bool final = i == levels.Count - 1 && i > 0;
            GameObject o = Go(levels[i], map.transform, i, final ? 1f : 0f);
            LevelNode node = o.AddComponent<LevelNode>();
            node.m_Level = levels[i];
            node.m_Number = (i + 1).ToString();
            node.m_Unlocked = unlocked;
            node.m_Locked = locked;
            node.m_Completed = completed;
            node.m_JustCompleted = justCompleted;
            node.m_JustUnlocked = justUnlocked;
            node.m_NumberGO = number;
            node.m_DefaultUnlocked = i == 0;
            node.m_FullOnly = false;
            if (final)
            {
                // LastLevelUnlock drives the animator on the node's first child.
                Go("FinalLevelAnim", o.transform).AddComponent<Animator>();
                LastLevelUnlock last = o.AddComponent<LastLevelUnlock>();
                last.m_Levels = new List<GameObject>(nodes);
                last.m_AttachJoints = new List<GameObject> { Go("Joint", o.transform, 0f, 0.5f) };
                last.m_UnlockDelay = 0.5f;
                last.m_UnlockAllDelay = 1f;
                last.trailFX = Prefab("FinalTrail");
                Particles(last.trailFX, true);
                last.splashFX = Effect("FinalSplash");
            }
            nodes.Add(o);
        }
        BoxCollider bounds = map.AddComponent<BoxCollider>();
        bounds.center = new Vector3((levels.Count - 1) / 2f, 0.5f, 0f);
        bounds.size = new Vector3(levels.Count + 14f, 10f, 1f);
        // The grid starts after its nodes have read their states.
        LevelGrid grid = map.AddComponent<LevelGrid>();
        grid.enabled = false;
        s_Late.Add(grid);
        grid.m_StartLevel = levels[0];
        grid.m_Selector = Prefab("Selector", typeof(MeshRenderer));
        grid.sfx_selectorMove = Sound("SelectorMoveSound");
        grid.m_FinalLevel = levels[levels.Count - 1];
        grid.m_FinalRequiresCompleted = levels.GetRange(0, levels.Count - 1);
        MenuScenery.Map(map.transform);

        Audio();
        Gui(cam, false);
        Done();
    }

    static readonly string[] s_Credits =
    {
        "Thanks for playing", "Design\nThe birds' friends", "Code\nThe worm wranglers",
        "Art\nThe fruit painters", "Music\nThe tree hummers", "The End"
    };

    static CreditsTextMeshEntry Credit(GameObject a_Go, string a_Text)
    {
        CreditsTextMeshEntry entry = a_Go.AddComponent<CreditsTextMeshEntry>();
        entry.text = a_Text;
        entry.primaryColor = Color.white;
        entry.shadowColor = Color.black;
        entry.shadowOffset = new Vector3(0.05f, -0.05f, 0.01f);
        entry.primaryTextMesh = Go("Text", a_Go.transform).AddComponent<TextMesh>();
        entry.shadowTextMesh = Go("Shadow", a_Go.transform).AddComponent<TextMesh>();
        return entry;
    }

    /// <summary>
    /// CreditsFromMenu: a heading that scrolls away (CreditsTextMeshScroller, with CreditsDone leaving for the
    /// title screen on input or when the time is up), text mesh entries that appear one by one at the bottom
    /// and rise (CreditsAnimationCoordinator), fireworks, and hidden effects that StartFX shows.
    /// Both scrollers move by -up * scrollSpeed, so a negative speed scrolls up.
    /// </summary>
    static void Credits()
    {
        GameCamera(5f, false);
        GameObject credits = Root("Credits", 0f, 2f);
        Credit(credits, "Credits");
        CreditsTextMeshScroller scroller = credits.AddComponent<CreditsTextMeshScroller>();
        scroller.startDelay = 1f;
        scroller.scrollSpeed = -0.5f;
        scroller.durationBeforeExit = 30f;
        credits.AddComponent<CreditsDone>();

        CreditsAnimationCoordinator coord = Root("Entries", 0f, -4f).AddComponent<CreditsAnimationCoordinator>();
        coord.startDelay = 1f;
        coord.delayPerEntry = 1.5f;
        coord.scrollSpeed = -1.2f;
        coord.durationBeforeExit = 30f;
        for (int i = 0; i < s_Credits.Length; ++i)
        {
            GameObject e = Go("Entry" + i, coord.transform);
            e.AddComponent<CreditsEntryComponent>();
            Animation anim = e.AddComponent<Animation>();
            for (int v = 1; v <= 4; ++v)
            {
                AnimationClip clip = new AnimationClip();
                clip.length = 0.5f + 0.25f * v;
                anim.AddClip(clip, "creditsEntry_var" + v);
            }
            Credit(e, s_Credits[i]);
        }

        CreditsFireworks fireworks = Root("Fireworks").AddComponent<CreditsFireworks>();
        GameObject trail = Prefab("FireworkTrail", typeof(KillWhenAudioParticleDone));
        Particles(trail, true);
        trail.AddComponent<LevelDoneRocketTrailMovement>();
        fireworks.explodeFX = new List<GameObject> { trail };
        fireworks.explodeSoundFX = Sound("FireworkSound");
        fireworks.areaSize = new Vector2(6f, 4f);
        fireworks.startTime = 5f;

        GameObject timing = Root("CreditsFX");
        timing.AddComponent<CreditsTimingCoordinator>();
        Particles(Go("Sparkles", timing.transform), true);
        timing.transform.GetChild(0).gameObject.SetActive(false);
        MenuScenery.Credits(timing);
        Audio();
        Done();
    }
}
