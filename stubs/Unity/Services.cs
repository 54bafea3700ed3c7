// Stand-in for Unity's services and built-in components (not the engine): time, input, logging,
// resources, camera, renderers, audio, 2D colliders, inspector attributes and WWW. Nothing is drawn
// and no sound is played; only the members the game's scripts call are here.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Unity smooths this value over recent frames; here it is exactly deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        None, Backspace, Return, Escape, Space, LeftArrow, RightArrow, UpArrow, DownArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static string inputString { get; internal set; } = string.Empty;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool anyKey => keysDown.Count > 0 || inputString.Length > 0;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 720 here, whatever the real display is.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity, where Quit closes the player, this stub only sets Host.QuitCalled, and the
        /// program keeps running.
        /// </summary>
        public static void Quit() => Host.QuitCalled = true;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.resources.TryGetValue(path, out Object o) ? o as T : null;
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Engine.layers.TryGetValue(layerName, out int l) ? l : -1;
    }

    public static class Physics2D
    {
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            (int, int) key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) Engine.ignored.Add(key);
            else Engine.ignored.Remove(key);
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        static Camera cached;
        /// <summary>
        /// Unity's Camera.main is the first enabled camera tagged MainCamera. This stub has no tags
        /// and takes the first Camera that FindObjectOfType finds among active objects.
        /// </summary>
        public static Camera main => cached != null && cached.gameObject.activeInHierarchy ? cached : (cached = FindObjectOfType<Camera>());
    }

    public class Material
    {
        public Vector2 mainTextureScale = Vector2.one;
        public Vector2 mainTextureOffset;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        [NonSerialized] Material ownMaterial;
        /// <summary>Each renderer has its own material.</summary>
        public Material material => ownMaterial ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    /// <summary>There is no sound device: PlayOneShot plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }

    public class Canvas : Behaviour { }

    public class Collider2D : Behaviour
    {
        internal virtual Vector2 HalfSize => Vector2.zero;
        internal virtual float Radius => -1f;

        /// <summary>Boxes sit around the transform's position and turn with its z rotation; sizes follow the scale.</summary>
        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a.Radius < 0 && b.Radius >= 0) return Overlap(b, a);
            Vector2 d = (Vector2)(b.transform.position - a.transform.position);
            if (a.Radius >= 0 && b.Radius >= 0) return d.sqrMagnitude <= (a.Radius + b.Radius) * (a.Radius + b.Radius);
            Vector2 h = b.HalfSize, bx = b.transform.right, by = b.transform.up;
            if (a.Radius >= 0)
            {
                // The circle's centre in the box's own axes.
                Vector2 outside = new Vector2(Math.Max(Math.Abs(Vector2.Dot(d, bx)) - h.x, 0), Math.Max(Math.Abs(Vector2.Dot(d, by)) - h.y, 0));
                return outside.sqrMagnitude <= a.Radius * a.Radius;
            }
            // Two boxes meet unless one of their four axes separates them.
            Vector2 ha = a.HalfSize, ax = a.transform.right, ay = a.transform.up;
            foreach (Vector2 axis in new[] { ax, ay, bx, by })
            {
                if (Math.Abs(Vector2.Dot(d, axis)) > Reach(ha, ax, ay, axis) + Reach(h, bx, by, axis)) return false;
            }
            return true;
        }

        static float Reach(Vector2 half, Vector2 x, Vector2 y, Vector2 axis) => half.x * Math.Abs(Vector2.Dot(x, axis)) + half.y * Math.Abs(Vector2.Dot(y, axis));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// Unlike Unity's BoxCollider2D, this stub has no offset, so the box is always centred on
        /// the transform's position.
        /// </summary>
        internal override Vector2 HalfSize => new Vector2(size.x * Math.Abs(transform.localScale.x), size.y * Math.Abs(transform.localScale.y)) * 0.5f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius => radius * Math.Max(Math.Abs(transform.localScale.x), Math.Abs(transform.localScale.y));
    }

    /// <summary>A real HTTP GET through HttpClient, which honours http_proxy; it completes before the constructor returns.</summary>
    public class WWW
    {
        public string text { get; } = string.Empty;
        public string error { get; }
        public bool isDone { get; }

        public WWW(string url)
        {
            try
            {
                using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                text = client.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

namespace UnityEngine.UI
{
    /// <summary>Stand-in for uGUI's Button: the host calls the screen's OnClick_ handlers itself.</summary>
    public class Button : Behaviour { }
}

namespace TMPro
{
    /// <summary>Stand-in for TextMeshPro's text components: text, colour and enabled, never drawn.</summary>
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
        public UnityEngine.Color color = UnityEngine.Color.white;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
