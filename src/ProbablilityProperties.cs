/*
 * Describes the buffs of one outfit or mode: a coin multiplier and dollar and trophy chances, each
 * a fraction where 0.25 means 25%. It formats them as three colored percentage lines for store
 * text. isNA replaces all three lines with N/A text, and GetDescription gives a one-line debug
 * summary.
 */
using UnityEngine;

public class ProbablilityProperties : MonoBehaviour {

    public string myName;
    public Outfit.CharacterModel modelToUse;
    public float coinMultiplier = 1;
    public float chanceForDollar = 1;
    public float chanceForTrophy = 1;

    public bool isNA = false;

    public static string GetDefaultValues()
    {
        return GameValues.storeItemGreenColor + "+0%" + GameValues.storeItemGreenColor + "\n+0%" + GameValues.storeItemGreenColor + "\n+0%";
    }

    public static string GetNAValues()
    {
        return GameValues.storeItemGreenColor + "N/A" + GameValues.storeItemGreenColor + "\nN/A" + GameValues.storeItemGreenColor + "\nN/A";
    }

    /// <summary>
    /// Output lines are always in the order coin, dollar, trophy, separated by newlines. This
    /// matches the fixed layout of GetDefaultValues and GetNAValues.
    /// </summary>
    public string GetValuesForStore()
    {
        if (isNA)
        {
            return GetNAValues();
        }

		
		string coinColored = string.Empty;
		string dollarColored = string.Empty;
		string trophyColored = string.Empty;
		
		// A non-negative value gets the green color and a plus sign, so 0.25 gives "+25%". A
		// negative value gets the red color and its size without a sign, so -0.1 gives "10%" with
		// no minus.
		if (coinMultiplier >= 0)
			coinColored = GameValues.storeItemGreenColor + "+" + coinMultiplier * 100f + "%";
		else
			coinColored = GameValues.storeItemRedColor + coinMultiplier * -100f + "%";
		
		if (chanceForDollar >= 0)
			dollarColored = GameValues.storeItemGreenColor + "+" + chanceForDollar * 100f + "%";
		else
			dollarColored = GameValues.storeItemRedColor + chanceForDollar * -100f + "%";
		
		if (chanceForTrophy >= 0)
			trophyColored = GameValues.storeItemGreenColor + "+" + chanceForTrophy * 100f + "%";
		else
			trophyColored = GameValues.storeItemRedColor + chanceForTrophy * -100f + "%";
		
		return coinColored + "\n" + dollarColored + "\n" + trophyColored;
    }

    public string GetDescription()
    {
        // Uses the Unity object name, not myName, and prints the raw fractions rather than
        // percentages.
        return name + ": Coin Buff=" + coinMultiplier + ": Dollar Buff=" + chanceForDollar + ": Trophy Buff=" + chanceForTrophy;
    }
}
