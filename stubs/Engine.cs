// Stand-in for the Unity engine, not the engine: the player loop, coroutines, scenes, time, files
// and the log. Engine is the stand-in's own: the host registers the scenes, starts the first one and
// runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new(), doomed = new();
        internal static readonly List<MonoBehaviour> unawakened = new(), unstarted = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static int building, frame;
        static readonly Dictionary<string, Action> scenes = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        static string sceneToLoad;
        static AsyncOperation loading;

        /// <summary>The scene loaded last.</summary>
        public static string Scene { get; private set; }

        /// <summary>A scene is not a file here: it is the code that builds its objects.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Starts afresh, as a new run of the game: every object goes, kept ones too, and the
        /// named scene loads as the first scene of a build.</summary>
        public static void Start(string firstScene)
        {
            foreach (var go in objects.ToList())
                Kill(go);
            coroutines.Clear();
            unstarted.Clear();
            doomed.Clear();
            UnityEngine.InputSystem.InputAction.live.Clear();
            Physics2D.touching.Clear();
            sceneToLoad = null;
            Time.time = frame = 0;
            Load(firstScene);
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / Time.fixedDeltaTime); n > 0; n--)
                Frame();
        }

        /// <summary>One frame with one physics step.</summary>
        public static void Frame()
        {
            Time.time = ++frame * Time.fixedDeltaTime;
            SendAll("FixedUpdate");
            Physics2D.Step();
            SendAll("Update");
            Resume(c => c.wait is not WaitForEndOfFrame && c.frame < frame && Time.time >= c.until);
            foreach (var camera in Object.FindObjectsByType<Camera>(FindObjectsSortMode.None))
                camera.SendMessage("OnPreRender");
            Resume(c => c.wait is WaitForEndOfFrame);
            coroutines.RemoveAll(c => c.done || !c.owner);
            foreach (var go in Take(doomed))
                Kill(go);
            if (sceneToLoad != null)
            {
                Load(sceneToLoad);
                loading.isDone = true;
                sceneToLoad = null;
            }
        }

        internal static AsyncOperation LoadLater(string name)
        {
            sceneToLoad = name;
            return loading = new AsyncOperation();
        }

        // Replaces every object that DontDestroyOnLoad did not keep with the scene's objects, then
        // wakes them once all are built.
        static void Load(string name)
        {
            foreach (var go in objects.ToList())
                if (!Kept(go))
                    Kill(go);
            Scene = name;
            building++;
            scenes[name]();
            building--;
            Awaken();
        }

        static bool Kept(GameObject go) => go.kept || (go.transform.parent && Kept(go.transform.parent.gameObject));

        static void Kill(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (var child in go.transform.children.ToList())
                Kill(child.gameObject);
            go.transform.parent?.children.Remove(go.transform);
            foreach (var behaviour in go.components.OfType<MonoBehaviour>())
                Call(behaviour, "OnDisable");
            go.destroyed = true;
            foreach (var component in go.components)
                component.destroyed = true;
            objects.Remove(go);
        }

        internal static void Created(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                unawakened.Add(behaviour);
                Awaken();
            }
        }

        internal static void Awaken()
        {
            if (building > 0)
                return;
            foreach (var behaviour in Take(unawakened))
            {
                Send(behaviour, "Awake");
                Send(behaviour, "OnEnable");
                unstarted.Add(behaviour);
            }
        }

        // Start comes before a script's first FixedUpdate or Update.
        static void SendAll(string message)
        {
            foreach (var behaviour in Take(unstarted))
                Send(behaviour, "Start");
            foreach (var behaviour in objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList())
                Send(behaviour, message);
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var coroutine in coroutines.ToList())
                if (!coroutine.done && coroutine.owner && due(coroutine))
                    coroutine.Step();
        }

        static List<T> Take<T>(List<T> list)
        {
            var taken = list.ToList();
            list.Clear();
            return taken;
        }

        /// <summary>Message methods are found by name, private ones too; a destroyed object, or one
        /// about to be, gets none. What a script throws is logged, and the game goes on.</summary>
        internal static void Send(MonoBehaviour behaviour, string name, object argument = null)
        {
            if (behaviour && !behaviour.gameObject.doomed)
                Call(behaviour, name, argument);
        }

        // Unguarded: Kill calls it for the OnDisable of an object that is about to go.
        static void Call(MonoBehaviour behaviour, string name, object argument = null)
        {
            var type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out var method))
                methods[(type, name)] = method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        // Runs to the next yield; a nested IEnumerator runs to its end before the outer one goes on.
        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                    stack.Pop();
                else if (top.Current is IEnumerator inner)
                    stack.Push(inner);
                else
                {
                    wait = top.Current;
                    frame = Engine.frame;
                    until = Time.time + (wait is WaitForSeconds seconds ? seconds.seconds : 0);
                    return;
                }
            }
            done = true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>A fixed step of 0.02 s, and one FixedUpdate a frame.</summary>
    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        public static float deltaTime => fixedDeltaTime;
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "cat-platformer");

        /// <summary>A real folder, made if missing; the host or a test may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get => Directory.CreateDirectory(dataPath).FullName;
            set => dataPath = value;
        }
    }

    /// <summary>The window's size in pixels, set by the host.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>Public fields to JSON and back, handed on to System.Text.Json.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new() { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The named scene replaces the current one at the end of this frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadLater(sceneName);
    }
}
