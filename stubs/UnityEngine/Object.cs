// Stand-in for the Unity engine (not Unity itself): objects, game objects, components and their
// lifecycle, written from what src/ calls. The host (example/) builds objects in code and drives
// frames through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Game objects and components whose lifecycle calls go through Engine once an object is live,
    /// through AddToScene, Instantiate or parenting under a live object.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name ?? GetType().Name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, (Transform)null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Instantiate(original, parent);
            GameObject go = GameObjectOf(clone);
            // The rotation argument is ignored here, unlike Unity, which applies it to the clone.
            if (go != null) go.transform.position = position;
            return clone;
        }

        /// <summary>Clones the whole hierarchy of a GameObject or component, then makes it live.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject source = GameObjectOf(original);
            if (source == null) return (T)Cloner.CloneLoose(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Cloner.CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (parent == null || parent.gameObject.isLive) Engine.MakeLive(copy);
            return comp != null ? (T)map[comp] : (T)(Object)copy;
        }

        /// <summary>
        /// Destruction is immediate, with OnDisable and OnDestroy running now, whereas Unity defers
        /// it to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) Engine.DestroyGameObject(go);
            else if (obj is Component c) Engine.DestroyComponent(c);
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = GameObjectOf(target);
            // The root of a child object is marked too, whereas Unity only warns and leaves a
            // non-root object alone.
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        /// <summary>The object itself when it is a GameObject, else the one a component sits on.</summary>
        static GameObject GameObjectOf(Object target) => target is Component c ? c.gameObject : target as GameObject;

        /// <summary>The enabled components of type T on active objects of the running scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.liveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>())
                .Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isLive;
        internal bool persistent;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        /// <summary>Built by the host, a GameObject is dormant (like a prefab) until Engine.AddToScene
        /// or Instantiate makes it live. A RectTransform among the types replaces the Transform.</summary>
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            Type transformType = componentTypes.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            AddComponent(transformType);
            foreach (Type t in componentTypes.Where(t => t != transformType)) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent is added here, whereas Unity also adds
            // the second and third.
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(have => required.m_Type0.IsInstanceOfType(have) && !have.destroyed)) AddComponent(required.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            // The component keeps its own copy of the name, whereas in Unity a component's name is
            // its GameObject's name.
            c.name = name;
            c.gameObject = this;
            components.Add(c);
            if (isLive) Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (GameObject go in Hierarchy())
                if (includeInactive || go.activeInHierarchy) found.AddRange(go.GetComponents<T>());
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object; logs an error when none has it and one is required.</summary>
        public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            // The message is sent even when the object is inactive, unlike Unity, which skips
            // inactive objects.
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && Engine.Send(c, methodName)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!", this);
        }

        /// <summary>This object and all its descendants, parents first.</summary>
        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject go in child.gameObject.Hierarchy()) yield return go;
        }
    }

    public class Component : Object
    {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal bool awoken, enabledState, started;

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (gameObject.isLive) Engine.Refresh(gameObject); }
        }

        public bool isActiveAndEnabled => enabledState && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Awake and OnEnable are not called here, unlike Unity's CreateInstance.
            T instance = (T)Activator.CreateInstance(typeof(T), true);
            instance.name = typeof(T).Name;
            return instance;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] private Transform _parent;
        /// <summary>
        /// Position is stored per transform and never follows the parent, unlike Unity's world
        /// position, and SetParent ignores worldPositionStays.
        /// </summary>
        public Vector3 position { get; set; }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (_parent == newParent) return;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (newParent != null && newParent.gameObject.isLive && !gameObject.isLive) Engine.MakeLive(gameObject);
            else if (gameObject.isLive) Engine.Refresh(gameObject);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root gives 0 and SetAsLastSibling leaves it in place, whereas Unity orders scene
        /// roots.
        /// </summary>
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public void SetAsLastSibling() { if (_parent == null) return; _parent.children.Remove(this); _parent.children.Add(this); }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    /// <summary>A box on the canvas: position is its centre in screen pixels, sizeDelta its size.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
        /// <summary>
        /// These sizes and offsets are independent fields, whereas in Unity changing one updates
        /// the others.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }
}
