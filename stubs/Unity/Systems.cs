// Stand-in for the Unity engine's services: time, input, screen, application, log, player prefs,
// JSON, camera, 2D physics and the sprite, canvas and audio components (which only keep values:
// nothing is drawn or played).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, Return, KeypadEnter, Escape, Space, Tab }

    /// <summary>The input state the start sets between frames.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static readonly bool[] buttonsHeld = new bool[3];
        public static readonly bool[] buttonsUp = new bool[3];
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static float scroll;

        public static bool GetMouseButton(int button) => buttonsHeld[button];
        public static bool GetMouseButtonUp(int button) => buttonsUp[button];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only the scroll wheel axis gives a value here, and any other name gives 0, where Unity
        /// reads each axis from its input settings.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? scroll : 0;

        internal static void EndFrame()
        {
            Array.Clear(buttonsUp, 0, buttonsUp.Length);
            keysDown.Clear();
            scroll = 0;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        /// <summary>
        /// A fixed list, with 1920×1080 in it twice, where Unity gives the resolutions the display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions { get; set; } =
            new[] { (1280, 720), (1600, 900), (1920, 1080), (1920, 1080), (2560, 1440) }.Select(r => new Resolution { width = r.Item1, height = r.Item2 }).ToArray();

        /// <summary>
        /// The new size applies at once here, where Unity switches only when the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer }

    public static class Application
    {
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static string streamingAssetsPath { get; set; } = "StreamingAssets";
        public static void Quit() => Engine.Quit();
    }

    /// <summary>Prints to the console, as the player log.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>A key-value store that Save writes to the file named by path.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values stay in memory until Save writes them here, and with no path nothing is read or
        /// written; Unity keeps them in a platform store and also saves on quit.
        /// </summary>
        public static string path;
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = path != null && File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                return values;
            }
        }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();

        public static void Save()
        {
            if (path != null) File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Hands on to System.Text.Json, on public fields.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Unlike Unity's JsonUtility, this also fills public properties.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    /// <summary>Orthographic, looking at the scene from in front of it.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// The first camera found, whatever its tag, where Unity takes the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = orthographicSize / (Screen.height / 2f);
            var origin = transform.position;
            // The z of p passes through as the world z, where Unity takes it as a distance in
            // front of the camera.
            return new Vector3(origin.x + (p.x - Screen.width / 2f) * unit, origin.y + (p.y - Screen.height / 2f) * unit, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = orthographicSize / (Screen.height / 2f);
            var origin = transform.position;
            return new Vector3((p.x - origin.x) / unit + Screen.width / 2f, (p.y - origin.y) / unit + Screen.height / 2f, 0);
        }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        int mask;

        /// <summary>Layers past Unity's built-in ones are given out by name as they are first asked for.</summary>
        public static int NameToLayer(string name)
        {
            // An unknown name is added as a new layer here, where Unity returns -1.
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);

        internal bool Contains(Vector2 point)
        {
            var s = transform.lossyScale;
            var center = transform.position + Vector3.Scale(s, offset);
            float halfX = Math.Abs(size.x * s.x) / 2, halfY = Math.Abs(size.y * s.y) / 2;
            return Math.Abs(point.x - center.x) <= halfX && Math.Abs(point.y - center.y) <= halfY;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    /// <summary>
    /// Raycast ignores direction and distance and tests only the origin point, so a ray that Unity
    /// would cast along its length finds only colliders under its start.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>
        /// With a zero direction: the active box collider under the point on the mask's layers,
        /// the one nearest the camera (lowest z) first.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D
        {
            collider = Object.FindObjectsOfType<BoxCollider2D>()
                .Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && c.Contains(origin))
                .OrderBy(c => c.transform.position.z).FirstOrDefault()
        };
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG header; nothing is decoded.</summary>
        internal bool Load(byte[] data)
        {
            // Only PNG data is accepted here, where Unity's LoadImage also reads JPG and fills the
            // pixels.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.Load(data);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip lastPlayed { get; private set; }
        public void PlayOneShot(AudioClip clip) => lastPlayed = clip;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class AsyncOperation
    {
        public virtual bool isDone { get; internal set; }
    }
}
