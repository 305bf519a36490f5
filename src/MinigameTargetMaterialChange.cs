/*
 * Handles minigame hits by showing a hit material for the given duration, then restoring the
 * material captured in Awake.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class MinigameTargetMaterialChange : MonoBehaviour, IMinigameHitReceiver
{
    [SerializeField] private Material hitMaterial;

    private Renderer renderer;
    private Material initialMaterial;

    private void Awake()
    {
        renderer = GetComponent<Renderer>();
        initialMaterial = renderer.material;
    }

    public void Hit(float duration)
    {
        // Stopping earlier coroutines makes a new hit restart the timer, so an older coroutine
        // can't restore the material too early.
        StopAllCoroutines();
        StartCoroutine(ChangeMaterialCoroutine(duration));
    }

    private IEnumerator ChangeMaterialCoroutine(float duration)
    {
        renderer.material = hitMaterial;

        yield return new WaitForSeconds(duration);

        renderer.material = initialMaterial;
    }
}
