/*
 * Builds the same tiled sphere once at Start, but turns each quad into its own child object
 * instead of one rendered mesh. BuildLayer produces bands of unshared triangles.
 * RecalculateVertices spawns a segment prefab per six-index quad, passes its world-space corners
 * and an offset along the quad's direction to Segment.Build, colours it at random and stores it in
 * segments. R calls Reconstruct to return every piece to its basepos, and E flips useGravity,
 * which reaches the pieces only at creation and in Reconstruct.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
public class LayerMeshv3 : MonoBehaviour
{
    private Mesh mesh;
    private float alfa;
    public int pieces;
    public float r;
    private float cosa;
    private float sina;
    public float range;
    public bool useGravity;
    public bool useGravityOnBorn;
    public GameObject segment;
    public List<Segment> segments;
    // Start is called before the first frame update
    void Start()
    {
        // alfa, cosa and sina must be set before GenerateMesh because BuildLayer rotates with
        // them; changing pieces after Start builds nothing new.
        alfa = Mathf.PI / pieces;
        cosa = Mathf.Cos(alfa);
        sina = Mathf.Sin(alfa);
        GenerateMesh();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Reconstruct();
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            useGravity = !useGravity;
        }
    }
    public void GenerateMesh()
    {
        mesh = new Mesh();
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
    }
    private Vector3[] RecalculateVertices(Vector3[] vertices, int[] triangles)
    {
        // This list is replaced on each call, so segments from an earlier call stay as children
        // but drop out of it.
        segments = new List<Segment>();
        for (int i = 0; i < triangles.Length; i += 6)
        {
            // Indices i, i+1, i+2 and i+5 are the quad's four distinct corners, so their
            // normalized sum points from the centre through the tile.
            Vector3 normal = (vertices[triangles[i]] + vertices[triangles[i + 1]] + vertices[triangles[i + 2]] + vertices[triangles[i + 5]]).normalized;
            Segment seg = Instantiate(segment, transform).GetComponent<Segment>();
            // Corners are moved into world space with transform.position and shifted one unit
            // inward along that direction; the offset passed is range + 1 units, and the extra
            // unit matches that inward shift.
            seg.Build(new Vector3[] {  vertices[triangles[i]] - normal + transform.position,
                                       vertices[triangles[i + 1]] - normal + transform.position,
                                       vertices[triangles[i + 2]] - normal + transform.position,
                                       vertices[triangles[i + 3]] - normal + transform.position,
                                       vertices[triangles[i + 4]] - normal + transform.position,
                                       vertices[triangles[i + 5]] - normal + transform.position},
                                       new int[] {0, 1, 2, 3, 4, 5},
                                       normal * (range+1));
            seg.GetComponent<MeshRenderer>().material.color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
            seg.useGravity = useGravity;
            segments.Add(seg);
        }
        // The vertices come back unchanged, since the work here is spawning the segments.
        return vertices;
    }
    public Tuple<List<int>, List<Vector3>> BuildLayer(int start1, int layer) //верхний и нижний полигоны слоя
    {
        // Uses the same band layout as the tiles: 2·pieces + 1 steps per ring, alternating rings
        // and three new vertices per triangle. For example, pieces 4 gives 16 triangles per band.
        int maxiterations = pieces * 2 + 1;
        List<int> tris = new List<int>();
        List<Vector3> vecs = new List<Vector3>();
        int x1 = 0, x2 = 0;
        int maxcount = 0;
        int count = 0;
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
                x2++;
                tris.Add(start1 + count);
                tris.Add(start1 + count + 1);
                tris.Add(start1 + count + 2);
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
    public void Reconstruct()
    {
        foreach(Segment seg in segments)
        {
            // Velocities are cleared and Rigidbody gravity is turned off first. Then the flag and
            // Gravity(useGravityOnBorn) are applied, and the piece is placed at basepos with no
            // rotation.
            seg.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            seg.GetComponent<Rigidbody>().velocity = Vector3.zero;
            seg.GetComponent<Rigidbody>().useGravity = false;
            seg.useGravity = useGravity;
            seg.Gravity(useGravityOnBorn);
            seg.transform.position = seg.basepos;
            seg.transform.rotation = Quaternion.identity;
        }
    }
}
