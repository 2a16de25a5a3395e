using UnityEngine;

/// <summary>
/// One quad of LayerMeshv3's sphere, with its own mesh and the spot that Reconstruct puts it back at.
/// </summary>
public class Segment : MonoBehaviour
{
    public Vector3 basepos;
    public bool useGravity;
    public void Build(Vector3[] vertices, int[] triangles, Vector3 position)
    {
        Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        transform.position = position;
        basepos = position;
    }
    // Gravity comes on only where both the caller and this segment's useGravity allow it.
    public void Gravity(bool on)
    {
        GetComponent<Rigidbody>().useGravity = on && useGravity;
    }
}
