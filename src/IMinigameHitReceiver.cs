/*
 * Declares one hit callback for minigame objects, taking a duration.
 */
using UnityEngine;

public interface IMinigameHitReceiver
{
    void Hit(float duration);
}
