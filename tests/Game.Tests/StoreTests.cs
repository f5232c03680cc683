// The store and its money (M4-M8): buying items and bombs with bucks, equipping, bucks bought with real
// money through the billing stand-in, the starter bundle and the free-bucks offers, through the host's commands.
using System;
using System.Threading;
using Xunit;

public class StoreTests
{
	// The player's second launch (the first went straight into the Zen tutorial game): the store from
	// the main menu, its first hint closed. A new player has no bucks.
	static Play Store(Play first = null)
	{
		Play p = Play.SecondLaunch(first);
		p.Do("tap storeButton", "tap cancelButton");
		return p;
	}

	// Bucks bought with real money: the test's own call makes the billing stand-in pay for the pack.
	static void BuyBucks(Play p, string pack)
	{
		p.Do("tap buyBucksButton");
		GoogleIAB.TestCompleteNextPurchase();
		p.Do("tap " + pack, "wait 1", "tap cancelButton", "tap cancelButton");
	}

	// The starter bundle's window starts at the first network time; the time server answers in real time.
	static void AwaitNetworkTime(Play p)
	{
		for (int i = 0; i < 50 && p.Pref("BundleDate") == null; i++)
		{
			Thread.Sleep(100);
			p.Do("wait 0.1");
		}
	}

	[Fact]
	public void M4_AnItemBoughtWithBucksCostsItsPriceAndIsOwned()
	{
		using (Play p = Store())
		{
			BuyBucks(p, "levelOneButton");
			p.Do("tap ProjectilesTab", "tap BottleCap");
			Assert.Contains("text dialog/bodyText: ARE YOU SURE YOU WANT TO BUY THIS ITEM FOR 10 CRACKBUCKS?", p.Output);
			p.Do("tap yesButton");
			Assert.Contains("text Store/bucksAmountText: 15", p.Output);
			Assert.Equal("15", p.Pref("bucks"));
			Assert.Equal("10", p.Pref("bucksToDateSpent"));
			Assert.Equal("1", p.Pref("purchased.BottleCap"));
		}
	}

	[Fact]
	public void TooFewBucksForAnItemOrBombsOpenTheBucksPopupAndBuyNothing()
	{
		using (Play p = Store())
		{
			p.Do("tap ProjectilesTab", "tap BottleCap");
			Assert.Contains("+popup DollarMoneyPopup", p.Output);
			Assert.DoesNotContain("BUY ITEM", p.Output);
			p.Do("tap cancelButton", "tap buyBombsButton", "tap 10 Bombs");
			Assert.Contains("+popup DollarMoneyPopup", p.Output);
			Assert.Contains("text Store/consumableAmountText: 5", p.Screen);
			Assert.Null(p.Pref("purchased.BottleCap"));
			Assert.Equal("0", p.Pref("bucksToDateSpent"));
		}
	}

	[Fact]
	public void M5_AnOwnedItemIsEquippedWithoutChargeAndThrownInTheNextGame()
	{
		using (Play p = Store())
		{
			BuyBucks(p, "levelOneButton");
			p.Do("tap ProjectilesTab", "tap BottleCap", "tap yesButton", "tap IceCube");
			Assert.Contains("text Store/isEquippedText: Equipped: IceCube", p.Output);
			p.Do("tap BottleCap");
			Assert.DoesNotContain("+popup dialog", p.Output);
			Assert.Contains("text Store/isEquippedText: Equipped: BottleCap", p.Output);
			Assert.Equal("15", p.Pref("bucks"));
			p.Do("tap backButton", "tap zenButton", "tap kitchenButton", "tap normButton", "wait 1", "swipe 320 100 320 450 0.25");
			Assert.Contains("flying: BottleCap", p.Output);
		}
	}

	[Fact]
	public void TheEquippedPlumberAndOutfitAreKeptAcrossARestart()
	{
		Play p = Store();
		p.Do("tap OutfitsFemaleTab", "tap cancelButton", "tap OriginalFemale");
		Assert.Contains("text Store/isEquippedText: Equipped: OriginalFemale", p.Output);
		using (p = Store(p))
		{
			Assert.Contains("text Store/isEquippedText: Equipped: OriginalFemale", p.Screen);
			Assert.Equal("FemalePlumber", p.Pref("nameModel"));
		}
	}

	[Fact]
	public void M6_BombsBoughtWithBucksAddToTheBombCount()
	{
		using (Play p = Store())
		{
			BuyBucks(p, "levelOneButton");
			p.Do("tap buyBombsButton", "tap 10 Bombs", "tap yesButton", "tap 10 Bombs", "tap yesButton");
			Assert.Contains("text Store/consumableAmountText: 25", p.Output);
			Assert.Contains("text Store/bucksAmountText: 5", p.Output);
			Assert.Equal("25", p.Pref("bombCount"));
		}
	}

	[Fact]
	public void M7_BucksBoughtWithMoneyAreCreditedOnlyWhenPaid()
	{
		using (Play p = Store())
		{
			p.Do("tap buyBucksButton", "tap levelTwoButton", "wait 1");
			Assert.Contains("text DialogOK/titleText: PURCHASE FAILED", p.Output);
			Assert.Null(p.Pref("bucks"));
			GoogleIAB.TestCompleteNextPurchase();
			p.Do("tap cancelButton", "tap levelTwoButton", "wait 1");
			Assert.Contains("text DialogOK/mainText: PURCHASE SUCCESSFUL, YOU NOW HAVE 125 CRACK BUCKS", p.Output);
			Assert.Contains("text Store/bucksAmountText: 125", p.Output);
			Assert.Equal("125", p.Pref("bucksToDatePurchased"));
		}
	}

	[Fact]
	public void TheStarterBundleIsOfferedOnlyInsideTwoDaysFromTheFirstNetworkTime()
	{
		Play p = Store();
		Assert.DoesNotContain("bundleButton", p.Do("tap buyBucksButton"));
		using (new ServerStandIns())
		{
			// The game's own 30 s retry asks the time server, and it now answers.
			p.Do("tap cancelButton", "wait 31");
			AwaitNetworkTime(p);
			Assert.Contains("+control bundleButton", p.Do("tap buyBucksButton"));
		}
		Environment.SetEnvironmentVariable("SERVERS_NTP_OFFSET", (49 * 3600).ToString());
		try
		{
			using (new ServerStandIns())
			using (p = p.Restart())
			{
				for (int i = 0; i < 50 && p.Pref("BundlePurchased") == null; i++)
				{
					Thread.Sleep(100);
					p.Do("wait 0.1");
				}
				// The offer ran out: it is stored as over.
				Assert.Equal("1", p.Pref("BundlePurchased"));
				p.Do("tap storeButton", "tap cancelButton");
				Assert.DoesNotContain("bundleButton", p.Do("tap buyBucksButton"));
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("SERVERS_NTP_OFFSET", null);
		}
	}

	[Fact]
	public void AStarterBundlePaidForIsCreditedAndNotOfferedAgain()
	{
		using (new ServerStandIns())
		using (Play p = Store())
		{
			AwaitNetworkTime(p);
			p.Do("tap buyBucksButton");
			GoogleIAB.TestCompleteNextPurchase();
			p.Do("tap bundleButton", "wait 1", "tap cancelButton");
			Assert.Contains("text Store/bucksAmountText: 250", p.Screen);
			Assert.Equal("1", p.Pref("BundlePurchased"));
			Assert.DoesNotContain("bundleButton", p.Do("tap buyBucksButton"));
		}
	}

	[Fact]
	public void M8_WithNoOfferOrVideoTheCerealBoxAndTheFreeBucksEntriesStayOff()
	{
		using (Play game = new Play())
		{
			// The cereal box keeps its HUD button off while no offers are available.
			Assert.Contains("cerealBoxButton (off)", game.Screen);
			Assert.Contains("no active control cerealBoxButton", game.Do("tap cerealBoxButton"));
			using (Play p = game.Restart())
			{
				Assert.DoesNotContain("freeBucksButton", p.Screen);
				p.Do("tap cancelButton", "tap storeButton");
				Assert.DoesNotContain("earnBucksButton", p.Screen);
				p.Do("tap cancelButton", "tap buyBucksButton");
				Assert.DoesNotContain("freeButton", p.Screen);
			}
		}
	}
}
