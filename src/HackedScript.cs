/*
 * Once hacked, marks itself activated, flips Power on each non-null linked PowerScript, then
 * raises OnActivate.
 */
using UnityEngine;
using UnityEngine.Events;

public class HackedScript : MonoBehaviour
{
    public PowerScript[] ToPower;

    public UnityEvent OnActivate;

    public bool activated;

    public void Power()
    {
        activated = true;

        for (int i = 0; i < ToPower.Length; i++)
        {
            if (ToPower[i] != null)
            {
                // This toggles rather than sets, so a device linked twice ends up unchanged.
                ToPower[i].Power = !ToPower[i].Power;
            }
        }

        OnActivate.Invoke();
    }
}
