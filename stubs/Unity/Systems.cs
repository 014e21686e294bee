// Stand-in for the Unity engine: Time, Input, KeyCode, Random, Debug, Resources, TextAsset, the plain 2D physics
// components and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        // Set by the host each frame: deltaTime = frame step x timeScale.
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    // Key states for the current frame; the host schedules presses and releases (Host.Press / Hold / Release).
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<(int frame, KeyCode key, bool press)> scheduled = new List<(int, KeyCode, bool)>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static float GetAxisRaw(string axisName)
        {
            // Only "Horizontal" is defined in this stub, read from the arrow keys and A/D; Unity's
            // default input settings also define "Vertical" and other axes, but any other name
            // here throws as an undefined axis does in Unity.
            if (axisName != "Horizontal") throw new ArgumentException($"Input Axis {axisName} is not setup.");
            float right = GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f;
            float left = GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f;
            return right - left;
        }

        internal static void Schedule(int frame, KeyCode key, bool press) => scheduled.Add((frame, key, press));

        internal static void BeginFrame(int frame)
        {
            down.Clear();
            up.Clear();
            foreach (var (f, key, press) in scheduled)
            {
                if (f != frame) continue;
                if (press && held.Add(key)) down.Add(key);
                else if (!press && held.Remove(key)) up.Add(key);
            }
            scheduled.RemoveAll(s => s.frame <= frame);
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            scheduled.Clear();
        }
    }

    // Deterministic after InitState(seed).
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive)
            : maxExclusive < minInclusive ? rng.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;
        /// <summary>
        /// NextDouble stays below 1, so this stub never returns maxInclusive (nor 1 from value),
        /// unlike Unity, whose float Range and value can reach their upper bound.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        public static float value => (float)rng.NextDouble();
    }

    // Every log line goes to the console; warnings and errors are marked.
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Out.WriteLine("[Warning] " + Text(message));
        public static void LogError(object message) => Console.Out.WriteLine("[Error] " + Text(message));
        internal static void LogException(Exception e) => Console.Out.WriteLine("[Error] " + e);

        static string Text(object message) =>
            message == null ? "Null" : message is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : message.ToString();
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text => m_Text;
    }

    public static class Resources
    {
        // Every GameObject and component still alive, inactive ones and prefabs included.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.FindObjectsOfTypeAll<T>();

        // Text assets only: Resources/<path>.json beside the program, or null.
        public static T Load<T>(string path) where T : Object
        {
            // This stub loads only TextAsset from a .json file; Unity's Resources.Load also loads
            // other asset types and other text file extensions.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || path == null) return null;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
        }
    }

    // Plain 2D physics: velocity moves the object each frame; no gravity, no collision response.
    public sealed class Rigidbody2D : Component
    {
        [SerializeField] Vector2 m_Velocity;
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
    }

    // Overlaps with at least one trigger collider send OnTriggerEnter2D / OnTriggerExit2D to both objects.
    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Bounds WorldBounds()
        {
            var s = transform.lossyScale;
            return new Bounds(transform.position, new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), 0f));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }
}
