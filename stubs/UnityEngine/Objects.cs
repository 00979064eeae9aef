/*
 * Stand-in for the Unity engine's object model (UnityEngine): objects, components, transforms and
 * MonoBehaviours, with only the members the game's scripts call. Every transform is a RectTransform,
 * since the game is all UI. Host.cs runs them frame by frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = (object)a != null && !a.destroyed;
            bool aliveB = (object)b != null && !b.destroyed;
            return aliveA ? (object)a == b : !aliveB;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Host.Build(original.prefab, parent);
        }

        // Takes effect at the end of the frame, children included.
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be passed here, because a Component fails the cast, whereas
            // Unity's Destroy removes just that component.
            Host.destroyQueue.Add((GameObject)obj);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly string[] prefab;
        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            Add(typeof(RectTransform));
            Host.objects.Add(this);
        }

        // A prefab loaded from Resources: not in the scene, only a pattern for Instantiate.
        internal GameObject(string name, string[] prefab)
        {
            this.name = name;
            this.prefab = prefab;
        }

        public RectTransform transform
        {
            get { return (RectTransform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject Find(string name)
        {
            // Only object names are matched here, whereas Unity's GameObject.Find also accepts a
            // slash-separated hierarchy path.
            return Host.objects.Find(o => o.name == name && o.activeInHierarchy);
        }

        public void SetActive(bool value)
        {
            active = value;
            if (activeInHierarchy)
            {
                Host.Awake(this);
            }
            else
            {
                Host.StopRoutines(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)Add(typeof(T));
            Host.Awake(this);
            return c;
        }

        internal Component Add(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
            {
                Host.behaviours.Add(b);
            }
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 eulerAngles;

        public Transform parent { get; private set; }

        // The world position is the parent's plus the local one: the game's UI has no rotation that
        // moves a child.
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        /// <summary>
        /// The local position is kept, so the world position changes with the new parent, whereas
        /// Unity's SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        // A relative path such as "Info/Time/Value"; inactive children are found too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Host.Routine> routines = new List<Host.Routine>();

        public void StartCoroutine(IEnumerator routine)
        {
            Host.Routine r = new Host.Routine { body = routine };
            routines.Add(r);
            Host.Resume(this, r);
        }

        public void StopAllCoroutines()
        {
            routines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.Call { target = this, method = methodName, at = Time.time + time });
        }
    }
}
