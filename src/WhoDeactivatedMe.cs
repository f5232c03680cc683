/*
 * Logs an error with the object's name every time this component is disabled.
 */
using UnityEngine;

public class WhoDeactivatedMe : MonoBehaviour {
    void OnDisable()
    {
        Debug.LogError(name + " Got Disabled!");
    }
}
