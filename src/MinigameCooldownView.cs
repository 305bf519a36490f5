/*
 * Scales the minigame cursor to zero right after a hit and grows it back to full size as the hit
 * cooldown refills.
 */
using UnityEngine;

[RequireComponent(typeof(MinigameController))]
public class MinigameCooldownView : MonoBehaviour
{
    private MinigameController minigameController;

    private void Awake()
    {
        minigameController = GetComponent<MinigameController>();
    }

    private void Update()
    {
        minigameController.Cursor.localScale = Vector3.one * minigameController.CurrentCooldown;
    }
}
