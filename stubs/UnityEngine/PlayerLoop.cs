// Stand-in for the Unity engine's player: the scene, the lifecycle calls (Awake, OnEnable, Start,
// Update, OnDisable, OnDestroy), coroutines, Instantiate, Destroy and pointer input, run one frame
// at a time by the host through Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        public static int frameCount { get; private set; }

        sealed class Routine { public MonoBehaviour owner; public IEnumerator body; public int frame; public float time; }

        /// <summary>Destroys every object of the scene, as loading a new scene does.</summary>
        public static void LoadScene()
        {
            // Destroys every root with no exception for DontDestroyOnLoad objects, which Unity
            // would keep.
            foreach (var root in roots.ToArray().Reverse()) DestroyNow(root);
            routines.Clear();
            pendingDestroy.Clear();
            Input.mouseUp = false;
        }

        /// <summary>One frame: Start for new behaviours, Update for active ones, coroutine steps,
        /// pending Destroys, then the one-frame input flags clear.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            var active = SceneObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.enabledState).ToList();
            foreach (var m in active)
                if (!m.started && m.enabledState) { m.started = true; Call(m, "Start"); }
            foreach (var m in active)
                if (m.started && m.enabledState) Call(m, "Update");
            foreach (var r in routines.ToArray())
                if (r.frame <= frameCount && r.time <= Time.time + 1e-4f) Step(r);
            foreach (var o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.mouseUp = false;
        }

        public static void PointerDown(GameObject target) => Dispatch<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));

        public static void PointerEnter(GameObject target) => Dispatch<IPointerEnterHandler>(target, (h, e) => h.OnPointerEnter(e));

        /// <summary>Releases the pointer: Input.GetMouseButtonUp(0) is true during the next frame.</summary>
        public static void PointerUp() => Input.mouseUp = true;

        public static void Click(GameObject target)
        {
            PointerDown(target);
            PointerUp();
            Dispatch<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e));
        }

        /// <summary>Hands the event to the nearest object, from the target up, that handles it.</summary>
        static void Dispatch<T>(GameObject target, Action<T, PointerEventData> call)
        {
            // Handlers get the event even on an inactive object, unlike Unity's event system,
            // which sends only to active and enabled behaviours.
            for (var t = target.transform; !(t is null); t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<T>();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers) Guard(() => call(h, new PointerEventData()));
                return;
            }
        }

        internal static IEnumerable<GameObject> SceneObjects() => roots.ToList().SelectMany(Tree);

        internal static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static void SetInScene(GameObject go, bool inScene)
        {
            foreach (var g in Tree(go)) g.inScene = inScene;
        }

        /// <summary>Brings each behaviour under go in line with whether it is active in the hierarchy.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var m in Tree(go).ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())) Refresh(m);
        }

        internal static void Refresh(MonoBehaviour m)
        {
            bool active = !m.destroyed && m.gameObject.activeInHierarchy;
            if (active && !m.enabledState)
            {
                if (!m.awoken)
                {
                    m.awoken = true;
                    Call(m, "Awake");
                    if (m.destroyed || !m.gameObject.activeInHierarchy) return;
                }
                m.enabledState = true;
                Call(m, "OnEnable");
            }
            else if (!active && m.enabledState)
            {
                m.enabledState = false;
                Call(m, "OnDisable");
                routines.RemoveAll(r => r.owner == m);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                var objects = Tree(go).ToList();
                var behaviours = objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
                foreach (var m in behaviours.Where(b => b.enabledState)) { m.enabledState = false; Call(m, "OnDisable"); }
                foreach (var m in behaviours.Where(b => b.awoken)) Call(m, "OnDestroy");
                go.transform.Detach();
                foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
                routines.RemoveAll(r => r.owner.destroyed);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m)
                {
                    if (m.enabledState) { m.enabledState = false; Call(m, "OnDisable"); }
                    if (m.awoken) Call(m, "OnDestroy");
                    routines.RemoveAll(r => r.owner == m);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        /// <summary>A deep copy of original's object tree: each component a new instance with its
        /// serialized fields copied, references into the copied tree re-pointed to the copies.</summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            CopyFields(source, copy, map);
            return copy;
        }

        /// <summary>Copies the public and [SerializeField] fields that Unity serializes: values,
        /// strings, object references and arrays of those.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public readonly fields and public fields marked NonSerialized are copied
                    // too, unlike Unity's serialization, which leaves them out.
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    var t = f.FieldType;
                    var value = f.GetValue(from);
                    // Fields of List types or of serializable class types are skipped, so they
                    // keep the new instance's own initial values, while Unity copies them.
                    if (t.IsArray && (t.GetElementType().IsValueType || typeof(Object).IsAssignableFrom(t.GetElementType())))
                    {
                        if (value is Array a)
                        {
                            var n = (Array)a.Clone();
                            for (int i = 0; i < n.Length; i++)
                                if (n.GetValue(i) is Object o && map.TryGetValue(o, out var mapped)) n.SetValue(mapped, i);
                            value = n;
                        }
                        f.SetValue(to, value);
                    }
                    else if (typeof(Object).IsAssignableFrom(t))
                        f.SetValue(to, value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value);
                    else if (t.IsValueType || t == typeof(string))
                        f.SetValue(to, value);
                }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        static void Step(Routine r)
        {
            bool more = false;
            Guard(() => more = r.body.MoveNext());
            if (!more) { routines.Remove(r); return; }
            r.frame = frameCount + 1;
            // Only WaitForSeconds is honoured: any other yielded value, a nested IEnumerator or
            // Coroutine included, just waits one frame and is not run, unlike Unity.
            r.time = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (parameters < 0 || m.GetParameters().Length == parameters));
            return methods[(type, name, parameters)] = found;
        }

        static void Call(MonoBehaviour m, string name)
        {
            var method = FindMethod(m.GetType(), name, 0);
            if (method != null) Guard(() => method.Invoke(m, null));
        }

        /// <summary>Runs a call into the scripts; an exception is logged and the engine goes on.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }
    }
}
