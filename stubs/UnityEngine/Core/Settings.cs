// Engine stand-in: plain replacement of UnityEngine's Screen, Resolution, QualitySettings, Debug, LogType and Random.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed starting values that the host can set; Unity reports the real display's
        /// size and dpi.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }

        static Resolution[] s_Resolutions;

        // Host-settable; by default just the current size.
        public static Resolution[] resolutions
        {
            get { return s_Resolutions ?? new[] { currentResolution }; }
            set { s_Resolutions = value; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class QualitySettings
    {
        static int s_Level = 5;

        public static string[] names { get; set; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int antiAliasing { get; set; }

        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static TextWriter Output { get; set; } = Console.Out;
        public static event Action<LogType, string> Logged;

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Output.WriteLine("[" + type + "] " + text);
            Logged?.Invoke(type, text);
        }
    }

    public static class Random
    {
        static int s_Seed = Environment.TickCount;
        static System.Random s_Random = new System.Random(s_Seed);

        public static int seed
        {
            get { return s_Seed; }
            set { s_Seed = value; s_Random = new System.Random(value); }
        }

        /// <summary>
        /// NextDouble never returns 1, so in this stub value and the float Range never reach their
        /// upper end; Unity's are inclusive at both ends.
        /// </summary>
        public static float value { get { return (float)s_Random.NextDouble(); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // Upper end excluded; min when the range is empty.
        public static int Range(int min, int max) { return max > min ? s_Random.Next(min, max) : min; }
    }
}
