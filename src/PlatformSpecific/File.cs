/*
 * Wraps System.IO and Unity paths. Exists and Open send any path containing the streaming assets
 * path to BetterStreamingAssets with that prefix removed. Saves go through CreateTmp and TmpSwap:
 * the caller writes and closes path plus .tmp, then TmpSwap replaces the real file with it. Create
 * retries once after creating the parent folder, so a first save into a missing directory still
 * works. Type only returns a type's GUID.
 */
using System;
using System.Linq;
using UnityEngine;
using System.IO;

namespace PlatformSpecific
{
    public class Type
    {
        public static Guid GetGUID(System.Type a_Type)
        {
            return a_Type.GUID;
        }
    }

    public class File
    {
        public static void CloseStream(StreamReader a_Reader)
        {
            a_Reader.Dispose();
        }
        public static string[] GetFilesInFolder(string a_Folder)
        {
            return Directory.GetFiles(a_Folder);
        }
        public static string[] GetFoldersInFolder(string a_Folder)
        {
            return Directory.GetDirectories(a_Folder);
        }
        public static string GetPersistentDataPath()
        {
            return Application.persistentDataPath;
        }
        public static void CreateDirectory(string a_Folder)
        {
            Directory.CreateDirectory(a_Folder);
        }
        public static void Move(string source, string destination)
        {
            System.IO.File.Move(source, destination);
        }
        public static bool Exists(string path)
        {
            // Removing the prefix leaves a path relative to streaming assets, e.g. root +
            // "/lvlmapping.bin" becomes "/lvlmapping.bin".
            if (path.Contains(Application.streamingAssetsPath))
            {
                return BetterStreamingAssets.FileExists(path.Replace(Application.streamingAssetsPath, string.Empty));
            }
            return System.IO.File.Exists(path);
        }
        public static string ReadAllText(string path)
        {
            return System.IO.File.ReadAllText(path);
        }
        public static byte[] ReadAllBytes(string path)
        {
            return System.IO.File.ReadAllBytes(path);
        }
        public static void WriteAllBytes(string path, byte[] data)
        {
            System.IO.File.WriteAllBytes(path, data);
        }
        public static void WriteAllText(string path, string data)
        {
            System.IO.File.WriteAllText(path, data);
        }
        public static void Delete(string path)
        {
            System.IO.File.Delete(path);
        }
        public static Stream Open(string path)
        {
            if (path.Contains(Application.streamingAssetsPath))
            {
                return BetterStreamingAssets.OpenRead(path.Replace(Application.streamingAssetsPath, string.Empty));
            }
            return System.IO.File.OpenRead(path);
        }
        /// <summary>
        /// Does nothing unless the .tmp file exists. The old file is deleted first because
        /// File.Move throws when the destination exists. Errors are logged rather than thrown, so
        /// callers cannot tell whether the swap happened.
        /// </summary>
        public static void TmpSwap(string path)
        {
			try
			{
                if (Exists(path+".tmp"))
                {
                    if (Exists(path))
                    { Delete(path); }
                    Move(path + ".tmp", path);
					Utility.Log("TmpSwap win");
                }
			}
			catch( Exception error)
			{
                Utility.Log("TmpSwap fail: "+error.Message);
			}
        }
        public static Stream CreateTmp(string path)
        {
            return Create(path + ".tmp");
        }
        /// <summary>
        /// Any first failure is treated as a missing folder: the directory is created, and an
        /// exception from the second attempt reaches the caller.
        /// </summary>
        public static Stream Create(string path)
        {
            try
            {
                return System.IO.File.Create(path);
            }
            catch (Exception error)
            {
                Utility.Log("Couldn't create: " + path + " ( " + error.Message + " )");
                CreateDirectory(Path.GetDirectoryName(path));
                return System.IO.File.Create(path);
            }
        }
        public static StreamWriter CreateText(string path)
        {
            return System.IO.File.CreateText(path);
        }
        public static StreamReader OpenText(string path)
        {
            return System.IO.File.OpenText(path);
        }
    }
}
