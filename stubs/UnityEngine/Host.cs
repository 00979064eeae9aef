/*
 * Stand-in for the Unity player's core (UnityEngine): the frame loop that calls Awake, Start,
 * Update and LateUpdate, steps coroutines and Invokes and ends destroyed objects; prefabs built
 * from src/Resources; taps, keys and a scene reset for the host (the console player and tests).
 * An exception from the game's code is printed to standard error and the frame goes on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 0.02f;

        internal class Routine
        {
            public IEnumerator body;
            public int frame;
            public float wakeAt;
        }

        internal class Call
        {
            public MonoBehaviour target;
            public string method;
            public float at;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Call> invokes = new List<Call>();
        internal static KeyCode? keyDown;
        static KeyCode? pendingKey;
        static int frame;
        static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        public static bool QuitRequested { get; internal set; }

        // Empties the scene and points persistentDataPath at the given folder.
        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject o in objects.ToArray())
            {
                End(o);
            }
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            keyDown = pendingKey = null;
            Time.time = 0;
            QuitRequested = false;
            Application.persistentDataPath = persistentDataPath;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !QuitRequested; i--)
            {
                Frame();
            }
        }

        // The key reads as down for the one frame that follows.
        public static void PressKey(KeyCode key)
        {
            pendingKey = key;
        }

        // A tap reaches Button.onClick and IPointerClickHandler only on an active object whose
        // CanvasGroups, its own and its parents', are interactable and block raycasts.
        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !(group.interactable && group.blocksRaycasts))
                {
                    return false;
                }
            }
            // Only the tapped object itself is checked for a Button or click handler, and
            // Image.raycastTarget is ignored, whereas Unity's event system needs a raycast to hit
            // a graphic and then passes the click up to the nearest parent that handles it.
            UI.Button button = target.GetComponent<UI.Button>();
            EventSystems.IPointerClickHandler[] handlers = target.components.OfType<EventSystems.IPointerClickHandler>().ToArray();
            if (button == null && handlers.Length == 0)
            {
                return false;
            }
            Guard(() =>
            {
                button?.onClick.Invoke();
                foreach (EventSystems.IPointerClickHandler h in handlers)
                {
                    h.OnPointerClick(new EventSystems.PointerEventData());
                }
            });
            return true;
        }

        static void Frame()
        {
            frame++;
            // Every frame lasts exactly FrameTime here, whereas Unity sets deltaTime to the
            // measured length of the previous frame.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            keyDown = pendingKey;
            pendingKey = null;

            MonoBehaviour[] now = behaviours.ToArray();
            foreach (MonoBehaviour b in now.Where(Live))
            {
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in now.Where(Live))
            {
                Send(b, "Update");
            }
            foreach (MonoBehaviour b in now.Where(Live))
            {
                foreach (Routine r in b.routines.ToArray())
                {
                    if (r.frame < frame && Time.time >= r.wakeAt - 0.0001f && b.routines.Contains(r))
                    {
                        Resume(b, r);
                    }
                }
            }
            foreach (Call c in invokes.Where(c => c.at <= Time.time + 0.0001f).ToArray())
            {
                invokes.Remove(c);
                if (c.target != null)
                {
                    Send(c.target, c.method);
                }
            }
            foreach (MonoBehaviour b in now.Where(Live))
            {
                Send(b, "LateUpdate");
            }
            keyDown = null;

            foreach (GameObject o in destroyQueue.ToArray())
            {
                o.transform.SetParent(null);
                End(o);
            }
            destroyQueue.Clear();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static bool Live(MonoBehaviour b)
        {
            return !b.destroyed && b.gameObject.activeInHierarchy;
        }

        static void End(GameObject o)
        {
            foreach (Transform child in o.transform)
            {
                End(child.gameObject);
            }
            // Components are only flagged as destroyed, and no OnDestroy or OnDisable message is
            // sent, unlike Unity.
            o.destroyed = true;
            foreach (Component c in o.components)
            {
                c.destroyed = true;
            }
            StopRoutines(o);
        }

        internal static void Resume(MonoBehaviour b, Routine r)
        {
            Guard(() =>
            {
                if (!r.body.MoveNext())
                {
                    b.routines.Remove(r);
                    return;
                }
                r.frame = frame;
                r.wakeAt = r.body.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            }, () => b.routines.Remove(r));
        }

        // Coroutines stop when their object is deactivated or destroyed.
        internal static void StopRoutines(GameObject o)
        {
            foreach (Transform child in o.transform)
            {
                StopRoutines(child.gameObject);
            }
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>())
            {
                b.routines.Clear();
            }
        }

        // Awake, once, for each behaviour of an active object and its active children, in order.
        internal static void Awake(GameObject o)
        {
            if (!o.activeInHierarchy)
            {
                return;
            }
            // Only Awake is sent here, whereas Unity also sends OnEnable to each enabled behaviour
            // right after its Awake.
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
            }
            foreach (Transform child in o.transform)
            {
                Awake(child.gameObject);
            }
        }

        // A prefab file holds a line per object, parents first: its path from the root, then its
        // components in order; a '-' before the path marks an object that starts inactive.
        internal static GameObject Build(string[] prefab, Transform parent)
        {
            Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
            GameObject root = null;
            foreach (string line in prefab.Where(l => l.Trim() != ""))
            {
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                string path = parts[0].TrimStart('-');
                int cut = path.LastIndexOf('/');
                GameObject o = new GameObject(path.Substring(cut + 1));
                o.active = !parts[0].StartsWith("-");
                o.transform.SetParent(cut < 0 ? parent : made[path.Substring(0, cut)].transform);
                foreach (string component in parts.Skip(1))
                {
                    o.Add(ComponentType(component));
                }
                made[path] = o;
                root = root ?? o;
            }
            Awake(root);
            return root;
        }

        static Type ComponentType(string name)
        {
            if (!componentTypes.TryGetValue(name, out Type type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
                    .First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
                componentTypes[name] = type;
            }
            return type;
        }

        // Calls a message method by name, private ones included.
        static void Send(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m != null)
            {
                Guard(() => m.Invoke(b, null));
            }
        }

        static void Guard(Action action, Action onError = null)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString());
                onError?.Invoke();
            }
        }
    }
}
