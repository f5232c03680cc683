using UnityEngine;

/// <summary>
/// Fills vertically toward the points needed for a mystery box and shakes the top icon as it nears
/// full.
/// </summary>
public class MysteryMeter : MonoBehaviour 
{
	public static MysteryMeter instance;
	
	public SharedSheetSprite mysteryMeterBg;
	public SharedSheetSprite mysteryMeterFg;
	public ThrobbingIcon fgIcon;
	public ShakingIcon topIcon;
	
	//-----------------------------------------------------------------
	// Singleton accessor. Using this not necessary, but is will ensure
	// that a stale game manager does not exist.
	//-----------------------------------------------------------------
	void Awake()
	{
		instance = this;
	}
	
	//-----------------------------------------------------------------
	public static MysteryMeter GetInstance()
	{
		if(instance == null)
			instance = (MysteryMeter)FindObjectOfType(typeof(MysteryMeter));
		
		return instance;
	}
	
	public float UpdatePointsInMeter(float mysteryPoints, bool pulse)
	{	
		float height = mysteryMeterBg.height;
		
		// If player has enough points for a box
		if(mysteryPoints >= GameValues.mysteryPointsToBox)
		{
			// Box has been earned, the meter resets itself, and the amount of size change is given to the mystery points pool
			mysteryMeterFg.SetSize(mysteryMeterFg.width, 0);
			topIcon.SetShakeSettings(0, 0);
		}
		else
		{
			float percentage = mysteryPoints / (float)(GameValues.mysteryPointsToBox);
			
			mysteryMeterFg.SetSize(mysteryMeterFg.width, height * percentage);
			
			// Over 90% shakes harder than over 80%; at or below 80% the shake stops.
			if(percentage > .9)
			{
				topIcon.SetShakeSettings(.08f, .05f);
			}
			else if (percentage > .8)
			{
				topIcon.SetShakeSettings(.03f, .05f);
			}
			else {
				topIcon.SetShakeSettings(0, 0);
			}
		}
		
		if(pulse && !fgIcon.isThrobbing)
			fgIcon.Throb(0.5f, 3f, 1.3f);
		
		// Points left after a box; negative when no box was earned.
		return mysteryPoints - GameValues.mysteryPointsToBox;
	}
	
	public float UpdatePointsInMeter(float mysteryPoints)
	{
		return UpdatePointsInMeter(mysteryPoints, true);
	}
	
}
