// Plain stand-in for part of Unity's engine: the player loop (driven by the host through
// EngineHost), messages, coroutines and their yield instructions, Time, Input, Application, Debug,
// Screen and QualitySettings. A frame takes no real time and renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Not a Unity API: the example host and the tests load the scene and run frames through it.
    /// </summary>
    public static class EngineHost
    {
        internal const double Step = 0.02;

        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages =
            new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        private static bool loading;
        private static int frame;
        private static int fixedSteps;
        private static int endOfFrames;
        private static long ticks;

        public static bool QuitRequested { get; set; }

        /// <summary>
        /// Every address Application.OpenURL was asked to open, in order.
        /// </summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>
        /// The scene's root objects in creation order (an object moved to the root goes last);
        /// prefabs are not in it.
        /// </summary>
        public static IList<GameObject> Roots
        {
            get { return roots.AsReadOnly(); }
        }

        internal static double Now { get { return ticks * Step; } }

        /// <summary>
        /// Forgets the scene, pending Starts and coroutines; time, quit flag, keys, opened URLs,
        /// the PlayerPrefs cache and Random's seed start over.
        /// </summary>
        public static void Reset()
        {
            roots.Clear();
            pendingStarts.Clear();
            foreach (var routine in coroutines)
            {
                routine.stopped = true;
            }
            coroutines.Clear();
            keysDown = new HashSet<KeyCode>();
            keysPressed = new HashSet<KeyCode>();
            loading = false;
            frame = 0;
            fixedSteps = 0;
            endOfFrames = 0;
            ticks = 0;
            QuitRequested = false;
            OpenedUrls.Clear();
            PlayerPrefs.DropCache();
            Random.Reseed();
        }

        /// <summary>
        /// Until EndLoad, objects and components are created and wired with no messages sent.
        /// </summary>
        public static void BeginLoad()
        {
            loading = true;
        }

        /// <summary>
        /// Sends Awake (then OnEnable) to every component active in the hierarchy, in hierarchy
        /// order; their Starts come at the start of the next frame.
        /// </summary>
        public static void EndLoad()
        {
            loading = false;
            foreach (var root in roots.ToArray())
            {
                Activate(root);
            }
        }

        /// <summary>
        /// Makes root's hierarchy an asset: out of the scene, no messages, no coroutines.
        /// Object.Instantiate gives live copies of it.
        /// </summary>
        public static void MakePrefab(GameObject root)
        {
            root.prefabRoot = true;
            RemoveRoot(root);
            Deactivate(root);
        }

        /// <summary>
        /// One frame: pending Starts; one fixed step (WaitForFixedUpdate); Update; coroutines
        /// waiting on null, WaitForSeconds (game time) or a CustomYieldInstruction such as WWW;
        /// WaitForEndOfFrame; then game time moves on by Time.deltaTime. A coroutine waiting on
        /// another resumes as soon as that one ends.
        /// </summary>
        public static void Frame()
        {
            frame++;
            keysDown = keysPressed;
            keysPressed = new HashSet<KeyCode>();

            foreach (var behaviour in pendingStarts.ToArray())
            {
                if (!behaviour.started && IsLive(behaviour.gameObject) && behaviour.enabled)
                {
                    pendingStarts.Remove(behaviour);
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }

            // One fixed step per frame, and it only resumes coroutines waiting on
            // WaitForFixedUpdate: unlike Unity, no FixedUpdate message is ever sent, and no
            // LateUpdate follows the Update loop below.
            fixedSteps++;
            Resume(c => c.wait == Wait.Fixed && c.mark < fixedSteps);

            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.started && behaviour.enabled && IsLive(behaviour.gameObject))
                {
                    Send(behaviour, "Update");
                }
            }

            Resume(c => c.mark < frame && (c.wait == Wait.Frame
                || (c.wait == Wait.Seconds && Now + 1e-6 >= c.due)
                || (c.wait == Wait.Custom && !c.custom.keepWaiting)));

            endOfFrames++;
            Resume(c => c.wait == Wait.EndOfFrame && c.mark < endOfFrames);

            keysDown = new HashSet<KeyCode>();
            ticks++;
        }

        /// <summary>
        /// Sends OnApplicationFocus(focus) to every enabled behaviour active in the scene.
        /// </summary>
        public static void Focus(bool focus)
        {
            foreach (var behaviour in LiveBehaviours())
            {
                if (behaviour.awoken && behaviour.enabled && IsLive(behaviour.gameObject))
                {
                    Send(behaviour, "OnApplicationFocus", focus);
                }
            }
        }

        /// <summary>
        /// Input.GetKeyDown(key) is true during the next Frame only.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            keysPressed.Add(key);
        }

        internal static bool IsKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!go.prefabRoot && !roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static bool IsLive(GameObject go)
        {
            return go.activeInHierarchy && !go.transform.root.gameObject.prefabRoot;
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.activeInHierarchy == wasActive)
            {
                return;
            }
            if (wasActive)
            {
                Deactivate(go);
            }
            else
            {
                Activate(go);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null && !loading)
            {
                Wake(behaviour);
            }
        }

        internal static void EnabledChanged(Behaviour component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                return;
            }
            if (!behaviour.enabled)
            {
                // Disabling sends no OnDisable here, unlike Unity; it only lets OnEnable be sent
                // again on the next enable.
                behaviour.enableSent = false;
            }
            else if (behaviour.awoken && !loading)
            {
                Wake(behaviour);
            }
        }

        /// <summary>
        /// Awake and OnEnable, in hierarchy order, for the behaviours under go that are live and
        /// have not had them (OnEnable again after each deactivation).
        /// </summary>
        internal static void Activate(GameObject go)
        {
            if (loading || !IsLive(go))
            {
                return;
            }
            var list = new List<MonoBehaviour>();
            Collect(go, list, false);
            foreach (var behaviour in list)
            {
                Wake(behaviour);
            }
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (!IsLive(behaviour.gameObject) || !behaviour.gameObject.components.Contains(behaviour))
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                pendingStarts.Add(behaviour);
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enableSent && IsLive(behaviour.gameObject))
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Deactivate(GameObject go)
        {
            var list = new List<MonoBehaviour>();
            Collect(go, list, true);
            foreach (var behaviour in list)
            {
                // Unlike Unity, deactivation sends no OnDisable. It only marks OnEnable as due
                // again and stops the behaviour's coroutines, which Unity also does when an object
                // is deactivated.
                behaviour.enableSent = false;
                StopCoroutines(behaviour);
            }
        }

        private static void Collect(GameObject go, List<MonoBehaviour> list, bool includeInactive)
        {
            foreach (var component in go.components)
            {
                if (component is MonoBehaviour)
                {
                    list.Add((MonoBehaviour)component);
                }
            }
            foreach (var child in go.transform.children)
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    Collect(child.gameObject, list, includeInactive);
                }
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var root in roots.ToArray())
            {
                if (root.activeSelf)
                {
                    Collect(root, list, false);
                }
            }
            return list;
        }

        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var method = Message(behaviour.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return;
            }
            if (result is IEnumerator)
            {
                behaviour.StartCoroutine((IEnumerator)result);
            }
        }

        private static MethodInfo Message(Type type, string message, int argCount)
        {
            Dictionary<string, MethodInfo> table;
            if (!messages.TryGetValue(type, out table))
            {
                table = new Dictionary<string, MethodInfo>();
                messages[type] = table;
            }
            MethodInfo found;
            if (!table.TryGetValue(message, out found))
            {
                for (var t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var method in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        if (method.Name == message && !method.IsAbstract && !method.ContainsGenericParameters
                            && method.GetParameters().Length == argCount)
                        {
                            found = method;
                        }
                    }
                }
                table[message] = found;
            }
            return found;
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            coroutines.RemoveAll(c =>
            {
                if (c.owner == owner)
                {
                    c.stopped = true;
                }
                return c.stopped;
            });
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            coroutine.stopped = true;
            coroutines.Remove(coroutine);
        }

        private static void Resume(Predicate<Coroutine> due)
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.stopped && !coroutine.done && due(coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        /// <summary>
        /// Runs the routine to its next yield and parks it on what it yielded.
        /// </summary>
        private static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (c.stopped)
            {
                return;
            }
            if (!more)
            {
                Finish(c);
                return;
            }
            object yielded = c.routine.Current;
            c.child = null;
            c.custom = null;
            c.mark = frame;
            if (yielded is WaitForSeconds)
            {
                c.wait = Wait.Seconds;
                c.due = Now + ((WaitForSeconds)yielded).seconds;
            }
            else if (yielded is WaitForFixedUpdate)
            {
                c.wait = Wait.Fixed;
                c.mark = fixedSteps;
            }
            else if (yielded is WaitForEndOfFrame)
            {
                c.wait = Wait.EndOfFrame;
                c.mark = endOfFrames;
            }
            else if (yielded is CustomYieldInstruction)
            {
                c.wait = Wait.Custom;
                c.custom = (CustomYieldInstruction)yielded;
            }
            else if (yielded is Coroutine || yielded is IEnumerator)
            {
                var child = yielded as Coroutine ?? Run(c.owner, (IEnumerator)yielded);
                if (child.done)
                {
                    Advance(c);
                    return;
                }
                c.wait = Wait.Routine;
                c.child = child;
            }
            else
            {
                c.wait = Wait.Frame;
            }
        }

        /// <summary>
        /// A routine that waits on a finished one resumes at once.
        /// </summary>
        private static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            foreach (var waiting in coroutines.ToArray())
            {
                if (waiting.wait == Wait.Routine && waiting.child == c && !waiting.stopped && !waiting.done)
                {
                    Advance(waiting);
                }
            }
        }
    }

    internal enum Wait
    {
        Frame,
        Seconds,
        Fixed,
        EndOfFrame,
        Routine,
        Custom
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal bool stopped;
        internal Wait wait;
        internal int mark;
        internal double due;
        internal Coroutine child;
        internal CustomYieldInstruction custom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>
    /// Game time moves by a fixed deltaTime per EngineHost.Frame.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 every frame, however much real time passes; in Unity deltaTime is the
        /// measured, time-scaled length of the last frame.
        /// </summary>
        public static float deltaTime { get { return (float)EngineHost.Step; } }
        public static float fixedDeltaTime { get { return (float)EngineHost.Step; } }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return EngineHost.IsKeyDown(key);
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    /// <summary>
    /// dataPath, persistentDataPath and version come from the settings APP_DATA_PATH,
    /// APP_PERSISTENT_DATA_PATH and APP_VERSION, read on each access.
    /// </summary>
    public static class Application
    {
        public static string dataPath
        {
            get { return Setting("APP_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets"); }
        }

        public static string persistentDataPath
        {
            get { return Setting("APP_PERSISTENT_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "PersistentData"); }
        }

        public static string version
        {
            get { return Setting("APP_VERSION") ?? "1.0"; }
        }

        /// <summary>
        /// Always true here; in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// runInBackground and targetFrameRate are only stored, unlike Unity, which applies them to
        /// the player loop; here frames run only when the host calls EngineHost.Frame.
        /// </summary>
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; }

        private static string Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Sets EngineHost.QuitRequested, which ends the host's loop.
        /// </summary>
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Unity hands the URL to the system to open; here it is only printed and recorded in
            // EngineHost.OpenedUrls.
            Console.WriteLine("open url: " + url);
            EngineHost.OpenedUrls.Add(url);
        }
    }

    /// <summary>
    /// Printed to standard output; errors start with "Error: ".
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message ?? "Null");
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + (message ?? "Null"));
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Error: " + exception);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Only stored, unlike Unity, which applies it to the device's screen dimming.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Only stored; nothing renders here, so unlike Unity no frame waits for a display refresh.
        /// </summary>
        public static int vSyncCount { get; set; }
    }
}
