using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pulls a mesh apart one triangle at a time into FlyAway pieces once started is set.
/// </summary>
public class Fractured : MonoBehaviour
{

    public Mesh mesh;
    public Vector3[] vertices;
    public int[] triangles;
    private List<int> trs;
    private int ctrs;
    public GameObject triangle;

    public int first_n;
    public Vector3 value;
    public int step;
    public bool started;
    // Start is called before the first frame update
    void Start()
    {
        mesh = gameObject.GetComponent<MeshFilter>().mesh;

        if (mesh.vertices.Length != 0)
        {
            vertices = mesh.vertices;
            triangles = mesh.triangles;

            trs = new List<int>(triangles);
        }
         
    }

    // Update is called once per frame
    void Update()
    {
        // Restores the stored mesh every frame, so the offset applied to the first first_n
        // vertices never accumulates.
        MeshController();
        mesh.vertices = ModifyVertices(vertices, first_n, value);
        RemoveNextTriangle();
    }
    private void MeshController()
    {
        mesh.vertices = vertices;
        mesh.triangles = triangles;
    }
    private Vector3[] ModifyVertices(Vector3[] verts, int n, Vector3 v)
    {
        Vector3[] vertices = verts.Clone() as Vector3[];
        for(int i = 0; i < n; i++)
        {
            vertices[i] += v;
        }
        return vertices;
    }
    private void DrawLinesOnMesh(Vector3[] verts, int[] trs, int step)
    {
        for (int i = 0; i < trs.Length; i += step)
        {
            Vector3 a = verts[trs[i]] + gameObject.transform.position;
            Vector3 b = verts[trs[i + 1]] + gameObject.transform.position;
            Debug.DrawLine(a, b, Color.red);
        }
    }
    private void RemoveNextTriangle()
    {
        while(triangles.Length!=0 && started)
        {
            GameObject shit = Instantiate(triangle);
            // Each piece is recentred on its centroid so it spins about its own middle and flies
            // outward from the parent.
            Vector3[] vrtcs = new Vector3[] { vertices[triangles[0]], vertices[triangles[1]], vertices[triangles[2]] };
            shit.transform.position = ((vrtcs[0]+vrtcs[1]+vrtcs[2])/3) + gameObject.transform.position;
            Vector3 delta = shit.transform.position - gameObject.transform.position;
            vrtcs[0] -= delta;
            vrtcs[1] -= delta;
            vrtcs[2] -= delta;
            shit.GetComponent<MeshFilter>().mesh.vertices = vrtcs;
            shit.GetComponent<MeshFilter>().mesh.triangles = new int[] { 0, 1, 2};
            shit.GetComponent<FlyAway>().direction = shit.transform.position - gameObject.transform.position;
            shit.GetComponent<FlyAway>().angle = new Vector3(Random.value, Random.value, Random.value) * 1000;
            // trs keeps the full original index list; each pass drops the next three indices from
            // the front.
            ctrs += 3;
            triangles = trs.GetRange(ctrs, trs.Count - ctrs).ToArray();
        }
    }
}
