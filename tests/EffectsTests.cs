using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EffectsTests
{
    static GameObject Go(string a_Name, Transform a_Parent = null, params Type[] a_Types)
    {
        GameObject go = new GameObject(a_Name);
        go.transform.parent = a_Parent;
        foreach (Type t in a_Types) go.AddComponent(t);
        return go;
    }

    static Material Mat(GameObject a_GO)
    {
        if (a_GO.GetComponent<Renderer>() == null) a_GO.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit"));
        return a_GO.GetComponent<Renderer>().material;
    }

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
    public void LevelEffectsDriveAnimatorsMaterialsAndParticles()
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
        // Woken and turned up, the head looks at bird b straight ahead (0 of its LookAround turn), then at the fruit
        // behind to the right (0.68): it turns the short way, across 0.
        Keys(game, KeyCode.Tab, 2);
        game.Press(KeyCode.UpArrow);
        SnakeHead look = head.GetComponent<SnakeHead>();
        look.LookAt(GameObject.Find("GridLogic").GetComponentsInChildren<Snake>()[1].gameObject);
        Engine.Run(1);
        look.LookAt(Object.FindObjectsOfType<Food>().First(f => f.transform.localPosition.x == 4f).gameObject);
        Engine.Run(0.05f);
        float turn = anim.GetCurrentAnimatorStateInfo(3).normalizedTime % 1f;
        Assert.True(turn > 0.8f || turn < 0.05f, "turn " + turn);

        game.Load("Start_03", 3);
        game.Press(KeyCode.UpArrow); // the beak against the wall above is squashed
        Assert.Equal(1f, Game.Find<GameCameraMovement>().m_CurSnake.GetComponentInChildren<Animator>().GetFloat("squashWeight"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void LevelSceneryFromTheScene()
    {
        var game = new Game();
        game.Load("Start_02", 1);
        Transform tree = GameObject.Find("Tree").transform, tip = tree.Find("Branch/Tip"), ice = tree.Find("Icicles");
        Mesh leaves = GameObject.Find("Plant/Combined mesh").GetComponent<MeshFilter>().sharedMesh;
        Vector3 leaf = leaves.vertices[2], swayed = tip.localPosition;
        Assert.Equal("#aAo.%.@..*#", Picture.Draw().Split('\n')[3]);
        Click(tree); // the icicles wobble, the bush rustles and the star twinkles
        Assert.True(Playing(ice, "T4Icicles_clicked") && Playing(tree.Find("Bush"), "BushClicked") && Playing(tree.Find("Star"), "StarClicked"));
        Engine.Run(1f);
        Click(tree); // the icicles break off the branch and grow back on it
        Assert.True(Playing(ice, "T4Icicles_break") && ice.position != tip.position);
        Engine.Run(1f);
        Assert.True(Playing(ice, "T4Icicles_idle") && ice.position == tip.position && tip.localPosition != swayed && leaves.vertices[2] != leaf);
        Assert.Equal(4, Camera.main.transform.Find("Gradient Plane").GetComponent<MeshFilter>().mesh.uv.Length);
        Transform lattice = GameObject.Find("Box/Lattice").transform;
        game.Press(KeyCode.Keypad8);
        Animator pose = lattice.GetComponent<Animator>();
        Assert.True(pose.GetBool("restPose") && pose.GetFloat("y_push") == 1f && lattice.GetComponent<MeshFilter>().mesh.vertices[3].x == 93.5f);
        HashSet<string> shown = new HashSet<string>();
        for (int i = 0; i < 30; ++i, Engine.Run(0.2f)) foreach (Transform t in GameObject.Find("ShootingStars").transform) if (t.gameObject.activeSelf) shown.Add(t.name);
        // Each star goes out by itself (DisableSelfTimer) before the next is shown.
        Assert.True(shown.Count > 1 && GameObject.Find("Rainbows").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf) > 1);
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void LevelEndAndOutroFromTheScene()
    {
        Transform fx;
        var game = LevelDone(out fx);
        Engine.Run(2f);
        Assert.True(fx.localPosition != new Vector3(0f, 0f, 1.5f) && Game.Find<CrittersBoolOnLevelDone>().GetComponent<Animator>().GetBool("levelDone"));
        Assert.Equal(50, Game.Find<T6RainbowScript>().doubleRainbowChancePercent);
        Assert.Contains(Object.FindObjectsOfType<LevelDoneRocket>(), r => !r.GetComponent<Renderer>().enabled);
        Assert.True(fx.Find("WellDone").GetComponent<Renderer>().material.GetVector("_UVScroll").x > 0.5f);
        OutroFruits[] fruits = Object.FindObjectsOfType<OutroFruits>();
        Assert.True(fruits.Length > 5 && fruits.All(f => f.transform.localScale.x == 5f) && fruits.Any(f => f.transform.rotation != Quaternion.identity));
        Assert.Equal(Animator.StringToHash("Fly"), fruits[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
        Animator eyes = Game.Find<OutroSnakeEyesLookAt>().GetComponent<Animator>();
        fruits.Last().transform.position = eyes.transform.position + Vector3.right / 2f; // a fruit comes close to the waiting bird
        Engine.Frame();
        Assert.True(fruits.Last() == null && eyes.GetBool("hungry") && eyes.GetLayerWeight(3) > 0f && eyes.GetCurrentAnimatorStateInfo(0).tagHash == Animator.StringToHash("eating"));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void LevelHelpersFromTheScene()
    {
        var game = new Game();
        game.Load("Start_02", 1);
        Transform tree = GameObject.Find("Tree").transform;
        Animator critter = tree.Find("Critter").GetComponent<Animator>();
        ParticleSystem leaves = tree.Find("Bush/Leaves").GetComponent<ParticleSystem>(), flies = GameObject.Find("Fireflies").GetComponent<ParticleSystem>();
        Assert.True(critter.GetFloat("index") > 0f && flies.emissionRate == 0f && flies.particleCount > 0 && !leaves.isPlaying);
        Click(tree); // the critter hops: the tree takes no click until it is done; the bush's clip plays its leaves
        Assert.True(!tree.GetComponent<Collider>().enabled && leaves.isPlaying);
        Engine.Run(1f);
        Assert.True(tree.GetComponent<Collider>().enabled);
        Assert.True(GameObject.Find("Rainbows").GetComponentInChildren<Renderer>().material.GetVector("_UVScroll").x > 0f);
        Assert.NotNull(Game.Find<PlaySoundOnEnter>());
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void ClipEventsOfTheLevelEnd()
    {
        Transform fx;
        var game = LevelDone(out fx);
        Transform left = fx.Find("WellDone/LeftJoint"), right = fx.Find("WellDone/RightJoint");
        Engine.Run(0.55f); // the splash's sparks start on its right, and its flash sounds
        Assert.True(right.GetChild(0).GetComponent<ParticleSystem>().isPlaying && left.childCount == 0 && GameObject.Find("WellDoneFlash(Clone)").GetComponent<AudioSource>().isPlaying);
        Engine.Run(0.7f); // the tail's sparks start on its left, and the right ones stop
        Assert.True(!right.GetChild(0).GetComponent<ParticleSystem>().isPlaying && left.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        Engine.Run(0.4f);
        Assert.False(left.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        Assert.Empty(game.Errors);
    }

    /// <summary>Start_03 played until the bird has filled the slots and the camera has made its level-done effect.</summary>
    static Game LevelDone(out Transform a_FX)
    {
        var game = new Game();
        game.Load("Start_03", 1);
        Keys(game, KeyCode.RightArrow, 3);
        game.Press(KeyCode.RightArrow, 0);
        for (int i = 0; (a_FX = Camera.main.transform.Find("LevelDoneFX(Clone)")) == null && i < 60; ++i) Engine.Frame();
        return game;
    }

    /// <summary>A left click on the object's place on the screen.</summary>
    static void Click(Transform a_At)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(a_At.position);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Run(0.2f);
    }

    static bool Playing(Transform a_At, string a_Clip) { return a_At.GetComponent<Animation>().IsPlaying(a_Clip); }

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
        Assert.NotNull(GameObject.Find("Steamboat(Clone)")); // the seeded draw picks the first marker, Dock
        Assert.True(Named("Clouds").localPosition.y < 3f && Named("CloudBank").localPosition.x > -6f);
        Color uv = Named("CloudMesh").GetComponent<Renderer>().material.GetColor("_UVmatrix3");
        Assert.True(uv.b == 3.5f && uv.g < 0f);
        // A click on the tree shakes it and splashes the sea where it hit.
        Click(tree.transform);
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
        Assert.InRange(fade.GetComponent<Renderer>().material.GetVector("_Color").w, 0.4f, 0.6f);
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
