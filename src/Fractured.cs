/*
 * Shatters this object's mesh into flying triangle pieces. Start caches the vertex and index
 * arrays, and each Update restores the mesh from them. Update then shifts the first first_n
 * vertices by value on a copy. Once started is set, it spawns one triangle prefab per mesh
 * triangle and empties the index array within that same frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class Fractured : MonoBehaviour
{

    public Mesh mesh;
    public Vector3[] vertices;
    public int[] triangles;
    private List<int> originalTriangles;
    private int removed;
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

            originalTriangles = new List<int>(triangles);
        }
         
    }

    // Update is called once per frame
    void Update()
    {
        RestoreMesh();
        mesh.vertices = ModifyVertices(vertices, first_n, value);
        RemoveNextTriangle();
    }
    private void RestoreMesh()
    {
        mesh.vertices = vertices;
        mesh.triangles = triangles;
    }
    private Vector3[] ModifyVertices(Vector3[] verts, int n, Vector3 v)
    {
        // This works on a clone, so the cached vertices remain the base every frame; n must not
        // exceed the vertex count.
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
            GameObject piece = Instantiate(triangle);
            Vector3[] corners = new Vector3[] { vertices[triangles[0]], vertices[triangles[1]], vertices[triangles[2]] };
            // Each piece sits at its triangle's centroid, and subtracting that centroid from the
            // corners makes them local to the piece. This object's rotation and scale are not
            // applied.
            piece.transform.position = ((corners[0]+corners[1]+corners[2])/3) + gameObject.transform.position;
            Vector3 delta = piece.transform.position - gameObject.transform.position;
            corners[0] -= delta;
            corners[1] -= delta;
            corners[2] -= delta;
            piece.GetComponent<MeshFilter>().mesh.vertices = corners;
            piece.GetComponent<MeshFilter>().mesh.triangles = new int[] { 0, 1, 2};
            // The flight direction is the centroid's offset from the object's origin, so outer
            // triangles fly faster; spin is up to 1000 degrees per second on each axis.
            piece.GetComponent<FlyAway>().direction = piece.transform.position - gameObject.transform.position;
            piece.GetComponent<FlyAway>().angle = new Vector3(Random.value, Random.value, Random.value) * 1000;
            // originalTriangles keeps the full index list; each pass drops the next three indices
            // from the front.
            removed += 3;
            triangles = originalTriangles.GetRange(removed, originalTriangles.Count - removed).ToArray();
        }
    }
}
