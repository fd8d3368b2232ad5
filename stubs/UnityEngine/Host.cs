// Stand-in for Unity's player: the host's part. The game never calls this class; the start (example/)
// and the tests do, to build scenes and prefabs, run the frame loop and pass on the player's actions.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Simulated real time one frame takes.</summary>
        public const float frameTime = 0.02f;

        /// <summary>Raised each fixed step after the scripts' FixedUpdate (Rigidbody2D moves its bodies).</summary>
        internal static event Action<float> fixedStep;

        /// <summary>Raised by Reset so the other stand-ins in this assembly clear what they hold.</summary>
        internal static event Action reset;

        internal static void RaiseFixedStep(float dt) => fixedStep?.Invoke(dt);

        /// <summary>Starts afresh: no objects, scenes, resources, layers, tags, prefs or keys; clocks at 0, timeScale 1.</summary>
        public static void Reset()
        {
            Loop.Clear();
            LayerMask.names.Clear();
            LayerMask.names[0] = "Default";
            PlayerPrefs.DeleteAll();
            Input.Clear();
            Random.rng = new System.Random(0);
            reset?.Invoke();
        }

        /// <summary>Writes PlayerPrefs to the file, a line each (key, i or s, value), as Unity's player keeps them between launches.</summary>
        public static void SavePrefs(string path)
        {
            var lines = new List<string>();
            foreach (var p in PlayerPrefs.values) lines.Add(p.Key + (p.Value is int ? "\ti\t" : "\ts\t") + p.Value);
            File.WriteAllLines(path, lines);
        }

        /// <summary>Reads back what SavePrefs wrote; with no file there is nothing to read.</summary>
        public static void LoadPrefs(string path)
        {
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t', 3);
                PlayerPrefs.values[f[0]] = f[1] == "i" ? int.Parse(f[2]) : f[2];
            }
        }

        /// <summary>Gives the builder SceneManager.LoadScene(name) runs; Awake and OnEnable run once it has built everything.</summary>
        public static void AddScene(string name, Action build) { Loop.scenes[name] = build; }

        /// <summary>Gives the asset Resources.Load(path) answers.</summary>
        public static void AddResource(string path, Object asset) { Loop.resources[path] = asset; }

        /// <summary>A new root object outside the scene (a prefab asset): no Awake or Update, survives scene loads; its children too.</summary>
        public static GameObject NewPrefab(string name) { return new GameObject(name) { asset = true }; }

        /// <summary>Names a layer for LayerMask.NameToLayer.</summary>
        public static void NameLayer(int layer, string name) { LayerMask.names[layer] = name; }

        /// <summary>Loads a scene at once: the old scene's objects go, the builder runs, then Awake and OnEnable.</summary>
        public static void LoadScene(string name) { Loop.LoadNow(name); }

        /// <summary>Runs one frame of frameTime.</summary>
        public static void Frame() { Loop.Frame(); }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) Loop.Frame(); }

        /// <summary>Runs frames until this many seconds of simulated real time have passed.</summary>
        public static void RunSeconds(float seconds)
        {
            double end = Loop.realtime + seconds;
            while (Loop.realtime + Loop.eps < end) Loop.Frame();
        }

        /// <summary>Input.GetKeyDown(key) answers true during the next frame.</summary>
        public static void Press(KeyCode key) { Input.pressed.Add(key); }

        /// <summary>Runs the action at the start of the next frame (stand-ins that answer as from a network).</summary>
        public static void Later(Action action) { Loop.later.Add(action); }

        /// <summary>Calls the method of that name, private too, on every active behaviour in the scene that has it.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in Behaviours()) Loop.Call(mb, message, args ?? new object[0]);
        }

        /// <summary>Calls the method of that name on every component of the object that has it (delivers contacts: OnTriggerEnter2D, OnCollisionEnter2D).</summary>
        public static void Send(GameObject target, string message, object arg)
        {
            if (!target) return;
            foreach (var c in target.components.ToArray()) if (!c.destroyed) Loop.Call(c, message, arg);
        }

        /// <summary>Instantiate, with a step between the copy and its Awake (Photon puts its view's id and data in place there).</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake)
        {
            return (GameObject)Loop.Instantiate(original, position, rotation, beforeAwake);
        }

        /// <summary>Every active behaviour in the scene, in creation order.</summary>
        public static IEnumerable<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var mb in Loop.behaviours) if (!mb.destroyed && mb.gameObject.activeInHierarchy) list.Add(mb);
            return list;
        }
    }
}
