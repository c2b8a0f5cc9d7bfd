/*
 * Loads point-cache vertex animations listed in an index file under StreamingAssets into a lazily
 * created singleton keyed by directory, then by clip name. The constructor reads each path from
 * the index, loads that file by spinning on WWW, and stores every sample's vertex positions as one
 * frame. GetAnimations returns the clips of one directory.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PointCacheFile
{
    /// <summary>
    /// Outer list is samples, inner list is one position per vertex, numVerts entries per frame.
    /// </summary>
    public List<List<Vector3>> m_VertexCoords = new List<List<Vector3>>();
    public float m_InverseFps;
    public float m_SampleRate;
    public bool m_IsIdle;
}


public class VertexAnimationCache
{
    private static VertexAnimationCache m_Instance;

    private SortedDictionary<string, SortedDictionary<string, PointCacheFile>> m_Anims = new SortedDictionary<string, SortedDictionary<string, PointCacheFile>>();

    private VertexAnimationCache()
    {
        string filename = Application.streamingAssetsPath + "/PC2.bin";

        WWW metadata = new WWW(filename);
        // Busy-waits until the download finishes, blocking the calling thread.
        while (!metadata.isDone) { }

        MemoryStream indexStream = new MemoryStream(metadata.bytes);
        BinaryReader rdr = new BinaryReader(indexStream);

        try
        {
            // The index is a run of length-prefixed strings as read by BinaryReader.ReadString,
            // each appended directly to the streaming assets path.
            while (indexStream.Position != indexStream.Length)
            {
                string relativePath = rdr.ReadString();

                PointCacheFile pf = new PointCacheFile();
                try
                {
                    WWW fileLoad = new WWW(Application.streamingAssetsPath + relativePath);
                    while (!fileLoad.isDone) { }
                    MemoryStream memstream = new MemoryStream(fileLoad.bytes);
                    BinaryReader pc2reader = new BinaryReader(memstream);
                    // Any path containing "Idle" marks the clip idle.
                    pf.m_IsIdle = relativePath.Contains("Idle");
                    // Header order: 12 chars, version, vertex count, start frame, sample rate,
                    // sample count; id, version and start frame are read only to advance.
                    char[] id = pc2reader.ReadChars(12);
                    int version = pc2reader.ReadInt32();
                    int numVerts = pc2reader.ReadInt32();
                    float startFrame = pc2reader.ReadSingle();
                    pf.m_SampleRate = pc2reader.ReadSingle();
                    // Fixed at 1/30 whatever the header's sample rate.
                    pf.m_InverseFps = 1.0f / 30.0f;
                    int numSamples = pc2reader.ReadInt32();
                    for (int i = 0; i < numSamples; ++i)
                    {
                        List<Vector3> frame = new List<Vector3>();
                        for (int j = 0; j < numVerts; ++j)
                        {
                            Vector3 p = new Vector3();
                            p = new Vector3();
                            UnitySerialize.Load(ref pc2reader, ref p);
                            
                            frame.Add(p);
                        }
                        pf.m_VertexCoords.Add(frame);
                    } 
                    if (null != memstream)
                        memstream.Dispose();

                }
                catch (System.Exception e)
                {
                    // A failed clip is not registered.
                    Utility.Log("Fail: " + e.Message + " @ file: " + relativePath);
                    continue;
                }
                
                // For "/PC2Files/Hero/Walk.pc2" the directory key becomes "Hero" and the clip name
                // "Walk".
                string dir = Path.GetDirectoryName(relativePath).Replace('\\', '/');
                dir = dir.Replace("" + "/PC2Files/", string.Empty);
                if (!m_Anims.ContainsKey(dir))
                {
                    m_Anims.Add(dir, new SortedDictionary<string, PointCacheFile>());
                }
                // Add throws on a duplicate name in one directory; the outer catch then stops
                // reading the rest of the index.
                m_Anims[dir].Add(Path.GetFileNameWithoutExtension(relativePath), pf);
            }
        }
        catch (System.Exception e)
        {
            // Clips registered before the failure stay available.
            Utility.Log(e.Message);
        }
        if (null != indexStream)
            indexStream.Dispose();
    }

    /// <summary>
    /// Created on first call, so that caller pays for loading every file.
    /// </summary>
    public static VertexAnimationCache Instance()
    {
        if (m_Instance == null)
        {
            m_Instance = new VertexAnimationCache();
        }
        return m_Instance;
    }

    /// <summary>
    /// Returns the stored dictionary itself, keyed by names without extension, or null for an
    /// unknown directory.
    /// </summary>
    public SortedDictionary<string, PointCacheFile> GetAnimations(string a_Directory)
    {
        if (m_Anims.ContainsKey(a_Directory))
            return m_Anims[a_Directory];

        return null;
    }
}
