// A plain stand-in for UnityEngine's objects, components and behaviours: not the engine, only the
// members that src/ calls and what a host needs to build a scene. Messages go by method name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Here only a null reference is false. Unity's operator is also false for a destroyed
        /// object, which here stays true after Destroy.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null;

        // The object leaves at the end of the frame.
        public static void Destroy(Object obj) => Engine.destroyed.Add(obj);

        public static T FindFirstObjectByType<T>() where T : Object =>
            Engine.Components().OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public bool CompareTag(string tag) => this.tag == tag;

        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.objects.FirstOrDefault(g => g.activeSelf && g.CompareTag(tag));

        // Awake runs as the component is added.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// In this stub a message that no behaviour defines is silently skipped, whereas Unity by
        /// default logs an error when a message has no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T component = t.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default;
        }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    // A child's position follows its parent.
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;

        /// <summary>
        /// Only the parent's offset is applied here; in Unity, position also follows the parent's
        /// rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal void Call(string method, object value = null)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }

        public void Invoke(string methodName, float time) =>
            Engine.timers.Add(new Engine.Timer(this, Time.time + time, Invoked(methodName), false));

        IEnumerator Invoked(string methodName)
        {
            Call(methodName);
            yield break;
        }

        // Runs to its first yield at once, as Unity does.
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine, true);

        public void StopAllCoroutines() => Engine.timers.RemoveAll(t => t.owner == this && t.coroutine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : System.Attribute { }
}
