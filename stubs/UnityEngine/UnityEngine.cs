// Stand-in for the Unity engine, which no registry serves: what the game and its start call.
// Engine is the host's part: the scenes in build order, the live objects and the frame step.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static List<GameObject> objects = new();
        internal static List<(MonoBehaviour behaviour, string method, float time)> invokes = new();
        internal static List<(string name, Action create)> scenes = new();
        internal static int active = -1, loading = -1;

        public static void Reset(params (string name, Action create)[] buildScenes)
        {
            foreach (var go in objects.ToList())
                go.Destroy();
            invokes.Clear();
            scenes = buildScenes.ToList();
        }

        public static void Frame(float deltaTime)
        {
            if (loading >= 0)
            {
                foreach (var go in objects.Where(go => go.transform.parent is null && !go.kept).ToList())
                    go.Destroy();
                active = loading;
                loading = -1;
                scenes[active].create();
            }
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>();
            foreach (var behaviour in behaviours.Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours.Where(behaviour => !behaviour.destroyed))
                behaviour.Call("Update");
            foreach (var call in invokes.FindAll(call => call.time <= Time.time))
            {
                invokes.Remove(call);
                if (!call.behaviour.destroyed)
                    call.behaviour.Call(call.method);
            }
            foreach (var behaviour in behaviours.Where(behaviour => !behaviour.destroyed))
                behaviour.Call("LateUpdate");
        }
    }

    public static class Time
    {
        public static float deltaTime, time;
    }

    public class Object
    {
        /// <summary>
        /// A component's own name field is never set here and stays null. In Unity a component's
        /// name is its GameObject's, which is why Program reads gameObject.name.
        /// </summary>
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// The argument is cast to GameObject, so passing a component throws here. Unity instead
        /// keeps that component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        /// <summary>
        /// The same cast makes destroying a component throw here, while Unity removes just that
        /// component.
        /// </summary>
        public static void DestroyImmediate(Object obj) => ((GameObject)obj).Destroy();

        public static GameObject Instantiate(GameObject original)
        {
            var copies = new Dictionary<object, object>();
            var copy = original.Copy(null, copies);
            foreach (var component in copies.Values.OfType<Component>())
                for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (var field in type.GetFields(Engine.members))
                    {
                        var value = field.GetValue(component);
                        if (value is Events.UnityEvent)
                            field.SetValue(component, new Events.UnityEvent());
                        else if (value != null && copies.TryGetValue(value, out var own))
                            field.SetValue(component, own);
                    }
            foreach (var behaviour in copies.Values.OfType<MonoBehaviour>())
                behaviour.Call("Awake");
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This only sets the flag. Unity also calls OnEnable or OnDisable on the object's
        /// behaviours, which this stub never does.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        internal GameObject Copy(Transform parent, Dictionary<object, object> copies)
        {
            var copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.SetParent(parent);
            copies[this] = copy;
            copies[transform] = copy.transform;
            foreach (var component in components.Skip(1))
            {
                copies[component] = component.Clone();
                copy.components.Add((Component)copies[component]);
            }
            foreach (var child in transform.children)
                child.gameObject.Copy(copy.transform, copies);
            return copy;
        }

        internal void Destroy()
        {
            transform.SetParent(null);
            Engine.objects.Remove(this);
            destroyed = true;
            foreach (var component in components)
                component.destroyed = true;
            foreach (var child in transform.children.ToList())
                child.gameObject.Destroy();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        internal List<Transform> children = new();
        public Vector3 localScale = Vector3.one, localPosition, eulerAngles;

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent)
        {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public static void print(object message) => Console.WriteLine(message);

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        internal void Call(string method)
        {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var found = type.GetMethod(method, Engine.members);
                if (found != null)
                {
                    found.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    // A line such as "Dog 2: dead True" stands in for the animation that plays.
    public class Animator : Component
    {
        Dictionary<string, bool> parameters = new();

        public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && value;

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
            Console.WriteLine(gameObject.name + ": " + name + " " + value);
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            Console.WriteLine(gameObject.name + ": " + name);
        }
    }

    public static class Random
    {
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color white => new Color(1, 1, 1);
    }

    public class Sprite : Object { }

    public class SerializeField : Attribute { }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// This only raises quitting, and the process keeps running until Program.Main sees the
        /// flag. A Unity player shuts down instead.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction listeners;

        public void AddListener(UnityAction call) => listeners += call;

        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(string name, int buildIndex);

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.loading = Engine.scenes.FindIndex(scene => scene.name == sceneName);

        public static void LoadScene(int sceneBuildIndex) => Engine.loading = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene(Engine.scenes[Engine.active].name, Engine.active);
    }
}
