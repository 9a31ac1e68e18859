// Stand-in for the Unity player and renderer: the scene's objects, the frame loop (input, Start, Update,
// coroutines, end of frame, destroys), keyed buttons, and a text drawing of the 10 x 20 grid in a terminal.
// Written for this game; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        private static readonly List<(KeyCode key, bool hold)> typed = new List<(KeyCode, bool)>();
        private static readonly HashSet<KeyCode> releases = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, Button> pressed = new Dictionary<KeyCode, Button>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static readonly List<string> messages = new List<string>();
        private static bool loaded;
        public static bool running = true;

        // Marks an object as a prefab: never in the scene, never updated, only copied by Instantiate.
        public static GameObject Prefab(GameObject gameObject)
        {
            gameObject.prefab = true;
            return gameObject;
        }

        // Loads the scene: every object built so far wakes, as when Unity opens a scene.
        public static void Load()
        {
            loaded = true;
            foreach (GameObject root in objects.Where(o => !o.transform.parent).ToList()) Wake(root);
        }

        // Drops every object and all state, for a fresh scene in the same process (tests).
        public static void Reset()
        {
            objects.ForEach(o => { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); });
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            typed.Clear();
            releases.Clear();
            pressed.Clear();
            messages.Clear();
            Input.down.Clear();
            Input.held.Clear();
            Input.up.Clear();
            Time.time = Time.unscaledTime = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Application.quitting = false;
            loaded = false;
            running = true;
        }

        public static void Show(string message) { messages.Add(message); }

        internal static void Wake(GameObject root)
        {
            if (!loaded) return;
            foreach (GameObject g in root.SelfAndDescendants().ToList())
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!g.activeInHierarchy || b.destroyed) continue;
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
                    if (b.enabled) Send(b, "OnEnable");
                }
            }
        }

        internal static void Send(MonoBehaviour target, string message, params object[] args)
        {
            var key = (target.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = target.GetType(); t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                }
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args.Take(1).ToArray());
                if (result is IEnumerator routine) StartCoroutine(target, routine, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken)) Send(b, message, args);
        }

        /// <summary>
        /// Writes only the exception's type and message; Unity logs an uncaught exception as an
        /// error with its stack trace.
        /// </summary>
        private static void LogException(Exception e) { Debug.Log(e.GetType().Name + ": " + e.Message); }

        internal static IEnumerable<Component> FindAll(Type type)
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).Where(type.IsInstanceOfType).ToList();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add((obj, Time.time + delay)); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine { owner = owner, root = routine, methodName = methodName };
            coroutine.stack.Push(routine);
            Step(coroutine);
            if (!coroutine.done) coroutines.Add(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which)) c.done = true;
        }

        internal static void StopCoroutinesUnder(GameObject root)
        {
            StopCoroutines(c => c.owner.gameObject.SelfAndAncestors().Contains(root));
        }

        private static IEnumerable<GameObject> SelfAndAncestors(this GameObject g)
        {
            for (Transform t = g.transform; t; t = t.parent) yield return t.gameObject;
        }

        private static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator routine = c.stack.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                if (routine.Current is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitingFor = routine.Current;
                c.yieldFrame = Time.frameCount;
                if (c.waitingFor is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
                return;
            }
            c.done = true;
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.waitingFor is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= c.yieldFrame) return false;
            switch (c.waitingFor)
            {
                case WaitForSeconds _: return Time.time >= c.resumeTime;
                case WWW www: return www.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                if (Ready(c, endOfFrame)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // A typed key: down this frame, up (and the button's click) the next.
        public static void Press(KeyCode key) { typed.Add((key, false)); }

        // A key held down until Release.
        public static void Hold(KeyCode key) { typed.Add((key, true)); }
        public static void Release(KeyCode key) { releases.Add(key); }

        private static void Invoke(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        private static List<Button> ActiveButtons()
        {
            List<Button> buttons = FindAll(typeof(Button)).Cast<Button>().Where(b => b.enabled).ToList();
            long cover = buttons.Where(b => b.blocksBehind).Select(b => b.gameObject.id).DefaultIfEmpty(-1).Max();
            return buttons.Where(b => b.gameObject.id >= cover).ToList();
        }

        private static void ReadInput()
        {
            Input.down.Clear();
            Input.up.Clear();
            foreach (KeyCode key in releases.ToList())
            {
                Input.held.Remove(key);
                Input.up.Add(key);
                if (pressed.Remove(key, out Button button))
                {
                    Invoke(button.onUp);
                    Invoke(button.onClick);
                }
            }
            releases.Clear();
            foreach (var (key, hold) in typed)
            {
                Input.down.Add(key);
                Input.held.Add(key);
                Button button = ActiveButtons().LastOrDefault(b => b.key == key);
                if (button)
                {
                    pressed[key] = button;
                    Invoke(button.onDown);
                }
                if (!hold) releases.Add(key);
            }
            typed.Clear();
        }

        // One frame of the player, with a step of dt seconds of real time.
        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledTime += dt;
            // Not capped: a long gap gives one large step, whereas Unity limits deltaTime to
            // Time.maximumDeltaTime, which is a third of a second by default.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            ReadInput();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.awoken && !b.started && b.enabled))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
            {
                if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "Update");
            }
            RunCoroutines(false);
            RunCoroutines(true);
            foreach (var (obj, due) in destroys.Where(d => d.due <= Time.time).ToList())
            {
                destroys.Remove((obj, due));
                Object.DestroyImmediate(obj);
            }
            if (Application.quitting && running)
            {
                SendToAll("OnApplicationQuit");
                running = false;
            }
        }

        private static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.RightArrow: return "Right";
                case KeyCode.LeftArrow: return "Left";
                case KeyCode.UpArrow: return "Up";
                case KeyCode.DownArrow: return "Down";
                case KeyCode.Space: return "Space";
                default: return key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9 ? ((int)(key - KeyCode.Alpha0)).ToString() : key.ToString().ToLower();
            }
        }

        // The screen: the grid with the next-piece area, then texts, the casing, buttons and messages.
        public static string Draw()
        {
            var lit = new HashSet<(int, int)>();
            foreach (GameObject o in objects.Where(o => o.activeInHierarchy))
            {
                SpriteRenderer sprite = o.GetComponent<SpriteRenderer>();
                if (sprite && sprite.enabled)
                {
                    Vector3 p = o.transform.position;
                    lit.Add((Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y)));
                }
            }
            var screen = new StringBuilder();
            for (int y = 19; y >= 0; y--)
            {
                screen.Append('|');
                for (int x = 0; x < 18; x++)
                {
                    screen.Append(lit.Contains((x, y)) ? "[]" : x < 10 ? " ." : "  ");
                    if (x == 9) screen.Append('|');
                }
                screen.Append('\n');
            }
            var items = new List<string>();
            foreach (GameObject o in objects.Where(o => o.activeInHierarchy))
            {
                Text text = o.GetComponent<Text>();
                Image image = o.GetComponent<Image>();
                if (text && text.enabled && text.color.a > 0.5f && text.text != "" && !o.GetComponent<Button>()) items.Add(o.name + ": " + text.text.Replace("\n", " "));
                if (image && image.sprite && image.color.a > 0.5f && !o.GetComponent<Button>()) items.Add(o.name + ": " + image.sprite.name);
            }
            items.AddRange(ActiveButtons().Where(b => b.key != KeyCode.None).Select(b => "[" + KeyName(b.key) + "] " + b.GetComponent<Text>()?.text.Replace("\n", " ")));
            int width = 0;
            foreach (string item in items)
            {
                if (width > 0 && width + item.Length > 76)
                {
                    screen.Append('\n');
                    width = 0;
                }
                screen.Append(item).Append("   ");
                width += item.Length + 3;
            }
            screen.Append('\n');
            foreach (string message in messages.Skip(Math.Max(0, messages.Count - 3))) screen.Append(message).Append('\n');
            return screen.ToString();
        }

        private static KeyCode Map(ConsoleKeyInfo info)
        {
            switch (info.Key)
            {
                case ConsoleKey.RightArrow: return KeyCode.RightArrow;
                case ConsoleKey.LeftArrow: return KeyCode.LeftArrow;
                case ConsoleKey.UpArrow: return KeyCode.UpArrow;
                case ConsoleKey.DownArrow: return KeyCode.DownArrow;
                case ConsoleKey.Spacebar: return KeyCode.Space;
                case ConsoleKey.Escape: return KeyCode.Escape;
            }
            if (info.Key >= ConsoleKey.D0 && info.Key <= ConsoleKey.D9) return KeyCode.Alpha0 + (info.Key - ConsoleKey.D0);
            if (info.Key >= ConsoleKey.A && info.Key <= ConsoleKey.Z) return KeyCode.A + (info.Key - ConsoleKey.A);
            return KeyCode.None;
        }

        // The interactive player: about 60 frames a second, drawn in the terminal. `p` sends the app to
        // the background and back (OnApplicationPause); Ctrl+C quits as the phone's app switcher would.
        public static void Run()
        {
            Load();
            Console.TreatControlCAsInput = true;
            Console.CursorVisible = false;
            Console.Write("\x1b[2J");
            var clock = Stopwatch.StartNew();
            double last = 0;
            string shown = null;
            bool background = false;
            while (running)
            {
                while (Console.KeyAvailable)
                {
                    ConsoleKeyInfo info = Console.ReadKey(true);
                    if (info.Key == ConsoleKey.C && info.Modifiers.HasFlag(ConsoleModifiers.Control)) Application.Quit();
                    else if (info.Key == ConsoleKey.P) SendToAll("OnApplicationPause", background = !background);
                    else if (Map(info) != KeyCode.None) Press(Map(info));
                }
                double now = clock.Elapsed.TotalSeconds;
                Frame((float)(now - last));
                last = now;
                string screen = Draw();
                if (screen != shown)
                {
                    Console.Write("\x1b[H" + screen.Replace("\n", "\x1b[K\n") + "\x1b[J");
                    shown = screen;
                }
                Thread.Sleep(Math.Max(0, 16 - (int)((clock.Elapsed.TotalSeconds - now) * 1000)));
            }
            Console.CursorVisible = true;
        }
    }
}
