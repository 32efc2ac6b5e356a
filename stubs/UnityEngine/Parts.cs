// A plain stand-in for the Unity parts that show or sound: nothing is drawn or played. Gizmos and
// AudioSource write a line to standard output; Animator keeps its parameters for a reader.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 center, float radius) =>
            System.Console.WriteLine($"gizmo: {color} at {(Vector2)center} r={radius.ToString(System.Globalization.CultureInfo.InvariantCulture)}");
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => parameters[name] = value;

        public void SetBool(string name, bool value) => parameters[name] = value;

        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public bool flipX;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => System.Console.WriteLine($"sound: {clip.name}");
    }
}

// A plain stand-in for TextMeshPro's text: it holds the string that would show.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
