using UnityEngine;

/// <summary>
/// Awake reads PlayerBehaviour from this same object, so the attribute keeps that lookup from
/// returning null.
/// </summary>
[RequireComponent(typeof(PlayerBehaviour))]
public class PlayerHookRenderer : MonoBehaviour{

    [SerializeField] private Transform hookLine;

    private PlayerBehaviour player;

    private void Awake() {
        player = GetComponent<PlayerBehaviour>();
    }

    private void Start() {
        // We need to "unparent" this object because otherwise every time the player flips on the X axis the hook line would bend; 
        // we want the hook line to extend outside the player's body.
        hookLine.SetParent(null);
    }

    private void Update() {
        if (player.HookFired) {

            Vector3 hookLineVec = player.HookLineDestination - player.HookLineOrigin;

            hookLine.transform.position = player.HookLineOrigin;
            // LookAt after positioning points local z from the origin toward the destination.
            hookLine.transform.LookAt(player.HookLineDestination);

            Vector3 scale = hookLine.transform.localScale;
                 // Only the z scale is stretched, so the line model is assumed one unit long along
                 // its local z; hookAttachDistance extends it past the destination.
                 scale.z  = hookLineVec.magnitude + player.hookAttachDistance;
            hookLine.transform.localScale = scale;

            hookLine.gameObject.SetActive(true);
        }
        else {
            hookLine.gameObject.SetActive(false);
        }
    }
}
