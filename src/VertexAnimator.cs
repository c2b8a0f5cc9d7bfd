/*
 * Plays named vertex animations by writing blended sample positions into the attached MeshFilter's
 * mesh. Setup fills the name table from VertexAnimationCache, and Play or Queue add entries to a
 * play queue. Each Update advances only the head entry and poses the mesh through _SetTime. When a
 * ToEnd entry reaches its length, Update raises m_AnyAnimationCompleted with that animation's name
 * and drops the entry, so the next entry starts. Loop entries wrap with modulo and stay at the
 * head.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class VertexAnimator : MonoBehaviour, IIsResolved
{
    public string m_AnimFolder;
    /// <summary>
    /// Name lookup used by Play, Queue, PoseAnim and GetLength; Setup replaces it whole.
    /// </summary>
    SortedDictionary<string, PointCacheFile> m_Anims = new SortedDictionary<string, PointCacheFile>();

    public enum PlayMode
    {
        ToEnd,
        Loop
    }

    private class PlayData {
        public PlayMode PM;
        public PointCacheFile PCF;
        public float Speed;
        public float Time;

        public PlayData(PlayMode a_PM, PointCacheFile a_PCF, float a_Speed)
        {
            PM = a_PM; PCF = a_PCF; Speed = a_Speed; Time = 0;
        }
    }

    private List<PlayData> m_PlayingQueue = new List<PlayData>();

    public delegate void AnimationEvent(string a_Animaton);
    public event AnimationEvent m_AnyAnimationCompleted;

    private void Setup()
    {
        m_Anims = VertexAnimationCache.Instance().GetAnimations(m_AnimFolder);
    }

    public void Play(string a_Anim, PlayMode a_Mode, float a_Speed = 1f)
    {
        m_PlayingQueue.Clear();
        Queue(a_Anim, a_Mode, a_Speed);
    }

    public bool IsResolved() {
        return m_PlayingQueue.Count == 0 || m_PlayingQueue[0].PCF.m_IsIdle;
    }

    public void Queue(string a_Anim, PlayMode a_Mode, float a_Speed = 1f)
    {
        try {
            // An unknown name throws here; the catch logs it and leaves the queue unchanged, so
            // Play then ends with an empty queue.
            PlayData pd = new PlayData(a_Mode, m_Anims[a_Anim], a_Speed);
            m_PlayingQueue.Add(pd);
        } catch (Exception ex) {
            Utility.Log("Couldn't play animation: " + a_Anim + "\n error was: " + ex.Message);
        }
    }

    float _GetLength(PointCacheFile a_Anim)
    {
        // Seconds of animation; for example a sample rate of 2, 30 samples and an inverse fps of
        // 1/30 give 2 seconds.
        return a_Anim.m_SampleRate * a_Anim.m_VertexCoords.Count * a_Anim.m_InverseFps;
    }

    private void _SetTime(PointCacheFile a_Anim, float a_Time)
    {
        float time = Math.Min(a_Time, _GetLength(a_Anim));
        Mesh me = gameObject.GetComponent<MeshFilter>().mesh;
        // Each sample lasts m_SampleRate frames, as in the length.
        float frame = time / (a_Anim.m_InverseFps * a_Anim.m_SampleRate);
        // With those numbers, a time of 1.01 gives frame 15.15, so samples 15 and 16 are blended
        // at 0.15. A time of 2 gives frame 30, clamped to 29, which holds the last sample.
        int floor = Math.Min(Mathf.FloorToInt(frame), a_Anim.m_VertexCoords.Count - 1);
        int ceil = Math.Min(Mathf.CeilToInt(frame), a_Anim.m_VertexCoords.Count - 1);

        if (floor != ceil)
        {
            float blend = frame - floor;
            // ToArray copies the sample, so blending leaves the stored coordinates untouched.
            Vector3[] va = a_Anim.m_VertexCoords[floor].ToArray();
            List<Vector3> vb = a_Anim.m_VertexCoords[ceil];
            for (int i = 0; i < va.Length; i++)
                va[i] = va[i] * (1 - blend) + vb[i] * blend;
            me.vertices = va;
        }
        else
            me.vertices = a_Anim.m_VertexCoords[floor].ToArray();

    }

    public void PoseAnim(string a_Anim, float a_Time)
    {
        // Clearing stops Update from overwriting this pose; an unknown name throws here, uncaught.
        m_PlayingQueue.Clear();
        _SetTime(m_Anims[a_Anim], a_Time);
    }

    public float GetLength(string a_Anim)
    {
        try {
            return _GetLength(m_Anims[a_Anim]);
        } catch (Exception ex) {
            Utility.Log(ex.Message);
            Utility.Log(a_Anim);
            return 0f;
        }
    }

    public bool Playing
    {
        get
        {
            return m_PlayingQueue.Count > 0;
        }
    }

    public void Update()
    {
        if (m_PlayingQueue.Count > 0)
        {
            PlayData pd = m_PlayingQueue[0];

            float length = _GetLength(pd.PCF);
            
            if (pd.PM == PlayMode.Loop)
                pd.Time = (pd.Time + Time.deltaTime * pd.Speed) % length;
            else pd.Time = Math.Min(length, pd.Time + Time.deltaTime * pd.Speed);

            _SetTime(pd.PCF, pd.Time);

            if (pd.Time == length)
            {
                if (m_AnyAnimationCompleted != null)
                {
                    // The name is found by searching for the first key whose value matches the
                    // head's animation.
                    foreach (var elem in m_Anims) {
                        if (elem.Value == pd.PCF) {
                            m_AnyAnimationCompleted(elem.Key);
                            break;
                        }
                    }
                }
                // The next queued entry becomes the head and starts from time 0 on the next
                // Update.
                m_PlayingQueue.Remove(pd);
            }
        }
    }
}
