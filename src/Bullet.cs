/*
 * Moves a projectile along its local up axis every frame; on any collision it damages a
 * PlayerBehaviour it hit, then destroys itself.
 */
using UnityEngine;



public class Bullet : MonoBehaviour
{
    public float Speed;

    void Update()
    {
        transform.Translate(Vector3.up * Speed * Time.deltaTime);
    }

    void OnCollisionEnter(Collision collision)
    {
        PlayerBehaviour player = collision.transform.GetComponent<PlayerBehaviour>();
        if (player != null)
        {
            player.Damage();
        }
        Destroy(gameObject);
    }
}
