// Engine stand-in: plain replacement of UnityEngine's legacy Animation, AnimationState, AnimationClip, AnimationCurve,
// Keyframe, AnimationEvent and their enums; states keep time, speed, weight and fades and advance each frame, and send
// their clip's events as they pass them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
            Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
        }

        // Hermite interpolation between the keys around t, clamped to the first and last key.
        public float Evaluate(float t)
        {
            if (keys.Length == 0)
                return 0f;
            if (t <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time)
                    continue;
                float dt = b.time - a.time;
                float s = dt > 0f ? (t - a.time) / dt : 1f;
                float s2 = s * s, s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                    + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        // The stand-in's clips have no imported curves to measure, so the host gives the length.
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Default;
        internal readonly List<Binding> m_Curves = new List<Binding>();
        internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
        }

        // Sends, as a message to a_GO with the event's int, each event that the play time passes from a_From (in) to
        // a_To (out, but in at the end of a clip that does not loop).
        internal void SendEvents(GameObject a_GO, float a_From, float a_To, bool a_Loop)
        {
            foreach (AnimationEvent e in m_Events.ToArray())
            {
                float t = a_Loop && length > 0f ? e.time + Mathf.Floor(a_From / length) * length : e.time;
                for (; t < a_To || !a_Loop && t == length && a_To >= length; t += length)
                {
                    if (t >= a_From)
                        a_GO.SendMessage(e.functionName, e.intParameter, SendMessageOptions.RequireReceiver);
                    if (!a_Loop || length <= 0f)
                        break;
                }
            }
        }

        internal class Binding
        {
            public string path;
            public string property;
            public AnimationCurve curve;
        }

        // Animates a child transform's (path "" for the object itself) "localPosition.x" ... or "localScale.z".
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (type != typeof(Transform) || !(propertyName.StartsWith("localPosition.") || propertyName.StartsWith("localScale.")))
            {
                Debug.LogError("The engine stand-in animates only Transform localPosition/localScale, not " + propertyName);
                return;
            }
            m_Curves.RemoveAll(b => b.path == relativePath && b.property == propertyName);
            // A null curve is stored here as a binding like any other. Unity's SetCurve instead
            // removes the property's curve when it is given null.
            m_Curves.Add(new Binding { path = relativePath, property = propertyName, curve = curve });
        }
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1f;
        public float weight;
        public bool enabled;
        public int layer;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
        internal float m_FadeTarget;
        internal float m_FadeSpeed;
        internal bool m_StopWhenFaded;

        public float length
        {
            get { return clip.length; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal WrapMode EffectiveWrap
        {
            get
            {
                WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode;
                return w == WrapMode.Default ? WrapMode.Once : w;
            }
        }

        internal void Stop()
        {
            enabled = false;
            time = 0f;
            weight = 0f;
            m_FadeSpeed = 0f;
        }

        // Time inside the clip for sampling, after looping or ping-ponging.
        internal float SampleTime
        {
            get
            {
                float len = length;
                if (len <= 0f)
                    return 0f;
                switch (EffectiveWrap)
                {
                    case WrapMode.Loop: return Mathf.Repeat(time, len);
                    case WrapMode.PingPong: return Mathf.PingPong(time, len);
                    default: return Mathf.Clamp(time, 0f, len);
                }
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        List<AnimationState> m_States = new List<AnimationState>();
        List<Queued> m_Queue = new List<Queued>();
        [NonSerialized] bool m_Started;

        [Serializable]
        class Queued
        {
            public string name;
            public float fadeLength;
        }

        public AnimationState this[string name]
        {
            get { Begin(); return m_States.Find(s => s.name == name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState { name = newName, clip = clip });
        }

        public int GetClipCount()
        {
            return m_States.Count;
        }

        public IEnumerator GetEnumerator()
        {
            Begin();
            return m_States.ToArray().GetEnumerator();
        }

        public bool isPlaying
        {
            get { Begin(); return m_States.Exists(s => s.enabled); }
        }

        public bool IsPlaying(string name)
        {
            Begin();
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        // Plays the default clip.
        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // Starts the state at full weight without rewinding it and stops the others on its layer (or all).
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            Begin();
            AnimationState state = this[animation];
            if (state == null)
                return false;
            foreach (AnimationState s in m_States)
            {
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
                    s.Stop();
            }
            state.enabled = true;
            state.weight = 1f;
            state.m_FadeSpeed = 0f;
            return true;
        }

        // Fades the state in over fadeLength while the others on its layer (or all) fade out and stop.
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            Begin();
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return;
            }
            foreach (AnimationState s in m_States)
            {
                if (s != state && s.enabled && (mode == PlayMode.StopAll || s.layer == state.layer))
                    Fade(s, 0f, fadeLength, true);
            }
            state.enabled = true;
            Fade(state, 1f, fadeLength, false);
        }

        // PlayNow starts the state over at once with a cross-fade; CompleteOthers waits until nothing else plays.
        // (The engine plays a queued copy of the state; the stand-in plays the state itself.)
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers)
        {
            AnimationState state = this[animation];
            if (state == null)
                return null;
            if (queue == QueueMode.PlayNow)
            {
                state.time = 0f;
                CrossFade(animation, fadeLength);
            }
            else
                m_Queue.Add(new Queued { name = animation, fadeLength = fadeLength });
            return state;
        }

        public void Stop()
        {
            Begin();
            m_Queue.Clear();
            foreach (AnimationState s in m_States)
                s.Stop();
        }

        // Writes every enabled state's curves at its current time into the transforms.
        public void Sample()
        {
            Begin();
            var values = new Dictionary<(Transform, string), (float sum, float weight, float add)>();
            foreach (AnimationState s in m_States)
            {
                if (!s.enabled || s.weight <= 0f || s.clip == null)
                    continue;
                foreach (AnimationClip.Binding b in s.clip.m_Curves)
                {
                    Transform t = b.path == "" ? transform : transform.Find(b.path);
                    if (t == null)
                        continue;
                    (float sum, float weight, float add) v;
                    values.TryGetValue((t, b.property), out v);
                    float value = b.curve.Evaluate(s.SampleTime);
                    if (s.blendMode == AnimationBlendMode.Additive)
                        v.add += (value - b.curve.Evaluate(0f)) * s.weight;
                    else
                    {
                        // Layers play no part in this blend: each non-additive state's value is
                        // averaged by weight across all layers. Unity's legacy Animation gives
                        // higher layers their weight first and gives lower layers only what
                        // remains.
                        v.sum += value * s.weight;
                        v.weight += s.weight;
                    }
                    values[(t, b.property)] = v;
                }
            }
            foreach (var pair in values)
            {
                Transform t = pair.Key.Item1;
                string property = pair.Key.Item2;
                bool position = property.StartsWith("localPosition.");
                Vector3 current = position ? t.localPosition : t.localScale;
                int axis = property[property.Length - 1] - 'x';
                float value = pair.Value.weight > 0f ? pair.Value.sum / pair.Value.weight : current[axis];
                current[axis] = value + pair.Value.add;
                if (position)
                    t.localPosition = current;
                else
                    t.localScale = current;
            }
        }

        static void Fade(AnimationState s, float target, float fadeLength, bool stopWhenFaded)
        {
            s.m_FadeTarget = target;
            s.m_StopWhenFaded = stopWhenFaded;
            if (fadeLength <= 0f)
            {
                s.weight = target;
                s.m_FadeSpeed = 0f;
                if (stopWhenFaded && target <= 0f)
                    s.Stop();
            }
            else
                s.m_FadeSpeed = 1f / fadeLength;
        }

        // Awake, done on first use: states start stopped (the default clip is one of them, as in the engine's
        // clip list) and the default clip plays when playAutomatically is set.
        void Begin()
        {
            if (m_Started)
                return;
            m_Started = true;
            m_Queue.Clear();
            foreach (AnimationState s in m_States)
                s.Stop();
            if (clip != null && !m_States.Exists(s => s.name == clip.name))
                m_States.Add(new AnimationState { name = clip.name, clip = clip });
            if (playAutomatically && clip != null)
                Play(clip.name);
        }

        internal override void EngineUpdate()
        {
            Begin();
            float dt = Time.deltaTime;
            if (m_Queue.Count > 0 && !m_States.Exists(s => s.enabled))
            {
                Queued q = m_Queue[0];
                m_Queue.RemoveAt(0);
                AnimationState next = this[q.name];
                if (next != null)
                {
                    next.time = 0f;
                    CrossFade(q.name, q.fadeLength);
                }
            }
            var passed = new List<(AnimationState, float)>();
            foreach (AnimationState s in m_States)
            {
                if (!s.enabled)
                    continue;
                passed.Add((s, s.time));
                if (s.m_FadeSpeed > 0f)
                {
                    s.weight = Mathf.MoveTowards(s.weight, s.m_FadeTarget, s.m_FadeSpeed * dt);
                    if (s.weight == s.m_FadeTarget)
                    {
                        s.m_FadeSpeed = 0f;
                        if (s.m_StopWhenFaded && s.weight <= 0f)
                        {
                            s.Stop();
                            continue;
                        }
                    }
                }
                s.time += dt * s.speed;
                if (s.EffectiveWrap == WrapMode.ClampForever)
                    s.time = Mathf.Clamp(s.time, 0f, s.length);
            }
            Sample();
            foreach ((AnimationState s, float from) in passed)
                s.clip?.SendEvents(gameObject, from, s.time, s.EffectiveWrap == WrapMode.Loop);
            // A clip that plays once stops and rewinds after its end has been sampled.
            foreach (AnimationState s in m_States)
            {
                if (s.enabled && s.EffectiveWrap == WrapMode.Once && (s.time >= s.length || s.time < 0f))
                    s.Stop();
            }
        }
    }
}
