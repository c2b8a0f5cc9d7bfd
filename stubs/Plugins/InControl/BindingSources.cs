// Plug-in replacement: small working stand-in for InControl's BindingSource, KeyBindingSource, its listener and InputDevice.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    /// <summary>Only the keyboard is read; bindings ignore the device passed in.</summary>
    public class InputDevice
    {
    }

    public abstract class BindingSource : InputControlSource, IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        public abstract float GetValue(InputDevice inputDevice);
        public bool GetState(InputDevice inputDevice) { return GetValue(inputDevice) != 0f; }
        /// <summary>The value this binding had on the previous frame.</summary>
        internal abstract float GetPreviousValue();

        public abstract bool Equals(BindingSource other);
        public override bool Equals(object obj) { return Equals(obj as BindingSource); }
        public abstract override int GetHashCode();
        public override string ToString() { return Name; }

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            if (ReferenceEquals(a, b)) { return true; }
            if (a is null || b is null) { return false; }
            return a.Equals(b);
        }
        public static bool operator !=(BindingSource a, BindingSource b) { return !(a == b); }
    }

    /// <summary>A key or a combination of keys that must all be held.</summary>
    public class KeyBindingSource : BindingSource
    {
        readonly Key[] keys;

        public KeyBindingSource(params Key[] keys)
        {
            this.keys = keys.Where(k => k != Key.None).Distinct().OrderBy(k => k).ToArray();
        }

        public override string Name { get { return string.Join("+", keys); } }
        public override float GetValue(InputDevice inputDevice) { return keys.Length > 0 && keys.All(KeyMap.Held) ? 1f : 0f; }
        internal override float GetPreviousValue() { return keys.Length > 0 && keys.All(KeyMap.HeldBefore) ? 1f : 0f; }

        public override bool Equals(BindingSource other)
        {
            return other is KeyBindingSource k && k.keys.SequenceEqual(keys);
        }
        public override int GetHashCode() { return keys.Aggregate(17, (h, k) => h * 31 + (int)k); }
    }

    /// <summary>
    /// Gives a key that went down and was not already down at the previous look (or at Reset,
    /// so the key that started listening is not taken). A key cannot go down on two frames in a
    /// row, so looks two or more frames apart forget what was seen.
    /// </summary>
    public class KeyBindingSourceListener : BindingSourceListener
    {
        readonly HashSet<Key> seen = new HashSet<Key>();
        int lastLook = -10;

        public void Reset() { Look(); }

        public BindingSource Listen(BindingListenOptions listenOptions, InputDevice device)
        {
            List<Key> fresh = Look();
            return fresh.Count > 0 ? new KeyBindingSource(fresh[0]) : null;
        }

        List<Key> Look()
        {
            if (Time.frameCount < lastLook || Time.frameCount - lastLook >= 2) { seen.Clear(); }
            lastLook = Time.frameCount;
            List<Key> down = KeyMap.All.Where(KeyMap.Down).ToList();
            List<Key> fresh = down.FindAll(k => !seen.Contains(k));
            seen.Clear();
            seen.UnionWith(down);
            return fresh;
        }
    }
}
