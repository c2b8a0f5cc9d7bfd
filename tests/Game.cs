using System;
using System.Collections.Generic;
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's game in a fresh persistent folder and keeps the errors it logs.
/// </summary>
public class Game
{
    public readonly string Dir;
    public readonly List<string> Errors = new List<string>();

    public Game(string a_Dir = null)
    {
        Dir = a_Dir ?? Path.Combine(Path.GetTempPath(), "gametest_" + Guid.NewGuid().ToString("N"));
        Debug.Output = TextWriter.Null;
        MasterAudio.PlayedSounds.Clear();
        MasterAudio.MutedPlaylists.Clear();
        MasterAudio.MutedBuses.Clear();
        UnityEngine.Random.seed = 1; // the scenery's random choices are the same each run
        Scenes.Start(Dir);
        Debug.Logged += (type, msg) => { if (type != LogType.Log) Errors.Add(type + ": " + msg); };
    }

    /// <summary>Holds a key for one frame, then plays on for a_Seconds.</summary>
    public void Press(KeyCode a_Key, float a_Seconds = 1)
    {
        Input.SetKey(a_Key, true);
        Engine.Frame();
        Input.SetKey(a_Key, false);
        Engine.Run(a_Seconds);
    }

    /// <summary>Loads a scene and plays until its transition has opened.</summary>
    public void Load(string a_Scene, float a_Seconds = 2)
    {
        Application.LoadLevel(a_Scene);
        Engine.Run(a_Seconds);
    }

    public void Send(string a_Object, string a_Method, object a_Arg = null)
    {
        GameObject.Find(a_Object).SendMessage(a_Method, a_Arg, SendMessageOptions.RequireReceiver);
        Engine.Run(1);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
