/*
 * A data-only component holding the character's equipped pieces and renderers, its model choice
 * and three axis offsets, for other code to set and read.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorePlumber : MonoBehaviour
{
	public GameObject currentAccessory;
	public GameObject currentHair;
	public GameObject currentShoeL;
	public GameObject currentShoeR;
	public GameObject currentHipL;
	public GameObject currentHipR;
	public List<GameObject> currentNonAnimAccessories = new List<GameObject>();
	public Renderer outfitGeo;
	public Renderer buttTattooGeo;
	public Outfit.CharacterModel characterModel;
	public float xOffset;
	public float yOffset;
	public float zOffset;
}
