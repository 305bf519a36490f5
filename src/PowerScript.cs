/*
 * Base for powered components: a public Power flag that hacked terminals toggle and subclasses
 * read.
 */
using UnityEngine;

public class PowerScript : MonoBehaviour
{
    public bool Power;
}
