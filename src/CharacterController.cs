/*
 * Works as a first-person fly controller: mouse movement turns the main camera, and WASD moves
 * this object along the camera's heading at 5 units per second. Space and Left Shift move it
 * straight up and down. Alt plus left click destroys whatever the view ray hits, and right click
 * spawns secmouse two units ahead of the camera.
 */
using UnityEngine;

public class CharacterController : MonoBehaviour
{

    private Vector3 mouseprevpos;
    public GameObject secmouse;
    public bool cameraoff;
    // Start is called before the first frame update
    void Start()
    {
        // The mouse position is stored as (-y, x, z) so that vertical mouse motion maps to pitch
        // and horizontal motion maps to yaw.
        mouseprevpos = new Vector3(-Input.mousePosition.y, Input.mousePosition.x, Input.mousePosition.z);
    }

    // Update is called once per frame
    void Update()
    {
        var angles = Camera.main.transform.rotation.eulerAngles + (new Vector3(-Input.mousePosition.y, Input.mousePosition.x, Input.mousePosition.z) - mouseprevpos) / 2;
        if (!cameraoff)
        {
            // Pitch is kept within 90 degrees of level: a pitch of 100 becomes 90, and a pitch of
            // 200 becomes 270.
            Camera.main.transform.rotation = Quaternion.Euler(
                        angles.x > 270 ? angles :
                        angles.x < 90 ? angles :
                        angles.x - 180 > 0 ? new Vector3(270, angles.y, angles.z) : new Vector3(90, angles.y, angles.z));
        }
        // This is updated even when cameraoff is set, so turning the camera back on does not make
        // it jump.
        mouseprevpos = new Vector3(-Input.mousePosition.y, Input.mousePosition.x, Input.mousePosition.z);
        float theta = Camera.main.transform.rotation.eulerAngles.y * Mathf.Deg2Rad;
        if (Input.GetKey(KeyCode.W))
        {
            transform.position += new Vector3(Mathf.Sin(theta), 0, Mathf.Cos(theta)) * Time.deltaTime * 5;
        }
        if (Input.GetKey(KeyCode.S))
        {
            transform.position -= new Vector3(Mathf.Sin(theta), 0, Mathf.Cos(theta)) * Time.deltaTime * 5;
        }
        if (Input.GetKey(KeyCode.A))
        {
            // (-cos, 0, sin) is the heading turned 90 degrees to the left.
            transform.position += new Vector3(-Mathf.Cos(theta), 0, Mathf.Sin(theta)) * Time.deltaTime * 5;
        }
        if (Input.GetKey(KeyCode.D))
        {
            transform.position -= new Vector3(-Mathf.Cos(theta), 0, Mathf.Sin(theta)) * Time.deltaTime * 5;
        }
        if (Input.GetKey(KeyCode.Space))
        {
            transform.position += Vector3.up * Time.deltaTime * 5;
        }
        if (Input.GetKey(KeyCode.LeftShift))
        {
            transform.position += Vector3.down * Time.deltaTime * 5;
        }
        Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.TransformDirection(Vector3.forward));
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            if (Input.GetMouseButtonDown(0) && Input.GetKey(KeyCode.LeftAlt))
            {
                Destroy(hit.collider.gameObject);
            }
        }
        if (Input.GetMouseButtonDown(1))
        {
            Instantiate(secmouse, Camera.main.transform.position + ray.direction * 2, Quaternion.identity);
        }
    }

}
