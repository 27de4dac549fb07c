// Plain stand-in for the engine's (Unity's) scene: game objects, components, transforms, colliders
// and the holders of the debug ray's mesh, material and line. Every game object made is kept in
// one scene until destroyed. Positions and rotations are world values; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public static T[] FindObjectsOfType<T>() => GameObject.scene.SelectMany(o => o.components.OfType<T>()).ToArray();

        // A game object leaves the scene with everything below it.
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
                foreach (var t in gameObject.GetComponentsInChildren<Transform>())
                    GameObject.scene.Remove(t.gameObject);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public string name;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // The object itself and everything below it.
        public T[] GetComponentsInChildren<T>() => transform.SelfAndBelow().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Transform root => parent == null ? this : parent.root;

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

        // A direct child by name.
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        internal IEnumerable<Transform> SelfAndBelow() => children.SelectMany(c => c.SelfAndBelow()).Prepend(this);
    }

    // Every collider is the axis-aligned box of its transform: centred on its position, localScale its size.
    public class Collider : Component
    {
        public bool isTrigger;

        internal Vector3 min => transform.position - 0.5f * transform.localScale;
        internal Vector3 max => transform.position + 0.5f * transform.localScale;

        // The nearest point of the box; the point itself when it is inside.
        public Vector3 ClosestPoint(Vector3 point) =>
            new Vector3(Math.Clamp(point.x, min.x, max.x), Math.Clamp(point.y, min.y, max.y), Math.Clamp(point.z, min.z, max.z));
    }

    public class BoxCollider : Collider { }

    public class MeshCollider : Collider
    {
        public bool convex;
    }

    public class Mesh : Object { }

    public class Shader : Object
    {
        public string name;

        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }
    }

    public static class Resources
    {
        // The engine's built-in art is not here: each request gets a blank placeholder.
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T();
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public Material material;
        public Material sharedMaterial => material;
    }

    public class MeshRenderer : Renderer { }

    public struct Color
    {
        public float r, g, b, a;

        public static Color red => new Color { r = 1, a = 1 };
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth, endWidth;
        public Color startColor, endColor;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }
}
