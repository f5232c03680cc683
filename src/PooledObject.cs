/*
 * Marks a pooled object and holds its tappable collider reference.
 */
using UnityEngine;


public class PooledObject : MonoBehaviour
{
    public TapDetector tappableCollider;
    public bool isInPool = true;
}
