// Stand-in for the Unity engine: the player loop, scenes, time, input, saved keys and the
// application. It is not the engine; the host (example/) registers the scenes and runs frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the engine's host does: scenes by builder, frames, and a reset for tests.</summary>
    public static class EngineHost
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int activeScene, pendingScene = -1;
        static double fixedTime;
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>False once Application.Quit has run.</summary>
        public static bool running = true;
        public const float frameTime = 1f / 60f;

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Templates for Instantiate: no part of the scene until copied in.</summary>
        public static void MarkPrefab(GameObject go) => go.prefab = true;

        /// <summary>Clears objects, scenes, time, input and saved keys, as at a new start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) Object.Destroy(go);
            routines.Clear();
            scenes.Clear();
            PlayerPrefs.DeleteAll();
            Input.Clear();
            Time.time = Time.timeSinceLevelLoad = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            fixedTime = 0;
            Screen.width = 1280;
            Screen.height = 720;
            pendingScene = -1;
            running = true;
            AudioListener.volume = 1f;
        }

        /// <summary>Destroys what DontDestroyOnLoad does not keep and builds the scene.</summary>
        public static void Load(int index)
        {
            foreach (var go in objects.Where(g => !g.Root.keep).ToArray()) Object.Destroy(go);
            pendingScene = -1;
            activeScene = index;
            Time.timeSinceLevelLoad = 0f;
            scenes[index].build();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && running; i++) Frame();
        }

        /// <summary>One frame: Awake and Start of new behaviours, fixed steps, Update, coroutines, a scene load.</summary>
        public static void Frame()
        {
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            StartNew();
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime)
            {
                foreach (var rb in Live<Rigidbody>()) rb.force = rb.torque = Vector3.zero;
                Send("FixedUpdate");
            }
            Send("Update");
            foreach (var c in routines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) routines.Remove(c);
                else if (Time.time >= c.wake && !c.Step()) routines.Remove(c);
            }
            Input.EndFrame();
            if (pendingScene >= 0) Load(pendingScene);
        }

        /// <summary>Components of the scene's objects, of the active ones unless asked.</summary>
        public static T[] Live<T>(bool includeInactive = false) => objects.Where(g => g.InScene && (includeInactive || g.activeInHierarchy)).SelectMany(g => g.comps.OfType<T>()).ToArray();

        static void StartNew()
        {
            MonoBehaviour[] fresh;
            while ((fresh = Live<MonoBehaviour>().Where(b => !b.started && b.enabled).ToArray()).Length > 0)
            {
                foreach (var b in fresh) b.started = true;
                foreach (var b in fresh) Call(b, "Awake");
                foreach (var b in fresh) Call(b, "Start");
            }
        }

        internal static void Send(string message)
        {
            foreach (var b in Live<MonoBehaviour>())
                if (b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, message);
        }

        /// <summary>Calls a message by name, private ones too; an exception is logged and the frame goes on.</summary>
        internal static void Call(MonoBehaviour b, string message)
        {
            if (!b) return;
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
                messages[key] = m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try { m?.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }

    public struct Scene
    {
        public string name;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int index) => EngineHost.pendingScene = index;
        public static void LoadScene(string name) => LoadScene(EngineHost.scenes.FindIndex(s => s.name == name));
        public static Scene GetActiveScene() => new Scene { name = EngineHost.scenes[EngineHost.activeScene].name };
    }
}

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, timeSinceLevelLoad;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
    }

    /// <summary>Axes and touches that the host sets.</summary>
    public static class Input
    {
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static List<Touch> touches = new List<Touch>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void TouchDown(int fingerId, Vector2 position) => touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
        public static void TouchMove(int fingerId, Vector2 position) => Change(fingerId, t => { t.deltaPosition = position - t.position; t.position = position; t.phase = TouchPhase.Moved; return t; });
        public static void TouchUp(int fingerId, TouchPhase phase = TouchPhase.Ended) => Change(fingerId, t => { t.phase = phase; return t; });

        static void Change(int fingerId, Func<Touch, Touch> change)
        {
            int i = touches.FindIndex(t => t.fingerId == fingerId);
            if (i >= 0) touches[i] = change(touches[i]);
        }

        /// <summary>An ended or canceled touch goes; the others stand still until moved again.</summary>
        internal static void EndFrame()
        {
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++) touches[i] = new Touch { fingerId = touches[i].fingerId, position = touches[i].position, phase = TouchPhase.Stationary };
        }

        internal static void Clear()
        {
            axes.Clear();
            touches.Clear();
        }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>Saved keys, kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> keys = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => keys[key] = value;
        public static void SetFloat(string key, float value) => keys[key] = value;
        public static int GetInt(string key) => keys.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => keys.TryGetValue(key, out var v) && v is float f ? f : 0f;
        public static bool HasKey(string key) => keys.ContainsKey(key);
        public static void DeleteAll() => keys.Clear();
    }

    public static class Application
    {
        public static string version = "1.0";
        public static int targetFrameRate;

        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        /// <summary>Sends OnApplicationQuit to every live behaviour and ends the host's run.</summary>
        public static void Quit()
        {
            foreach (var b in EngineHost.Live<MonoBehaviour>(true)) EngineHost.Call(b, "OnApplicationQuit");
            EngineHost.running = false;
        }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class QualitySettings
    {
        public static string[] names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount, level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    /// <summary>Plain settings: there is no integrator here.</summary>
    public static class Physics
    {
        public static int defaultSolverIterations = 6, defaultSolverVelocityIterations = 1;
        public static void IgnoreLayerCollision(int layer1, int layer2) { }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>Logs go to standard error, so that standard output stays the host's screen.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
