// A plain stand-in for the Unity engine, which is not rebuilt here: the values, services, audio,
// rendering and UI members that the game's scripts call. What a player would see or hear is a line
// on standard output; nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1.0f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
    }

    /// <summary>
    /// The member numbers differ from Unity's, where Tab is 9 and Alpha0 is 48. The digits stay
    /// consecutive, which Alpha0 + n in Program relies on.
    /// </summary>
    public enum KeyCode { Tab, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6 }

    public class SerializeField : Attribute
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);

        /// <summary>Both bounds are included.</summary>
        public static float Range(float min, float max) => min + (max - min) * random.Next(0x1000001) / 0x1000000;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        static string path;

        /// <summary>PERSISTENT_DATA_PATH, else a folder in the user's local application data.</summary>
        public static string persistentDataPath
        {
            get
            {
                path ??= Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lanes");
                Directory.CreateDirectory(path);
                return path;
            }
            // Unity's persistentDataPath is read-only; this setter replaces the path that
            // PlayerPrefs reads.
            set => path = value;
        }

        public static bool runInBackground { get; set; }
        public static bool isPlaying => !Engine.Stopped;

        public static void Quit() => Engine.Stopped = true;
    }

    /// <summary>Kept in memory, read from prefs.txt in persistentDataPath and written there on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, "prefs.txt");
                if (path != file)
                {
                    file = path;
                    values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => int.TryParse(Values.GetValueOrDefault(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
        public static float GetFloat(string key) => float.TryParse(Values.GetValueOrDefault(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0.0f;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Unity also writes its prefs when the application quits; here nothing reaches prefs.txt
        /// without a call to Save.
        /// </summary>
        public static void Save()
        {
            var saved = Values.Select(p => p.Key + "\t" + p.Value).ToArray();
            File.WriteAllLines(file, saved);
        }
    }

    /// <summary>A blank placeholder: a name and a length in seconds.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    /// <summary>Plays for the clip's length of game time.</summary>
    public class AudioSource : Component
    {
        float end = float.NegativeInfinity;

        public AudioClip clip;
        public bool isPlaying => Time.time < end;

        public void Play()
        {
            if (clip is null)
                return;
            end = Time.time + clip.length;
            Console.WriteLine("sound " + clip.name);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureScale = new Vector2(1, 1);

        public Material(Material source = null)
        {
            if (source is null)
                return;
            color = source.color;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class Renderer : Component
    {
        Material shared;

        public Material material
        {
            get => shared ??= new Material();
            set => shared = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        string value;

        public string text
        {
            get => value;
            set => Console.WriteLine(name + ": " + (this.value = value));
        }
    }

    public class Slider : Component
    {
        float position;

        public float value
        {
            get => position;
            // Any value is stored here. Unity's Slider clamps it to minValue through maxValue (0
            // to 1 by default) and invokes onValueChanged.
            set => Console.WriteLine(name + ": " + (position = value).ToString(CultureInfo.InvariantCulture));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true is returned. Unity returns false for a parameter that the
        /// mixer doesn't expose.
        /// </summary>
        public bool SetFloat(string exposedName, float value)
        {
            values[exposedName] = value;
            Console.WriteLine(name + " " + exposedName + ": " + value.ToString(CultureInfo.InvariantCulture));
            return true;
        }

        public bool GetFloat(string exposedName, out float value) => values.TryGetValue(exposedName, out value);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scene changes at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Engine.Load(sceneBuildIndex);
    }
}
