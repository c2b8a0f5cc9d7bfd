// Engine stand-in: Instantiate's deep copy (serialized fields, references inside the copied tree remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Pose? pose)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source == null)
            {
                return CloneAsset(original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyStructure(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)pair.Value).m_Enabled = b.m_Enabled;
                    }
                }
            }
            root.m_Name = source.m_Name + "(Clone)";
            root.m_Transform.position = pose.HasValue ? pose.Value.position : source.m_Transform.position;
            root.m_Transform.rotation = pose.HasValue ? pose.Value.rotation : source.m_Transform.rotation;
            if (root.activeInHierarchy)
            {
                List<GameObject> tree = new List<GameObject>();
                root.m_Transform.CollectTree(tree);
                foreach (GameObject go in tree)
                {
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        Engine.Awaken(c);
                    }
                }
            }
            return (Object)map[original];
        }

        // New objects and components for the whole tree, without any messages yet.
        static GameObject CopyStructure(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.m_Name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            map[src] = dst;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform t)
                {
                    dst.m_Transform.m_LocalPosition = t.m_LocalPosition;
                    dst.m_Transform.m_LocalRotation = t.m_LocalRotation;
                    dst.m_Transform.m_LocalScale = t.m_LocalScale;
                    map[t] = dst.m_Transform;
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                dst.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                Transform ct = CopyStructure(child.m_GameObject, map).m_Transform;
                ct.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(ct);
            }
            return dst;
        }

        // Non-scene objects (materials, meshes...): a memberwise copy with its arrays and lists copied.
        static Object CloneAsset(Object original)
        {
            Object copy = original.ShallowClone();
            for (Type t = original.GetType(); t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copy);
                    if (v is Array a)
                    {
                        f.SetValue(copy, a.Clone());
                    }
                    else if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(copy, Activator.CreateInstance(v.GetType(), v));
                    }
                }
            }
            copy.m_Name = original.m_Name + "(Clone)";
            return copy;
        }

        static bool IsSerializable(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

        static bool IsEngine(Type t) { return t.Assembly == s_Engine; }

        static bool IsFramework(Type t) { return t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System"); }

        // Fields that a copy carries: for scripts the public and [SerializeField] ones of serializable types,
        // for engine classes all but [NonSerialized] ones; the base classes' bookkeeping is never copied.
        static FieldInfo[] Fields(Type type)
        {
            if (!s_Fields.TryGetValue(type, out FieldInfo[] found))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && !(IsEngine(t) && (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false))
                        {
                            continue;
                        }
                        if (IsEngine(t) || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && Serializable(f.FieldType)))
                        {
                            list.Add(f);
                        }
                    }
                }
                found = list.ToArray();
                s_Fields[type] = found;
            }
            return found;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && IsEngine(t)))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            return IsSerializable(t) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !IsFramework(t);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy, unlike Unity, whose serializer turns a null
            // field of a serializable class into a new instance when it clones.
            if (v == null || v is string || v is Delegate)
            {
                return v;
            }
            Type t = v.GetType();
            if (v is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            if (t.IsPrimitive || t.IsEnum || IsFramework(t) && !(v is IList) && !(v is IDictionary))
            {
                return v;
            }
            if (t.IsValueType)
            {
                if (IsEngine(t) || !IsSerializable(t))
                {
                    return v;
                }
                object boxed = RuntimeHelpers.GetObjectValue(v);
                CopyFields(v, boxed, map);
                return boxed;
            }
            // A value reached twice inside one clone is copied once and then shared, so shared
            // references survive, unlike Unity, which copies plain serializable class fields by
            // value unless they are marked SerializeReference.
            if (map.TryGetValue(v, out object done))
            {
                return done;
            }
            if (v is Array a)
            {
                Array copy = (Array)a.Clone();
                map[v] = copy;
                Type e = t.GetElementType();
                if (e.IsPrimitive || e.IsEnum || e.IsValueType && IsEngine(e))
                {
                    return copy;
                }
                for (int i = 0; i < copy.Length; ++i)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (v is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (v is IDictionary dict)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (DictionaryEntry e in dict)
                {
                    copy[e.Key] = CopyValue(e.Value, map);
                }
                return copy;
            }
            if (IsFramework(t) || (!IsSerializable(t) && !IsEngine(t)))
            {
                return v;
            }
            bool hasCtor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
            // The copy takes the value's runtime type, so a subclass instance in a base-typed
            // field stays a subclass, unlike Unity, which stores such fields as their declared
            // type.
            object result = hasCtor ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            map[v] = result;
            CopyFields(v, result, map);
            return result;
        }
    }
}
