// Engine stand-in: plain replacement of UnityEngine's AudioSource and AudioClip; a source plays for its clip's
// length (again and again when looping); nothing is heard.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float time;
        bool m_Playing;
        [NonSerialized] bool m_Awake;

        public bool isPlaying
        {
            get { Begin(); return m_Playing; }
        }

        public void Play()
        {
            Begin();
            m_Playing = clip != null;
            time = 0f;
        }

        // Awake, done on first use: a source with a clip set to play on awake starts playing.
        void Begin()
        {
            if (m_Awake)
                return;
            m_Awake = true;
            m_Playing = false;
            if (playOnAwake && clip != null)
                Play();
        }

        internal override void EngineUpdate()
        {
            Begin();
            if (!m_Playing)
                return;
            time += Time.deltaTime;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                    time %= clip.length;
                else
                {
                    time = 0f;
                    m_Playing = false;
                }
            }
        }
    }
}
