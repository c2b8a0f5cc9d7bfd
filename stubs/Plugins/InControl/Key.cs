// Plug-in replacement: small working stand-in for InControl's Key enum and its mapping to the engine's KeyCode.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// This stub's Key has no Command keys, unlike InControl's Key, which also lists Command,
    /// LeftCommand and RightCommand.
    /// </summary>
    public enum Key
    {
        None,
        Shift, Alt, Control,
        LeftShift, LeftAlt, LeftControl, RightShift, RightAlt, RightControl,
        Escape,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Backquote, Minus, Equals, Backspace, Tab, LeftBracket, RightBracket, Backslash, Semicolon, Quote,
        Return, Comma, Period, Slash, Space, Insert, Delete, Home, End, PageUp, PageDown,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        Pad0, Pad1, Pad2, Pad3, Pad4, Pad5, Pad6, Pad7, Pad8, Pad9,
        Numlock, PadDivide, PadMultiply, PadMinus, PadPlus, PadEnter, PadPeriod, CapsLock
    }

    /// <summary>
    /// Key to KeyCode table and keyboard reads: now, and held on the previous frame (from the
    /// engine's down/up edges), so actions need no per-frame bookkeeping.
    /// </summary>
    internal static class KeyMap
    {
        public static readonly Key[] All = (Key[])Enum.GetValues(typeof(Key));
        static readonly Dictionary<Key, KeyCode[]> codes = new Dictionary<Key, KeyCode[]>();

        static KeyMap()
        {
            foreach (Key k in All)
            {
                string n = k.ToString();
                string[] names = k == Key.Shift || k == Key.Alt || k == Key.Control ? new[] { "Left" + n, "Right" + n }
                    : n.StartsWith("Pad") ? new[] { "Keypad" + n.Substring(3) }
                    : n.Length == 4 && n.StartsWith("Key") ? new[] { "Alpha" + n[3] }
                    : new[] { n };
                var list = new List<KeyCode>();
                foreach (string name in names)
                {
                    if (k != Key.None && Enum.TryParse(name, true, out KeyCode c)) { list.Add(c); }
                }
                codes[k] = list.ToArray();
            }
        }

        public static bool Held(Key k) { return Array.Exists(codes[k], Input.GetKey); }
        public static bool Down(Key k) { return Array.Exists(codes[k], Input.GetKeyDown); }
        public static bool HeldBefore(Key k)
        {
            return Array.Exists(codes[k], c => Input.GetKeyUp(c) || (Input.GetKey(c) && !Input.GetKeyDown(c)));
        }
    }
}
