using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The list of buck packages in the bucks popup: one label per package, smallest first, showing the
/// bucks and the store's price for it when the store has answered.
/// </summary>
public class DollarMoneyList : MonoBehaviour
{
	public List<SpriteText> packageLabels = new List<SpriteText>();

	static readonly int[] buckAmounts = { 25, 125, 250, 500, 1000 };

	public void PopulateList()
	{
		bool google = GameValues.app_platform == "Google";
		string[] productIds = google
			? new string[] { GameValues.buy25BucksGoogle, GameValues.buy125BucksGoogle, GameValues.buy250BucksGoogle, GameValues.buy500BucksGoogle, GameValues.buy1000BucksGoogle }
			: new string[] { GameValues.buy25Bucks, GameValues.buy125Bucks, GameValues.buy250Bucks, GameValues.buy500Bucks, GameValues.buy1000Bucks };
		Dictionary<string, string> prices = BundleTracker.instance != null ? BundleTracker.instance.pricesDict : null;

		for (int i = 0; i < buckAmounts.Length && i < packageLabels.Count; i++)
		{
			if (packageLabels[i] == null)
				continue;
			string text = buckAmounts[i] + " " + GameValues.bucksString;
			string price;
			if (prices != null && prices.TryGetValue(productIds[i], out price))
				text += " - " + price;
			packageLabels[i].Text = text;
		}
	}
}
