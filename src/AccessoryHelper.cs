/*
 * Holds two inspector-assigned object references, one for a sitting accessory and one for a
 * standing one, with no behaviour of its own.
 */
using UnityEngine;

public class AccessoryHelper : MonoBehaviour {
	
	public GameObject sittingAccessory;	
	public GameObject standingAccessory;		
}
