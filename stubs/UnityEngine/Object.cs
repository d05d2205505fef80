// A plain stand-in for the Unity engine, written from what src/ calls: objects, components and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Object does not override ==, so a destroyed object still compares unequal to null, unlike
    /// Unity, where it compares equal.
    /// </summary>
    public class Object
    {
        internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Copies the object with its children and components; references inside the copy point at the copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = Owner(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Copy(root, map);
            foreach (var copy in map.Values)
                Remap(copy, map);
            var top = (GameObject)map[root];
            top.transform.parentTransform = null;
            top.transform.localPosition = root.transform.position;
            top.transform.localRotation = root.transform.rotation;
            // The copy is always activated and keeps the original's name. In Unity, a clone of an
            // inactive object stays inactive and gets "(Clone)" added to its name.
            top.SetActive(true);
            return (T)map[original];
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original);
            Owner(copy).transform.position = position;
            Owner(copy).transform.rotation = rotation;
            return copy;
        }

        /// <summary>Removes a GameObject and its children at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // A Component passed in is ignored, unlike Unity, which removes that component. No
            // OnDestroy or OnDisable is sent either.
            if (obj is GameObject gameObject)
                Engine.doomed.Add(gameObject);
        }

        static GameObject Owner(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

        static void Copy(GameObject original, Dictionary<object, object> map)
        {
            var copy = (GameObject)original.MemberwiseClone();
            map[original] = copy;
            Engine.objects.Add(copy);
            foreach (var component in original.components)
                map[component] = component.MemberwiseClone();
            foreach (var child in original.transform.children)
                Copy(child.gameObject, map);
        }

        /// <summary>Gives the copy its own collections and points its references at the copies.</summary>
        static void Remap(object copy, Dictionary<object, object> map)
        {
            if (copy is MonoBehaviour behaviour)
                behaviour.awoken = behaviour.started = false;
            for (var type = copy.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(copy);
                    if (value is Array array)
                        value = array.Clone();
                    else if (value is IList)
                        value = Activator.CreateInstance(value.GetType(), value);
                    if (value is IList list)
                        for (int i = 0; i < list.Count; i++)
                            list[i] = list[i] != null && map.TryGetValue(list[i], out var item) ? item : list[i];
                    field.SetValue(copy, value != null && map.TryGetValue(value, out var mapped) ? mapped : value);
                }
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal bool activeSelf = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            // Only Awake is sent. Unity also sends OnEnable on activation and OnDisable on
            // deactivation.
            Engine.Wake(this);
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>Adds a component; as Unity's serializer does, null List and array fields are given empty ones.</summary>
        public T AddComponent<T>() where T : Component
        {
            var component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);
            foreach (var field in typeof(T).GetFields(All))
            {
                var type = field.FieldType;
                if (field.GetValue(component) == null && (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                    field.SetValue(component, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
            }
            Engine.Wake(this);
            return component;
        }

        /// <summary>The active objects with the tag.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

        /// <summary>
        /// Any tag string is accepted here, and an unknown one just finds nothing. Unity throws for
        /// a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>
        /// Inactive children are searched too, unlike Unity's default, which returns only
        /// components on active objects.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Select(child => child.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield now, then on later frames.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var running = new Engine.Routine { owner = this, body = routine };
            if (Engine.Resume(running))
                Engine.routines.Add(running);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>The host's frame loop: a fixed 0.02 s step.</summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static Action sceneToLoad;

        /// <summary>Runs one frame: Start, FixedUpdate, physics, Update, coroutines, then destruction and scene loading.</summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (var behaviour in Active<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in Active<MonoBehaviour>())
                Send(behaviour, "FixedUpdate");
            Physics.Step();
            // No LateUpdate is sent, unlike Unity's loop. FixedUpdate runs exactly once per frame
            // rather than as many times as the elapsed time needs.
            foreach (var behaviour in Active<MonoBehaviour>())
                Send(behaviour, "Update");
            foreach (var routine in routines.ToList())
                if (!routine.owner.gameObject.activeInHierarchy || Time.time >= routine.resumeAt && !Resume(routine))
                    routines.Remove(routine);
            doomed.ForEach(Remove);
            doomed.Clear();
            if (sceneToLoad != null)
            {
                objects.ToList().ForEach(Remove);
                var build = sceneToLoad;
                sceneToLoad = null;
                build();
            }
            Input.previous = Input.held;
        }

        /// <summary>The components of type T on active objects.</summary>
        internal static List<T> Active<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (behaviour.gameObject.activeInHierarchy)
                behaviour.GetType().GetMethod(message, Object.All)?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static bool Resume(Routine routine)
        {
            if (!routine.body.MoveNext())
                return false;
            routine.resumeAt = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime / 2);
            return true;
        }

        /// <summary>Awake for the behaviours that have become active for the first time.</summary>
        internal static void Wake(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
                return;
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            foreach (var child in gameObject.transform.children.ToList())
                Wake(child.gameObject);
        }

        static void Remove(GameObject gameObject)
        {
            gameObject.activeSelf = false;
            objects.Remove(gameObject);
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            foreach (var child in gameObject.transform.children.ToList())
                Remove(child.gameObject);
        }
    }
}
