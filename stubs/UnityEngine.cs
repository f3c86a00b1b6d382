// Plain stand-in for the Unity engine, not Unity itself: only the members that the game's scripts
// call, written from those calls so that the scripts build and run without the editor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies a GameObject with its components and children into the scene and wakes its
        /// MonoBehaviours.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            int before = Engine.scene.Count;

            // Only a GameObject can be copied: any other Object throws InvalidCastException here,
            // whereas Unity's Instantiate also copies a lone component along with its object.
            GameObject copy = ((GameObject)original).Copy(null);

            Engine.Awake(Engine.scene.Skip(before).ToList());

            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class
        {
            return GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public bool CompareTag(string tag) => gameObject.tag == tag;

        internal virtual Component Copy() => (Component)MemberwiseClone();

        /// <summary>The engine's own work on this component after the frame's updates.</summary>
        internal virtual void Tick(float deltaTime)
        {
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Calls a message method such as Update if the script has one.</summary>
        internal void Send(string message, params object[] args)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;

            Add(new Transform());

            Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.scene.Find(o => o.name == name);

        public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.Find(o => o.tag == tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.FindAll(o => o.tag == tag).ToArray();

        internal Component Add(Component component)
        {
            component.gameObject = this;

            components.Add(component);

            return component;
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag, layer = layer };

            copy.transform.parent = parent;

            copy.transform.localPosition = transform.localPosition;

            copy.transform.localEulerAngles = transform.localEulerAngles;

            foreach (Component component in components.Skip(1))
                copy.Add(component.Copy());

            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform);

            return copy;
        }
    }

    /// <summary>World position is the parent's plus the local one; parents' rotation is ignored.</summary>
    public class Transform : Component
    {
        private Transform parentTransform;

        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition, localEulerAngles;

        public Transform parent
        {
            get => parentTransform;

            set
            {
                parentTransform?.children.Remove(this);

                parentTransform = value;

                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;

            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }

        /// <summary>
        /// Built from the yaw alone, so pitch and roll leave it level, unlike Unity's forward,
        /// which follows the whole rotation.
        /// </summary>
        public Vector3 forward => new Vector3((float)Math.Sin(eulerAngles.y * Math.PI / 180), 0, (float)Math.Cos(eulerAngles.y * Math.PI / 180));

        public Transform FindChild(string name) => children.Find(c => c.name == name);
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

        public static Vector3 up => new Vector3(0, 1, 0);

        public float magnitude => (float)Math.Sqrt(Dot(this, this));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -1 * b;

        public static Vector3 operator *(float d, Vector3 a) => new Vector3(d * a.x, d * a.y, d * a.z);

        public static Vector3 operator /(Vector3 a, float d) => 1 / d * a;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static float Angle(Vector3 from, Vector3 to)
        {
            // A zero vector gives NaN here, whereas Unity returns 0 when either vector is near
            // zero.
            return (float)(Math.Acos(Math.Clamp(Dot(from, to) / (from.magnitude * to.magnitude), -1, 1)) * 180 / Math.PI);
        }

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class HideInInspector : Attribute
    {
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static float DeltaAngle(float current, float target) => ((target - current) % 360 + 540) % 360 - 180;
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        public static int Range(int min, int max) => generator.Next(min, max);

        /// <summary>
        /// Apart from rounding, max itself is never returned, unlike Unity's float Range, which
        /// includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        /// <summary>
        /// Advances only by the lengths passed to Engine.Frame, not by the wall clock as in Unity,
        /// so a test can pass 40 s in one call.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    /// <summary>Prefabs the scene registers under a path: assets, not scene objects.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void Add(string path, GameObject prefab)
        {
            assets[path] = prefab;

            Engine.Remove(prefab);
        }

        public static Object Load(string path) => assets.GetValueOrDefault(path);

        public static Object[] LoadAll(string path) => assets.Where(a => a.Key.StartsWith(path + "/")).Select(a => a.Value).ToArray();
    }
}
