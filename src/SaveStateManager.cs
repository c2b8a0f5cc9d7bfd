/*
 * Keeps game progress in a lazily created singleton. It tracks per-level states, a string settings
 * map, the last map camera view, the last level and tileset, a step counter and serialized state
 * snapshots. The constructor reads two fixed tables from streaming assets: the level-to-tileset
 * map with a clickables count, and a name-to-path table. It then loads the save file from
 * persistent data if one exists. Save writes the same fields through a temporary file and TmpSwap.
 * Completion queries count any state at or above Completed as done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

public class SaveStateManager
{
	private static SaveStateManager m_Instance;
    private string m_PDP;
    /// <summary>
    /// m_PDP ends in a slash, so this resolves to SavesDir/main.sav under persistent data.
    /// </summary>
    private string m_SaveFile { get { return m_PDP + "SavesDir/main.sav"; } }

    public int m_Step;

    /// <summary>
    /// Comes from the first four bytes of lvlmapping.bin, not from the save.
    /// </summary>
    private uint m_NumClickables = 0;
    private bool m_IsFull = false;

    private Dictionary< string, LevelState > m_LevelStates = new Dictionary< string, LevelState >();
    private Dictionary< string, string > m_LevelToTileset = new Dictionary< string, string >();
    private string m_LastLevelLoaded = string.Empty;
    private string m_LastTileSetLoaded = string.Empty;
    public string LastLevelLoaded { get { return m_LastLevelLoaded; } set { m_LastLevelLoaded = value; } }
    public string LastTileSetLoaded { get { return m_LastTileSetLoaded; } set { m_LastTileSetLoaded = value; } }

    public uint NumClickablesAchievement { get { return m_NumClickables; } }
    /// <summary>
    /// The setter mirrors the flag into m_ValMap as key "IF" with value "true", so it is saved with
    /// the other values; the constructor sets the field directly instead.
    /// </summary>
    public bool IsFull
    {
        get
        {
            return m_IsFull;
        }
        set
        {
            if (value && !m_ValMap.ContainsKey("IF"))
            {
                m_ValMap.Add("IF", "true");
            }
            else if (!value && m_ValMap.ContainsKey("IF"))
            {
                m_ValMap.Remove("IF");
            }
            m_IsFull = value;
        }
    }

    /// <summary>
    /// Saved with progress; callers add keys directly, e.g. SaveStateRestore creates Music and SFX
    /// through Utility.GetOrCreate.
    /// </summary>
    public Dictionary< string, string > m_ValMap = new Dictionary< string, string >();

    /// <summary>
    /// Each snapshot is saved as its byte length followed by its bytes. On load it is copied into a
    /// new MemoryStream whose position is left at the end.
    /// </summary>
    public List< MemoryStream > m_SavedStates = new List<MemoryStream>();
    private Dictionary<string, string> m_Flattened = new Dictionary<string, string>();

    private SaveStateManager()
    {
        // Must run before the streaming asset reads below, since PlatformSpecific.File routes them
        // through BetterStreamingAssets.
        BetterStreamingAssets.Initialize();
        m_PDP = PlatformSpecific.File.GetPersistentDataPath() + "/";

        BinaryReader reader;
        
        // lvlmapping.bin holds a uint32 count, then level and tileset string pairs up to the end;
        // a repeated level keeps its last tileset. This read sits outside any try, so a missing
        // file throws out of Instance().
        Stream r = PlatformSpecific.File.Open(Application.streamingAssetsPath + "/lvlmapping.bin");
        reader = new BinaryReader(r);
        m_NumClickables = reader.ReadUInt32();

        while (r.Position != r.Length)
        {
            string level = reader.ReadString();
            m_LevelToTileset[level] = reader.ReadString();
        }
        r.Dispose();
        try
        {
            // A missing save file skips loading but still sets m_IsFull. A read error leaves the
            // flag false and keeps the fields read before the failure.
            if (PlatformSpecific.File.Exists(m_SaveFile))
            {
                Utility.Log("Begin load: " + m_SaveFile);
                using (Stream saveStream = PlatformSpecific.File.Open(m_SaveFile))
                {
                    reader = new BinaryReader(saveStream);
                    m_LastWorldCamPos.x = reader.ReadSingle();
                    m_LastWorldCamPos.y = reader.ReadSingle();
                    m_LastWorldCamPos.z = reader.ReadSingle();
                    m_LastWorldCamPos.w = reader.ReadSingle();
                    m_LastLevelLoaded = reader.ReadString();
                    m_LastTileSetLoaded = reader.ReadString();
                    int len = reader.ReadInt32();
                    for (int i = 0; i < len; ++i)
                    {
                        string level = reader.ReadString();
                        // States are stored as 16-bit values, matching the short cast in Save.
                        LevelState state = (LevelState)reader.ReadInt16();
                        m_LevelStates.Add(level, state);
                    }
                    len = reader.ReadInt32();
                    for (int i = 0; i < len; ++i)
                    {
                        string key = reader.ReadString();
                        string val = reader.ReadString();
                        m_ValMap.Add(key, val);
                    }
                    m_Step = reader.ReadInt32();
                    int stackSize = reader.ReadInt32();
                    for (int s = 0; s < stackSize; ++s)
                    {
                        long stateSize = reader.ReadInt64();
                        MemoryStream state = new MemoryStream();
                        BinaryWriter writer = new BinaryWriter(state);
                        writer.Write(reader.ReadBytes((int)stateSize));
                        m_SavedStates.Add(state);
                    }
                }
            }
            m_IsFull = true;
            Utility.Log("IsFull: " + m_IsFull);
        }
        catch (Exception error)
        { Utility.Log("SaveState: " + error.Message); }
        
        /***FLATTENED VERSION***/
        Stream prefabStream = PlatformSpecific.File.Open(Application.streamingAssetsPath + "/prefabs.bin");
        reader = new BinaryReader(prefabStream);
        try
        {
            // Key and path string pairs up to the end of stream; a duplicate key throws in Add and
            // stops reading, keeping the entries before it.
            while (prefabStream.Position != prefabStream.Length)
            {
                string key = reader.ReadString();
                string val = reader.ReadString();
                m_Flattened.Add(key, val);

            }
        }
        catch ( Exception error )
        {
            Utility.Log("Flattened: " + error.Message);
        }
        if (prefabStream != null) prefabStream.Dispose();
        /***END FLATTENED***/
    }

    /// <summary>
    /// Returns the mapped path, or logs and returns an empty string when the name is absent.
    /// </summary>
    public string FlatToPath(string a_Name)
    {
        try
        {
            string path = m_Flattened[a_Name];
            return path;
        }
        catch (Exception)
        { }
        Utility.Log("Couldn't flat to path: " + a_Name);
        return string.Empty;
    }

    private class kvp
    {
        public uint MaxCompleted = 0;
        public uint TotalCompleted = 0;
    }

    public void UpdateLevelAchievements()
    {
    }

    /// <summary>
    /// Writes the camera view, last level, last tileset, level states, value map, step and
    /// snapshots in the exact order the constructor reads them. The file has no field tags, so both
    /// sides must change together. Each snapshot's position is reset to 0 before copying, and the
    /// stream is disposed before TmpSwap moves the file.
    /// </summary>
    public void Save()
    {
        Utility.Log("Start Save");
        Stream r = PlatformSpecific.File.CreateTmp(m_SaveFile);
        BinaryWriter writer = new BinaryWriter(r);
        writer.Write(m_LastWorldCamPos.x);
        writer.Write(m_LastWorldCamPos.y);
        writer.Write(m_LastWorldCamPos.z);
        writer.Write(m_LastWorldCamPos.w);
        writer.Write(m_LastLevelLoaded);
        writer.Write(m_LastTileSetLoaded);
        writer.Write(m_LevelStates.Count);
        foreach (var v in m_LevelStates)
        {
            writer.Write(v.Key);
            writer.Write((short)v.Value);
        }
        writer.Write(m_ValMap.Count);
        foreach (var v in m_ValMap)
        {
            writer.Write(v.Key);
            writer.Write(v.Value);
        }
        writer.Write(m_Step);
        writer.Write(m_SavedStates.Count);
        for (int i = 0; i < m_SavedStates.Count; ++i)
        {
            MemoryStream state = m_SavedStates[i];
            writer.Write(state.Length);
            state.Position = 0;
            BinaryReader reader = new BinaryReader(state);
            writer.Write(reader.ReadBytes((int)state.Length));
        }
        r.Dispose();
        PlatformSpecific.File.TmpSwap(m_SaveFile);
        Utility.Log("Saved: " + m_SaveFile + " exists: " + PlatformSpecific.File.Exists(m_SaveFile) );
    }

    /// <summary>
    /// The first call runs the constructor, which does file I/O and throws if lvlmapping.bin cannot
    /// be read.
    /// </summary>
    public static SaveStateManager Instance()
    {
        if (m_Instance == null)
        { m_Instance = new SaveStateManager(); }
        return m_Instance;
    }

    public void SetState(string a_Level, LevelState a_State)
    {
        if (m_LevelStates.ContainsKey(a_Level))
        { m_LevelStates[a_Level] = a_State; }
        else
        { m_LevelStates.Add(a_Level, a_State); }
    }

    /// <summary>
    /// A level with no stored state reads as Locked.
    /// </summary>
    public LevelState GetState(string a_Level)
    {
        return (m_LevelStates.ContainsKey(a_Level)) ? m_LevelStates[a_Level] : LevelState.Locked;
    }

    /// <summary>
    /// e.g. a tileset mapped to 4 levels, 3 of them Completed or higher, gives a_Completed 3 and
    /// a_Max 4.
    /// </summary>
    public void NumLevelsOfMaxCompletedOnTileset(string a_Tileset, out uint a_Completed, out uint a_Max)
    {
        a_Max = 0;
        a_Completed = 0;
        foreach (var lvl in m_LevelToTileset)
        {
            if (lvl.Value == a_Tileset)
            {
                a_Max++;
                if ( (int)GetState(lvl.Key) >= (int)LevelState.Completed )
                {
                    a_Completed++;
                }
            }
        }
    }

    public uint NumCompleted()
    {
        uint numCompleted = 0;
        foreach (var v in m_LevelStates)
        {
            if ((int)v.Value >= (int)LevelState.Completed)
            {
                numCompleted++;
            }
        }
        return numCompleted;
    }

    public uint NumLevels()
    {
        return (uint)m_LevelToTileset.Count;
    }

    /// <summary>
    /// First requires as many stored states as mapped levels, then requires every stored state to
    /// be at least Completed; the keys of the two maps are not compared.
    /// </summary>
    public bool IsAllCompleted()
    {
        if (m_LevelToTileset.Count != m_LevelStates.Count)
        {
            return false;
        }
        foreach (var v in m_LevelStates)
        {
            if ((int)v.Value < (int)LevelState.Completed)
            {
                return false;
            }
        }
        return true;

    }
    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a level missing from lvlmapping.bin.
    /// </summary>
    public string GetTileSetOfLevel(string a_Level)
    {
        return m_LevelToTileset[a_Level];
    }
    /// <summary>
    /// All -10000 marks that no map view has been saved; LevelSelectorCamera checks for a negative
    /// w.
    /// </summary>
    public Vector4 m_LastWorldCamPos = new Vector4(-10000, -10000, -10000, -10000);
}
