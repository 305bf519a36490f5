/*
 * Damages any PlayerBehaviour whose collider enters this trigger. Other colliders are ignored.
 */
using UnityEngine;

public class LaserDamager : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider)
    {
        PlayerBehaviour player = collider.transform.GetComponent<PlayerBehaviour>();
        if (player != null)
        {
            player.Damage();
        }
    }
}
