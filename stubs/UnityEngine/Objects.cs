// Stand-in for the Unity engine's object model: Object (fake null), GameObject, Component,
// Behaviour, MonoBehaviour, Transform and RectTransform. PlayerLoop runs the lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;
        [SerializeField] string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object o) => PlayerLoop.pendingDestroy.Add(o);
        public static void DestroyImmediate(Object o) => PlayerLoop.DestroyNow(o);
        /// <summary>
        /// Does nothing here, unlike Unity, which keeps the object through scene loads;
        /// PlayerLoop.LoadScene destroys every root regardless.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }
        public static T Instantiate<T>(T original, Transform parent) where T : Object => PlayerLoop.Clone(original, parent);
        public static T FindObjectOfType<T>() where T : Object =>
            PlayerLoop.SceneObjects().SelectMany(g => g.components).OfType<T>()
                .FirstOrDefault(c => !(c is MonoBehaviour m) || m.enabledState);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        [SerializeField] bool active = true;

        public GameObject(string name) : this(name, true) => PlayerLoop.roots.Add(this);
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            // Every object starts with a RectTransform, where a new GameObject in Unity gets a
            // plain Transform.
            components.Add(new RectTransform { go = this });
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy =>
            inScene && !destroyed && active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy) PlayerLoop.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m) PlayerLoop.Refresh(m);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        /// <summary>
        /// Matches the name only, unlike Unity, which treats a name containing '/' as a path down
        /// the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            PlayerLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>Calls the named method on each component that has it; a string value is converted
        /// to the parameter's type and missing parameters take their defaults.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var c in components.ToArray())
            {
                var m = PlayerLoop.FindMethod(c.GetType(), methodName, -1);
                if (m == null) continue;
                received = true;
                var ps = m.GetParameters();
                var args = ps.Select((p, i) => i == 0 && value != null
                    ? (value is string s && p.ParameterType != typeof(string) ? Convert.ChangeType(s, p.ParameterType) : value)
                    : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
                PlayerLoop.Guard(() => m.Invoke(c, args));
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    /// <summary>
    /// There is no enabled property here, unlike Unity's Behaviour: a MonoBehaviour's enabled state
    /// follows only whether its object is active in the hierarchy.
    /// </summary>
    public class Behaviour : Component { }

    public class Coroutine { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledState, started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) =>
            PlayerLoop.StartCoroutine(this, (IEnumerator)PlayerLoop.FindMethod(GetType(), methodName, 0).Invoke(this, null));
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Returns the local angles and ignores any parent's rotation, unlike Unity, where
        /// eulerAngles is the world rotation.
        /// </summary>
        public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }
        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// Keeps the local position, rotation and scale unchanged, unlike Unity's SetParent, which
        /// by default keeps the world values instead.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            bool before = gameObject.activeInHierarchy;
            Detach();
            parentTransform = newParent;
            PlayerLoop.SetInScene(gameObject, newParent is null || newParent.gameObject.inScene);
            Attach();
            if (before != gameObject.activeInHierarchy) PlayerLoop.Refresh(gameObject);
        }

        /// <summary>Finds a descendant by a path of child names, inactive children included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) is null) return null;
            return t;
        }

        public void SetAsLastSibling()
        {
            Detach();
            Attach();
        }

        internal void Detach()
        {
            if (parentTransform is null) PlayerLoop.roots.Remove(gameObject);
            else parentTransform.children.Remove(this);
        }

        void Attach()
        {
            if (!(parentTransform is null)) parentTransform.children.Add(this);
            else if (gameObject.inScene) PlayerLoop.roots.Add(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }
}
