/*
 * Clamps the inspector percentages to 0–100 in Awake, then in Start turns them into a pixel offset
 * on the required EZScreenPlacement. The sign flips for right or top alignment. Because of
 * ExecuteInEditMode, this runs in the editor as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(EZScreenPlacement))]
public class ScreenPlacement : MonoBehaviour 
{
	EZScreenPlacement ezSP;
	float min = 0f;
	float max = 100f;

	public float horPercent = 50f;
	public float vertPercent = 50f;

	void Awake()
	{
		if(horPercent > max)
			horPercent = max;
		else if(horPercent < min)
			horPercent = min;
		
		if(vertPercent > max)
			vertPercent = max;
		else if(vertPercent < min)
			vertPercent = min;
	}

	// Use this for initialization
	void Start () 
	{
		float h = horPercent;
		float v = vertPercent;

		ezSP = GetComponent<EZScreenPlacement>();

		switch(ezSP.relativeTo.horizontal)
		{
		case EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT:
			break;
		case EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT:
			h *= -1;
			break;
		}

		switch(ezSP.relativeTo.vertical)
		{
		case EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP:
			v *= -1;
			break;
		case EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM:
			break;
		}
		
		// On an 800-pixel-wide screen, horPercent 25 with SCREEN_RIGHT gives h = -25 and x = -200,
		// and the existing z is kept.
		ezSP.screenPos = new Vector3(Screen.width * (h / 100), Screen.height * (v / 100), ezSP.screenPos.z);	
	}
}
