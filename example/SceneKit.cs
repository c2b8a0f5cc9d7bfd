// The start: building blocks shared by the scene builders.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SceneKit
{
    static readonly List<GameObject> s_Roots = new List<GameObject>();

    /// <summary>The scene's inactive "Prefabs" holder, made by the first Prefab call of a scene.</summary>
    public static Transform Prefabs;

    /// <summary>A child object at a local position.</summary>
    public static GameObject Go(string a_Name, Transform a_Parent, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = new GameObject(a_Name);
        if (a_Parent != null)
        {
            go.transform.parent = a_Parent;
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>A scene root, kept inactive while it is wired so Awake sees the wired fields.</summary>
    public static GameObject Root(string a_Name, float x = 0f, float y = 0f, float z = 0f)
    {
        GameObject go = Go(a_Name, null, x, y, z);
        go.SetActive(false);
        s_Roots.Add(go);
        return go;
    }

    /// <summary>A prefab: an active template under the scene's inactive "Prefabs" holder, copied by Instantiate.</summary>
    public static GameObject Prefab(string a_Name, params Type[] a_Components)
    {
        if (Prefabs == null)
        {
            GameObject holder = new GameObject("Prefabs");
            holder.SetActive(false);
            Prefabs = holder.transform;
        }
        GameObject go = Go(a_Name, Prefabs);
        foreach (Type t in a_Components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    /// <summary>A clip of a_Length seconds, looping or not, whose events (function, time, int) playback sends.</summary>
    public static AnimationClip Clip(string a_Name, float a_Length, bool a_Loop = false, params (string, float, int)[] a_Events)
    {
        AnimationClip clip = new AnimationClip { name = a_Name, length = a_Length, wrapMode = a_Loop ? WrapMode.Loop : WrapMode.Default };
        foreach ((string function, float time, int value) in a_Events)
        {
            clip.AddEvent(new AnimationEvent { time = time, functionName = function, intParameter = value });
        }
        return clip;
    }

    /// <summary>A sound prefab: it plays once made and removes itself when done.</summary>
    public static GameObject Sound(string a_Name)
    {
        GameObject go = Prefab(a_Name, typeof(AudioSource), typeof(KillWhenAudioParticleDone));
        go.GetComponent<AudioSource>().clip = AudioClip.Create(a_Name, 11025, 1, 44100, false);
        return go;
    }

    /// <summary>The camera's cloud transition, with four blank cloud prefabs.</summary>
    public static void Clouds(GameObject a_Camera)
    {
        ScreenTransitionHandler sth = a_Camera.AddComponent<ScreenTransitionHandler>();
        sth.cloudPrefabLL = Prefab("CloudLL");
        sth.cloudPrefabUL = Prefab("CloudUL");
        sth.cloudPrefabUR = Prefab("CloudUR");
        sth.cloudPrefabLR = Prefab("CloudLR");
    }

    /// <summary>Activates the scene's roots in creation order (their Awake and OnEnable run now).</summary>
    public static void ActivateRoots()
    {
        foreach (GameObject go in s_Roots)
        {
            go.SetActive(true);
        }
        s_Roots.Clear();
        Prefabs = null;
    }
}
