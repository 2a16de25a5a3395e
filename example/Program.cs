// The start: does the host's part that the engine's player does. Builds the scene in code (scenes and
// prefabs are engine assets), then reads standard input a line at a time: `[N] token...` runs N frames
// holding the keys named, then prints the scene. See README.md.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// The invariant culture makes every float the host parses and prints use a dot, whatever the
// machine's locale. The three objects made as prefabs stay out of Engine.objects and are handed to
// scripts that copy them into the scene. Each input word is tried in turn as a mouse position
// "x,y", then as "Type.field=value" set on the scene's components of that type, then as a key
// name. After the frames, each scene object is printed, then the last frame's debug lines.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

// Bits 0, 1 and 2 of the vertex index pick -0.5 or +0.5 on x, y and z, so vertex 6 (binary 110) is
// (-0.5, 0.5, 0.5); the 36 indices make 12 triangles, two for each face.
Mesh Cube() => new Mesh
{
    vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f)).ToArray(),
    triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3 },
};
// An object at position; with a mesh, it also gets a MeshFilter and a (white) MeshRenderer.
GameObject Make(string name, Vector3 position, Mesh mesh = null, bool prefab = false)
{
    GameObject made = new GameObject(name, prefab);
    made.transform.position = position;
    if (mesh != null)
    {
        made.AddComponent<MeshFilter>().mesh = mesh;
        made.AddComponent<MeshRenderer>();
    }
    return made;
}

// A prefab, so it stays out of the scene; its copies are named "Marker(Clone)".
GameObject marker = Make("Marker", Vector3.zero, Cube(), true);
marker.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
// The segment prefab's mesh starts empty and its Rigidbody has gravity off until something turns
// it on.
GameObject segment = Make("Segment", Vector3.zero, new Mesh(), true);
segment.AddComponent<Rigidbody>().useGravity = false;
segment.AddComponent<Collider>();
segment.AddComponent<Segment>();
GameObject triangle = Make("Triangle", Vector3.zero, new Mesh(), true);
triangle.AddComponent<FlyAway>();

// The player starts one unit above the middle of the floor tile grid at (0, 0, -10); as the first
// scene object with a Camera, it is Camera.main.
GameObject player = Make("Player", new Vector3(0, 1, -10));
player.AddComponent<Camera>();
player.AddComponent<CharacterController>().secmouse = marker;
AreaController area = player.AddComponent<AreaController>();
area.radius = 1;
area.Radius = 3;
area.spd = 1;
// A 3 by 3 grid of unit tiles, x from -1 to 1 and z from -11 to -9, under the player.
for (int x = -1; x <= 1; x++)
    for (int z = -11; z <= -9; z++)
    {
        GameObject tile = Make($"Floor {x},{z}", new Vector3(x, 0, z), Cube());
        // NameToLayer registers "Floor" on first use, so every tile gets the same new layer index.
        tile.layer = LayerMask.NameToLayer("Floor");
        tile.AddComponent<Collider>();
        ControlParam param = tile.AddComponent<ControlParam>();
        param.scale = param.color = param.position = true;
        param.lowerScale = new Vector3(0.2f, 0.2f, 0.2f);
        param.lowerColor = Color.red;
        // Only y drops, so each tile sinks in place at its own x and z.
        param.lowerPosition = new Vector3(x, -0.5f, z);
    }
LayerMesh layerMesh = Make("LayerMesh", new Vector3(6, 1, 0), new Mesh()).AddComponent<LayerMesh>();
layerMesh.pieces = 4;
layerMesh.r = 1;
LayerMeshv2 layerMeshv2 = Make("LayerMeshv2", new Vector3(-6, 1, 0), new Mesh()).AddComponent<LayerMeshv2>();
layerMeshv2.pieces = 4;
layerMeshv2.r = 1;
layerMeshv2.range = 0.2f;
LayerMeshv3 layerMeshv3 = Make("LayerMeshv3", new Vector3(0, 1, 0)).AddComponent<LayerMeshv3>();
layerMeshv3.pieces = 4;
layerMeshv3.r = 2;
layerMeshv3.range = 0.5f;
layerMeshv3.useGravityOnBorn = true;
layerMeshv3.segment = segment;
Fractured fractured = Make("Fractured", new Vector3(3, 1, 5), Cube()).AddComponent<Fractured>();
fractured.value = new Vector3(0, 0.5f, 0);
fractured.triangle = triangle;
FracturedLines lines = Make("FracturedLines", new Vector3(0, 4, 0)).AddComponent<FracturedLines>();
lines.steps = 3;
lines.minbranch = 1;
lines.maxbranch = 3;
lines.minlen = 0.2f;
lines.maxlen = 0.6f;
lines.offset = new Vector3(0, 4, 0);
lines.range = 1.5f;

string line;
while ((line = Console.ReadLine()) != null)
{
    // An empty line gives no words, so it runs one frame with no keys held.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // "5 W" runs 5 frames holding W; without a leading number, every word is a token and one frame
    // runs.
    bool counted = int.TryParse(words.FirstOrDefault(), out int frames);
    // Keys are held only during the frames of their own line.
    Input.held.Clear();
    foreach (string word in words.Skip(counted ? 1 : 0))
    {
        string[] mouse = word.Split(','), set = word.Split('='), name = set[0].Split('.');
        // Only types in the scripts' assembly are found, and only by their full name; anything
        // else gives null.
        Type type = typeof(LayerMesh).Assembly.GetType(name[0]);
        // Needs exactly one '=' and one '.', as in "LayerMesh.pieces=6", and a public instance
        // field.
        FieldInfo field = set.Length == 2 && name.Length == 2 ? type?.GetField(name[1]) : null;
        object value = null;
        // A value that doesn't convert, such as "LayerMesh.pieces=abc" or any Vector3 field,
        // leaves value null, so the word falls through to the key check and is then reported.
        try { value = field == null ? null : Convert.ChangeType(set[1], field.FieldType); } catch (SystemException) { }
        // The mouse position is never reset, so it holds for all later lines.
        if (mouse.Length == 2 && float.TryParse(mouse[0], out float x) && float.TryParse(mouse[1], out float y))
            Input.mousePosition = new Vector3(x, y, 0);
        else if (value != null)
            foreach (GameObject o in Engine.objects)
                foreach (Component component in o.GetComponents(type)) field.SetValue(component, value);
        else if (Enum.TryParse(word, out KeyCode key) && Enum.IsDefined(key))
            Input.held.Add(key);
        else
            Console.WriteLine($"can't read '{word}'");
    }
    // A count of 0 or less runs no frame but still prints the scene.
    for (int i = 0; i < (counted ? frames : 1); i++) Engine.Frame();
    // Time is frameCount times 0.02 s, so 50 frames print 1.00 s.
    Console.WriteLine($"frame {Time.frameCount}, time {Time.time:F2} s");
    foreach (GameObject o in Engine.objects)
    {
        Transform t = o.transform;
        Color? color = o.GetComponent<MeshRenderer>()?.material.color;
        Mesh mesh = o.GetComponent<MeshFilter>()?.mesh;
        Console.WriteLine($"{o.name} pos={t.position} rot={t.rotation.eulerAngles} scale={t.localScale}"
            + (color is Color c ? $" color=({c.r:F2}, {c.g:F2}, {c.b:F2})" : "")
            + (mesh != null ? $" mesh={mesh.vertices.Length}/{mesh.triangles.Length / 3}" : ""));
    }
    // Frame clears the lines as it starts, so only the last frame's are printed.
    foreach ((Vector3 start, Vector3 end) in Debug.lines) Console.WriteLine($"line {start} {end}");
}
