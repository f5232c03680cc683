// Play extras (G6-G10, G13, G14): power-ups, coins and bucks, bombs, the mystery meter and box,
// trophies, tutorials, and leaving a game for the store and coming back, driven through the host's
// commands.
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Play;

public class PlayExtrasTests
{
	// A touch on the play field away from the box and the trophies: it lands on the HitBox.
	const string Collect = "touch 160 600";

	// The first launch's Zen tutorial game after its first throw, the two first-run tutorials read.
	static Play FirstRun()
	{
		Play p = new Play();
		p.Do(Hit, "wait 2", "tap cancelButton", "wait 1", "tap cancelButton");
		return p;
	}

	// The second launch: the Zen hint closed, the tutorials switched off in the options, a Zen game
	// started in the kitchen with the male plumber.
	static Play Zen()
	{
		Play p = Play.SecondLaunch();
		p.Do("tap optionsButton", "tap tutorialButton", "tap cancelButton", "tap zenButton", "tap kitchenButton", "tap normButton", "wait 1");
		return p;
	}

	// Throws that hit, one every wait seconds, until what they printed holds until (at most max of
	// them). A tutorial that opens is closed; the mystery box is touched where it shows, unless not.
	static string Hits(Play p, int max, string until = null, string wait = "0.65", bool touchBox = true)
	{
		StringBuilder run = new StringBuilder();
		for (int i = 0; i < max && (until == null || !run.ToString().Contains(until)); i++)
		{
			run.Append(p.Do(Hit, "wait " + wait));
			string screen = p.Screen;
			if (Regex.IsMatch(screen, "controls: .*cancelButton"))
				run.Append(p.Do("tap cancelButton"));
			Match box = Regex.Match(screen, @"MysteryBox\(Clone\) at (\d+) (\d+)");
			if (box.Success && touchBox)
				run.Append(p.Do("touch " + box.Groups[1] + " " + box.Groups[2]));
		}
		return run.ToString();
	}

	static int Saved(Play p, string key)
	{
		string v = p.Pref(key);
		return v == null ? 0 : (int)float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
	}

	// What the coins out on the play field are worth.
	static int CoinsOut(Play p)
	{
		Match m = Regex.Match(p.Screen, @"coins: \d+ worth (\d+)");
		return m.Success ? int.Parse(m.Groups[1].Value) : 0;
	}

	// Bucks the coin meter gave: dropped, or kept back while two trophies show.
	static int MeterBucks(Play p)
	{
		return Saved(p, "DollarsDropped") + Saved(p, "cacheBuck");
	}

	[Fact]
	public void G6_PowerUpsHaveTheirEffectForTheirTimeThenEnd()
	{
		using (Play p = FirstRun())
		{
			// The first box holds Box O Plenty: while it runs, a hit fills the mystery meter four times.
			Assert.Contains("+thing Box O Plenty(Clone)", Hits(p, 40, "powerups: Box O Plenty"));
			int points = Saved(p, "playerMysteryPoints");
			Hits(p, 3);
			Assert.Equal(points + 3 * 4, Saved(p, "playerMysteryPoints"));
			// The next box comes sooner and holds Mulligan: three more bombs at once.
			Hits(p, 30, "+thing Mulligan(Clone)");
			Assert.Contains("bombCountText: 8", Hits(p, 4));
			Assert.Equal("8", p.Pref("bombCount"));
			// Box O Plenty's 30 seconds run out (the clock ticks through its last five): it leaves its
			// meter and a hit fills one again.
			string run = p.Do("wait 30");
			Assert.Contains("ClockTicking", run);
			Assert.Contains("powerups: none", run);
			points = Saved(p, "playerMysteryPoints");
			Hits(p, 3);
			p.Do("wait 1");
			Assert.Equal(points + 3, Saved(p, "playerMysteryPoints"));
		}
	}

	[Fact]
	public void G7_CoinsTappedOnTheHitBoxAreCreditedAndABuckDropsFromTheMeter()
	{
		using (Play p = FirstRun())
		{
			p.Do("wait 6");
			int meter = Saved(p, "playerCoins");
			p.Do(Hit, "wait 1.5");
			int worth = CoinsOut(p);
			Assert.True(worth > 0);
			// A touch on the HitBox collects them all, well before they would collect themselves.
			p.Do(Collect, "wait 1.5");
			Assert.DoesNotContain("coins:", p.Screen);
			Assert.Equal(meter + worth, Saved(p, "playerCoins"));
			// More hits fill the meter until a buck drops; tapped, it is credited.
			Assert.Contains("+thing Buck(Clone)", Hits(p, 20, "+thing Buck(Clone)"));
			Assert.Contains("YOU EARNED A BUCK!", p.Do("wait 1"));
			p.Do("tap cancelButton");
			Match buck = Regex.Match(p.Screen, @"Buck\(Clone\) at (\d+) (\d+)");
			Assert.Contains("bucksText: 1", p.Do("touch " + buck.Groups[1] + " " + buck.Groups[2]));
			Assert.Equal("1", p.Pref("bucks"));
		}
	}

	[Fact]
	public void G7_TheMeterGivesABuckForEachHundredCoinsAndKeepsTheRest()
	{
		using (Play p = Zen())
		{
			Hits(p, 6);
			p.Do("wait 2");
			int meter = Saved(p, "playerCoins"), worth = CoinsOut(p), bucks = MeterBucks(p);
			Assert.True(meter + worth >= 200);
			p.Do(Collect, "wait 5");
			Assert.DoesNotContain("coins:", p.Screen);
			int left = Saved(p, "playerCoins");
			Assert.True(left <= 100);
			Assert.Equal(meter + worth, left + 100 * (MeterBucks(p) - bucks));
			Assert.Equal((meter + worth) / 100, MeterBucks(p) - bucks);
		}
	}

	[Fact]
	public void G7_CoinsOfAHigherTierStillOutWhenThePlayerQuitsAreCredited()
	{
		using (Play p = Zen())
		{
			// Five hits raise the multiplier to x2; once their coins are in, one more hit drops only
			// coins of the x2 tier.
			Hits(p, 5, null, "1.5");
			p.Do("wait 8", Hit, "wait 1.5");
			int meter = Saved(p, "playerCoins"), worth = CoinsOut(p), bucks = MeterBucks(p);
			Assert.True(worth > 0);
			Assert.Contains("scene MainMenu", p.Do("tap PauseButton", "tap quitButton", "wait 5"));
			Assert.Equal(meter + worth, Saved(p, "playerCoins") + 100 * (MeterBucks(p) - bucks));
		}
	}

	[Fact]
	public void G8_ABombBlowsUpWhatFliesAndOneIsUsed()
	{
		using (Play p = FirstRun())
		{
			string run = p.Do(Hit, "tap bombButton");
			Assert.Contains("flying: IceCube", run);
			Assert.Contains("bombCountText: 4", run);
			Assert.Contains("flying: none", run);
			Assert.Equal("4", p.Pref("bombCount"));
			Assert.Equal("1", p.Pref("bombsUsed"));
			Assert.Equal("1", p.Pref("TotalHits"));
		}
	}

	[Fact]
	public void G8_ABombIsUsedOnlyWhenSomethingFliesAndOnceForAllThatFly()
	{
		using (Play p = new Play())
		{
			// In the first run's tutorial the bomb button is refused.
			Assert.DoesNotContain("bombCountText", p.Do(Hit, "tap bombButton"));
			p.Do("wait 2", "tap cancelButton", "wait 1", "tap cancelButton", "wait 3");
			// Nothing flies: no bomb is used, a tip tells when bombs work.
			string run = p.Do("tap bombButton");
			Assert.DoesNotContain("bombCountText", run);
			Assert.Contains("BOMBS ONLY WORK WHILE SOMETHING IS FLYING.", run);
			p.Do("tap cancelButton");
			// Two throws in the air: one bomb blows up both.
			run = p.Do(Hit, "wait 0.5", Hit, "tap bombButton", "wait 1");
			Assert.Contains("flying: IceCube, IceCube", run);
			Assert.Contains("bombCountText: 4", run);
			Assert.DoesNotContain("bombCountText: 3", run);
			Assert.Contains("flying: none", run);
			Assert.Equal("4", p.Pref("bombCount"));
			Assert.Equal("1", p.Pref("bombsUsed"));
		}
	}

	[Fact]
	public void G9_HitsFillTheMeterToItsThresholdForABoxThatOpensAndDropsItsTrophy()
	{
		using (Play p = FirstRun())
		{
			// A point a hit; past 20 the meter empties for a box.
			int points = 0, before;
			do
			{
				before = points;
				Hits(p, 1);
				points = Saved(p, "playerMysteryPoints");
				Assert.True(points == 0 || points - before <= 1);
			} while (points > 0);
			Assert.Equal(20, before);
			// Two bucks are showing: the box waits in the bank until one has gone.
			Assert.Equal("1", p.Pref("cacheMystBox"));
			string run = Hits(p, 5, "+thing MysteryBox(Clone)");
			Assert.Contains("+thing MysteryBox(Clone)", run);
			Assert.Equal("0", p.Pref("cacheMystBox"));
			// Touched, it flies up, opens and drops what it holds.
			run = Hits(p, 2);
			Assert.Contains("+thing Box O Plenty(Clone)", run);
			Assert.Contains("-thing MysteryBox(Clone)", run);
		}
	}

	[Fact]
	public void G10_ATrophyFromABoxIsCountedCollectedAndShownInTheTrophyRoom()
	{
		using (Play p = FirstRun())
		{
			Hits(p, 40, "+thing Watering Can(Clone)", "0.8");
			Assert.Equal("1", p.Pref("trophyCount.Watering Can"));
			Assert.Equal("1", p.Pref("AllTrophyCnt"));
			Assert.Contains("YOU FOUND A TROPHY!", p.Do("wait 1"));
			p.Do("tap cancelButton");
			// Touched, it flies to the trophy button at once.
			Match trophy = Regex.Match(p.Screen, @"Watering Can\(Clone\) at (\d+) (\d+)");
			Assert.Contains("-thing Watering Can(Clone)", p.Do("touch " + trophy.Groups[1] + " " + trophy.Groups[2], "wait 1"));
			string room = p.Do("tap trophyButton", "wait 6");
			Assert.Contains("scene Trophies", room);
			Assert.Contains("shelves: Gnome (dark), Watering Can (new), Rake (dark), Golden Shovel (dark)", room);
			Assert.Contains("Garden/collectionDisplayName: GARDEN", room);
		}
	}

	[Fact]
	public void G13_EachTutorialShowsOnceAndTheOptionsToggleGovernsThem()
	{
		Play p = new Play();
		try
		{
			string run = p.Do(Hit, "wait 2");
			Assert.Contains("COINS FILL THE COIN METER.", run);
			Assert.Contains("EVERY HIT FILLS THE MYSTERY METER.", p.Do("tap cancelButton"));
			p.Do("tap cancelButton");
			Assert.Equal("1", p.Pref("TutorialSeen_TUT_COIN"));
			// Next launch: the menu's hint, then a Zen game without the first run's tutorials.
			p = p.Restart();
			Assert.Contains("TAP ZEN TO PLAY WITHOUT LIMITS!", p.Screen);
			p.Do("tap cancelButton", "tap zenButton", "tap kitchenButton", "tap normButton", "wait 1");
			Assert.DoesNotContain("DialogTutorial", p.Do(Hit, "wait 4"));
			// Arcade shows its own hint once; switched off in the options, no hint or tip shows.
			p.Do("tap PauseButton", "tap quitButton", "wait 3");
			Assert.Contains("ARCADE: EVERY MISS IS A STRIKE.", p.Do("tap arcadeButton", "tap kitchenButton", "tap normButton", "wait 1"));
			p.Do("tap cancelButton", "tap PauseButton", "tap quitButton", "wait 3");
			p.Do("tap optionsButton", "tap tutorialButton", "tap cancelButton");
			Assert.Equal("1", p.Pref("hasSeenAllTutorials"));
			run = p.Do("tap timeAttackButton", "tap kitchenButton", "tap normButton", "wait 5");
			run += p.Do("swipe 320 100 320 200 0.25", "swipe 320 100 320 200 0.25", "swipe 320 100 320 200 0.25", "swipe 320 100 320 200 0.25", "wait 1");
			Assert.DoesNotContain("DialogTutorial", run);
		}
		finally
		{
			p.Dispose();
		}
	}

	[Fact]
	public void G14_LeavingForTheStoreKeepsWhatFliesAndTheBoxForTheReturn()
	{
		using (Play p = FirstRun())
		{
			Hits(p, 40, "+thing MysteryBox(Clone)", "0.8", false);
			Assert.Contains("flying: IceCube", p.Do(Hit));
			Assert.Contains("scene Store", p.Do("tap storeButton", "wait 6"));
			string back = p.Do("tap cancelButton", "tap backButton");
			Assert.Contains("scene Game", back);
			Assert.Contains("flying: IceCube", back);
			back = p.Do("wait 12");
			Assert.Contains("+thing MysteryBox(Clone)", back);
			Assert.Contains("+thing Watering Can(Clone)", back);
			// The box's trophy was counted when it dropped, not again on the way back.
			Assert.Equal("1", p.Pref("trophyCount.Watering Can"));
		}
	}

	[Fact]
	public void G9_WhileAPowerUpRunsBoxesHoldOnlyPowerUpsThatIgnoreItAndSuitTheMode()
	{
		using (Play p = FirstRun())
		{
			// The boxes that open while Box O Plenty runs hold no second power-up that would run with
			// it and none of another mode's: Mulligan, which ignores the current one, comes instead.
			Hits(p, 40, "powerups: Box O Plenty");
			string run = Hits(p, 40, "powerups: none");
			Assert.DoesNotMatch(@"powerups: [^\n]*,", run);
			foreach (string other in new[] { "Extra Shots", "Extra Time", "Extra Life" })
				Assert.DoesNotContain("+thing " + other + "(Clone)", run);
			Assert.Contains("+thing Mulligan(Clone)", run);
		}
	}
}
