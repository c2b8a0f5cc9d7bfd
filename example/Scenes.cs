// The start: registers the scenes the scripts load and starts the game on the engine stand-in.
using System;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Clears the stand-in and the game's singletons, points the persistent folder at a_PersistentDir,
    /// registers every scene and prefab, and loads the splash (scene 0).
    /// </summary>
    public static void Start(string a_PersistentDir)
    {
        Engine.Reset();
        foreach (Type t in new[] { typeof(SaveStateManager), typeof(MappedInput), typeof(VertexAnimationCache), typeof(DataTracker) })
        {
            t.GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        Application.persistentDataPath = a_PersistentDir;
        MenuScenes.Register();
        LevelScenes.Register();
        Application.LoadLevel(0);
        Engine.Frame();
    }
}
