/*
 * Holds a static platform name string readable without an instance.
 */
using UnityEngine;

public class GamePlatform : MonoBehaviour {
	
	public static string app_platform = "Google";
	
}
