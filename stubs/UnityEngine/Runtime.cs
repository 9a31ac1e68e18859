// Stand-in for the rest of the Unity runtime that the game's scripts touch: time, input, application,
// logging, JSON, web requests, sprites, animator, audio (records what plays, no sound) and attributes.
// Written from what the scripts call; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float timeScale = 1f;
        public static float unscaledTime;
        public static int frameCount;
    }

    public enum KeyCode
    {
        None, Space, Escape, UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static readonly List<string> openedUrls = new List<string>();
        internal static bool quitting;

        // A folder in the user's home, or the one that BRICKGAME_DATA names.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("BRICKGAME_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".brickgame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Records the address and shows it, but does not open it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            PlayerLoop.Show("open: " + url);
        }

        /// <summary>
        /// Only sets the internal quitting flag, while Unity closes the running player here.
        /// </summary>
        public static void Quit() { quitting = true; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Resources
    {
        /// <summary>
        /// Empty in this stub: it unloads nothing and returns nothing, while Unity starts unloading
        /// assets that nothing references and returns that operation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class Debug
    {
        public static readonly List<string> logs = new List<string>();

        public static void Log(object message)
        {
            logs.Add(message?.ToString());
            PlayerLoop.Show(message?.ToString());
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            try
            {
                // This fills public fields and public properties only, while Unity's JsonUtility
                // also fills private fields marked SerializeField and skips properties.
                return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
            }
            catch (Exception e) when (e is JsonException || e is ArgumentNullException)
            {
                throw new ArgumentException(e.Message);
            }
        }
    }

    // A real GET through HttpClient; a coroutine that yields it waits until it is done.
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private volatile bool done;

        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return done; } }

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    text = await response.Content.ReadAsStringAsync();
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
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

    public class Sprite : Object { }

    public class AudioClip : Object { }

    // A lit cell where its object stands (see PlayerLoop's drawing).
    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();
        public AudioClip clip;
        [NonSerialized] public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            played.Add(clip ? clip.name : name);
        }

        public void Stop() { isPlaying = false; }
    }
}

namespace UnityEngine.SceneManagement
{
    // Named by AudioManager's using directive; the game loads one scene only.
    public static class SceneManager { }
}

namespace UnityEngine.EventSystems
{
    // Named by ShootingPlayersManager's using directive; PlayerLoop routes keys to buttons.
    public static class EventSystem { }
}
