/*
 * Draws a random branching web of debug lines from offset each frame, kept inside a sphere of
 * radius range around offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class FracturedLines : MonoBehaviour
{
    float q;
    public int steps;
    public float minbranch;
    public float maxbranch;
    public float minlen;
    public float maxlen;
    public Vector3 offset;
    public float range;
    public bool restart;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!restart)
        {
            Web();
            restart = false;
        }
        // q advances by 0.01 each frame and wraps to 0 once it passes 1.
        q += 0.01f;
        if (q > 1) q = 0;
    }

    void Web()
    {
        List<Vector3> generatePoints = new List<Vector3>
        {
            offset
        };
        List<Vector3> prevgenerated = generatePoints;
        for (int j = 0; j < steps; j++)
        {
            generatePoints = new List<Vector3>();
            for (int i = 0; i < prevgenerated.Count; i++)
            {
                // The bound is redrawn at every check, so the number of branches varies around
                // minbranch..maxbranch.
                for (int k = 0; k < Random.Range(minbranch, maxbranch); k++)
                {
                    // Each axis gets a length in minlen..maxlen with a random sign, added to the
                    // parent point.
                    Vector3 nextpos = new Vector3(Random.Range(minlen, maxlen) * (Random.value > 0.5 ? 1 : -1),
                                                    Random.Range(minlen, maxlen) * (Random.value > 0.5 ? 1 : -1),
                                                    Random.Range(minlen, maxlen) * (Random.value > 0.5 ? 1 : -1)) + prevgenerated[i];
                    if(Vector3.Distance(offset, nextpos) <= range)
                    {
                        Debug.DrawLine(prevgenerated[i], nextpos);
                        generatePoints.Add(nextpos);
                    }
                    else
                    {
                        // A child outside the sphere is dropped, and its line is drawn to the
                        // sphere surface along the parent's direction from offset. For example,
                        // parent (3,0,4) with offset at the origin and range 10 ends at (6,0,8).
                        Debug.DrawLine(prevgenerated[i], offset + Vector3.Normalize(prevgenerated[i] - offset)*range);
                    }
                }
            }
            prevgenerated = generatePoints;
        }
    }

}
