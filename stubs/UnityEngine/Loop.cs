// Stand-in for Unity's engine (UnityEngine): the frame loop on a simulated clock, messages, coroutines, Time, copies and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal readonly float seconds;
        internal double until = -1;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        public override bool keepWaiting
        {
            get { if (until < 0) until = Loop.realtime + seconds; return Loop.realtime + Loop.eps < until; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame, fixedStep;
        internal double until;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }

    public static class Time
    {
        public static float deltaTime => Loop.inFixed ? fixedDeltaTime : (float)Loop.deltaTime;
        public static float unscaledDeltaTime => (float)Loop.unscaledDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Gives the frame's time even inside FixedUpdate, where Unity's Time.time gives
        /// Time.fixedTime there.
        /// </summary>
        public static float time => (float)Loop.time;
        public static int frameCount => Loop.frameCount;
    }

    internal static class Loop
    {
        internal const double eps = 1e-5;
        internal static readonly List<GameObject> objects = new List<GameObject>();          // creation order
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(); // creation order
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static List<Action> later = new List<Action>();
        internal static string sceneName = "", pendingScene;
        internal static bool building, inFixed;
        internal static double time, realtime, deltaTime, unscaledDeltaTime, fixedAccumulator;
        internal static int frameCount, fixedCount;

        internal static void Clear()
        {
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            scenes.Clear(); resources.Clear(); later = new List<Action>();
            sceneName = ""; pendingScene = null; building = inFixed = false;
            time = realtime = deltaTime = unscaledDeltaTime = fixedAccumulator = 0;
            frameCount = fixedCount = 0;
            Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
        }

        // ---- messages (found by name, private ones too, base classes included; cached per type)

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out var m)) return m;
            MethodInfo none = null;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == argCount) { m = mi; break; }
                    if (n == 0 && none == null) none = mi;   // Unity lets OnCollisionEnter2D() take no argument
                }
            m = m ?? none;
            methods[(type, name, argCount)] = m;
            return m;
        }

        internal static bool Has(Component c, string name, int argCount = 0) => Find(c.GetType(), name, argCount) != null;

        // Calls the message if the component has it; an exception is logged and the loop goes on.
        internal static void Call(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- waking and sleeping

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (!building && c.gameObject.activeInHierarchy) WakeOne(mb);
            }
        }

        static void WakeOne(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        static void Subtree(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.active || go.destroyed) return;
            foreach (var c in go.components) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            foreach (var child in go.transform.children.ToArray()) Subtree(child.gameObject, list);
        }

        // The object became active in the scene: Awake the ones that never woke, OnEnable the enabled ones.
        internal static void Wake(GameObject go)
        {
            if (building || !go.activeInHierarchy) return;
            var list = new List<MonoBehaviour>();
            Subtree(go, list);
            foreach (var mb in list) if (mb.gameObject.activeInHierarchy) WakeOne(mb);
        }

        // The object became inactive: its coroutines stop.
        internal static void Sleep(GameObject go)
        {
            var list = new List<MonoBehaviour>();
            bool was = go.active;
            go.active = true;
            Subtree(go, list);
            go.active = was;
            foreach (var mb in list)
                foreach (var co in coroutines) if (co.owner == (object)mb) co.done = true;
        }

        // After a scene builder: every object built wakes in creation order, Awake for all, then OnEnable for all.
        static void WakeAll()
        {
            var woke = new List<MonoBehaviour>();
            foreach (var mb in behaviours.ToArray())
                if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.awoken = true;
                    woke.Add(mb);
                    Call(mb, "Awake");
                }
            // Unity calls each behaviour's OnEnable right after its own Awake, so a later
            // behaviour's Awake runs after an earlier one's OnEnable; this stub holds every
            // OnEnable back until all Awakes have run.
            foreach (var mb in woke)
                if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        // ---- copies

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Action<GameObject> beforeAwake)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // A shallow copy of all the object's fields, private and non-serialized ones too,
            // sharing any lists and arrays; Unity clones such an object through its serializer
            // instead.
            if (source is null) return (Object)original.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);

            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            copy.objName = source.objName + "(Clone)";
            copy.transform.localPos = position ?? source.transform.position;
            copy.transform.localRot = rotation ?? source.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            beforeAwake?.Invoke(copy);
            Wake(copy);
            return map[original];
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.objName) { tag = src.tag, layer = src.layer };
            go.active = src.active;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPos = src.transform.localPos;
            go.transform.localRot = src.transform.localRot;
            go.transform.localScl = src.transform.localScl;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = go;
                go.components.Add(cc);
                if (cc is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = cc;
            }
            foreach (var child in src.transform.children)
            {
                if (child.destroyed) continue;
                var cg = Clone(child.gameObject, map);
                cg.transform.parentT = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        // Public and [SerializeField] fields, base classes down to Component; references into the copy point at the copy.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, Map(f.GetValue(src), map));
        }

        /// <summary>
        /// Only Object references, arrays and List&lt;&gt; are remapped or rebuilt; any other
        /// reference, such as an instance of a [Serializable] class or a Dictionary, ends up shared
        /// by the original and the copy, where Unity deep-copies serializable classes and does not
        /// copy the other types.
        /// </summary>
        static object Map(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map), i);
                return n;
            }
            if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in (IList)v) n.Add(Map(e, map));
                return n;
            }
            return v;
        }

        // ---- destruction

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            pendingDestroy.Add(obj);
        }

        /// <summary>
        /// Only marks and detaches; it sends no messages, where Unity sends OnDisable to the
        /// enabled behaviours it destroys and OnDestroy to those that woke.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.transform.parentT?.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Transform t) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead: " + t.name);
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        // ---- scenes

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentT is null && !go.asset) DestroyNow(go);
            Compact();
            sceneName = name;
            building = true;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            WakeAll();
        }

        // ---- coroutines

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.frame = frameCount;
                co.fixedStep = fixedCount;
                if (y is WaitForSeconds ws) co.until = time + ws.seconds;
                if (y is WaitForSecondsRealtime wr) wr.until = realtime + wr.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (frameCount <= co.frame) return false;
            switch (co.wait)
            {
                case WaitForFixedUpdate _: return false;
                case WaitForSeconds _: return time + eps >= co.until;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine other: return other.done;
                default: return true;   // null and anything else: the next frame
            }
        }

        static void RunCoroutines(bool fixedPhase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                bool ready = fixedPhase ? co.wait is WaitForFixedUpdate && fixedCount > co.fixedStep : Ready(co);
                if (ready) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- the frame

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        static void Message(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (Runs(mb) && mb.started) Call(mb, name);
        }

        static void StartPass()
        {
            foreach (var mb in behaviours.ToArray())
                if (Runs(mb) && !mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }

        internal static void Frame()
        {
            frameCount++;
            unscaledDeltaTime = Host.frameTime;
            deltaTime = Host.frameTime * Time.timeScale;
            realtime += unscaledDeltaTime;
            time += deltaTime;

            var actions = later;
            later = new List<Action>();
            foreach (var a in actions)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            Input.NextFrame();

            StartPass();
            fixedAccumulator += deltaTime;
            while (Time.fixedDeltaTime > 0 && fixedAccumulator + eps >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                fixedCount++;
                inFixed = true;
                try
                {
                    Message("FixedUpdate");
                    try { Host.RaiseFixedStep(Time.fixedDeltaTime); }
                    catch (Exception e) { Debug.LogException(e); }
                    RunCoroutines(true);
                }
                finally { inFixed = false; }
            }

            StartPass();
            Message("Update");
            RunCoroutines(false);
            Message("LateUpdate");

            // End of the frame: the queued Destroys, then a pending scene load.
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
            Compact();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
        }
    }
}
