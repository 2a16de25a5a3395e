/*
 * Eases nearby objects on the Floor layer between a lowered pose and their original pose, based on
 * how far each one is from this object. Update finds these objects each frame and writes a target
 * blend value into destination. Move runs as one coroutine per object, steps a value toward that
 * target and feeds it to Trigger, which lerps the object's ControlParam values. objects holds last
 * frame's set and temp holds this frame's, and a coroutine keeps running while its object is in
 * either.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AreaController : MonoBehaviour
{
    /// <summary>
    /// Maps each object found last frame to its scale when it was first found, so the distance
    /// formula keeps using the unshrunk size.
    /// </summary>
    private Dictionary<GameObject, Vector3> objects;
    private Dictionary<GameObject, Vector3> temp;
    /// <summary>
    /// An entry exists from when Move starts for an object until Move ends, so a new coroutine
    /// starts only for objects that have no entry.
    /// </summary>
    private Dictionary<GameObject, float> destination;
    public float radius;
    public float Radius;
    private float rd;
    public float spd;
	// Use this for initialization
	void Start () {
        rd = Radius + 1;
        objects = new Dictionary<GameObject, Vector3>();
        temp = new Dictionary<GameObject, Vector3>();
        destination = new Dictionary<GameObject, float>();
	}
	
	// Update is called once per frame
	void Update () {
        rd = Radius + 1;
        // A cast distance of zero turns this into an overlap test with a sphere one unit larger
        // than Radius.
        var hits = Physics.SphereCastAll(transform.position, rd, Vector3.up, 0, LayerMask.GetMask(new string[] { "Floor" }));
        temp.Clear();
		if (hits.Length != 0)
        {
            for(int i = 0; i < hits.Length; i++)
            {
                GameObject obj = hits[i].transform.gameObject;
                // An object with several colliders is hit once per collider; it is taken once.
                if (temp.ContainsKey(obj)) continue;
                if (!objects.ContainsKey(obj))
                {
                    temp.Add(obj, hits[i].transform.localScale);
                }
                else
                {
                    temp.Add(obj, objects[obj]);
                    objects.Remove(obj);
                }
                // Example: radius 2, Radius 5, largest base scale 1 and an object 4 units away
                // give (4 - 2) / (5 - 2 + 1) = 0.5; anything inside radius clamps to 0.001 and
                // anything past the band clamps to 1.
                float dist = Mathf.Clamp((Vector3.Distance(hits[i].transform.position, gameObject.transform.position) - radius)
                    / (Radius - radius + Mathf.Max(new float[] { temp[obj].x,
                        temp[obj].y,
                        temp[obj].z})), 0.001f, 1);
                if (destination.ContainsKey(obj))
                {
                    destination[obj] = dist;
                }
                else
                {
                    destination.Add(obj, dist);
                    StartCoroutine(Move(obj, 1));
                }
            }
        }
        // Entries still left in objects were not hit this frame, so they are sent back to 1, which
        // is the original pose.
        if (objects.Count > 0)
        {
            foreach (GameObject obj in objects.Keys)
            {
                if (destination.ContainsKey(obj))
                {
                    destination[obj] = 1;
                }
            }
            objects.Clear();
        }
        if (temp.Count > 0)
        {
            foreach (GameObject obj in temp.Keys)
            {
                objects.Add(obj, temp[obj]);
            }
        }
	}
    void Trigger (GameObject obj, float t)
    {
        ControlParam param = obj.GetComponent<ControlParam>();
        if (param.scale)
        {
            obj.transform.localScale = Vector3.Lerp(param.lowerScale, param.scaleOrigin, t);
        }
        if (param.color)
        {
            obj.GetComponent<MeshRenderer>().material.color = Color.Lerp(param.lowerColor, param.colorOrigin, t);
        }
        if (param.position)
        {
            obj.transform.localPosition = Vector3.Lerp(param.lowerPosition, param.positionOrigin, t);
        }
    }
    IEnumerator Move(GameObject obj, float t)
    {
        float target = destination[obj];
        float current = t;
        // Speed stays fixed for each target: it is the gap at the moment the target was set, times
        // spd/50, applied once per 0.01 s wait. From 1 to 0.5 with spd 5 this is -0.05 per step,
        // so ten steps, after which current snaps onto the target.
        float speed = (target - current) * spd / 50;
        while ((current != target || objects.ContainsKey(obj) || temp.ContainsKey(obj)) && obj != null)
        {
            if (target != destination[obj])
            {
                target = destination[obj];
                speed = (target - current) * spd / 50;
            }
            current += speed;
            if (speed > 0)
            { if (current > target) current = target; }
            else
            { if (current < target) current = target; }
            Trigger(obj, current);
            yield return new WaitForSeconds(0.01f);
        }
        destination.Remove(obj);
    }
}
