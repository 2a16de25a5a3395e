/*
 * Holds the pose and colour that AreaController.Trigger blends between. Start records the current
 * scale, colour and local position as the origins reached at blend 1; the lower values are reached
 * at 0.
 */
using UnityEngine;

public class ControlParam : MonoBehaviour
{
    public bool scale;
    public Vector3 scaleOrigin;
    public Vector3 lowerScale;
    public bool color;
    public Color colorOrigin;
    public Color lowerColor;
    public bool position;
    public Vector3 positionOrigin;
    public Vector3 lowerPosition;
    // Use this for initialization
    void Start()
    {
        scaleOrigin = gameObject.transform.localScale;
        colorOrigin = gameObject.GetComponent<MeshRenderer>().material.color;
        positionOrigin = gameObject.transform.localPosition;
    }
}
