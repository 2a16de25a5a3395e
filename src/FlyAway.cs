using UnityEngine;

/// <summary>
/// Moves by direction and spins by angle per second, then destroys itself after 2 seconds.
/// </summary>
public class FlyAway : MonoBehaviour
{
    public Vector3 angle;
    public Vector3 direction;
    // Start is called before the first frame update
    void Start()
    {
        Destroy(gameObject, 2f);
    }

    // Update is called once per frame
    void Update()
    {
        Move();
        Rotate();
    }

    private void Move()
    {
        gameObject.transform.position += direction * Time.deltaTime;
    }
    private void Rotate()
    {
        transform.Rotate(angle * Time.deltaTime);
    }
}
