using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public float speed = 5;
    private Vector3 mousePosition;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Move();
    }

    public void Move()
    {
            mousePosition = Input.mousePosition;
            if (Camera.main != null) mousePosition = Camera.main.ScreenToWorldPoint(mousePosition);
            // A speed of 1 or more makes Lerp jump straight to the cursor; below 1 it eases toward
            // it each frame.
            transform.position = Vector2.Lerp(transform.position, mousePosition, speed);
    }
}
