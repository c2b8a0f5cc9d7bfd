// Plug-in replacement: small working stand-in for BetterStreamingAssets (files under Application.streamingAssetsPath).
using System;
using System.IO;
using UnityEngine;

public static class BetterStreamingAssets
{
    static string s_root;

    public static void Initialize() { s_root = Application.streamingAssetsPath; }

    /// <summary>Path is relative to the streaming-assets folder; a leading separator is allowed.</summary>
    public static bool FileExists(string path) { return File.Exists(FullPath(path)); }

    public static Stream OpenRead(string path) { return File.OpenRead(FullPath(path)); }

    static string FullPath(string path)
    {
        if (s_root == null) { throw new InvalidOperationException("BetterStreamingAssets.Initialize() has not been called"); }
        return Path.Combine(s_root, path.TrimStart('/', '\\'));
    }
}
