/*
 * Stand-in for the rest of the Unity engine (UnityEngine) that the game's scripts call: vectors,
 * time, input, screen, files, preferences, resources, sound, the Android bridge and the UI
 * components. Art and sounds are not shipped: a Sprite or AudioClip is a blank placeholder named
 * after its path. The Android activity isn't here: its calls answer default values, so the ads
 * are never paid off and there is no old save to import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator /(Vector2 a, float d)
        {
            return new Vector2(a.x / d, a.y / d);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public bool Equals(Vector3 other)
        {
            return x == other.x && y == other.y && z == other.z;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3 v && Equals(v);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Host.keyDown == key;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes and the density are fixed in this stub, whereas Unity reports the size of
        /// the actual screen or window and the device's real density.
        /// </summary>
        public const int width = 1920;
        public const int height = 1080;
        public const float dpi = 160;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The upper bound is excluded.
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Application
    {
        static string root;

        // The host chooses it.
        public static string persistentDataPath { get; internal set; }

        // src/StreamingAssets of the checkout that this program was built from.
        public static string streamingAssetsPath
        {
            get { return Path.Combine(Root, "src", "StreamingAssets"); }
        }

        internal static string Root
        {
            get
            {
                if (root == null)
                {
                    DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
                    while (!Directory.Exists(Path.Combine(dir.FullName, "src", "Resources")))
                    {
                        dir = dir.Parent;
                    }
                    root = dir.FullName;
                }
                return root;
            }
        }

        public static void Quit()
        {
            Host.QuitRequested = true;
        }
    }

    // Kept in a file in persistentDataPath, a "key=value" line each.
    public static class PlayerPrefs
    {
        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs"); }
        }

        static Dictionary<string, string> Read()
        {
            return File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        public static int GetInt(string key)
        {
            return Read().TryGetValue(key, out string value) ? int.Parse(value) : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value.ToString();
            // This stub rewrites the whole file on every call, whereas Unity keeps changes in
            // memory until PlayerPrefs.Save is called or the application quits.
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Resources
    {
        // A GameObject comes from src/Resources/<path>.prefab, or null when there is none.
        public static T Load<T>(string path) where T : Object
        {
            // Any type other than GameObject comes back as a new blank object named after the
            // path, so a path with no asset behind it still yields a non-null result here, unlike
            // Unity, which returns null.
            if (typeof(T) != typeof(GameObject))
            {
                T placeholder = (T)Activator.CreateInstance(typeof(T));
                placeholder.name = path;
                return placeholder;
            }
            string file = Path.Combine(Application.Root, "src", "Resources", path + ".prefab");
            return File.Exists(file) ? (T)(Object)new GameObject(path, File.ReadAllLines(file)) : null;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    // Stands for the speaker: playing prints the clip's name.
    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Reads a local file at once; a coroutine that yields it resumes next frame.
    public class WWW
    {
        public WWW(string url)
        {
            text = File.Exists(url) ? File.ReadAllText(url) : "";
            error = File.Exists(url) ? null : "not found: " + url;
        }

        public string text { get; private set; }
        public string error { get; private set; }
    }

    public class HideInInspector : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored here, whereas Unity adds the required component whenever the
        /// attributed component is added.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }

    public class AndroidJavaObject
    {
        /// <summary>
        /// This stub makes a fresh T through its parameterless constructor and never reaches Java,
        /// whereas the real class reads the static field through the Java runtime.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            return (T)Activator.CreateInstance(typeof(T));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            // This stub always returns default(T), such as 0, false or null, without calling any
            // Java method.
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public bool raycastTarget = true;
    }

    public class Text : Component
    {
        public string text;
        public Color color;
    }

    public class Button : Component
    {
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            Action calls;

            public void AddListener(Action call)
            {
                calls += call;
            }

            public void Invoke()
            {
                calls?.Invoke();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
    }
}
