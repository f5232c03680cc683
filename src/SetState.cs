/*
 * Counts colliders inside this trigger. An entry calls setState(false) while currentState is true,
 * and an exit that brings the count back to zero calls setState(true). pushRigidbody fills the
 * first null slot of trackers.
 */
using UnityEngine;

public class SetState : MonoBehaviour
{
    private bool currentState = true;

    public Rigidbody[] trackers;
    private bool canDisable = false;
    public int objectCount = 0;

    private void OnTriggerEnter(Collider other)
    {
        ++objectCount;
        if (currentState)
        {
            setState(false);
        }

    }

    private void OnTriggerExit(Collider other)
    {
        --objectCount;
        checkState();
    }

    public void checkState()
    {
        if (objectCount == 0)
        {
            setState(true);
        }
    }

    public void setState(bool state)
    {
    }

    public void pushRigidbody(Rigidbody tracker)
    {
        for (int i = 0; i < trackers.Length; i++)
        {
            if (trackers[i] == null)
            {
                trackers[i] = tracker;
                // Setting i to the length ends the loop after the first free slot; a full array
                // leaves the body unstored.
                i = trackers.Length;
            }
        }
    }
}
