/*
 * Rebuilds a sphere every frame as separate tiles whose vertices are never shared. GenerateMesh
 * asks BuildLayer for each of pieces bands and appends that band's own triangles and vertices.
 * RecalculateVertices then moves each six-index quad along its direction by range, which opens
 * gaps between tiles, and normals are recomputed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LayerMeshv2 : MonoBehaviour
{
    private Mesh mesh;
    private float alfa;
    public int pieces;
    public float r;
    private float cosa;
    private float sina;
    public float range;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        alfa = Mathf.PI / pieces;
        cosa = Mathf.Cos(alfa);
        sina = Mathf.Sin(alfa);
        gameObject.GetComponent<MeshFilter>().mesh = GenerateMesh();
    }
    public Mesh GenerateMesh()
    {
        // The one mesh is kept and refilled each frame, so none is left behind.
        if (mesh == null) mesh = new Mesh();
        mesh.Clear();
        List<Vector3> vecs = new List<Vector3>();
        List<int> tris = new List<int>();
        for (int i = 0; i < pieces; i++)
        {
            Tuple<List<int>, List<Vector3>> buf = BuildLayer(vecs.Count, i);            
            tris.AddRange(buf.Item1);
            vecs.AddRange(buf.Item2);
        }
        mesh.vertices = vecs.ToArray();
        mesh.triangles = tris.ToArray();
        mesh.vertices = RecalculateVertices(mesh.vertices, mesh.triangles);
        mesh.RecalculateNormals();
        return mesh;
    }
    private Vector3[] RecalculateVertices(Vector3[] vertices, int[] triangles)
    {
        // Triangles come in pairs that form one quad, so index i + 5 is the quad's fourth corner,
        // and moving all six by one vector keeps the tile flat. For example, pieces 4 gives 16
        // triangles, 8 quads and 48 vertices per band.
        for (int i = 0; i < triangles.Length; i += 6)
        {
            Vector3 normal = (vertices[triangles[i]] + vertices[triangles[i + 1]] + vertices[triangles[i + 2]] + vertices[triangles[i + 5]]).normalized;
            vertices[triangles[i]] += normal * range;
            vertices[triangles[i + 1]] += normal * range;
            vertices[triangles[i + 2]] += normal * range;
            vertices[triangles[i + 3]] += normal * range;
            vertices[triangles[i + 4]] += normal * range;
            vertices[triangles[i + 5]] += normal * range;
        }
        return vertices;
    }
    public Tuple<List<int>, List<Vector3>> BuildLayer(int start1, int layer) //верхний и нижний полигоны слоя
    {
        // Both rings take 2·pieces + 1 steps; with equal denominators the test below reduces to x1
        // > x2, so steps alternate, starting with the upper ring.
        int maxiterations = pieces * 2 + 1;
        List<int> tris = new List<int>();
        List<Vector3> vecs = new List<Vector3>();
        int x1 = 0, x2 = 0;
        int maxcount = 0;
        int count = 0;
        // A ring's height is r·cos of the band angle and its radius is r·sin of that angle; both
        // rings start at y = 0.
        float prev1z = Mathf.Cos(layer * alfa);
        float prev1x = r * Mathf.Sqrt(1 - prev1z * prev1z);
        float prev1y = 0;
        prev1z *= r;
        float prev2z = Mathf.Cos((layer + 1) * alfa);
        float prev2x = r * Mathf.Sqrt(1 - prev2z * prev2z);
        float prev2y = 0;
        prev2z *= r;
        while (maxcount < 10000)
        {
            maxcount++;
            if ((x1 + 1f) / maxiterations > (x2 + 1f) / maxiterations)
            {
                // Lower-ring step: the triangle is upper point k + 1, lower point k and lower
                // point k + 1, which completes the quad begun by the previous triangle.
                x2++;
                tris.Add(start1 + count);
                tris.Add(start1 + count + 1);
                tris.Add(start1 + count + 2);
                // Every triangle gets three new vertices at start1 + count, count + 1 and count +
                // 2.
                vecs.Add(new Vector3(prev1x, prev1y, prev1z));
                vecs.Add(new Vector3(prev2x, prev2y, prev2z));
                float tmp = prev2x;
                prev2x = prev2x * cosa - prev2y * sina;
                prev2y = prev2y * cosa + tmp * sina;
                vecs.Add(new Vector3(prev2x, prev2y, prev2z));
            }
            else if (x2 + 1 == maxiterations && x1 + 1 == maxiterations) break;
            else
            {
                // Upper-ring step: the triangle is upper point k, lower point k and upper point k
                // + 1.
                x1++;
                tris.Add(start1 + count);
                tris.Add(start1 + count + 1);
                tris.Add(start1 + count + 2);
                vecs.Add(new Vector3(prev1x, prev1y, prev1z));
                float tmp = prev1x;
                prev1x = prev1x * cosa - prev1y * sina;
                prev1y = prev1y * cosa + tmp * sina;
                vecs.Add(new Vector3(prev2x, prev2y, prev2z));
                vecs.Add(new Vector3(prev1x, prev1y, prev1z));
            }
            count += 3;
        }
        if (maxcount == 10000)
            print("shit... x1 = " + x1 + " x2 = " + x2);
        return Tuple.Create(tris, vecs);
    }
}
