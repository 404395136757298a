// A plain stand-in for the Unity engine, which these machines lack. It holds only the members that
// the game's scripts, the example and the tests call, and renders nothing. It keeps the objects,
// runs Awake, Start, Update, Invoke and coroutines frame by frame as the engine does, takes its
// input from the host and keeps PlayerPrefs in a file in the working folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The host's side of the engine: the example and the tests run the frames and quit through it.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        private static readonly List<(float time, MonoBehaviour behaviour, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        private static readonly List<(float time, MonoBehaviour behaviour, IEnumerator routine)> coroutines = new List<(float, MonoBehaviour, IEnumerator)>();
        private static int frames;

        // Loads an empty scene: every object, pending call and input goes.
        public static void Reset()
        {
            objects.Clear();
            destroyed.Clear();
            invokes.Clear();
            coroutines.Clear();
            frames = 0;
            Time.time = 0;
            Input.mouseButtons = new bool[3];
            Input.mousePosition = new Vector3(0, 0, 0);
            Input.touches = new Touch[0];
        }

        // One frame of 1/60 s: pending Starts, every Update, due Invokes and coroutines, then Destroy.
        public static void Frame()
        {
            frames += 1;
            // Game time advances a fixed 1/60 s each frame in this stub, unlike Unity, whose
            // Time.time follows the real frame times.
            Time.time = frames / 60f;
            // Taken first, so a routine that yields in this frame goes on in a later one.
            var dueCoroutines = coroutines.Where(c => c.time <= Time.time).ToList();
            foreach (MonoBehaviour behaviour in Behaviours(true).Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours(true).Where(b => b.started))
            {
                behaviour.Call("Update");
            }
            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (objects.Contains(invoke.behaviour.gameObject))
                {
                    invoke.behaviour.Call(invoke.method);
                }
            }
            foreach (var coroutine in dueCoroutines)
            {
                coroutines.Remove(coroutine);
                if (objects.Contains(coroutine.behaviour.gameObject) && coroutine.behaviour.gameObject.activeInHierarchy)
                {
                    Continue(coroutine.behaviour, coroutine.routine);
                }
            }
            foreach (GameObject gameObject in destroyed)
            {
                objects.RemoveAll(o => o.IsUnder(gameObject));
            }
            destroyed.Clear();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in Behaviours(false))
            {
                behaviour.Call("OnApplicationQuit");
            }
        }

        internal static List<MonoBehaviour> Behaviours(bool activeOnly)
        {
            return objects.Where(o => !activeOnly || o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void Invoke(MonoBehaviour behaviour, string method, float time)
        {
            invokes.Add((Time.time + time, behaviour, method));
        }

        // Runs the routine up to its next yield; it goes on once its WaitForSeconds has passed, or
        // on the next frame.
        internal static void Continue(MonoBehaviour behaviour, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                float wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
                coroutines.Add((Time.time + wait, behaviour, routine));
            }
        }
    }

    public class Object
    {
        public string name;

        // Takes the object and its children out at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed in this stub: passing a component throws an
            // InvalidCastException here, unlike Unity, which removes just that component.
            Engine.destroyed.Add((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => GetComponent<Transform>();
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy)
            {
                Wake();
            }
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy)
            {
                Wake();
            }
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        internal bool IsUnder(GameObject root)
        {
            return this == root || (transform.parent != null && transform.parent.gameObject.IsUnder(root));
        }

        // Awake runs once, when a component's object is first active.
        private void Wake()
        {
            foreach (MonoBehaviour behaviour in Engine.Behaviours(true).Where(b => !b.awoken && b.gameObject.IsUnder(this)))
            {
                behaviour.awoken = true;
                behaviour.Call("Awake");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        /// <summary>
        /// Here this is a plain field, not tied to the parent, unlike Unity, where a child's world
        /// position follows its parent.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform Find(string name)
        {
            // This matches a direct child by its whole name only, unlike Unity, which also follows
            // a path such as "a/b" into deeper children.
            return Engine.objects.Select(o => o.transform).FirstOrDefault(t => t.parent == this && t.gameObject.name == name);
        }
    }

    public class RectTransform : Transform
    {
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            // Nothing is returned here, unlike Unity, whose StartCoroutine returns a Coroutine
            // handle.
            Engine.Continue(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class Camera : Component
    {
        public Color backgroundColor;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class LineRenderer : Component
    {
        private Vector3[] positions = new Vector3[2];
        public float startWidth = 1;
        public float endWidth = 1;
        public Color startColor;
        public Color endColor;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Equality here is exact, field by field, unlike Unity, whose == on Color allows a tiny
    /// difference.
    /// </summary>
    public record struct Color(float r, float g, float b, float a = 1f);

    /// <summary>
    /// Equality here is exact as well, unlike Unity's approximate == on Vector3.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static float Distance(Vector3 a, Vector3 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }
    }

    public struct Touch
    {
    }

    // Set by the host before each frame.
    public static class Input
    {
        public static bool[] mouseButtons = new bool[3];
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];

        public static bool GetMouseButton(int button)
        {
            return mouseButtons[button];
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public static class Mathf
    {
        public static int Abs(int value) => Math.Abs(value);
        public static float Abs(float value) => Math.Abs(value);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // The upper bound is left out.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return generator.Next(minInclusive, maxExclusive);
        }
    }

    // The player's log, kept apart from what the host prints.
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // This prints the address instead of opening it, unlike Unity, which hands the address
            // to the system.
            Console.WriteLine("Opening " + url);
        }
    }

    // Keeps its values in a file in the working folder between runs, one "key=value" a line.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live in a text file in the working folder in this stub, unlike Unity, which keeps
        /// them in a store of its own for each platform.
        /// </summary>
        private const string FileName = "PlayerPrefs.txt";

        private static Dictionary<string, int> Values()
        {
            return File.Exists(FileName)
                ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                : new Dictionary<string, int>();
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Values().TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Values();
            values[key] = value;
            File.WriteAllLines(FileName, values.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            File.Delete(FileName);
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public UnityEngine.Events.UnityEvent onClick = new UnityEngine.Events.UnityEvent();

        // The host's click: it reaches onClick only on an active, interactable button.
        public void OnPointerClick()
        {
            if (gameObject.activeInHierarchy && interactable)
            {
                onClick.Invoke();
            }
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action calls;

        public void AddListener(Action call)
        {
            calls += call;
        }

        public void Invoke()
        {
            calls?.Invoke();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
