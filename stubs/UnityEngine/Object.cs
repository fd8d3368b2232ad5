// Stand-in for Unity's engine (UnityEngine): Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal string objName = "";
        internal bool destroyed;

        // A component's name is its object's name.
        public string name
        {
            get => this is Component c && !(c.gameObject is null) ? c.gameObject.objName : objName;
            set { if (this is Component c && !(c.gameObject is null)) c.gameObject.objName = value; else objName = value; }
        }

        public static Object Instantiate(Object original) => Loop.Instantiate(original, null, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Loop.Instantiate(original, null, null, null);

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => Loop.Destroy(obj);

        // A destroyed object equals null and converts to false, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;   // the root of a prefab asset (Host.NewPrefab)
        internal bool active = true;
        private readonly Transform trans;

        public GameObject(string name = "New Game Object")
        {
            objName = name;
            trans = new Transform { gameObject = this };
            components.Add(trans);
            Loop.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => trans;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (trans.parentT is null ? !asset : trans.parentT.gameObject.activeInHierarchy);
        internal bool isAsset => trans.root.gameObject.asset;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) { if (now) Loop.Wake(this); else Loop.Sleep(this); }
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!go.active && !includeInactive) return;
            foreach (var c in go.components) if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in go.trans.children) Collect(child.gameObject, list, includeInactive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Loop.Added(c);
            return c;
        }

        // Active objects in the scene that carry the tag, in creation order.
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An unknown tag just gives an empty array here, while Unity throws for a tag that is
            // not defined.
            var found = new List<GameObject>();
            foreach (var go in Loop.objects) if (!go.destroyed && go.tag == tag && go.activeInHierarchy) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                // Only turning a behaviour on calls anything. Turning it off calls no OnDisable,
                // which Unity does call.
                if (value && this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                    Loop.Call(mb, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs at once to the first yield, then on the frame loop.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Loop.coroutines.Add(co);
            Loop.Step(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Loop.coroutines) if (co.owner == (object)this) co.done = true;
        }
    }
}
