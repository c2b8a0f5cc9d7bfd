// The start: the menu scenes' scenery, effects and helpers (world map, its node prefabs, title screen, credits, splash),
// wired onto the scenes that MenuScenes builds. Art is blank placeholders; nothing here is drawn in the picture.
using System.Linq;
using UnityEngine;
using static SceneKit;

public static class MenuScenery
{
    // ---- building blocks ----

    static Renderer Blank(GameObject a_GO)
    {
        MeshRenderer r = a_GO.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Unlit"));
        return r;
    }

    /// <summary>
    /// Legacy clips of a second on a_C's object, the first playing by itself (idles loop); each clip's name also
    /// goes into a_C's string field NAME + "Name" where it has one.
    /// </summary>
    static Animation Legacy(Component a_C, params string[] a_Names)
    {
        Animation anim = a_C.gameObject.AddComponent<Animation>();
        foreach (string n in a_Names)
        {
            bool idle = n.ToLower().Contains("idle") && !n.Contains("click");
            AnimationClip clip = new AnimationClip { name = n, wrapMode = idle ? WrapMode.Loop : WrapMode.Once };
            anim.AddClip(clip, n);
            anim.clip = anim.clip ?? clip;
            a_C.GetType().GetField(n + "Name")?.SetValue(a_C, n);
        }
        return anim;
    }

    /// <summary>An animator with one looping state of a second.</summary>
    static Animator Looping(GameObject a_GO, string a_State)
    {
        Animator anim = a_GO.AddComponent<Animator>();
        anim.AddState(a_State, 0, 1f, "", true);
        return anim;
    }

    /// <summary>Two models under a_C's object, the second hidden: its Object1 and Object2, which LevelNodeSwitch swaps.</summary>
    static void Models(Component a_C)
    {
        GameObject shown = Go("LockedModel", a_C.transform), hidden = Go("OpenModel", a_C.transform);
        hidden.SetActive(false);
        a_C.GetType().GetField("Object1").SetValue(a_C, shown.transform);
        a_C.GetType().GetField("Object2").SetValue(a_C, hidden.transform);
    }

    /// <summary>
    /// A node prefab's marker: legacy clips (a_Idle plays first) driven by T, in the wind of the gusts and clicked
    /// (AnimOnClicked) through a collider in front of the map.
    /// </summary>
    static T Marker<T>(string a_Prefab, string a_Idle, string[] a_Clips) where T : MonoBehaviour
    {
        GameObject go = Prefabs.Find(a_Prefab).gameObject;
        go.AddComponent<BoxCollider>().center = new Vector3(0f, 0f, -1f);
        go.AddComponent<AnimOnClicked>();
        T marker = go.AddComponent<T>();
        Legacy(marker, a_Clips.Prepend(a_Idle).ToArray());
        return marker;
    }

    /// <summary>
    /// A gust: a trigger a_Width wide that reaches the map's markers, trees and snow; its depth starts behind their
    /// fronts, so clicks still reach them.
    /// </summary>
    static GameObject Gust(string a_Name, float a_Width)
    {
        BoxCollider box = Prefab(a_Name, typeof(ParticleSystem)).AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 0f, 2f);
        box.size = new Vector3(a_Width, 6f, 2f);
        return box.gameObject;
    }

    /// <summary>A steamboat that sails across the sea (TransformScroller), its paddle wheel turning with its speed.</summary>
    static GameObject Boat(string a_Name, bool a_Left)
    {
        TransformScroller sail = Prefab(a_Name).AddComponent<TransformScroller>();
        sail.scrollSpeed = 2f;
        sail.scrollLeft = a_Left;
        sail.leftBound = -8f;
        sail.rightBound = 10f;
        Looping(Go("Paddle", sail.transform), "Turn").gameObject.AddComponent<SpeedToAnimator>();
        return sail.gameObject;
    }

    /// <summary>A tree that sways in the wind and shakes when clicked.</summary>
    static GameObject Tree(Transform a_Parent, float x, float y)
    {
        WMTree01 tree = Go("Tree", a_Parent, x, y, -1f).AddComponent<WMTree01>();
        tree.gameObject.AddComponent<BoxCollider>();
        tree.gameObject.AddComponent<AnimOnClicked>();
        Legacy(tree, "idle", "idleWind", "clicked", "clicked2");
        return tree.gameObject;
    }

    // ---- scenes ----

    /// <summary>
    /// The world map's scenery beside its level nodes (a_Map), the node prefabs' markers and the final node's unlock
    /// clip.
    /// </summary>
    public static void Map(Transform a_Map)
    {
        string[] windy = { "clearedIdleWindy", "clearedIdleWindyClicked", "lvlnode_cleared", "lvlnode_cleared_idle" };
        string[] cleared = { "locked_idle_clicked", "cleared_idle_windy", "cleared_idle_windy_clicked", "cleared" };
        Marker<LevelNodeLegacyAnim>("NodeLocked", "lockedIdle", windy);
        Marker<LevelNodeLegacyAnim>("NodeUnlocked", "unlocked", windy);
        Models(Marker<LevelNodeLegacyCleared>("NodeCompleted", "locked_idle", cleared));
        // The clearing swaps the locked model for the open one with an effect (PlayFX).
        LevelNodeLegacyClearing clearing = Marker<LevelNodeLegacyClearing>("NodeJustCompleted", "locked_idle", cleared);
        Models(clearing);
        clearing.gameObject.AddComponent<ParticleSystem>().playOnAwake = false;
        clearing.gameObject.AddComponent<PlayFXArt>();
        // The unlock clip's event swaps the models (EventRelay up to VisibilityToggle).
        GameObject unlocked = Prefabs.Find("NodeJustUnlocked").gameObject;
        Models(unlocked.AddComponent<VisibilityToggle>());
        GameObject unlock = Go("UnlockAnim", unlocked.transform);
        unlock.AddComponent<Animator>().AddState("unlock", 0, 1f, "", false, Clip("node_unlock", 1f, false, ("animEvent", 0.5f, 0)));
        unlock.AddComponent<EventRelay>().eventToSend = "LevelNodeSwitch";

        // The final node's animator opens on LastLevelUnlock's allSkip or allCompleted flag, with a clip whose events
        // start and stop LastLevelUnlock's trail on the node above it (through EventRelay).
        Transform final = a_Map.GetChild(a_Map.childCount - 1).Find("FinalLevelAnim");
        Animator anim = final.GetComponent<Animator>();
        anim.AddState("locked", 0, 1f, "", true);
        anim.AddState("opening", 0, 2f, "", false, Clip("final_open", 2f, false, ("animEvent", 0.2f, 0), ("animEvent2", 1.5f, 0)));
        anim.AddState("open", 0, 1f, "", true);
        anim.AddTransition(0, "locked", "opening", "allCompleted");
        anim.AddTransition(0, "locked", "opening", "allSkip");
        anim.AddTransition(0, "opening", "open", null, 0f, true);
        EventRelay relay = final.gameObject.AddComponent<EventRelay>();
        relay.eventToSend = "trailStart";
        relay.event2ToSend = "trailStop";

        Transform scenery = Root("Scenery").transform;
        GameObject tree = Tree(scenery, -1.5f, 1.5f);
        tree.AddComponent<CuriosGeorgeAchievement>().m_ID = 1;
        Tree(scenery, 3.5f, -1f);
        // Gusts blow over the nodes from a spawner behind the map (they land 5 and 3 units in from its sides, 2 from
        // its top and bottom).
        WMWindFXSpawner wind = Go("WindFX", scenery, 1f, 0.5f, 2f).AddComponent<WMWindFXSpawner>();
        wind.gameObject.AddComponent<BoxCollider>().size = new Vector3(12f, 6f, 1f);
        wind.WindPrefab = Gust("Gust", 10f);
        wind.WindPrefab2 = Gust("GustWide", 12f);
        WorldMapWind snow = Go("Snow", scenery, 1f, 2.5f, -1f).AddComponent<WorldMapWind>();
        Looping(snow.gameObject, "Fall");
        snow.gameObject.AddComponent<ParticleSystem>();
        snow.gameObject.AddComponent<SphereCollider>();
        snow.particleVelOverTime1 = new Vector3(-0.2f, -1f, 0f);
        snow.particleVelOverTime2 = new Vector3(0.2f, -0.5f, 0f);

        // The sea: a click splashes (a random splash clip that removes itself), waves rise and fall, a kraken surfaces,
        // a steamboat sails off from the dock on the right (the manager never picks its first marker).
        SpawnFXOnClickLocation sea = Go("Sea", scenery, 1f, 0.5f, 1f).AddComponent<SpawnFXOnClickLocation>();
        sea.gameObject.AddComponent<BoxCollider>().size = new Vector3(17f, 10f, 1f);
        LegacyRandomStartClip splash = Prefab("TapSplash").AddComponent<LegacyRandomStartClip>();
        splash.killWhenDone = true;
        Legacy(splash, "splash1", "splash2").playAutomatically = false;
        sea.FXPrefab = splash.gameObject;
        WMWavesFXScript waves = Go("Waves", scenery, 1f, -3f, 0.5f).AddComponent<WMWavesFXScript>();
        waves.wavePrefab = Prefab("Wave");
        waves.waveLifeTime = 0.5f;
        for (int i = 0; i < 4; ++i)
        {
            Go("WavePrefab", waves.transform, 2f * i - 3f);
        }
        WMKrakenManager kraken = Go("Krakens", scenery, 1f, -3f).AddComponent<WMKrakenManager>();
        Go("Spot", kraken.transform, -3f);
        Go("Spot", kraken.transform, 3f);
        kraken.PrefabToSpawn = Prefab("Kraken");
        Looping(kraken.PrefabToSpawn, "Hidden").AddState("Surface", 0, 2f);
        kraken.PrefabToSpawn.GetComponent<Animator>().AddTransition(0, "Hidden", "Surface", "surface");
        kraken.timeDelayRange = new Vector2(1f, 2f);
        kraken.spawnChanceOneIn = 1;
        WMSteamboatManager boats = Go("Steamboats", scenery, 0f, -3.5f).AddComponent<WMSteamboatManager>();
        Go("Dock", boats.transform, -6f);
        Go("DockLeft", boats.transform, 8f);
        boats.PrefabToSpawn = Boat("Steamboat", false);
        boats.PrefabToSpawnLeft = Boat("SteamboatLeft", true);
        boats.spawnChanceOneIn = 1;

        // Clouds: one follows the camera with parallax, its shape's joints drifting into its UVs; a bank behind scrolls.
        GameObject clouds = Go("Clouds", scenery, 0f, 3f, 3f);
        CloudParallax parallax = clouds.AddComponent<CloudParallax>();
        parallax.leftBound = -8f;
        parallax.rightBound = 10f;
        WorldMapCloudUVControl uv = clouds.AddComponent<WorldMapCloudUVControl>();
        uv.mesh = Blank(Go("CloudMesh", clouds.transform)).transform;
        uv.shadowMesh = Blank(Go("CloudShadow", clouds.transform)).transform;
        for (int i = 0; i < 7; ++i)
        {
            uv.GetType().GetField("joint" + i).SetValue(uv, Go("Joint" + i, clouds.transform, i - 3f).transform);
        }
        Animation drift = clouds.AddComponent<Animation>();
        drift.clip = new AnimationClip { name = "cloud_drift", length = 4f, wrapMode = WrapMode.Loop };
        AnimationCurve rise = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(2f, 0.5f), new Keyframe(4f, 0f));
        drift.clip.SetCurve("Joint3", typeof(Transform), "localPosition.y", rise);
        CloudParallax bank = Go("CloudBank", scenery, -6f, 4f, 4f).AddComponent<CloudParallax>();
        bank.scrollOnly = true;
        bank.scrollSpeed = 6f;
        bank.leftBound = -8f;
        bank.rightBound = 10f;
    }

    /// <summary>
    /// The title screen: the menu (a_Gui's Container) slides in, a black plane fades out as the intro clip begins, the
    /// logo's viewport camera fits between two GUI corners, birds flap out of step on meadow tiles that sway out of step.
    /// </summary>
    public static void Title(GameObject a_Camera, GUICallbacks a_Gui)
    {
        GameObject menu = a_Gui.transform.Find("Container").gameObject;
        menu.AddComponent<UIAnchor>();
        menu.AddComponent<TweenOffset>().from = new Vector2(0f, -1f);

        GameObject plane = Go("FadePlane", a_Camera.transform, 0f, 0f, 0.5f);
        Blank(plane);
        ColorFadeTransition fade = plane.AddComponent<ColorFadeTransition>();
        fade.m_StartColor = new Vector4(0f, 0f, 0f, 1f);
        fade.m_TimeToFade = 1f;
        fade.m_FadeCompleted = () => plane.SetActive(false);
        plane.AddComponent<Animation>().clip = Clip("title_intro", 1f, false, ("BeginFade", 0f, 0));

        UIViewport port = Go("LogoViewport", a_Camera.transform).AddComponent<UIViewport>();
        port.topLeft = Go("LogoTopLeft", a_Gui.transform, -4f, 3.5f).transform;
        port.bottomRight = Go("LogoBottomRight", a_Gui.transform, 4f, 0.5f).transform;

        GameObject flock = Root("Flock", 0f, -3f, 1f);
        flock.AddComponent<LegacySimpleControl>();
        GameObject meadow = Root("Meadow", 0f, -4f, 1f);
        for (int i = 0; i < 3; ++i)
        {
            Legacy(Go("Bird", flock.transform, 3f * i - 3f).transform, "flap_idle");
            Looping(Go("Grass", meadow.transform, 3f * i - 3f), "Sway").gameObject.AddComponent<WorldSpaceAnimOffset>();
        }
    }

    /// <summary>
    /// The credits: the effects holder's clip shows its hidden effects (StartFX) as the last entry rises; among them
    /// confetti turned at random, each piece spinning and coloured by its turn. A link for the credits' end.
    /// </summary>
    public static void Credits(GameObject a_FX)
    {
        a_FX.AddComponent<Animation>().clip = Clip("credits_fx", 9f, false, ("StartFX", 8.5f, 0));
        GameObject confetti = Go("Confetti", a_FX.transform, 0f, 1f);
        confetti.SetActive(false);
        RandomStartRotation turn = confetti.AddComponent<RandomStartRotation>();
        turn.z = true;
        turn.maxZ = 360f;
        for (int i = 0; i < 3; ++i)
        {
            GameObject piece = Go("Piece" + i, confetti.transform, 2f * i - 2f);
            Blank(piece);
            piece.AddComponent<RandomSpin>().m_Speed = 1f;
            ColorFromRotation colour = piece.AddComponent<ColorFromRotation>();
            colour.color1 = new Color32(255, 220, 0, 255);
            colour.color2 = new Color32(255, 60, 160, 255);
            colour.transformToCheck = piece.transform;
        }
        URLHolder link = Root("Link").AddComponent<URLHolder>();
        link.URL = "https://birdgrid.example";
        link.LabelText = "More birds at\nbirdgrid.example";
    }

    /// <summary>The splash's start-up holders of the store and platform (empty components).</summary>
    public static void Startup()
    {
        GameObject go = Root("Platform");
        go.AddComponent<IAPStartUp>();
        go.AddComponent(typeof(IAPStartUp).Assembly.GetType("SteamManager"));
    }
}

/// <summary>Blank effect art: its particles play on the PlayFX message that a map node's clearing or a level's icicles send.</summary>
public class PlayFXArt : MonoBehaviour
{
    void PlayFX()
    {
        GetComponent<ParticleSystem>().Play();
    }
}
