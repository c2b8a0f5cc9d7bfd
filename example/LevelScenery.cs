// The start: the level scenes' scenery (none of it drawn in the picture): the camera's background, the sky, a
// clickable tree, the plants of the layouts, the box's lattice art, the level's end and the final level's outro.
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static partial class LevelScenes
{
    /// <summary>A plain material with a texture (a blank 4x4 one by default).</summary>
    static Material Mat(string a_Name, Texture a_Texture = null)
    {
        Material mat = new Material(Shader.Find("Unlit"));
        mat.name = a_Name;
        mat.SetTexture("_MainTex", a_Texture ?? new Texture2D(4, 4));
        return mat;
    }

    /// <summary>Particles of a_Seconds on the object: looping ones play at once, a one-shot waits to be played.</summary>
    static ParticleSystem Burst(GameObject a_GO, float a_Seconds, bool a_Loop = false)
    {
        ParticleSystem ps = a_GO.AddComponent<ParticleSystem>();
        ps.playOnAwake = a_Loop;
        ps.loop = a_Loop;
        ps.duration = ps.startLifetime = a_Seconds;
        return ps;
    }

    /// <summary>
    /// The camera's gradient background and level-done effect (with the outro in the final level), the sky and the tree.
    /// </summary>
    static void Scenery(string a_Level, GameObject a_Camera, int w, int h)
    {
        a_Camera.AddComponent<CameraBackground>().mat = Mat("SkyGradient", new Texture2D(8, 4));
        GameObject done = a_Camera.GetComponent<GameCameraMovement>().m_FinnishedLevelEffect = LevelDone();
        if (a_Level == Names[Names.Length - 1])
        {
            Outro(done.transform, w, h);
        }
        Sky(w, h);
        Tree(w, h);
    }

    /// <summary>
    /// Behind the grid, the tile sets' backgrounds (the example's levels are all T1): shooting stars, rainbows that
    /// hurry once the level is done, and fireflies.
    /// </summary>
    static void Sky(int w, int h)
    {
        Transform sky = Root("Sky", w / 2f, h / 2f, 5f).transform;
        T0ShootingStarsRandomizer stars = Go("ShootingStars", sky).AddComponent<T0ShootingStarsRandomizer>();
        stars.randomTimeSpanBetweenStars = new Vector2(0.5f, 1.5f);
        for (int i = 1; i <= 3; ++i)
        {
            Go("ShootingStar" + i, stars.transform, 2f * i - 4f, 2f).AddComponent<DisableSelfTimer>().timer = 1f;
        }
        T6RainbowScript rainbows = Go("Rainbows", sky).AddComponent<T6RainbowScript>();
        rainbows.rainbowPrefab = Prefab("Rainbow");
        Art(rainbows.rainbowPrefab, "RainbowMat");
        rainbows.rainbowPrefab.AddComponent<UVScroller>().uScroll = 0.1f;
        rainbows.startDelay = 1f; // the level-done rainbows start before the level fades out
        Burst(Go("Fireflies", sky), 1f, true).gameObject.AddComponent<ParticleRandomEmission>().emitCount = 3;
    }

    /// <summary>
    /// In front of the grid's top right, a tree that a click reaches through AnimOnClicked: icicles hanging from its
    /// swaying branch, a bush, a star and a critter.
    /// </summary>
    static void Tree(int w, int h)
    {
        GameObject tree = Root("Tree", w - 3f, h - 2f, -1f);
        BoxCollider hit = tree.AddComponent<BoxCollider>();
        hit.size = new Vector3(2f, 2f, 0.2f);
        tree.AddComponent<AnimOnClicked>();
        GameObject branch = Go("Branch", tree.transform, 0.5f, 0.5f);
        Animation sway = branch.AddComponent<Animation>();
        sway.clip = Clip(sway, "BranchSway", 2f, true);
        AnimationCurve dip = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, -0.2f), new Keyframe(2f, 0f));
        sway.clip.SetCurve("Tip", typeof(Transform), "localPosition.y", dip);

        GameObject icicles = Go("Icicles", tree.transform);
        Animation ice = icicles.AddComponent<Animation>();
        ice.clip = Clip(ice, "T4Icicles_idle", 2f, true);
        foreach (string clip in new[] { "clicked", "clicked2", "break", "growback" })
        {
            Clip(ice, "T4Icicles_" + clip, 0.5f);
        }
        icicles.AddComponent<IciclesLegacyAnims>().clicksToBreak = 1;
        icicles.AddComponent<CoconutAttacher>().attachPoint = Go("Tip", branch.transform, 0.8f).transform;
        Burst(icicles, 0.3f);
        icicles.AddComponent<PlayFXArt>();

        GameObject bush = Go("Bush", tree.transform, -0.5f, -0.8f);
        Animation rustle = bush.AddComponent<Animation>();
        GenericDoodadLegacyAnim doodad = bush.AddComponent<GenericDoodadLegacyAnim>();
        doodad.idleName = Clip(rustle, "BushIdle", 2f, true).name;
        doodad.clickedName = Clip(rustle, "BushClicked", 0.6f, false, ("animEvent", 0.1f, 1)).name;
        doodad.clicked2Name = Clip(rustle, "BushClicked2", 0.6f, false, ("animEvent", 0.1f, 1)).name;
        PlayFXFromAnim leaves = bush.AddComponent<PlayFXFromAnim>();
        leaves.index = 1;
        leaves.effect = Burst(Go("Leaves", bush.transform), 0.3f);

        GameObject star = Go("Star", tree.transform, 0f, 1f);
        Animation twinkle = star.AddComponent<Animation>();
        T2StarLegacy t2 = star.AddComponent<T2StarLegacy>();
        t2.idleName = Clip(twinkle, "StarIdle", 2f, true).name;
        t2.clickedName = Clip(twinkle, "StarClicked", 0.6f).name;

        // The critter idles in a blend tree of three, hops when clicked (the tree takes no click meanwhile) and cheers
        // when the level is done.
        GameObject critter = Go("Critter", tree.transform, 0.6f, -0.8f);
        Animator a = critter.AddComponent<Animator>();
        a.AddState("Idles", 0, 2f, "", true);
        a.AddState("Clicked", 0, 0.5f);
        a.AddState("Cheer", 0, 1f, "", true);
        a.AddTransition(0, null, "Cheer", "levelDone");
        a.AddTransition(0, "Idles", "Clicked", "clicked");
        a.AddTransition(0, "Clicked", "Idles", null, 0f, true);
        critter.AddComponent<CrittersBoolOnLevelDone>();
        critter.AddComponent<BlendTreeRandomIndex>().statesInBlendTree = 3;
        DisableColliderOnStateName busy = critter.AddComponent<DisableColliderOnStateName>();
        busy.anim = a;
        busy.col = hit;
        busy.stateName = "Base Layer.Clicked";
    }

    /// <summary>A plant's two leaves of one material, their tips swaying (VertexVegitationAnim weighs by alpha).</summary>
    static void Plant(GameObject a_GO)
    {
        Material mat = Mat("LeafMat");
        for (int i = 0; i < 2; ++i)
        {
            GameObject leaf = Go("Leaf" + i, a_GO.transform, 0.3f * i - 0.15f, -0.5f);
            leaf.AddComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { Vector3.zero, new Vector3(0.1f, 0.5f, 0f), new Vector3(0f, 0.9f, 0f) },
                colors32 = new[] { new Color32(0, 0, 0, 0), new Color32(0, 0, 0, 128), new Color32(0, 0, 0, 255) },
            };
            leaf.AddComponent<MeshRenderer>().sharedMaterial = mat;
        }
        VertexVegitationAnim sway = a_GO.AddComponent<VertexVegitationAnim>();
        sway.amplitude = sway.amplitude2 = 0.1f;
    }

    /// <summary>The box's lattice art: its own animator set to a rest pose, its mesh stretched as it appears.</summary>
    static void BoxLattice(GameObject a_Box)
    {
        GameObject lattice = Go("Lattice", a_Box.transform);
        Art(lattice, "BoxMat");
        lattice.GetComponent<MeshFilter>().sharedMesh = new Mesh
        {
            vertices = new[] { new Vector3(-0.5f, -0.5f), new Vector3(0.5f, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, 0.5f) },
            triangles = new[] { 0, 2, 1, 1, 2, 3 },
        };
        lattice.AddComponent<Animator>().AddState("RestPose", 0, 1f, "", true);
        lattice.AddComponent<BoxLatticeSetInitPose>().InitPoseName = "restPose";
        lattice.AddComponent<BoxesVerticeAnimation>();
    }

    /// <summary>
    /// The level-done effect that the camera makes and holds: a shaking splash whose clip scrolls its UVs and calls
    /// its particle and sound handlers, and six fireworks from the bottom of the view.
    /// </summary>
    static GameObject LevelDone()
    {
        GameObject fx = Prefab("LevelDoneFX");
        fx.AddComponent<CameraShaker>().weight = 1f;
        GameObject splash = Go("WellDone", fx.transform);
        Art(splash, "WellDoneMat");
        Animation anim = splash.AddComponent<Animation>();
        anim.clip = Clip(anim, "WellDoneSplash", 2f, false, ("ParticleStart", 0.2f, 0), ("SoundFlash", 0.5f, 0),
            ("ParticleTailStart", 0.6f, 0), ("ParticleStop", 1.2f, 0), ("ParticleTailStop", 1.5f, 0));
        AnimationCurve scroll = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2f, 100f));
        anim.clip.SetCurve("DataJoint", typeof(Transform), "localPosition.x", scroll);
        splash.AddComponent<WellDone_UVControl>().dataJoint = Go("DataJoint", splash.transform).transform;
        WellDoneSplashFXControl control = splash.AddComponent<WellDoneSplashFXControl>();
        control.fx = Prefab("WellDoneSparks");
        Burst(control.fx, 1f, true).playOnAwake = false;
        control.leftJoint = Go("LeftJoint", splash.transform, -2f).transform;
        control.rightJoint = Go("RightJoint", splash.transform, 2f).transform;
        control.sound_part01 = Sound("WellDoneSound1");
        control.sound_part02 = Sound("WellDoneSound2");
        control.sound_flash = Sound("WellDoneFlash");

        LevelDoneRocketSpawner rockets = Go("Fireworks", fx.transform).AddComponent<LevelDoneRocketSpawner>();
        rockets.spawnPointParentPosition = Go("SpawnPoints", rockets.transform).transform;
        for (int i = 1; i <= 6; ++i)
        {
            Transform point = Go("SpawnPoint" + i, rockets.spawnPointParentPosition, 1.5f * i - 5.25f).transform;
            typeof(LevelDoneRocketSpawner).GetField("spawnpoint" + i).SetValue(rockets, point);
        }
        rockets.fireWorksPrefab = Prefab("Rocket", typeof(MeshRenderer));
        Burst(Go("Smoke", rockets.fireWorksPrefab.transform), 1f, true);
        LevelDoneRocket rocket = rockets.fireWorksPrefab.AddComponent<LevelDoneRocket>();
        GameObject trail = Prefab("RocketTrail", typeof(KillWhenAudioParticleDone));
        Burst(trail, 0.5f, true);
        trail.AddComponent<LevelDoneRocketTrailMovement>();
        rocket.explodeFX = new List<GameObject> { trail };
        rocket.explodeSoundFX = Sound("RocketBang");
        return fx;
    }

    /// <summary>
    /// The final level's outro: its level-done effect spreads fruit (tagged Fruit) over the view, then sends more in
    /// from the right, all spinning; a bird waiting in the level's sky looks at the fruit near it and eats what comes
    /// close.
    /// </summary>
    static void Outro(Transform a_LevelDone, int w, int h)
    {
        OutroFruitSpawner spawner = Go("Outro", a_LevelDone).AddComponent<OutroFruitSpawner>();
        spawner.timeBetweenSpawns = 1f;
        GameObject fruit = Prefab("OutroFruit");
        fruit.tag = "Fruit";
        Art(fruit, "FruitMat");
        Animator a = fruit.AddComponent<Animator>();
        a.AddState("Hidden");
        a.AddState("Fly", 0, 1f, "", true);
        a.AddTransition(0, "Hidden", "Fly", "start");
        fruit.AddComponent<OutroFruits>();
        fruit.AddComponent<FinalLevelFruitMover>();
        spawner.fruits = new[] { fruit };
        GameObject bird = Root("OutroBird", w / 4f, h / 2f, -1f);
        HeadAnimator(bird);
        bird.AddComponent<OutroSnakeEyesLookAt>();
    }
}
