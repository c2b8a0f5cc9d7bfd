// The start: registers the scenes the scripts load and starts the game on the engine stand-in.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// Clears the stand-in and the game's singletons, points the persistent folder and the working folder at
    /// a_PersistentDir, registers every scene and prefab, and loads the splash (scene 0).
    /// </summary>
    public static void Start(string a_PersistentDir)
    {
        Engine.Reset();
        End();
        Application.persistentDataPath = a_PersistentDir;
        Directory.SetCurrentDirectory(Application.persistentDataPath);
        MenuScenes.Register();
        LevelScenes.Register();
        Application.LoadLevel(0);
        Engine.Frame();
    }

    /// <summary>
    /// The end of the program after the game has quit: drops the game's singletons and runs the pending finalizers
    /// (DataTracker's writes the play log into the working folder).
    /// </summary>
    public static void End()
    {
        foreach (Type t in new[] { typeof(SaveStateManager), typeof(MappedInput), typeof(VertexAnimationCache), typeof(DataTracker) })
        {
            t.GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
