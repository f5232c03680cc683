/*
 * Fires NewABTag; its empty default delegate lets it fire with no subscribers.
 */
using UnityEngine;

public static class NativeEventDispatcher {
    public delegate void EventDelegate();
    public static EventDelegate NewABTag = delegate {};

    public static void FireNewABTag () {
        NewABTag ();
    }
}
