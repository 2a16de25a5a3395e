/*
 * Each test builds objects in the static scene of the engine stub, holds keys for some frames with
 * Run, then checks positions with Near's 0.01 tolerance and other values with xUnit asserts. Every
 * frame is 0.02 s, so 50 frames are one second of movement. Tests reach the scripts only through
 * their public fields and what the frames do to the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The scene is shared, so the tests run one at a time, each on a cleared scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this clears the scene, routines, input and
    /// frame count before every test; the layer names kept by LayerMask are not reset.
    /// </summary>
    public Tests() => Engine.Clear();

    /// <summary>
    /// Run(1) with no keys releases them all; Frame stores the held keys as previous, so the next
    /// press counts as a key down again.
    /// </summary>
    static void Run(int frames, params KeyCode[] keys)
    {
        Input.held.Clear();
        Input.held.UnionWith(keys);
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{actual} is not {expected}");

    static T Make<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    [Fact]
    public void FlierMovesAlongTheYawAndHoldsThePitch()
    {
        Camera player = Make<Camera>("Player");
        player.gameObject.AddComponent<CharacterController>();
        // One second holding W moves 5 units along forward, so the flier goes 5 units a second.
        Run(50, KeyCode.W);
        Near(new Vector3(0, 0, 5), player.transform.position);
        // Half a degree a pixel: x turns the yaw a quarter right, y would pitch down to 100.
        Input.mousePosition = new Vector3(180, -200, 0);
        Run(1);
        // Expecting 90 rather than 100 checks that the pitch stops at 90.
        Assert.InRange(player.transform.rotation.eulerAngles.x, 89.9f, 90.1f);
        Run(50, KeyCode.W);
        // Facing +x after the quarter turn, W moves along x only, so movement follows the yaw and
        // ignores the pitch.
        Near(new Vector3(5, 0, 5), player.transform.position);
        Run(10, KeyCode.A, KeyCode.Space);
        // Left of +x is +z: 0.2 s at 5 units a second gives one unit each on z and, from Space, on
        // y.
        Near(new Vector3(5, 1, 6), player.transform.position);
        Run(20, KeyCode.S, KeyCode.D, KeyCode.LeftShift);
        // 0.4 s at 5 units a second takes 2 units off each axis: S back along x, D right along z,
        // LeftShift down.
        Near(new Vector3(3, -1, 4), player.transform.position);
    }

    [Fact]
    public void AltClickDestroysTheLookedAtObjectAndRightClickSpawnsAhead()
    {
        Camera player = Make<Camera>("Player");
        player.gameObject.AddComponent<CharacterController>().secmouse = new GameObject("Marker", true);
        Collider box = Make<Collider>("Box");
        box.transform.position = new Vector3(0, 0, 5);
        Run(1, KeyCode.Mouse0);
        // A frame with no keys, so the next Mouse0 counts as a new press.
        Run(1);
        Assert.True(box != null);
        Run(1, KeyCode.LeftAlt, KeyCode.Mouse0);
        // Destroy with no delay takes effect at the end of the same frame, so the box compares
        // equal to null at once.
        Assert.True(box == null);
        Run(1, KeyCode.Mouse1);
        // Two units ahead of the player at the origin, facing forward.
        Near(new Vector3(0, 0, 2), Engine.objects.Single(o => o.name == "Marker(Clone)").transform.position);
    }

    static ControlParam Tile(string layer)
    {
        ControlParam tile = Make<ControlParam>(layer);
        tile.gameObject.layer = LayerMask.NameToLayer(layer);
        tile.gameObject.AddComponent<Collider>();
        tile.gameObject.AddComponent<MeshRenderer>();
        tile.scale = tile.color = tile.position = true;
        tile.lowerScale = new Vector3(0.2f, 0.2f, 0.2f);
        tile.lowerColor = Color.red;
        tile.lowerPosition = new Vector3(0, -0.5f, 0);
        return tile;
    }

    [Fact]
    public void AreaBlendsNearbyFloorTilesAndRestoresThemOnceOutOfRange()
    {
        AreaController area = Make<AreaController>("Area");
        area.radius = 1;
        area.Radius = 3;
        area.spd = 1;
        ControlParam floor = Tile("Floor"), other = Tile("Default");
        // 1.2 s at spd 1 lowers the Floor tile fully; the tile on Default is left alone.
        Run(60);
        Near(new Vector3(0.2f, 0.2f, 0.2f), floor.transform.localScale);
        Near(new Vector3(0, -0.5f, 0), floor.transform.localPosition);
        // Green falls from white's 1 to red's 0.
        Assert.InRange(floor.GetComponent<MeshRenderer>().material.color.g, 0, 0.01f);
        Near(new Vector3(1, 1, 1), other.transform.localScale);
        // Flown away at 5 units a second, as the flier does.
        for (int i = 0; i < 60; i++)
        {
            // 60 frames of 0.1 units move the area 6 units away, past Radius 3.
            area.transform.position += new Vector3(0.1f, 0, 0);
            Run(1);
        }
        Run(60);
        Near(new Vector3(1, 1, 1), floor.transform.localScale);
        Near(Vector3.zero, floor.transform.localPosition);
        // Green back to 1 to three decimal places.
        Assert.Equal(1, floor.GetComponent<MeshRenderer>().material.color.g, 3);
        // spd sets the pace after the target changes too: ten times faster, gone down in five steps.
        area.spd = 10;
        // The tile is now 2 units away, between radius 1 and Radius 3.
        area.transform.position = new Vector3(2, 0, 0);
        Run(1);
        area.transform.position = Vector3.zero;
        Run(6);
        Near(new Vector3(0.2f, 0.2f, 0.2f), floor.transform.localScale);
    }

    [Fact]
    public void FlyAwayPieceMovesSpinsAndIsGoneAfterTwoSeconds()
    {
        FlyAway piece = Make<FlyAway>("Piece");
        piece.direction = new Vector3(1, 0, 0);
        piece.angle = new Vector3(0, 90, 0);
        Run(50);
        // After one second the piece has gone one direction's length, so direction is per second;
        // angle is turned the same way.
        Near(new Vector3(1, 0, 0), piece.transform.position);
        Assert.InRange(piece.transform.rotation.eulerAngles.y, 89.9f, 90.1f);
        // At 1.9 s it is still there; by 2.1 s it is gone.
        Run(45);
        Assert.True(piece != null);
        Run(10);
        Assert.True(piece == null);
    }

    [Fact]
    public void FracturedSendsEachTriangleFlyingOnceAndOffsetsItsFirstVertices()
    {
        GameObject triangle = new GameObject("Triangle", true);
        triangle.AddComponent<MeshFilter>();
        triangle.AddComponent<FlyAway>();
        Fractured fractured = Make<Fractured>("Fractured");
        fractured.transform.position = new Vector3(3, 1, 5);
        // A tetrahedron: four corners and four triangles.
        Vector3[] corners = { new Vector3(1, 1, 1), new Vector3(1, -1, -1), new Vector3(-1, 1, -1), new Vector3(-1, -1, 1) };
        int[] faces = { 0, 1, 2, 0, 3, 1, 0, 2, 3, 1, 3, 2 };
        Mesh mesh = fractured.gameObject.AddComponent<MeshFilter>().mesh;
        mesh.vertices = corners;
        mesh.triangles = faces;
        fractured.first_n = 2;
        fractured.value = new Vector3(0, 0.5f, 0);
        fractured.triangle = triangle;
        Run(3);
        // After three frames vertex 1 is offset by value and vertex 2 is not, and nothing has been
        // sent flying yet.
        Near(corners[1] + fractured.value, mesh.vertices[1]);
        Near(corners[2], mesh.vertices[2]);
        Assert.DoesNotContain(Engine.objects, o => o.GetComponent<FlyAway>() != null);
        fractured.started = true;
        Run(1);
        FlyAway[] pieces = Engine.objects.Select(o => o.GetComponent<FlyAway>()).Where(p => p != null).ToArray();
        Assert.Equal(4, pieces.Length);
        for (int i = 0; i < faces.Length; i += 3)
        {
            Vector3 centre = (corners[faces[i]] + corners[faces[i + 1]] + corners[faces[i + 2]]) / 3;
            // Face 0, 1, 2 has centre (0.33, 0.33, -0.33), so its piece sits at (3.33, 1.33, 4.67)
            // and flies along the centre itself.
            Assert.Contains(pieces, p => Vector3.Distance(p.transform.position, centre + fractured.transform.position) < 1e-3f
                && Vector3.Distance(p.direction, centre) < 1e-3f);
        }
        Run(1);
        // One frame after the pieces appear, the mesh has no triangles left.
        Assert.Empty(mesh.triangles);
    }

    [Fact]
    public void WebLinesEndWithinRangeAndStopWhileRestartIsSet()
    {
        FracturedLines web = Make<FracturedLines>("Web");
        web.steps = 3;
        web.minbranch = 1;
        web.maxbranch = 3;
        web.minlen = 0.2f;
        web.maxlen = 0.6f;
        web.offset = new Vector3(0, 4, 0);
        web.range = 1;
        Run(5);
        Assert.NotEmpty(Debug.lines);
        // Every line end lies within range of offset, with 1e-4 of slack.
        Assert.All(Debug.lines, line => Assert.True(Vector3.Distance(web.offset, line.end) <= web.range + 1e-4f));
        web.restart = true;
        Run(1);
        Assert.Empty(Debug.lines);
    }

    [Fact]
    public void LayerMeshBuildsItsRingsPlainOrSegmentedAndRangePushesThemOut()
    {
        LayerMesh sphere = Make<LayerMesh>("Sphere");
        MeshFilter filter = sphere.gameObject.AddComponent<MeshFilter>();
        sphere.pieces = 4;
        sphere.r = 1;
        Run(1);
        // With pieces 4 and r 1, the plain sphere has 45 vertices and 64 triangles.
        Assert.Equal((45, 64 * 3), (filter.mesh.vertices.Length, filter.mesh.triangles.Length));
        Mesh kept = filter.mesh;
        sphere.segment = true;
        Run(1);
        Assert.Equal((144, 136 * 3), (filter.mesh.vertices.Length, filter.mesh.triangles.Length));
        // Refilled each frame, not replaced.
        Assert.Same(kept, filter.mesh);
        sphere.range = 0.1f;
        Run(1);
        // range 0.1 pushes every vertex more than 1.05 from the centre, past r = 1.
        Assert.All(filter.mesh.vertices, v => Assert.True(Vector3.Distance(v, Vector3.zero) > 1.05f));
    }

    [Fact]
    public void LayerMeshv2TrianglesShareNoVertex()
    {
        LayerMeshv2 sphere = Make<LayerMeshv2>("Sphere");
        MeshFilter filter = sphere.gameObject.AddComponent<MeshFilter>();
        sphere.pieces = 4;
        sphere.r = 1;
        sphere.range = 0.2f;
        Run(1);
        int[] triangles = filter.mesh.triangles;
        Assert.Equal(64 * 3, triangles.Length);
        // No index repeats, so every triangle has three vertices of its own.
        Assert.Equal(triangles.Length, triangles.Distinct().Count());
        Mesh kept = filter.mesh;
        Run(1);
        Assert.Same(kept, filter.mesh);
    }

    [Fact]
    public void SegmentedSphereFallsWithGravityAndRKeyPutsItBack()
    {
        GameObject prefab = new GameObject("Segment", true);
        prefab.AddComponent<MeshFilter>();
        prefab.AddComponent<MeshRenderer>();
        prefab.AddComponent<Rigidbody>().useGravity = false;
        prefab.AddComponent<Segment>();
        LayerMeshv3 sphere = Make<LayerMeshv3>("Sphere");
        sphere.pieces = 4;
        sphere.r = 2;
        sphere.range = 0.5f;
        sphere.useGravityOnBorn = true;
        sphere.segment = prefab;
        Run(1);
        // 32 segments, each a quad of two triangles.
        Assert.Equal(32, sphere.segments.Count);
        Assert.All(sphere.segments, s => Assert.Equal(6, s.GetComponent<MeshFilter>().mesh.triangles.Length));
        Segment segment = sphere.segments[0];
        Run(1, KeyCode.E);
        Run(1, KeyCode.R);
        Run(20);
        // Falling from rest for 20 frames, velocity is added before position, so it drops 9.81 ×
        // 0.0004 × 210 ≈ 0.82, more than 0.5.
        Assert.True(segment.transform.position.y < segment.basepos.y - 0.5f);
        Run(1, KeyCode.E);
        Run(1, KeyCode.R);
        // The second E then R turns gravity off and puts every segment back at basepos with zero
        // velocity.
        Assert.False(sphere.useGravity);
        Assert.All(sphere.segments, s =>
        {
            Near(s.basepos, s.transform.position);
            Near(Vector3.zero, s.GetComponent<Rigidbody>().velocity);
        });
    }

    [Fact]
    public void LineGivesPointTangentAndArcLengthOnItsCircle()
    {
        Line line = new Line { r = 2 };
        Near(new Vector3(0, 2, 0), line.GetPoint(0.25f));
        Near(new Vector3(-1, 0, 0), line.GetDirection(0.25f));
        // A quarter of the way round a circle of radius 2 is a quarter of 4π, which is π.
        Assert.Equal(Mathf.PI, line.Distance(0.25f), 5);
    }
}
