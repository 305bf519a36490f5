/*
 * Eases the camera each late update toward the player's position plus a fixed offset, at a rate
 * scaled by FollowSpeed.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Vector3 Offset;
    public GameObject Player;
    public float FollowSpeed;

    void LateUpdate()
    {
        transform.position = Vector3.Lerp(transform.position, Player.gameObject.transform.position + Offset, FollowSpeed * Time.deltaTime);
    }
}
