/*
 * Rebuilds a sphere mesh every frame from pieces latitude bands. CalculateVertices makes one ring
 * of points at a given height, and BuildLayer stitches two rings into triangles. GenerateMesh
 * walks the bands from the top pole downward, then pushes each triangle outward by range. With
 * segment set, every band gets its own copies of its two rings instead of sharing them with its
 * neighbours.
 */
using System.Collections.Generic;
using UnityEngine;

public class LayerMesh : MonoBehaviour
{
    private Mesh mesh;
    private float alfa;
    public int pieces;
    public float r;
    private float cosa;
    private float sina;
    public bool segment;
    public float range;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // alfa is both the latitude step and the angle between points on a ring; for example,
        // pieces 4 gives 45 degrees.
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

        Vector3[] prev1;
        Vector3[] prev2 = CalculateVertices(Mathf.Cos(0));
        for (int i = 0; i < pieces; i++)
        {
            if (segment) prev1 = CalculateVertices(Mathf.Cos(alfa*i));
            else prev1 = prev2;
            prev2 = CalculateVertices(Mathf.Cos(alfa * (i + 1)));
            // vecs.Count is where prev1 will be placed, and BuildLayer assumes prev2 follows
            // directly after it.
            tris.AddRange(BuildLayer(prev1, prev2, vecs.Count));
            vecs.AddRange(prev1);
            if (segment) vecs.AddRange(prev2);
        }
        // When rings are shared, only the bottom ring is still missing at this point.
        if(!segment)
        vecs.AddRange(prev2);

        mesh.vertices = vecs.ToArray();
        mesh.triangles = tris.ToArray();
        mesh.vertices = RecalculateVertices(mesh.vertices, mesh.triangles);
        mesh.RecalculateNormals();
        return mesh;
    }
    private Vector3[] RecalculateVertices(Vector3[] vertices, int[] triangles)
    {
        for (int i = 0; i < triangles.Length; i += 3)
        {
            // The summed corners point from the sphere centre through the triangle and serve as
            // its outward direction; a shared vertex is moved once for each triangle that uses it.
            Vector3 normal = (vertices[triangles[i]] + vertices[triangles[i + 1]] + vertices[triangles[i + 2]]).normalized;
            vertices[triangles[i]] += normal * range;
            vertices[triangles[i + 1]] += normal * range;
            vertices[triangles[i + 2]] += normal * range;
        }
        return vertices;
    }
    public List<int> BuildLayer(Vector3[] vecs1, Vector3[] vecs2, int start1)
    {
        int start2 = start1 + vecs1.Length;
        List<int> tris = new List<int>();
        int x1 = 0, x2 = 0;
        if (segment)
        {
            int maxcount = 0;
            while (maxcount < 10000)
            {
                maxcount++;
                // This advances whichever ring lags in terms of fraction of its length. With equal
                // lengths n the rings alternate, giving 2(n - 1) triangles, for example 16
                // triangles when n is 9.
                if ((x1 + 1f) / vecs1.Length > (x2 + 1f) / vecs2.Length)
                {
                    x2++;
                    tris.Add(start2 + x2);
                    tris.Add(start1 + x1);
                    tris.Add(start2 + x2 - 1);
                }
                else if (x2 + 1 == vecs2.Length && x1 + 1 == vecs1.Length) break;
                else
                {
                    x1++;
                    tris.Add(start2 + x2);
                    tris.Add(start1 + x1);
                    tris.Add(start1 + x1 - 1);
                }
            }
            if (maxcount == 10000)
                print("shit... x1 = " + x1 + " x2 = " + x2);
            return tris;
        }
            
        while (true)
        {
            if ((x1 + 1f) / vecs1.Length > (x2 + 1f) / vecs2.Length)
            {
                x2++;
                tris.Add(start2 + x2);
                tris.Add(start1 + x1);
                tris.Add(start2 + x2 - 1);
            }
            else if (x2 + 1 == vecs2.Length && x1 + 1 == vecs1.Length) break;
            else
            {
                x1++;
                tris.Add(start2 + x2);
                tris.Add(start1 + x1);
                tris.Add(start1 + x1 - 1);
            }
        }
           
        return tris;
    }
    public Vector3[] CalculateVertices(float z)
    {
        List<Vector3> vecs = new List<Vector3>();
        // z is the cosine of the latitude angle, so the ring radius is r·sin of that angle and the
        // ring height is r·z.
        float x = r * Mathf.Sqrt(1 - z * z);
        float y = 0;
        // The loop runs 2π/alfa, which is 2·pieces, times and rotates (x, y) by alfa at each step.
        // The closing point repeats the first so the ring closes, and with segment set every point
        // is added twice.
        for (int i = 0; i < 2 * Mathf.PI / alfa; i++)
        {
            if (segment)
            vecs.Add(new Vector3(x, y, r * z));
            vecs.Add(new Vector3(x, y, r * z));
            float tmp = x;
            x = x * cosa - y * sina;
            y = y * cosa + tmp * sina;
        }
        if (segment)
            vecs.Add(new Vector3(r * Mathf.Sqrt(1 - z * z), 0, r * z));
        vecs.Add(new Vector3(r * Mathf.Sqrt(1 - z * z), 0, r * z));
        return vecs.ToArray();

    }
}
