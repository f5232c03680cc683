/*
 * Plays the button sound on Start whenever a GameData instance exists.
 */
using UnityEngine;

public class ClosePopupSound : MonoBehaviour
{
	public string[] indexView;
	
	void Start()
	{
		GameData gd = GameData.GetInstance;
		if (gd)
		{
			gd.PlayButtonSound();
		}
	}
}
