// Stand-in for the Unity engine (not to be had here): its objects, the scene and the frame loop,
// only the members that the game's scripts call, plus Engine, which plays the engine's own part
// for the example player and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // True for a live object, as Unity's test of an object is.
        public static implicit operator bool(Object o)
        {
            return o != null && !o.destroyed;
        }

        // Copies a GameObject with its tag, scale, renderer and behaviours into the scene.
        public static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            GameObject copy = new GameObject(source.name + "(Clone)");
            copy.tag = source.tag;
            copy.transform.localPosition = source.transform.position;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                    copy.components.Add(c.CopyTo(copy));
            }
            return copy;
        }

        // Takes the object and its children out of the scene; they get no more calls.
        public static void Destroy(Object obj)
        {
            GameObject go = (GameObject)obj;
            if (go.destroyed)
                return;
            foreach (Transform child in go.transform)
                Destroy(child.gameObject);
            go.transform.parent = null;
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
            Engine.scene.Remove(go);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T)
                    return (T)c;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        // The newest live object of the scene by that name.
        public static GameObject Find(string name)
        {
            for (int i = Engine.scene.Count - 1; i >= 0; i--)
            {
                if (Engine.scene[i].name == name)
                    return Engine.scene[i];
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool started;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        internal virtual Component CopyTo(GameObject go)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = go;
            c.started = false;
            return c;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                if (parentTransform != null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null)
                    value.children.Add(this);
                position = world;
            }
        }

        // A copy of the children, so that they may be destroyed while enumerated.
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        // The placeholder's own size, before the transform's scale.
        public Vector3 size;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.localScale;
                return new Bounds { size = new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z) };
            }
        }

        internal override Component CopyTo(GameObject go)
        {
            Renderer r = (Renderer)base.CopyTo(go);
            r.material = new Material { color = material.color };
            return r;
        }
    }

    public class Material
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        // The labels that GUI.Label drew in the last frame.
        public static readonly List<string> labels = new List<string>();
        public static string sceneName;
        internal static string levelToLoad;

        // Takes a GameObject out of the scene and keeps it for Resources.Load under its name.
        public static void Prefab(GameObject go)
        {
            scene.Remove(go);
            prefabs[go.name] = go;
        }

        // Empties the scene and builds the one registered under that name.
        public static void Load(string name)
        {
            foreach (GameObject go in scene.ToArray())
                Object.Destroy(go);
            sceneName = name;
            scenes[name]();
        }

        // A tap at a screen point (pixels, origin bottom left), handled in one frame.
        public static void Tap(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.tapped = true;
            Frame();
            Input.tapped = false;
        }

        public static void Wait(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
                Frame();
        }

        public static void Frame()
        {
            Time.time += Time.deltaTime;
            List<Component> live = new List<Component>();
            foreach (GameObject go in scene)
                live.AddRange(go.components.FindAll(c => c is MonoBehaviour));
            foreach (Component b in live)
            {
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (Component b in live)
                Call(b, "Update");
            labels.Clear();
            foreach (Component b in live)
                Call(b, "OnGUI");
            if (levelToLoad != null)
            {
                string name = levelToLoad;
                levelToLoad = null;
                Load(name);
            }
        }

        // Calls a script's message; what it throws is printed and the frame goes on.
        private static void Call(Component b, string message)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || b.destroyed)
                return;
            try
            {
                m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }
    }
}
