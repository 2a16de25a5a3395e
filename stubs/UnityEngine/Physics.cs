// Stand-in for the Unity engine, which can't run here: the physics queries, over the box that bounds
// each scene object with a Collider (its mesh's vertices placed by position and localScale, or a
// unit cube scaled where there is no mesh).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Rays, hits, layer names and two queries over axis-aligned boxes built from each collider's
    /// object.
    /// </summary>
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    /// <summary>
    /// Only collider is set; Unity's hit also has point, normal and distance.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        // A name not yet known becomes a new layer.
        public static int NameToLayer(string name)
        {
            // Unity returns -1 for a name it doesn't know.
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, name) => mask | 1 << NameToLayer(name));
    }

    public static class Physics
    {
        static readonly Vector3[] cube = { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f) };

        static float[] Axes(Vector3 v) => new[] { v.x, v.y, v.z };

        /// <summary>
        /// The boxes ignore rotation, unlike Unity's colliders, which turn with their object.
        /// </summary>
        static IEnumerable<(Collider collider, float[] low, float[] high)> Boxes(int layerMask)
        {
            foreach (GameObject o in Engine.objects.Where(o => (layerMask >> o.layer & 1) == 1))
            {
                Collider collider = o.GetComponent<Collider>();
                if (collider == null) continue;
                Vector3[] points = o.GetComponent<MeshFilter>()?.mesh.vertices;
                if (points == null || points.Length == 0) points = cube;
                float[] at = Axes(o.transform.position), scale = Axes(o.transform.localScale);
                float[] low = { float.MaxValue, float.MaxValue, float.MaxValue }, high = { float.MinValue, float.MinValue, float.MinValue };
                foreach (Vector3 point in points)
                {
                    float[] p = Axes(point);
                    for (int i = 0; i < 3; i++)
                    {
                        low[i] = Math.Min(low[i], at[i] + p[i] * scale[i]);
                        high[i] = Math.Max(high[i], at[i] + p[i] * scale[i]);
                    }
                }
                yield return (collider, low, high);
            }
        }

        // Only casts of length 0 are called here: each box that comes within radius of origin.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            float[] o = Axes(origin);
            return Boxes(layerMask)
                .Where(b => Math.Sqrt(Enumerable.Range(0, 3).Sum(i => Math.Pow(Math.Max(0, Math.Max(b.low[i] - o[i], o[i] - b.high[i])), 2))) <= radius)
                .Select(b => new RaycastHit { collider = b.collider }).ToArray();
        }

        // The nearest box that the ray meets.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            float[] o = Axes(ray.origin), d = Axes(ray.direction);
            float nearest = float.MaxValue;
            hit = default;
            foreach ((Collider collider, float[] low, float[] high) in Boxes(~0))
            {
                // near starts at 0, so a ray starting inside a box hits it, where Unity's Raycast
                // skips such colliders.
                float near = 0, far = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    if (d[i] == 0)
                    {
                        if (o[i] < low[i] || o[i] > high[i]) far = -1;
                        continue;
                    }
                    float t1 = (low[i] - o[i]) / d[i], t2 = (high[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < nearest)
                {
                    nearest = near;
                    hit.collider = collider;
                }
            }
            return hit.collider != null;
        }
    }
}
