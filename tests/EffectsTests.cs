using System;
using System.Collections.Generic;
using System.Linq;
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
        Assert.NotEmpty(Object.FindObjectsOfType<LevelDoneRocketTrailMovement>());
        Assert.True(fx.Find("WellDone").GetComponent<Renderer>().material.GetVector("_UVScroll").x > 0.5f);
        OutroFruits[] fruits = Object.FindObjectsOfType<OutroFruits>();
        Assert.True(fruits.Length > 5 && fruits.All(f => f.transform.localScale.x == 5f && f.transform.rotation != Quaternion.identity));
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
        UnityEngine.Random.seed = 1;
        game.Load("Start_02", 1);
        Transform tree = GameObject.Find("Tree").transform;
        Animator critter = tree.Find("Critter").GetComponent<Animator>();
        ParticleSystem leaves = tree.Find("Bush/Leaves").GetComponent<ParticleSystem>(), flies = GameObject.Find("Fireflies").GetComponent<ParticleSystem>();
        Assert.True(critter.GetFloat("index") > 0f && flies.emissionRate == 0f && flies.particleCount > 0 && !leaves.isPlaying);
        GameObject star = GameObject.Find("ShootingStars").GetComponentsInChildren<Transform>().Last().gameObject;
        Click(tree); // the critter hops: the tree takes no click until it is done; the bush's clip plays its leaves
        Assert.True(!tree.GetComponent<Collider>().enabled && leaves.isPlaying);
        Engine.Run(1f);
        Assert.True(tree.GetComponent<Collider>().enabled && !star.activeSelf); // the shooting star has gone out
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
        UnityEngine.Random.seed = 1;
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
    public void MapAndSceneryAnimateSpawnAndScroll()
    {
        var game = new Game();
        game.Load("Tutorial", 2);
        UnityEngine.Random.seed = 1; // the scenery's random choices are the same each run
        Transform hold = Go("Hold").transform;
        hold.gameObject.SetActive(false);
        // Legacy map animations, clicked through AnimOnClicked, in the wind of a trigger zone.
        Transform map = Go("Map", null, typeof(AnimOnClicked)).transform;
        map.position = new Vector3(100f, 0f, 0f);
        Transform zone = Go("WindZone", map, typeof(Animator), typeof(ParticleSystem), typeof(WorldMapWind)).transform;
        zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        zone.localScale = new Vector3(4f, 4f, 1f);
        Animator critter = Go("Critter", map, typeof(Animator)).GetComponent<Animator>();
        LevelNodeLegacyAnim node = Go("Node", map, typeof(BoxCollider)).AddComponent<LevelNodeLegacyAnim>();
        Animation nodeA = Clips(node, "clearedIdleWindy", "clearedIdleWindyClicked", "lvlnode_cleared", "lvlnode_cleared_idle");
        string[] names = { "locked_idle", "locked_idle_clicked", "cleared_idle_windy", "cleared_idle_windy_clicked", "cleared" };
        LevelNodeLegacyCleared cleared = Go("Cleared", map).AddComponent<LevelNodeLegacyCleared>();
        LevelNodeLegacyClearing clearing = Go("Clearing", map, typeof(FxCount)).AddComponent<LevelNodeLegacyClearing>();
        Animation clearedA = Clips(cleared, names), clearingA = Clips(clearing, names);
        cleared.useWind = clearing.useWind = false;
        clearing.Object1 = Go("A", clearing.transform).transform;
        clearing.Object2 = Go("B", clearing.transform).transform;
        clearing.Object2.gameObject.SetActive(false);
        GenericDoodadLegacyAnim doodad = Go("Doodad", map).AddComponent<GenericDoodadLegacyAnim>();
        Animation doodadA = Clips(doodad, "idle", "clicked");
        doodad.sendEventOnClick = true; doodad.eventIndex = 2;
        PlayFXFromAnim fromAnim = doodad.gameObject.AddComponent<PlayFXFromAnim>();
        fromAnim.index = 2;
        fromAnim.effect = Go("Sparks", doodad.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        fromAnim.effect.playOnAwake = false;
        IciclesLegacyAnims icicles = Go("Icicles", map, typeof(FxCount), typeof(CoconutAttacher)).AddComponent<IciclesLegacyAnims>();
        Animation icicleA = Clips(icicles, "idle", "clicked1", "clicked2", "break", "growback");
        icicles.clicksToBreak = 0;
        Transform branch = icicles.GetComponent<CoconutAttacher>().attachPoint = Go("Branch", map).transform;
        T2StarLegacy star = Go("Star", map).AddComponent<T2StarLegacy>();
        Animation starA = Clips(star, "idle", "clicked");
        WMTree01 tree = Go("Tree", map, typeof(BoxCollider)).AddComponent<WMTree01>();
        Animation treeA = Clips(tree, "idle", "idleWind", "clicked", "clicked2");
        Engine.Run(0.6f);
        nodeA.Play("lvlnode_cleared");
        Assert.True(doodadA.IsPlaying("idle") && starA.IsPlaying("idle") && clearedA.IsPlaying("locked_idle"));
        Engine.Run(1f);
        Assert.True(nodeA.IsPlaying("lvlnode_cleared_idle") && nodeA["clearedIdleWindy"].weight > 0f && zone.GetComponent<Animator>().GetFloat("wind") > 0f);
        Assert.True(clearingA.IsPlaying("locked_idle") && clearing.GetComponent<FxCount>().n == 1 && clearing.Object2.gameObject.activeSelf);
        map.SendMessage("OnMouseDown");
        Engine.Run(0.05f);
        Assert.True(critter.GetBool("clicked") && nodeA.IsPlaying("clearedIdleWindyClicked") && clearedA.IsPlaying("locked_idle_clicked"));
        Assert.True(doodadA.IsPlaying("clicked") && fromAnim.effect.isPlaying && starA.IsPlaying("clicked") && treeA.IsPlaying("clicked"));
        Assert.True(icicleA.IsPlaying("break") && icicles.GetComponent<FxCount>().n == 1);
        branch.position = new Vector3(90f, 5f, 0f);
        Engine.Run(1f);
        Assert.True(clearedA.IsPlaying("locked_idle") && icicleA.IsPlaying("idle") && icicles.transform.position == branch.position);

        // Scenery that spawns, scrolls and turns by itself.
        WMWindFXSpawner wind = Add<WMWindFXSpawner>("WindFX", typeof(BoxCollider));
        wind.transform.localScale = new Vector3(20f, 10f, 1f);
        wind.WindPrefab = wind.WindPrefab2 = Go("Gust", hold);
        wind.spawnFreqRange = new Vector2(0.1f, 0.2f);
        WMWavesFXScript waves = Add<WMWavesFXScript>("Waves");
        waves.waveLifeTime = 0.1f;
        Go("WavePrefab", waves.transform);
        WMKrakenManager kraken = Add<WMKrakenManager>("Krakens");
        WMSteamboatManager boats = Add<WMSteamboatManager>("Boats");
        kraken.PrefabToSpawn = Go("Kraken", hold, typeof(Animator));
        boats.PrefabToSpawn = boats.PrefabToSpawnLeft = Go("Boat", hold);
        kraken.spawnChanceOneIn = boats.spawnChanceOneIn = 1;
        kraken.timeDelayRange = new Vector2(0.1f, 0.2f);
        foreach (string spot in new[] { "Spot", "SpotLeft" }) { Go(spot, kraken.transform); Go(spot, boats.transform); }
        WorldMapCloudUVControl clouds = Add<WorldMapCloudUVControl>("Clouds");
        clouds.mesh = Go("Mesh", clouds.transform).transform;
        clouds.shadowMesh = Go("Shadow", clouds.transform).transform;
        Mat(clouds.mesh.gameObject); Mat(clouds.shadowMesh.gameObject);
        for (int i = 0; i < 7; ++i) Set(clouds, "joint" + i, Go("J" + i, clouds.transform).transform);
        clouds.joint3.localPosition = Vector3.right;
        GameObject para = Go("Parallax", null, typeof(CloudParallax), typeof(TransformScroller));
        para.GetComponent<CloudParallax>().scrollSpeed = para.GetComponent<TransformScroller>().scrollSpeed = 1f;
        CameraBackground back = Add<CameraBackground>("BackCam", typeof(Camera));
        back.mat = new Material(Shader.Find("Unlit"));
        back.mat.SetTexture("_MainTex", new Texture2D(4, 4));
        T0ShootingStarsRandomizer stars = Add<T0ShootingStarsRandomizer>("Stars");
        stars.randomTimeSpanBetweenStars = new Vector2(0.1f, 0.2f);
        for (int i = 0; i < 3; ++i) Go("Star" + i, stars.transform, typeof(DisableSelfTimer)).GetComponent<DisableSelfTimer>().timer = 0.2f;
        T6RainbowScript rainbows = Add<T6RainbowScript>("Rainbows");
        rainbows.rainbowPrefab = Go("Rainbow", hold, typeof(UVScroller));
        Mat(rainbows.rainbowPrefab);
        rainbows.rainbowSpawnTimerSpan = new Vector2(0.1f, 0.2f);
        Animator offset = Add<Animator>("Offset");
        offset.AddState("Sway", 0, 1f, "", true);
        offset.transform.position = new Vector3(2f, 3f, 0f);
        offset.gameObject.AddComponent<WorldSpaceAnimOffset>();
        MeshFilter box = Add<MeshFilter>("Boxes", typeof(BoxesVerticeAnimation));
        box.mesh.vertices = new Vector3[3];
        GameObject leaf = Go("Leaf", Go("Vegetation").transform, typeof(MeshFilter));
        Mat(leaf);
        leaf.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up }, colors32 = new[] { new Color32(0, 0, 0, 255), new Color32(0, 0, 0, 0) } };
        leaf.transform.parent.gameObject.AddComponent<VertexVegitationAnim>();
        RandomStartRotation spin = Add<RandomStartRotation>("Spin", typeof(RandomSpin), typeof(Animator));
        spin.GetComponent<RandomSpin>().m_Speed = 1f;
        spin.z = true; spin.minZ = 10f; spin.maxZ = 20f;
        spin.gameObject.AddComponent<BoxLatticeSetInitPose>().InitPoseName = "pose";
        spin.gameObject.AddComponent<BlendTreeRandomIndex>().statesInBlendTree = 3;
        ColorFromRotation colour = Add<ColorFromRotation>("Colour");
        Mat(colour.gameObject);
        colour.color2 = Color.red;
        colour.transformToCheck = Go("Tilted").transform;
        colour.transformToCheck.rotation = Quaternion.Euler(0f, 0f, 45f);
        GameObject mover = Go("Mover", Go("Carrier").transform, typeof(Animator), typeof(SpeedToAnimator));
        LegacySimpleControl legacy = Add<LegacySimpleControl>("Legacy");
        legacy.animSpeed = new Vector2(2f, 3f);
        Animation legacyA = Clips(legacy, "a", "b");
        LegacyRandomStartClip once = Add<LegacyRandomStartClip>("Once");
        Clips(once, "a", "b");
        once.killWhenDone = true;
        ParticleSystem emit = Add<ParticleSystem>("Emit", typeof(ParticleRandomEmission));
        emit.playOnAwake = false;
        DisableColliderOnStateName door = Add<DisableColliderOnStateName>("Door", typeof(BoxCollider), typeof(Animator));
        door.anim = door.GetComponent<Animator>();
        door.anim.AddState("Closed");
        door.stateName = "Base Layer.Closed";
        VisibilityToggle toggle = Add<VisibilityToggle>("Toggle");
        toggle.Object1 = Go("On", toggle.transform).transform;
        toggle.Object2 = Go("Off", toggle.transform).transform;
        toggle.Object2.gameObject.SetActive(false);
        Go("Relay", toggle.transform, typeof(EventRelay)).GetComponent<EventRelay>().eventToSend = "LevelNodeSwitch";
        OutroFruitSpawner outro = Add<OutroFruitSpawner>("Outro");
        outro.fruits = new[] { Go("OutroFruit", hold, typeof(Animator), typeof(OutroFruits), typeof(FinalLevelFruitMover)) };
        outro.timeBetweenSpawns = 1f;
        Animator eyes = Add<Animator>("Eyes", typeof(OutroSnakeEyesLookAt));
        eyes.transform.position = new Vector3(200f, 0f, 0f);
        eyes.AddState("LookAround", 3); eyes.AddState("Blink", 5); // six layers
        GameObject berry = Go("Berry");
        berry.tag = "Fruit";
        berry.transform.position = new Vector3(202f, 0f, 0f);
        SpawnFXOnClickLocation tap = Add<SpawnFXOnClickLocation>("Tappable", typeof(BoxCollider));
        tap.transform.localScale = new Vector3(100f, 100f, 1f);
        tap.FXPrefab = Go("TapFX", hold);
        Engine.Frame();
        Assert.InRange(offset.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.5f, 0.55f); // (x + y) / 10
        mover.transform.parent.position = Vector3.right;
        toggle.transform.Find("Relay").SendMessage("animEvent");
        tap.transform.position = Camera.main.transform.position + Vector3.forward * 10f;
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
        Input.SetMouseButton(0, true);
        Input.SetKey(KeyCode.Keypad8, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Input.SetKey(KeyCode.Keypad8, false);
        Assert.NotNull(GameObject.Find("TapFX(Clone)"));
        Engine.Run(0.5f);
        Assert.True(eyes.GetBool("hungry") && eyes.GetLayerWeight(3) > 0f);
        berry.transform.position = new Vector3(200.5f, 0f, 0f); // near enough to be eaten
        Engine.Run(0.2f);
        OutroFruits[] fruits = Object.FindObjectsOfType<OutroFruits>();
        Assert.True(berry == null && fruits.Length == 5 && fruits[0].GetComponent<Animator>().GetBool("start") && fruits[0].transform.localScale.x == 5f);
        fruits[0].GetComponent<FinalLevelFruitMover>().Velocity(Vector3.up);
        Vector3 at = fruits[0].transform.position;
        HashSet<string> shown = new HashSet<string>();
        Quaternion turned = spin.transform.rotation;
        for (int i = 0; i < 20; ++i) { Engine.Run(0.1f); foreach (Transform t in stars.transform) if (t.gameObject.activeSelf) shown.Add(t.name); }
        Assert.True(GameObject.Find("Gust(Clone)") != null && waves.transform.GetChild(0).localPosition.x > 0f && !kraken.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(GameObject.Find("Kraken(Clone)").GetComponent<Animator>().GetBool("surface") && GameObject.Find("Boat(Clone)") != null);
        Assert.True(new Color(-1.5f, 0f, 3.5f, 3.5f) == Mat(clouds.mesh.gameObject).GetColor("_UVmatrix3"));
        Assert.True(para.transform.localPosition.x > 0.5f && back.transform.Find("Gradient Plane").GetComponent<MeshFilter>().mesh.uv.Length == 4);
        Assert.True(shown.Count > 1 && rainbows.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf) > 1);
        Assert.True(Mat(rainbows.transform.GetChild(0).gameObject).GetVector("_UVScroll").x > 0f);
        Assert.True(box.mesh.vertices[2].x == 62f && leaf.transform.parent.Find("Combined mesh").GetComponent<MeshFilter>().mesh.vertices[0] != Vector3.zero);
        Assert.True(spin.transform.rotation != turned && spin.GetComponent<Animator>().GetBool("pose") && spin.GetComponent<Animator>().GetFloat("y_push") == 1f);
        Assert.True(Color.red == Mat(colour.gameObject).GetColor("_Color") && mover.GetComponent<Animator>().GetFloat("speed") > 0f);
        Assert.True(legacyA["a"].speed >= 2f && once == null && emit.particleCount > 0);
        Assert.True(fruits[0].transform.position.y > at.y + 1f && Object.FindObjectsOfType<OutroFruits>().Length > 5);
        Assert.True(!door.GetComponent<Collider>().enabled && !toggle.Object1.gameObject.activeSelf && toggle.Object2.gameObject.activeSelf);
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
}
