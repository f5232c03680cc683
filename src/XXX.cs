/*
 * Holds a public array of strike GameObjects set in the inspector.
 */
using UnityEngine;

public class XXX : MonoBehaviour {

    public GameObject[] strikes;
	
}
