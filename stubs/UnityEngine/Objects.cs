// Stand-in for the Unity engine, which can't run here: its objects and components, with only the
// members that the scripts, the example and the tests call. There is no hierarchy: the local
// position is the position.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => (a is null || a.destroyed) && (b is null || b.destroyed) || ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Without a hierarchy, the copy is placed at the parent's position plus the original's.
        public static GameObject Instantiate(GameObject original, Transform parent = null) =>
            Instantiate(original, original.transform.position + (parent == null ? Vector3.zero : parent.position), original.transform.rotation);
        // The copy joins the scene with a copy of each component, and starts on the next frame.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { layer = original.layer };
            copy.components = original.components.Select(c => c.Copy(copy)).ToList();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }
        // Gone at the end of the frame, or t seconds later.
        public static void Destroy(Object obj, float t = 0) => Engine.destroys.Add((obj, Time.time + t));
    }

    public class GameObject : Object
    {
        public int layer;
        internal List<Component> components = new List<Component>();
        // Joins the scene, unless it is a prefab that the host keeps out of it.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            AddComponent<Transform>();
            if (!prefab) Engine.objects.Add(this);
        }
        public Transform transform => (Transform)components[0];
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component Copy(GameObject to)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = to;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localPosition { get => position; set => position = value; }
        public void Rotate(Vector3 eulers) => rotation = rotation * Quaternion.Euler(eulers);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { owner = this, steps = routine });
        public static void print(object message) => Console.WriteLine(message);
    }

    public class Camera : Component
    {
        public static Camera main => Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Collider : Component { }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool useGravity = true;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    // Each object has its own material and mesh: a copied object copies them.
    public class MeshRenderer : Component
    {
        public Material material = new Material();
        internal override Component Copy(GameObject to)
        {
            MeshRenderer copy = (MeshRenderer)base.Copy(to);
            copy.material = new Material { color = material.color };
            return copy;
        }
    }

    public class MeshFilter : Component
    {
        Mesh own;
        // A new empty mesh where none is set.
        public Mesh mesh { get => own ??= new Mesh(); set => own = value; }
        internal override Component Copy(GameObject to)
        {
            MeshFilter copy = (MeshFilter)base.Copy(to);
            copy.own = own == null ? null : new Mesh { vertices = own.vertices, triangles = own.triangles };
            return copy;
        }
    }

    public class Mesh
    {
        Vector3[] points = new Vector3[0];
        int[] indices = new int[0];
        // Both are copied on the way in and out, as in the engine.
        public Vector3[] vertices { get => (Vector3[])points.Clone(); set => points = (Vector3[])value.Clone(); }
        public int[] triangles { get => (int[])indices.Clone(); set => indices = (int[])value.Clone(); }
        public void Clear()
        {
            points = new Vector3[0];
            indices = new int[0];
        }
        // No renderer reads normals here, so there are none to work out.
        public void RecalculateNormals() { }
    }
}
