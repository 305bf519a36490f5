using UnityEngine;

public class rotatescript : MonoBehaviour
{
    public float speed;
    // Update is called once per frame
    void Update(){
        // Rotation is per frame, not per second, so spin speed depends on frame rate.
        transform.Rotate(new Vector3(0, speed, 0));
    }
}
