// Stand-in for the Unity engine: the player loop that a host drives (frames, fixed steps,
// messages, coroutines, invokes, destruction, prefab cloning and scene loading). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the host calls: one frame of 0.02 s at a time.</summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double fixedTimeLeft;
        static bool endOfFrame;
        internal static bool Loading;

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double next;
            public float rate;
            public int frame;
        }

        /// <summary>Runs one frame: fixed steps with physics, Update, coroutines, end of frame, destruction.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Input.BeginFrame();
            foreach (Component c in components.ToArray())
                if (!c.started && !c.destroyed && c is MonoBehaviour mb && mb.isActiveAndEnabled && c.awoken)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            // Each frame here lasts exactly FrameTime, so at a time scale of 1 there is one
            // FixedUpdate per frame; in Unity the frame length follows real time and the count of
            // fixed steps per frame varies.
            float dt = FrameTime * Time.timeScale;
            Time.unscaled += FrameTime;
            Time.time_ += dt;
            fixedTimeLeft += dt;
            while (fixedTimeLeft >= FrameTime - 1e-7)
            {
                fixedTimeLeft -= FrameTime;
                Time.deltaTime = FrameTime;
                CallAll("FixedUpdate");
                Physics.Step(FrameTime);
            }
            Time.deltaTime = dt;
            UnityEngine.AI.NavMeshAgent.StepAll(dt);
            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            CallAll("LateUpdate");
            endOfFrame = true;
            RunCoroutines(true);
            endOfFrame = false;
            RunDestroys();
            SceneManagement.SceneManager.LoadPending();
            Input.EndFrame();
        }

        static void CallAll(string message)
        {
            foreach (Component c in components.ToArray())
                if (c.started && !c.destroyed && c is MonoBehaviour mb && mb.isActiveAndEnabled) Call(c, message);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message method by name if the component has one; an exception is logged, as Unity does.</summary>
        internal static void Call(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return;
            try
            {
                object result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // Activation: Awake once when first active, then OnEnable; OnDisable and stopped coroutines when deactivated.

        /// <summary>The object and the descendants that follow its active state.</summary>
        static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Subtree(child.gameObject, list);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            var list = new List<GameObject>();
            Subtree(go, list);
            if (now)
            {
                if (!Loading) Activate(list);
                return;
            }
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray())
                {
                    if (c.awoken && c is Behaviour b && b.enabled) Call(c, "OnDisable");
                    StopCoroutines(r => r.owner == c);
                }
        }

        internal static void Activate(List<GameObject> list)
        {
            var woken = new List<Component>();
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray())
                    if (!c.destroyed && g.activeInHierarchy)
                    {
                        if (!c.awoken)
                        {
                            c.awoken = true;
                            Call(c, "Awake");
                        }
                        woken.Add(c);
                    }
            foreach (Component c in woken)
                if (!c.destroyed && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        /// <summary>Builds a scene: Awake and OnEnable wait until every object of the scene is made and wired.</summary>
        public static void Load(Action build)
        {
            Loading = true;
            try { build(); }
            finally { Loading = false; }
            var list = new List<GameObject>();
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent is null && !go.destroyed && go.activeSelf) Subtree(go, list);
            Activate(list);
        }

        internal static void Clear()
        {
            // Objects are only marked destroyed here, with no OnDisable or OnDestroy sent, unlike
            // destruction in Unity, which sends both.
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Physics.Clear();
        }

        // Destruction happens at the end of the frame, or after t seconds of scaled time.

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            destroys.Add((obj, Time.timeAsDouble + t));
        }

        static void RunDestroys()
        {
            var due = new List<Object>();
            for (int i = destroys.Count - 1; i >= 0; i--)
                if (destroys[i].at <= Time.timeAsDouble + 1e-6)
                {
                    due.Insert(0, destroys[i].obj);
                    destroys.RemoveAt(i);
                }
            foreach (Object obj in due) DestroyNow(obj);
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        /// <summary>
        /// No OnDestroy message is sent on any path here, unlike Unity, which calls OnDestroy on
        /// each destroyed component that had been awoken; a Transform is skipped with nothing
        /// logged, where Unity refuses it with a logged error.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) go.SetActive(false);
                go.transform.parent?.children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
                StopCoroutines(r => r.owner == c);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = !(obj is Component);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                StopCoroutines(r => r.owner == c);
            }
            go.destroyed = true;
        }

        // Prefab cloning: the hierarchy, its components and their serialized fields, with references
        // inside the copied hierarchy pointed at the copies.

        internal static T Instantiate<T>(T original, Transform parent, bool pose, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            // Any other Object, such as a Material or Sprite, throws here; Unity's Instantiate
            // also clones objects like these.
            if (source is null) throw new ArgumentException("Only game objects and components can be instantiated");
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, pair.Value, from.GetType(), map);
            clone.transform.SetParent(parent, false);
            if (pose)
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            if (!Loading && clone.activeInHierarchy)
            {
                var list = new List<GameObject>();
                Subtree(clone, list);
                Activate(list);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.layer = source.layer;
            go.tag = source.tag;
            if (!source.activeSelf) go.SetActive(false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.gameObject = go;
                    go.components.Add(copy);
                    components.Add(copy);
                    map[c] = copy;
                }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
            && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field stays null in the clone; Unity's serializer gives a null field of a
                // serializable class type a new instance in the copy.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            Type type = value.GetType();
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map);
                return copy;
            }
            return value;
        }

        // Coroutines: nesting is kept on an explicit stack.

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
                if (match(c)) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    break;
                }
                if (c.done) break;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.frame = Time.frameCount;
                c.waitingEndOfFrame = y is WaitForEndOfFrame;
                c.atEndOfFrame = endOfFrame;
                c.waitFor = y as Coroutine;
                c.realtime = y is WaitForSecondsRealtime;
                c.wakeAt = y is WaitForSeconds ws ? Time.timeAsDouble + ws.seconds
                    : y is WaitForSecondsRealtime wr ? Time.unscaled + wr.seconds : 0;
                return;
            }
            coroutines.Remove(c);
        }

        static void RunCoroutines(bool end)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                bool ready;
                if (c.waitingEndOfFrame) ready = end && (c.frame < Time.frameCount || !c.atEndOfFrame);
                else if (end || c.frame >= Time.frameCount) ready = false;
                else if (c.waitFor != null) ready = c.waitFor.done;
                else if (c.realtime) ready = Time.unscaled >= c.wakeAt - 1e-6;
                else ready = Time.timeAsDouble >= c.wakeAt - 1e-6;
                if (ready) Step(c);
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.owner.destroyed || i.method == null)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (i.frame >= Time.frameCount || Time.timeAsDouble < i.next - 1e-6) continue;
                i.next += i.rate;
                Call(i.owner, i.method.Name);
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Unscaled time is kept but not exposed; Unity's Time.unscaledTime has no counterpart in
        /// this stub.
        /// </summary>
        internal static double time_, unscaled;
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float time => (float)time_;
        public static double timeAsDouble => time_;
        public static int frameCount { get; internal set; }
    }
}
