// Engine stand-in: plain replacement of UnityEngine's Application, Resources and Time, with the host's scene register.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static int s_Frame;
        internal static double s_Time;

        /// <summary>
        /// Both steps are fixed at 1/60 s here and have no setter, unlike Unity, where deltaTime is
        /// the measured length of the last frame and fixedDeltaTime defaults to 0.02 s and can be
        /// set.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float fixedDeltaTime { get { return 1f / 60f; } }
        public static float time { get { return (float)s_Time; } }
        public static int frameCount { get { return s_Frame; } }
    }

    public static class Application
    {
        static readonly Dictionary<string, Action> s_ByName = new Dictionary<string, Action>();
        static readonly Dictionary<int, string> s_ByIndex = new Dictionary<int, string>();
        static readonly Dictionary<string, int> s_IndexOf = new Dictionary<string, int>();
        static string s_Pending;
        static string s_PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "Persistent");

        public static string loadedLevelName { get; private set; } = "";
        public static int loadedLevel { get; private set; } = -1;
        /// <summary>
        /// Always false in this stub, unlike Unity, which gives true when running in the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool HasQuit { get; private set; }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }

        // Host: a scene the scripts can load by name, and by index unless the index is -1.
        public static void RegisterScene(string name, int index, Action build)
        {
            s_ByName[name] = build;
            if (index >= 0)
            {
                s_ByIndex[index] = name;
                s_IndexOf[name] = index;
            }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) { return s_ByName.ContainsKey(levelName); }

        // Takes effect at the end of the frame.
        public static void LoadLevel(string name)
        {
            if (!s_ByName.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_Pending = name;
        }

        public static void LoadLevel(int index)
        {
            if (!s_ByIndex.TryGetValue(index, out string name))
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_Pending = name;
        }

        internal static void LoadPendingLevel()
        {
            if (s_Pending == null)
            {
                return;
            }
            string name = s_Pending;
            s_Pending = null;
            Engine.UnloadScene();
            loadedLevelName = name;
            loadedLevel = s_IndexOf.TryGetValue(name, out int index) ? index : -1;
            s_ByName[name]();
        }

        // As the program ends, every live object is disabled and destroyed after OnApplicationQuit.
        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit", null);
            Engine.UnloadScene();
            HasQuit = true;
        }


        public static void Pause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

        internal static void Clear()
        {
            s_ByName.Clear();
            s_ByIndex.Clear();
            s_IndexOf.Clear();
            s_Pending = null;
            loadedLevelName = "";
            loadedLevel = -1;
            HasQuit = false;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) { s_Assets[path] = asset; }

        /// <summary>
        /// Only assets given to Register are found, unlike Unity, which loads from the project's
        /// Resources folders; a registered asset that has since been destroyed gives null.
        /// </summary>
        public static Object Load(string path)
        {
            return s_Assets.TryGetValue(path, out Object asset) && asset ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }
}
