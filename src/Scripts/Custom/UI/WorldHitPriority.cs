/*
 * Stores one public integer, value, on a GameObject as a component.
 */
using UnityEngine;

public class WorldHitPriority : MonoBehaviour
{
    public int value;
}
