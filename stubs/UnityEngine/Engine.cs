// A plain stand-in for the Unity engine's player loop, Time, Input and Debug. Engine is the host's
// side: it runs one frame at a time and sets serialized fields, as the editor would.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal record Timer(MonoBehaviour owner, float due, IEnumerator routine, bool coroutine);

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyed = new List<Object>();
        internal static readonly List<Timer> timers = new List<Timer>();

        internal static IEnumerable<Component> Components() =>
            objects.Where(g => g.activeSelf).SelectMany(g => g.components);

        static List<MonoBehaviour> Behaviours() => Components().OfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        // Start before the first Update; with timeScale 0 time, physics, Invoke and coroutines stop.
        public static void Frame()
        {
            Time.time += FrameTime * Time.timeScale;
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            if (Time.timeScale > 0)
            {
                Behaviours().ForEach(b => b.Call("FixedUpdate"));
                Physics2D.Step(FrameTime);
            }
            Behaviours().ForEach(b => b.Call("Update"));
            foreach (Timer timer in timers.Where(t => t.due <= Time.time).ToList())
            {
                if (timers.Remove(timer) && objects.Contains(timer.owner.gameObject))
                {
                    Resume(timer.owner, timer.routine, timer.coroutine);
                }
            }
            objects.RemoveAll(g => destroyed.Contains(g));
            destroyed.Clear();
            Input.buttons.Clear();
            SceneManager.Apply();
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine, bool coroutine)
        {
            if (routine.MoveNext())
            {
                float wait = routine.Current is WaitForSeconds w ? w.seconds : 0f;
                timers.Add(new Timer(owner, Time.time + wait, routine, coroutine));
            }
        }

        internal static void Clear()
        {
            objects.Clear();
            destroyed.Clear();
            timers.Clear();
            Physics2D.Clear();
        }

        // Sets a field by name, [SerializeField] private ones too, as Unity's serializer does.
        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float timeScale = 1f;
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> buttons = new HashSet<string>();

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName);

        // The host's side: an axis holds until set again; a button is down for the next frame.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void PressButton(string buttonName) => buttons.Add(buttonName);
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);

        public static void LogError(object message) => System.Console.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<(string name, System.Action build)> scenes = new List<(string, System.Action)>();
        static Scene active;
        static Scene? pending;

        // The host's side: a scene's build index is the order it is added in.
        public static void AddScene(string name, System.Action build) => scenes.Add((name, build));

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) =>
            pending = new Scene { name = sceneName, buildIndex = scenes.FindIndex(s => s.name == sceneName) };

        public static void LoadScene(int sceneBuildIndex) => LoadScene(scenes[sceneBuildIndex].name);

        // At the end of the frame: the scene becomes active, its objects are cleared and its builder runs.
        internal static void Apply()
        {
            if (pending == null)
            {
                return;
            }
            active = pending.Value;
            pending = null;
            Engine.Clear();
            if (active.buildIndex >= 0)
            {
                scenes[active.buildIndex].build();
            }
        }
    }
}
