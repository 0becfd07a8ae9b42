// Stand-in for the Unity engine: the frame loop, time, input, coroutines, resources, scenes and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: one call runs one frame.</summary>
    public static class Engine
    {
        internal static int loading;
        internal static List<(Object obj, float due)> destroys = new List<(Object, float)>();
        internal static List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();

        internal static object Guard(Func<object> call)
        {
            try { return call(); }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return null;
            }
        }

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            var live = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
            foreach (var b in live.Where(b => !b.started && !b.destroyed)) { b.started = true; b.Send("Start"); }
            foreach (var b in live.Where(b => b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)) b.Send("Update");
            foreach (var i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed) i.owner.Send(i.method);
            }
            foreach (var c in coroutines.ToList())
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy || (c.wait == null || c.wait.Done) && !c.Step()) coroutines.Remove(c);
            foreach (var d in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove(d);
                if (d.obj is GameObject go) go.Kill();
                else if (d.obj is Component comp) { comp.destroyed = true; comp.gameObject.components.Remove(comp); }
            }
            SceneManagement.SceneManager.LoadPending();
            Input.previous = new HashSet<KeyCode>(Input.held);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal YieldInstruction wait;

        internal bool Step()
        {
            var more = (bool)(Engine.Guard(() => routine.MoveNext()) ?? false);
            // A yielded Coroutine is not a YieldInstruction here, so the routine resumes on the
            // next frame. Unity instead waits for the inner coroutine to end.
            wait = more ? routine.Current as YieldInstruction : null;
            return more;
        }
    }

    public class YieldInstruction
    {
        internal virtual bool Done => true;
    }

    public class WaitForSeconds : YieldInstruction
    {
        readonly float due;
        public WaitForSeconds(float seconds) => due = Time.time + seconds;
        internal override bool Done => Time.time >= due;
    }

    public class WaitForSecondsRealtime : WaitForSeconds
    {
        /// <summary>
        /// This counts game time like WaitForSeconds, unlike Unity, where this wait uses unscaled
        /// real time.
        /// </summary>
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// This value is fixed here, so each Frame moves Time.time by 0.02 s whatever the real time
        /// taken. Unity measures each frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode { None, A, C, D, E, F, J, Q, R, S, T, V, W, Space, Return, Escape, Tab, LeftShift, LeftControl, Mouse0 }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        static float mouseX, mouseY;

        /// <summary>The host sets what the user holds for the coming frame.</summary>
        public static void Set(IEnumerable<KeyCode> keys, float mouseXAxis, float mouseYAxis)
        {
            held = new HashSet<KeyCode>(keys);
            (mouseX, mouseY) = (mouseXAxis, mouseYAxis);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && previous.Contains(key);
        public static bool GetButton(string buttonName) => buttonName == "Jump" && GetKey(KeyCode.Space);
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        /// <summary>
        /// There is no smoothing here, so keys give exactly -1, 0 or 1, as GetAxisRaw does. An
        /// unknown axis gives 0, where Unity throws an ArgumentException.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0),
            "Vertical" => (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => 0,
        };
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static bool quitRequested;
        public static string dataPath => Environment.GetEnvironmentVariable("DATA_PATH") ?? Directory.GetCurrentDirectory();
        public static void Quit() => quitRequested = true;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Add(Object asset) => assets[asset.name] = asset;
        public static Object Load(string path, Type systemTypeInstance) => assets.TryGetValue(path, out var a) && systemTypeInstance.IsInstanceOfType(a) ? a : null;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        public static Resolution[] resolutions = { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 }, new Resolution { width = 2560, height = 1440, refreshRate = 60 } };
        public static Resolution currentResolution = resolutions[1];
        public static bool fullScreen = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // A size that is not in resolutions makes First throw InvalidOperationException,
            // whereas Unity accepts any size.
            currentResolution = resolutions.First(r => r.width == width && r.height == height);
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static string[] names => new[] { "Low", "Medium", "High" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scenes as the host builds them, by name.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pending;

        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            pending = sceneName;
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            var build = scenes[pending];
            pending = null;
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToList()) go.Kill();
            var before = GameObject.all.Count;
            Engine.loading++;
            try { build(); }
            finally { Engine.loading--; }
            foreach (var go in GameObject.all.Skip(before).Where(g => g.transform.parent == null).ToList()) go.Awaken();
        }
    }
}
