// Stand-in for the Unity engine (not the real thing): KeyCode and Input, fed by the host, with the named axes and buttons of ProjectSettings/InputManager.txt.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftControl,
        Mouse0, Mouse1, Mouse2,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3,
        JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7,
    }

    // State is read in snapshots: the host's changes (Set*) take effect at the next NextFrame, at the start of
    // a frame; "Down" / "Up" are the edges between the previous frame's snapshot and this one's.
    // Mouse buttons are the keys Mouse0..Mouse2.
    public static class Input
    {
        sealed class Entry
        {
            public string Name;
            public KeyCode[] Negative = Array.Empty<KeyCode>(), Positive = Array.Empty<KeyCode>();
            public int MouseAxis = -1;  // 0 = x, 1 = y; -1 for key entries
            public float Factor;
        }

        static Dictionary<string, Entry> s_Entries;
        static readonly HashSet<KeyCode> s_KeysNext = new(), s_Keys = new(), s_KeysPrev = new();
        static readonly HashSet<string> s_NamesNext = new(), s_Names = new(), s_NamesPrev = new();
        static Vector3 s_MouseNext, s_Mouse, s_MousePrev;

        public static Vector3 mousePosition => s_Mouse;

        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_KeysPrev.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Keys.Contains(key) && s_KeysPrev.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // A named button is held while any key of its entry (either direction) is held, or the name is held directly.
        public static bool GetButton(string buttonName) => Held(Find(buttonName), s_Keys, s_Names);
        public static bool GetButtonDown(string buttonName) { var e = Find(buttonName); return Held(e, s_Keys, s_Names) && !Held(e, s_KeysPrev, s_NamesPrev); }
        public static bool GetButtonUp(string buttonName) { var e = Find(buttonName); return !Held(e, s_Keys, s_Names) && Held(e, s_KeysPrev, s_NamesPrev); }

        // Key axes give -1, 0 or 1 (no smoothing); a name held directly counts as its positive key.
        // Mouse axes give the pointer's movement since the previous frame, in pixels, times the entry's factor.
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            Entry e = Find(axisName);
            if (e.MouseAxis >= 0)
                return (e.MouseAxis == 0 ? s_Mouse.x - s_MousePrev.x : s_Mouse.y - s_MousePrev.y) * e.Factor;
            float v = 0f;
            if (s_Names.Contains(e.Name) || Any(e.Positive, s_Keys)) v += 1f;
            if (Any(e.Negative, s_Keys)) v -= 1f;
            return v;
        }

        // ---- host side ----
        internal static void SetKey(KeyCode k, bool held) { if (held) s_KeysNext.Add(k); else s_KeysNext.Remove(k); }
        internal static void SetMouseButton(int b, bool held) => SetKey(KeyCode.Mouse0 + b, held);
        internal static void SetMousePosition(Vector3 p) => s_MouseNext = p;

        internal static void SetButton(string name, bool held)
        {
            Find(name);
            if (held) s_NamesNext.Add(name); else s_NamesNext.Remove(name);
        }

        internal static void ReleaseAll() { s_KeysNext.Clear(); s_NamesNext.Clear(); }

        internal static void Reset()
        {
            s_KeysNext.Clear(); s_Keys.Clear(); s_KeysPrev.Clear();
            s_NamesNext.Clear(); s_Names.Clear(); s_NamesPrev.Clear();
            s_MouseNext = s_Mouse = s_MousePrev = new Vector3(0f, 0f, 0f);
        }

        internal static void NextFrame()
        {
            Copy(s_Keys, s_KeysPrev); Copy(s_KeysNext, s_Keys);
            Copy(s_Names, s_NamesPrev); Copy(s_NamesNext, s_Names);
            s_MousePrev = s_Mouse; s_Mouse = s_MouseNext;
        }

        // ---- helpers ----
        static void Copy<T>(HashSet<T> from, HashSet<T> to) { to.Clear(); to.UnionWith(from); }

        static bool Any(KeyCode[] keys, HashSet<KeyCode> held)
        {
            foreach (KeyCode k in keys) if (held.Contains(k)) return true;
            return false;
        }

        static bool Held(Entry e, HashSet<KeyCode> keys, HashSet<string> names) => names.Contains(e.Name) || Any(e.Negative, keys) || Any(e.Positive, keys);

        static Entry Find(string name)
        {
            s_Entries ??= Load();
            if (name == null || !s_Entries.TryGetValue(name, out Entry e))
                throw new ArgumentException("Input axis or button \"" + name + "\" is not set up in ProjectSettings/InputManager.txt");
            return e;
        }

        // Lines "<name> | <negative keys> | <positive keys>" (KeyCode names, space-separated)
        // or "<name> | mouse-x <factor>" / "<name> | mouse-y <factor>".
        static Dictionary<string, Entry> Load()
        {
            var entries = new Dictionary<string, Entry>();
            foreach (string line in BasicsSettings.ReadEntries("InputManager.txt"))
            {
                string[] parts = line.Split('|');
                var e = new Entry { Name = parts[0].Trim() };
                if (parts.Length == 3)
                {
                    e.Negative = ParseKeys(parts[1], line);
                    e.Positive = ParseKeys(parts[2], line);
                }
                else if (parts.Length == 2)
                {
                    string[] m = parts[1].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (m.Length != 2 || (m[0] != "mouse-x" && m[0] != "mouse-y")
                        || !float.TryParse(m[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out e.Factor))
                        throw new FormatException("InputManager.txt: bad mouse entry: " + line);
                    e.MouseAxis = m[0] == "mouse-x" ? 0 : 1;
                }
                else throw new FormatException("InputManager.txt: bad entry: " + line);
                entries[e.Name] = e;
            }
            return entries;
        }

        static KeyCode[] ParseKeys(string text, string line)
        {
            var keys = new List<KeyCode>();
            foreach (string word in text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Enum.TryParse(word, out KeyCode k) || k == KeyCode.None)
                    throw new FormatException("InputManager.txt: unknown key \"" + word + "\" in: " + line);
                keys.Add(k);
            }
            return keys.ToArray();
        }
    }
}
