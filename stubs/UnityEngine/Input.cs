// Stand-in for Unity's engine (UnityEngine): Input (keys pressed by the host's part), KeyCode and PlayerPrefs (in memory).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // Keys pressed before this frame are down during it.
        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }

        internal static void Clear() { pressed.Clear(); down.Clear(); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Held only in memory, where Unity keeps PlayerPrefs on disk between runs; Host.SavePrefs
        /// and Host.LoadPrefs write and read them.
        /// </summary>
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }
}
