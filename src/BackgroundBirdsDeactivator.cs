/*
 * Turns the assigned bird object and its children off. The private method is reached only by name
 * through Unity messaging.
 */
using UnityEngine;

public class BackgroundBirdsDeactivator : MonoBehaviour
{

	public GameObject thisBird;
	
	
	void DeactivateBird(){
		thisBird.SetActiveRecursively(false);
	}
}
