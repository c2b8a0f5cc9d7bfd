// Engine stand-in: plain replacement of UnityEngine's Animator and AnimatorStateInfo. With no controller asset, the
// host names the states (AddState, with a clip whose events the state sends as it plays) and transitions
// (AddTransition); parameters exist once set; time advances.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_FullPathHash;
        internal int m_ShortNameHash;
        internal int m_TagHash;
        internal float m_NormalizedTime;

        public int shortNameHash { get { return m_ShortNameHash; } }
        public int nameHash { get { return m_FullPathHash; } }
        public int tagHash { get { return m_TagHash; } }
        // The whole part counts the loops done, the fraction is the progress in the current one.
        public float normalizedTime { get { return m_NormalizedTime; } }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class State
        {
            public string name;
            public float length = 1f;
            public string tag = "";
            public bool loop;
            public AnimationClip clip;
        }

        [Serializable]
        class Transition
        {
            public string from;
            public string to;
            public string parameter;
            public float duration;
            public bool hasExitTime;
        }

        [Serializable]
        class Layer
        {
            public string name;
            public float weight;
            public List<State> states = new List<State>();
            public List<Transition> transitions = new List<Transition>();
            // States by name (names survive the copy made by Instantiate, object references into the list would not).
            public string current = "";
            public float time;
            public string next;
            public float nextTime;
            public float fadeTime;
            public float fadeLength;
            public string pending;
            public float pendingTime;

            public State this[string name]
            {
                get { return states.Find(x => x.name == name); }
            }
        }

        [Serializable]
        class Parameter
        {
            public int hash;
            public float value;
            public bool trigger;
        }

        public float speed = 1f;
        public bool logWarnings = true;
        List<Layer> m_Layers = new List<Layer>();
        List<Parameter> m_Parameters = new List<Parameter>();
        bool m_InPlayback;

        // Every animator has a base layer with an unnamed default state of the plain length (1 s).
        public Animator()
        {
            AddLayer();
        }

        // Unity's name hash: the CRC-32 of the name.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        // Host: adds a state to a layer (layers up to that index are made); the first named state of a layer
        // becomes its default one. Adding a state again updates its length, tag and looping.
        public void AddState(string name, int layer = 0, float length = 1f, string tag = "", bool loop = false, AnimationClip clip = null)
        {
            while (m_Layers.Count <= layer)
                AddLayer();
            Layer l = m_Layers[layer];
            State s = l[name];
            if (s == null)
            {
                s = new State { name = name };
                if (l.states.Count == 1 && l.states[0].name == "")
                {
                    l.states.Clear();
                    l.current = name;
                }
                l.states.Add(s);
            }
            s.length = length;
            s.tag = tag ?? "";
            s.loop = loop;
            s.clip = clip;
        }

        // Host: from (null = any state) to a state of the same layer, when the bool or trigger parameter is set (null
        // = no condition) and, with hasExitTime, once the state has played through; it blends over duration seconds.
        public void AddTransition(int layer, string from, string to, string parameter, float duration = 0f, bool hasExitTime = false)
        {
            m_Layers[layer].transitions.Add(new Transition { from = from, to = to, parameter = parameter, duration = duration, hasExitTime = hasExitTime });
        }

        void AddLayer()
        {
            Layer l = new Layer { name = m_Layers.Count == 0 ? "Base Layer" : "Layer " + m_Layers.Count, weight = m_Layers.Count == 0 ? 1f : 0f };
            l.states.Add(new State { name = "" });
            m_Layers.Add(l);
        }

        public int layerCount
        {
            get { return m_Layers.Count; }
        }

        public float GetLayerWeight(int layerIndex)
        {
            return m_Layers[layerIndex].weight;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex < 0 || layerIndex >= m_Layers.Count)
            {
                Debug.LogError("Invalid Layer Index '" + layerIndex + "'");
                return;
            }
            m_Layers[layerIndex].weight = weight;
        }

        Parameter Param(int id, bool create)
        {
            Parameter p = m_Parameters.Find(x => x.hash == id);
            if (p == null && create)
            {
                p = new Parameter { hash = id };
                m_Parameters.Add(p);
            }
            return p;
        }

        void Set(int id, float value, bool trigger)
        {
            Parameter p = Param(id, true);
            p.value = value;
            p.trigger = trigger;
        }

        float Get(int id)
        {
            Parameter p = Param(id, false);
            return p != null ? p.value : 0f;
        }

        public void SetBool(string name, bool value) { Set(StringToHash(name), value ? 1f : 0f, false); }
        public bool GetBool(string name) { return Get(StringToHash(name)) != 0f; }
        public void SetFloat(string name, float value) { Set(StringToHash(name), value, false); }
        public float GetFloat(string name) { return Get(StringToHash(name)); }
        public void SetInteger(string name, int value) { Set(StringToHash(name), value, false); }
        // A trigger stays set until a transition uses it up.
        public void SetTrigger(string name) { Set(StringToHash(name), 1f, true); }

        // Goes to the state at the next update, at normalizedTime (negative keeps the time for the same state);
        // layer -1 means the first layer that has it.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer >= m_Layers.Count || layer < -1)
            {
                Warn("Invalid Layer Index '" + layer + "'");
                return;
            }
            for (int i = layer < 0 ? 0 : layer; i < (layer < 0 ? m_Layers.Count : layer + 1); i++)
            {
                Layer l = m_Layers[i];
                State s = l.states.Find(x => StringToHash(x.name) == stateNameHash || StringToHash(l.name + "." + x.name) == stateNameHash);
                if (s != null)
                {
                    l.pending = s.name;
                    l.pendingTime = normalizedTime;
                    return;
                }
            }
            Warn("Animator.GotoState: State could not be found");
        }

        void Warn(string message)
        {
            if (logWarnings)
                Debug.LogWarning(message);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = m_Layers[layerIndex];
            return Info(l, l[l.current], l.time);
        }

        // The state a transition is going to; empty when the layer is not in a transition.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            Layer l = m_Layers[layerIndex];
            return l.next == null ? new AnimatorStateInfo() : Info(l, l[l.next], l.nextTime);
        }

        static AnimatorStateInfo Info(Layer l, State s, float time)
        {
            return new AnimatorStateInfo
            {
                m_FullPathHash = StringToHash(l.name + "." + s.name),
                m_ShortNameHash = StringToHash(s.name),
                m_TagHash = StringToHash(s.tag),
                m_NormalizedTime = time
            };
        }

        // Leaves the recorder's playback mode, giving the animator back to its own update.
        public void StopPlayback()
        {
            m_InPlayback = false;
        }

        // Evaluates the animator now by deltaTime: pending Play calls, transitions, then time.
        public void Update(float deltaTime)
        {
            if (m_InPlayback)
                return;
            float dt = deltaTime * speed;
            foreach (Layer l in m_Layers)
            {
                if (l.pending != null)
                {
                    if (l.pending != l.current || l.pendingTime != float.NegativeInfinity)
                        l.time = l.pendingTime == float.NegativeInfinity ? 0f : l.pendingTime;
                    l.current = l.pending;
                    l.next = null;
                    l.pending = null;
                }
                else if (l.next == null)
                    StartTransition(l);
                State playing = l[l.current];
                float from = l.time;
                l.time += dt / Math.Max(playing.length, 1e-4f);
                playing.clip?.SendEvents(gameObject, from * playing.length, l.time * playing.length, playing.loop);
                if (l.next != null)
                {
                    l.nextTime += dt / Math.Max(l[l.next].length, 1e-4f);
                    l.fadeTime += dt;
                    if (l.fadeTime >= l.fadeLength)
                    {
                        l.current = l.next;
                        l.time = l.nextTime;
                        l.next = null;
                    }
                }
            }
        }

        void StartTransition(Layer l)
        {
            foreach (Transition t in l.transitions)
            {
                if (t.from != null ? t.from != l.current : t.to == l.current)
                    continue;
                if (l[t.to] == null)
                    continue;
                if (t.hasExitTime && l.time < 1f)
                    continue;
                Parameter p = t.parameter == null ? null : Param(StringToHash(t.parameter), false);
                if (t.parameter != null && (p == null || p.value == 0f))
                    continue;
                if (p != null && p.trigger)
                    p.value = 0f;
                l.next = t.to;
                l.nextTime = 0f;
                l.fadeTime = 0f;
                l.fadeLength = t.duration;
                return;
            }
        }

        internal override void EngineUpdate()
        {
            Update(Time.deltaTime);
        }
    }
}
