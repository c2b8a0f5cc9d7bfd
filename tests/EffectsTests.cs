using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EffectsTests
{
    /// <summary>Takes the PlayFX message the map's legacy animations send to their effect.</summary>
    class FxCount : MonoBehaviour { public int n; void PlayFX() { ++n; } }

    static GameObject Go(string a_Name, Transform a_Parent = null, params Type[] a_Types)
    {
        GameObject go = new GameObject(a_Name);
        go.transform.parent = a_Parent;
        foreach (Type t in a_Types) go.AddComponent(t);
        return go;
    }

    static T Add<T>(string a_Name, params Type[] a_Types) where T : Component { return Go(a_Name, null, a_Types).AddComponent<T>(); }

    /// <summary>Clips of half a second (idles loop), each named as itself in the component's field NAME+"Name".</summary>
    static Animation Clips(Component a_C, params string[] a_Names)
    {
        Animation a = a_C.gameObject.AddComponent<Animation>();
        foreach (string n in a_Names)
        {
            bool loop = n.ToLower().Contains("idle") && !n.Contains("lick");
            a.AddClip(new AnimationClip { name = n, length = 0.5f, wrapMode = loop ? WrapMode.Loop : WrapMode.Default }, n);
            a_C.GetType().GetField(n + "Name")?.SetValue(a_C, n);
        }
        return a;
    }

    static Material Mat(GameObject a_GO)
    {
        if (a_GO.GetComponent<Renderer>() == null) a_GO.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        return a_GO.GetComponent<Renderer>().material;
    }

    static void Set(object a_Obj, string a_Field, object a_Value) { a_Obj.GetType().GetField(a_Field).SetValue(a_Obj, a_Value); }

    static void Keys(Game a_Game, KeyCode a_Key, int a_Times = 1) { for (int i = 0; i < a_Times; ++i) a_Game.Press(a_Key); }

    static string Hints() { return string.Join(" ", LevelScenes.VisibleHints()); }

    [Fact]
    public void TutorialHintsReactToAMoveAFruitEatenAndTheFinish()
    {
        var game = new Game();
        game.Load("Tutorial", 3);
        Assert.Equal("FruitArrow1 FruitArrow2 MoveHint SwitchHint", Hints());
        Keys(game, KeyCode.Tab, 2); // the first swap despawns the switch hint
        Assert.Equal("FruitArrow1 FruitArrow2 MoveHint", Hints());
        game.Press(KeyCode.RightArrow);
        game.Press(KeyCode.Z); // after an undo the hints follow the bird loaded back, not the removed one
        Keys(game, KeyCode.RightArrow, 3); // more than two cells moved, the first fruit eaten
        Assert.Equal("FruitArrow2 PanHint ZoomHint", Hints());
        Keys(game, KeyCode.RightArrow, 2); // a bird of three cells eats the second fruit next to the goal
        Assert.Equal("GoalHint PanHint UndoButtonHint UndoKeyHint ZoomHint", Hints());
        Assert.Equal("Undo", GameObject.Find("UndoHint(Clone)").transform.parent.name);
        Assert.True(GameObject.Find("GoalFX").GetComponent<Animator>().GetBool("unlocked"));
        Keys(game, KeyCode.RightArrow, 11); // both birds leave
        Assert.Equal("True", SaveStateManager.Instance().m_ValMap["SwitchTutorialCompleted"]);
        game.Load("Tutorial", 3);
        Assert.Equal("FruitArrow1 FruitArrow2 MoveHint", Hints());
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void LevelEffectsDriveAnimatorsMaterialsParticlesAndFireworks()
    {
        var game = new Game();
        game.Load("Tutorial", 3);
        GameObject head = Game.Find<GameCameraMovement>().m_CurSnake.GetComponentInChildren<SnakeHead>().gameObject;
        Animator anim = head.GetComponent<Animator>();
        Assert.True(anim.GetBool("happy")); // the fruit two cells ahead is a point of interest
        anim.SetBool("sleeping", true);
        Engine.Run(0.5f);
        Assert.True(head.transform.Find("SleepFX(Clone)").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(-0.26f, head.GetComponent<Renderer>().materials[0].GetColor("_UVmatrix").r, 3);
        Goal2UV goal = Game.Find<Goal2UV>();
        Assert.True(goal.fxClosed.isPlaying && !goal.fxOpen.isPlaying && new Vector4(9.5f, 0.5f, 0f, 0f) == goal.goalMat.GetVector("_Offset"));

        UnityEngine.Random.seed = 1;
        Transform hold = Go("Hold").transform;
        hold.gameObject.SetActive(false);
        TeleporterSaturation tele = Add<TeleporterSaturation>("Tele");
        tele.targetMesh = tele.gameObject;
        Mat(tele.gameObject);
        LevelDoneRocket rocket = Go("Rocket", hold, typeof(MeshRenderer)).AddComponent<LevelDoneRocket>();
        Go("Smoke", rocket.transform, typeof(ParticleSystem));
        rocket.explodeFX = new List<GameObject> { Go("Trail", hold, typeof(ParticleSystem), typeof(LevelDoneRocketTrailMovement)) };
        rocket.explodeSoundFX = Go("Bang", hold);
        LevelDoneRocketSpawner rockets = Add<LevelDoneRocketSpawner>("Rockets");
        rockets.fireWorksPrefab = rocket.gameObject;
        rockets.spawnPointParentPosition = Go("Points", rockets.transform).transform;
        for (int i = 1; i <= 6; ++i) Set(rockets, "spawnpoint" + i, Go("P" + i, rockets.spawnPointParentPosition).transform);
        WellDoneSplashFXControl splash = Add<WellDoneSplashFXControl>("WellDone");
        splash.fx = Go("Splash", hold, typeof(ParticleSystem));
        splash.sound_part01 = splash.sound_part02 = splash.sound_flash = Go("Sound", hold);
        splash.leftJoint = Go("L", splash.transform).transform; splash.rightJoint = Go("R", splash.transform).transform;
        WellDone_UVControl uv = Add<WellDone_UVControl>("WellDoneUV");
        uv.dataJoint = Go("Data", uv.transform).transform;
        uv.dataJoint.localPosition = new Vector3(10f, 20f, 30f);
        Mat(uv.gameObject);
        CameraShaker shaker = Add<CameraShaker>("Shaker");
        shaker.weight = 1f;
        ParticleSystem ps = Add<ParticleSystem>("Kill", typeof(KillWhenAnimationParticleDone));
        ps.loop = false; ps.duration = ps.startLifetime = 0.2f;
        GameObject beep = Audio.CreateAudioSource(AudioClip.Create("beep", 22050, 1, 44100, false));
        Assert.True(beep.GetComponent<AudioSource>().isPlaying);
        Engine.Frame();
        tele.Close();
        foreach (string m in new[] { "ParticleStart", "ParticleTailStart", "SoundFlash", "ParticleStop" }) splash.SendMessage(m);
        Engine.Run(5f);
        Assert.True(Mat(tele.gameObject).GetFloat("_Sat") < 0.2f && Mat(tele.gameObject).GetFloat("_Val") > 1.3f);
        Assert.Equal(6, Object.FindObjectsOfType<LevelDoneRocket>().Count(r => !r.GetComponent<Renderer>().enabled));
        LevelDoneRocketTrailMovement[] trails = Object.FindObjectsOfType<LevelDoneRocketTrailMovement>();
        Assert.True(trails.Length >= 30 && trails.All(t => !t.GetComponent<ParticleSystem>().isPlaying));
        Assert.True(!splash.rightJoint.GetChild(0).GetComponent<ParticleSystem>().isPlaying && splash.leftJoint.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        Assert.True(new Vector4(0.1f, 0.2f, 0.3f, 0f) == Mat(uv.gameObject).GetVector("_UVScroll"));
        Assert.True(shaker.transform.localPosition != Vector3.zero && ps == null && beep == null);

        game.Load("Start_03", 3);
        Animator critter = Add<Animator>("Critter", typeof(CrittersBoolOnLevelDone));
        game.Press(KeyCode.UpArrow); // the beak against the wall above is squashed
        Assert.Equal(1f, Game.Find<GameCameraMovement>().m_CurSnake.GetComponentInChildren<Animator>().GetFloat("squashWeight"));
        game.Press(KeyCode.Z);
        Keys(game, KeyCode.RightArrow, 4); // the bird fills the three slots
        Assert.True(critter.GetBool("levelDone"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void DebugHelpersPlayReportAndDraw()
    {
        var game = new Game();
        game.Load("Tutorial", 2);
        List<string> logs = new List<string>();
        Action<LogType, string> log = (t, m) => logs.Add(m);
        Debug.Logged += log;
        GameObject part = Go("Part", Go("DebugSnake").transform, typeof(MeshFilter));
        part.GetComponent<MeshFilter>().sharedMesh = new Mesh();
        Mat(part).SetTexture("_GradientTex", new Texture2D(4, 4));
        part.AddComponent<VertexAnimator>().m_AnimFolder = LevelScenes.PartFolders[0];
        part.AddComponent<SnakeBody>();
        DebugSnake snake = part.transform.parent.gameObject.AddComponent<DebugSnake>();
        snake.m_Anims.Add("straight_to_straight"); snake.m_Cycle = 0.5f;
        Go("Broken", null, typeof(FindBrokenTransforms)).transform.position = new Vector3(float.NaN, 0f, 0f);
        GameObject gizmo = Go("Gizmo", null, typeof(DrawGizmo), typeof(DebugObject));
        Gizmos.drawnCubes.Clear();
        gizmo.SendMessage("OnDrawGizmos"); // the editor's calls
        gizmo.SendMessage("OnDrawGizmosSelected");
        Engine.Run(2f);
        Debug.Logged -= log;
        Assert.NotEmpty(part.GetComponent<MeshFilter>().sharedMesh.vertices);
        Assert.Contains("Broken", logs);
        Assert.True(Gizmos.drawnCubes[0].color == Color.yellow && Gizmos.drawnCubes[1].color == Color.red && Gizmos.drawnCubes[1].size == Vector3.one * 1.1f);
        Assert.Empty(game.Errors);
    }

    static Transform Named(string a_Name) { return GameObject.Find(a_Name).transform; }

    [Fact]
    public void MapSceneryFromTheScene()
    {
        var game = new Game();
        game.Load("Tutorial", 0.1f);
        Delegate done = (Delegate)typeof(GridLogic).GetField("FinnishedLevel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.Find<GridLogic>());
        Assert.Contains(done.GetInvocationList(), d => d.Target is AchievementWorldCompleted);
        SaveStateManager.Instance().SetState("Tutorial", LevelState.JustCompleted);
        SaveStateManager.Instance().SetState("Start_02", LevelState.Completed);
        game.Load("LevelSelector", 3);
        // The clearing marker swapped its models with an effect; the markers and the trees sway in the gusts' wind.
        LevelNodeLegacyClearing clearing = Game.Find<LevelNodeLegacyClearing>();
        Assert.True(clearing.Object2.gameObject.activeSelf && clearing.GetComponent<ParticleSystem>().particleCount > 0);
        Assert.True(Game.Find<LevelNodeLegacyAnim>().GetComponent<Animation>()["clearedIdleWindy"].weight > 0f);
        Assert.True(Game.Find<LevelNodeLegacyCleared>().GetComponent<Animation>()["cleared_idle_windy"].weight > 0f);
        WMTree01 tree = Game.Find<WMTree01>();
        Assert.True(tree.GetComponent<Animation>()["idleWind"].weight > 0f && Named("Snow").GetComponent<Animator>().GetFloat("wind") > 0f);
        // The sea: waves rise, a kraken has surfaced, a steamboat sails; the clouds move and their joints reach the UVs.
        Assert.Contains(Named("Waves").Cast<Transform>(), w => w.localScale.y < 1f);
        Assert.Equal(Animator.StringToHash("Surface"), Named("Kraken(Clone)").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
        Assert.NotNull(GameObject.Find("SteamboatLeft(Clone)"));
        Assert.True(Named("Clouds").localPosition.y < 3f && Named("CloudBank").localPosition.x > -6f);
        Color uv = Named("CloudMesh").GetComponent<Renderer>().material.GetColor("_UVmatrix3");
        Assert.True(uv.b == 3.5f && uv.g < 0f);
        // A click on the tree shakes it and splashes the sea where it hit.
        Input.mousePosition = Camera.main.WorldToScreenPoint(tree.transform.position);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Run(0.2f);
        Assert.True(tree.GetComponent<Animation>().IsPlaying("clicked") && GameObject.Find("TapSplash(Clone)") != null);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void MenuAndMapHelpersFromTheScenes()
    {
        var game = new Game();
        Assert.NotNull(Object.FindObjectOfType(typeof(IAPStartUp).Assembly.GetType("SteamManager")));
        Assert.NotNull(Game.Find<IAPStartUp>());
        // The title: the menu slides in as the fade plane clears, then hides; the logo's viewport takes 0.3 of the height.
        game.Load("T1_TitleScreen", 0.5f);
        ColorFadeTransition fade = Game.Find<ColorFadeTransition>();
        Assert.InRange(fade.GetComponent<Renderer>().material.GetVector(0).w, 0.4f, 0.6f);
        Assert.InRange(Game.Find<UIAnchor>().relativeOffset.y, -0.6f, -0.4f);
        Engine.Run(1);
        Assert.True(!fade.gameObject.activeSelf && Game.Find<UIAnchor>().relativeOffset == Vector2.zero);
        Assert.Equal(0.3f, Named("LogoViewport").GetComponent<Camera>().orthographicSize, 3);
        Assert.All(Named("Flock").GetComponentsInChildren<Animation>(), a => Assert.NotEqual(1f, a["flap_idle"].speed));
        Animator[] grass = Named("Meadow").GetComponentsInChildren<Animator>();
        Assert.Equal(0.3f, grass[1].GetCurrentAnimatorStateInfo(0).normalizedTime - grass[0].GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
        // The map: the steamboat sails left, its paddle turning with its speed; a click's splash goes when its clip ends.
        game.Load("LevelSelector", 3);
        Transform boat = Named("SteamboatLeft(Clone)");
        Assert.True(boat.position.x < 6f && boat.Find("Paddle").GetComponent<Animator>().GetFloat("speed") > 0f);
        Assert.NotNull(Game.Find<CuriosGeorgeAchievement>());
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0f, -2f, 0f)); // the sea, below the nodes
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Assert.NotNull(GameObject.Find("TapSplash(Clone)"));
        Engine.Run(1.5f);
        Assert.Null(GameObject.Find("TapSplash(Clone)"));
        // The credits' confetti, shown at StartFX: turned at random, spinning, coloured by its turn.
        game.Load("CreditsFromMenu", 9f);
        Transform piece = Named("Piece0");
        Quaternion was = piece.rotation;
        Engine.Run(0.1f);
        Assert.True(piece.rotation != was && Named("Confetti").rotation != Quaternion.identity);
        Assert.InRange(piece.GetComponent<Renderer>().material.GetColor("_Color").g, 0.2f, 0.9f);
        Assert.NotNull(Game.Find<URLHolder>());
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void ClipEventsOfTheCreditsAndTheFinalNode()
    {
        var game = new Game();
        game.Load("CreditsFromMenu", 8f);
        Assert.Null(GameObject.Find("Sparkles"));
        Engine.Run(1);
        Assert.NotNull(GameObject.Find("Sparkles"));
        // The final node, just unlocked: its clip starts the trail at the joint, then stops it with a splash; the
        // node's unlock clip swaps its models.
        foreach (string level in new[] { "Tutorial", "Start_02" }) SaveStateManager.Instance().SetState(level, LevelState.Completed);
        SaveStateManager.Instance().SetState("Start_03", LevelState.JustUnlocked);
        game.Load("LevelSelector", 1);
        ParticleSystem trail = Game.Find<LastLevelUnlock>().m_AttachJoints[0].transform.Find("FinalTrail(Clone)").GetComponent<ParticleSystem>();
        Assert.True(trail.isPlaying);
        Engine.Run(1);
        Assert.True(!trail.isPlaying && !trail.loop && GameObject.Find("FinalSplash(Clone)") != null);
        VisibilityToggle toggle = Game.Find<VisibilityToggle>();
        Assert.True(toggle.Object2.gameObject.activeSelf && !toggle.Object1.gameObject.activeSelf);
        Assert.Empty(game.Errors);
    }
}
