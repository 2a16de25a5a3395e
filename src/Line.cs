/*
 * Describes a circle of radius r in the XY plane, where t from 0 to 1 is one turn; it gives the
 * point, the unit tangent and the arc length.
 */
using UnityEngine;

public class Line
{

    public bool Loop;
    public float r;
    public Vector3 GetPoint (float t)
    {
        return new Vector3(r * Mathf.Cos(t * Mathf.PI * 2), r * Mathf.Sin(t * Mathf.PI * 2), 0);
    }
    public Vector3 GetDirection(float t)
    {
        return new Vector3( - Mathf.Sin(t * Mathf.PI * 2), Mathf.Cos(t * Mathf.PI * 2), 0);
    }
    public float Distance(float t)
    {
        return r * t * Mathf.PI * 2;
    }
}
