using UnityEngine;

/// <summary>
/// Fills vertically toward the coin-to-dollar exchange rate and shakes the top icon as it nears
/// full.
/// </summary>
public class CoinMeter : MonoBehaviour 
{
	public static CoinMeter instance;
	
	public SharedSheetSprite coinMeterBg;
	public SharedSheetSprite coinMeterFg;
	public ThrobbingIcon fgIcon;
	public ShakingIcon topIcon;
	
	void Awake()
	{
		instance = this;
		coinMeterFg = GetComponent<SharedSheetSprite>();
	}

	/**
	 * Update the coin meter's foreground (the part capable of filling up vertically)
	 * 
	 * @param float	coins: a float of the number of coins the player has earned during this gameplay run
	 * @param bool	pulse: if true, meter will pulse
	 * 
	 * @return int: an int for how coins the player has remaining after converting coins to dollars
	 */
	public int UpdateCoinsInMeter(float coins, bool pulse)
	{	
		float height = coinMeterBg.height;
		
		// If player has collected enough coins to earn a dollar
		if(coins >= GetExchangeRate())
		{
			// Dollar has been earned, the meter resets itself, and the amount of size change is given to the coin pool
			coinMeterFg.SetSize(coinMeterFg.width, 0);
			topIcon.SetShakeSettings(0, 0);
		}
		else
		{
			float percentage = coins/(float)(GetExchangeRate());
			
			coinMeterFg.SetSize(coinMeterFg.width, height * percentage);
			
			// Over 95% shakes harder than over 90%; at or below 90% the shake stops.
			if(percentage > .95)
			{
				topIcon.SetShakeSettings(.08f, .05f);
			}
			else if (percentage > .90)
			{
				topIcon.SetShakeSettings(.03f, .05f);
			}
			else {
				topIcon.SetShakeSettings(0, 0);
			}
		}
		
		if(pulse && !fgIcon.isThrobbing)
			fgIcon.Throb(0.5f, 3f, 1.3f);
		
		// With a rate of 100 and 130 coins this returns 30; below the rate the result is negative.
		return (int)(coins - GetExchangeRate());
	}
	
	public int UpdateCoinsInMeter(float coins)
	{
		return UpdateCoinsInMeter(coins, true);
	}
	
	/**
	 * Get the exchange rate of coins to dollars
	 * 
	 * @return int: an int for the amount of coins it takes to get a dollar
	 */
	private int GetExchangeRate()
	{
		return GameValues.coinsToBuck;
	}
}
