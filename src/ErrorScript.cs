/*
 * Holds only a nested two-value enum, broken or repaired, with no behaviour.
 */
using UnityEngine;

public class ErrorScript : MonoBehaviour
{
    public enum states
    {
        broken,
        repaired
    }
}
