// Engine stand-in: the host API and frame loop (object register, lifecycle messages, destroys, scene loads).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static int s_DeadObjects;
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        // Live game objects in creation order (a copy, so callers may create and destroy while walking it).
        internal static GameObject[] Objects()
        {
            if (s_DeadObjects > 0)
            {
                s_Objects.RemoveAll(g => g.m_Destroyed);
                s_DeadObjects = 0;
            }
            return s_Objects.ToArray();
        }

        public static void Reset()
        {
            UnloadScene();
            s_Objects.Clear();
            s_DeadObjects = 0;
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            Application.Clear();
            Resources.s_Assets.Clear();
            Input.Clear();
            Colliders.Clear();
            Time.s_Frame = 0;
            Time.s_Time = 0;
        }

        public static void Run(float seconds)
        {
            for (int n = Mathf.RoundToInt(seconds / Time.deltaTime); n > 0; --n)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate and the trigger callbacks run exactly once per frame here. Unity runs
            // FixedUpdate and its physics step zero or more times a frame, once for each whole
            // fixed timestep that has passed.
            ForEachLive("FixedUpdate");
            Colliders.SendTriggers();
            Colliders.SendMouseEvents();
            RunStarts();
            ForEachLive("Update");
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.Ready)
                {
                    co.Step();
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
            ForEachActive(c =>
            {
                if (c.GetType().Assembly == typeof(Engine).Assembly && (!(c is Behaviour b) || b.m_Enabled))
                {
                    c.EngineUpdate();
                }
            });
            ForEachLive("LateUpdate");
            EndOfFrame();
            Time.s_Frame++;
            Time.s_Time = Time.s_Frame * (double)Time.deltaTime;
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
                    {
                        mb.m_Started = true;
                        Messages.Call(mb, "Start");
                    }
                }
            }
        }

        static void ForEachLive(string message)
        {
            ForEachActive(c =>
            {
                if (c is MonoBehaviour mb && mb.m_Live && mb.m_Started)
                {
                    Messages.Call(mb, message);
                }
            });
        }

        static void ForEachActive(Action<Component> action)
        {
            foreach (GameObject go in Objects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (!c.m_Destroyed)
                        {
                            action(c);
                        }
                    }
                }
            }
        }

        static void EndOfFrame()
        {
            double now = Time.s_Time;
            foreach (KeyValuePair<Object, double> d in s_PendingDestroy.ToArray())
            {
                if (d.Value <= now + 1e-6)
                {
                    s_PendingDestroy.Remove(d);
                    if (!d.Key.m_Destroyed)
                    {
                        DestroyNow(d.Key);
                    }
                }
            }
            Application.LoadPendingLevel();
        }

        // Every object goes.
        internal static void UnloadScene()
        {
            foreach (GameObject go in Objects())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                DestroyGameObject(go, true);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the game object instead.");
            }
            else if (obj is Component c)
            {
                if (c.m_GameObject.activeInHierarchy)
                {
                    Deactivate(c);
                }
                Forget(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go, bool top)
        {
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    Deactivate(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyGameObject(child.m_GameObject, false);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                Forget(c);
            }
            if (top && go.m_Transform.m_Parent != null)
            {
                go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
            }
            go.m_Destroyed = true;
            s_DeadObjects++;
        }

        static void Forget(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.m_Awoken)
            {
                Messages.Call(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        // Runs a change that may alter which objects in go's tree are active, then sends the messages.
        internal static void ChangeActivation(GameObject go, Action change)
        {
            List<GameObject> tree = new List<GameObject>();
            go.m_Transform.CollectTree(tree);
            bool[] before = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; ++i)
            {
                bool now = tree[i].activeInHierarchy;
                if (now != before[i])
                {
                    foreach (Component c in tree[i].m_Components.ToArray())
                    {
                        if (now)
                        {
                            Awaken(c);
                        }
                        else
                        {
                            Deactivate(c);
                        }
                    }
                }
            }
        }

        // Awake once, then OnEnable when enabled; Start follows before the component's first Update.
        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_Live && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_Live = true;
                if (!mb.m_Started)
                {
                    s_PendingStart.Add(mb);
                }
                Messages.Call(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.m_Live)
            {
                mb.m_Live = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        // The object went inactive: OnDisable, and its coroutines stop.
        static void Deactivate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                Disable(mb);
            }
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (GameObject go in Objects())
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        Messages.Call(mb, message, arg);
                    }
                }
            }
        }
    }

    // Finds and calls script methods by name (any access level, none or one argument).
    internal static class Messages
    {
        sealed class Receiver
        {
            public MethodInfo Method;
            public Type Param;

            public bool Accepts(object arg)
            {
                return arg == null ? Param == null || !Param.IsValueType : Param != null && Param.IsInstanceOfType(arg);
            }
        }

        static readonly Dictionary<(Type, string), Receiver[]> s_Cache = new Dictionary<(Type, string), Receiver[]>();

        static Receiver[] Find(Type type, string name)
        {
            if (!s_Cache.TryGetValue((type, name), out Receiver[] found))
            {
                List<Receiver> list = new List<Receiver>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (m.Name == name && ps.Length <= 1 && !m.ContainsGenericParameters
                            && !list.Exists(o => o.Method.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            list.Add(new Receiver { Method = m, Param = ps.Length == 1 ? ps[0].ParameterType : null });
                        }
                    }
                }
                found = list.ToArray();
                s_Cache[(type, name)] = found;
            }
            return found;
        }

        // Calls the method if the script has it; returns whether it had one. A returned IEnumerator runs as a coroutine.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null)
        {
            Receiver[] found = Find(mb.GetType(), name);
            if (found.Length == 0)
            {
                return false;
            }
            Receiver r = Array.Find(found, x => x.Accepts(arg)) ?? found[0];
            object[] args = null;
            if (r.Param != null)
            {
                args = new object[] { r.Accepts(arg) ? arg : (r.Param.IsValueType ? Activator.CreateInstance(r.Param) : null) };
            }
            try
            {
                object result = r.Method.Invoke(mb, args);
                // Every message whose method returns an IEnumerator is started as a coroutine
                // here, Update, LateUpdate and FixedUpdate included. Unity reports an error when
                // those three are declared as coroutines.
                if (result is System.Collections.IEnumerator routine && mb.m_GameObject.activeInHierarchy)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        // Messages reach the scripts of active objects only; RequireReceiver logs when nobody had the method.
        internal static void Send(List<GameObject> targets, string name, object arg, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in targets)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        received |= Call(mb, name, arg);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }
}
