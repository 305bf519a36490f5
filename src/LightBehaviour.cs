/*
 * Mirrors the inherited Power flag onto a set of lights and a renderer's material. It refreshes
 * only on frames where Power differs from its value in the last frame.
 */
using UnityEngine;

public class LightBehaviour : PowerScript
{
    public Light[] lights;

    public new Renderer renderer;

    public Material onMaterial;
    public Material offMaterial;

    bool powered;

    void Start()
    {
        // Remembers the last applied state so Update can detect a change.
        powered = Power;

        if (renderer == null)
        {
            renderer = GetComponent<Renderer>();
        }

        if (renderer == null)
        {
            // Falls back to a child renderer. If none exists, only the lights follow Power.
            renderer = GetComponentInChildren<Renderer>();
        }

        Refresh();
    }

    void Update()
    {
        if (!powered && Power)
        {
            Refresh();
        }
        else if (powered && !Power)
        {
            Refresh();
        }

        powered = Power;
    }

    void Refresh()
    {
        foreach (Light light in lights)
        {
            light.enabled = Power;
        }

        if (renderer != null)
        {
            renderer.material = Power ? onMaterial : offMaterial;
        }
    }
}
