// Play (G1-G5, G11, G12): the four modes to their ends, swipes, hits and their bonuses, misses, the
// plumber, pause and game over, driven through the host's commands.
using Xunit;
using static Play;

public class PlayTests
{
	// A swipe that reaches the crack and one that falls short.

	// The player's second launch (the first went into the Zen tutorial game), at the menu with the
	// Zen hint closed and, unless kept, the tutorials switched off in the options.
	static Play Menu(bool tutorials = false)
	{
		Play p = Play.SecondLaunch();
		if (!tutorials)
			p.Do("tap optionsButton", "tap tutorialButton", "tap cancelButton");
		return p;
	}

	// Starts mode in the kitchen with the male plumber from the menu's own buttons.
	static string Start(Play p, string mode)
	{
		return p.Do("tap " + mode, "tap kitchenButton", "tap normButton", "wait 1");
	}

	[Fact]
	public void G1_ZenNeverEndsInPlay()
	{
		using (Play p = Menu())
		{
			Assert.Contains("stage: Kitchen, MalePlumber", Start(p, "zenButton"));
			string run = p.Do(Short, "wait 1", Short, "wait 1", Short, "wait 1", Short, "wait 4");
			Assert.DoesNotContain("GameOverPopup", run);
			Assert.DoesNotContain("GAME OVER", run);
			Assert.Contains("controls: PauseButton", p.Screen);
			Assert.Contains("flying: IceCube", p.Do(Hit));
		}
	}

	[Fact]
	public void G1_ArcadeEndsWhenItsStrikesRunOut()
	{
		using (Play p = Menu())
		{
			Start(p, "arcadeButton");
			string run = p.Do(Short, "wait 4");
			Assert.Contains("text xx/strike1: X", run);
			Assert.DoesNotContain("GAME OVER", run);
			run = p.Do(Short, "wait 4");
			Assert.Contains("text xx/strike2: X", run);
			Assert.Contains("-control PauseButton", run);
			Assert.Contains("GAME OVER", run);
			run = p.Do("wait 5");
			Assert.Contains("+popup GameOverPopup", run);
			Assert.Contains("GameOverPopup/scoreMisses: 2", run);
		}
	}

	[Fact]
	public void G1_TimeAttackCountsReadySetGoThenItsClockEndsTheGame()
	{
		using (Play p = Menu())
		{
			string run = Start(p, "timeAttackButton");
			Assert.Contains("TimeAttackBubble/timeLeft: 30", run);
			Assert.Contains("READY...", run);
			// Before GO nothing is thrown.
			Assert.DoesNotContain("flying", p.Do(Hit));
			run = p.Do("wait 3");
			Assert.Contains("SET...", run);
			Assert.Contains("GO!!", run);
			Assert.Contains("flying: IceCube", p.Do(Hit));
			run = p.Do("wait 20");
			Assert.Contains("TimeAttackBubble/timeLeft: 11", run);
			Assert.Contains("10 SECONDS LEFT!", run);
			Assert.DoesNotContain("GameOverPopup", run);
			run = p.Do("wait 15");
			Assert.Contains("TimeAttackBubble/timeLeft: 0", run);
			Assert.Contains("TIME'S UP!", run);
			Assert.Contains("+popup GameOverPopup", run);
			Assert.Contains("GameOverPopup/scoreAcc: 100%", run);
		}
	}

	[Fact]
	public void G1_SharpShooterEndsWhenItsLastShotIsUsed()
	{
		using (Play p = Menu())
		{
			Assert.Contains("SharpShooterBubble/shotsLeft: 10", Start(p, "sharpShooterButton"));
			for (int left = 9; left >= 0; left--)
				Assert.Contains("SharpShooterBubble/shotsLeft: " + left, p.Do(Hit, "wait 1.5"));
			// No throw after the last shot (bucks are up, which the end waits for); the game ends
			// once the last one has landed.
			Assert.Contains("things: Buck(Clone)", p.Screen);
			Assert.DoesNotContain("shotsLeft", p.Do(Hit));
			string run = p.Do("wait 8");
			Assert.Contains("+popup GameOverPopup", run);
			Assert.Contains("GameOverPopup/scoreMisses: 3", run);
			Assert.Contains("GameOverPopup/scoreAcc: 70%", run);
		}
	}

	[Fact]
	public void G2_ASwipeThrowsWithThePowerOfItsLengthAndSpeed()
	{
		using (Play p = Menu())
		{
			Start(p, "arcadeButton");
			Assert.Contains("flying: IceCube", p.Do(Hit));
			Assert.Contains("CRACK IN ONE! | 5 POINTS!", p.Do("wait 2"));
			// The same stroke twice as slow has half the power: it falls short.
			string run = p.Do("swipe 320 100 320 450 0.5", "wait 5");
			Assert.Contains("flying: IceCube", run);
			Assert.Contains("text xx/strike1: X", run);
		}
	}

	[Fact]
	public void G2_SwipesOutsideTheBandTooShortOrTooSlowAreRefusedWithTheTipOnTheFourth()
	{
		using (Play p = Menu(true))
		{
			Start(p, "arcadeButton");
			p.Do("tap cancelButton");
			// Outside the band, starting too high, going down: refused, and no tip counts them.
			string run = p.Do("swipe 150 100 150 450 0.25", "swipe 500 100 500 450 0.25", "swipe 320 300 320 700 0.25", "swipe 320 200 320 50 0.25");
			// Too short, too slow: the fourth of them brings the tip.
			run += p.Do("swipe 320 100 320 200 0.25", "swipe 320 100 320 450 0.9", "swipe 320 100 320 200 0.25");
			Assert.DoesNotContain("flying", run);
			Assert.DoesNotContain("DialogTutorial", run);
			run = p.Do("swipe 320 100 320 450 0.9");
			Assert.DoesNotContain("flying", run);
			Assert.Contains("SWIPE UP QUICKER TO THROW!", run);
		}
	}

	[Fact]
	public void G3_AHitScoresWithItsBonusesAndTheHighScoreIsKept()
	{
		using (Play p = Menu())
		{
			Assert.Contains("bestScore: 0", Start(p, "arcadeButton"));
			string run = p.Do(Hit, "wait 3");
			Assert.Contains("CRACK IN ONE! | 5 POINTS!", run);
			Assert.Contains("SNIPER! | 5 POINTS!", run);
			Assert.Contains("yourScore: 1\n", run);
			Assert.Contains("NEW HIGH SCORE!", run);
			Assert.Contains("yourScore: 11\n", run);
			Assert.Equal("11", p.Pref("Kitchen-IceCube-ArcadeHighscore"));
			using (Play q = p.Restart())
			{
				q.Do("tap cancelButton");
				Assert.Contains("bestScore: 11", Start(q, "arcadeButton"));
			}
		}
	}

	[Fact]
	public void G3_RimTrickAndSpineRiderShotsEachGetTheirBonus()
	{
		using (Play p = Menu())
		{
			Start(p, "zenButton");
			p.Do(Hit, "wait 3");
			// Onto his shoulders and down his spine.
			Assert.Contains("SPINE RIDER!", p.Do("swipe 320 100 320 820 0.25", "wait 3"));
			// Off his right hand into the crack.
			Assert.Contains("TRICK SHOT!", p.Do("swipe 320 100 225 450 0.25", "wait 3"));
			// Onto the foot of his back, rolling in: a rim shot, not a crack in one.
			string run = p.Do("swipe 320 100 320 600 0.25", "wait 3");
			Assert.Contains("RIM SHOT!", run);
			Assert.DoesNotContain("text COMBOPOPUP/comboText: CRACK IN ONE!", run);
		}
	}

	[Fact]
	public void G3_ThreeThrowsLandingTogetherMakeATripleDump()
	{
		using (Play p = Menu())
		{
			Start(p, "timeAttackButton");
			p.Do("wait 3");
			Assert.Contains("TRIPLE DUMP! | 10 POINTS!", p.Do(Hit, Hit, Hit, "wait 3"));
		}
	}

	[Fact]
	public void G4_TenStreakHitsPayStreakCoinsAndRaiseTheTierAMissDropsOneTier()
	{
		using (Play p = Menu())
		{
			Start(p, "zenButton");
			string run = "";
			for (int i = 0; i < 10; i++)
				run += p.Do(Hit, "wait 1.5");
			Assert.Contains("+control coinMultiplier [x2]", run);
			Assert.Contains("+control coinMultiplier [x3]", run);
			Assert.Contains("10 SHOT STREAK!", run);
			run = p.Do(Short, "wait 3");
			Assert.Contains("-control coinMultiplier [x3]", run);
			Assert.Contains("+control coinMultiplier [x2]", run);
		}
	}

	[Fact]
	public void G5_ThePlumberReactsToHitsSwitchesIdlesAndShakesOutWhatHeCaught()
	{
		using (Play p = Menu())
		{
			Assert.Contains("stage: Kitchen, MalePlumber smallidle", Start(p, "zenButton"));
			// A throw that strikes his back before it rolls in.
			Assert.Contains("stage: Kitchen, MalePlumber hitreact", p.Do("swipe 320 100 320 600 0.25", "wait 2"));
			Assert.Contains("stage: Kitchen, MalePlumber sidestep", p.Do("wait 28"));
			p.Do(Hit, "wait 1.5", Hit, "wait 1.5", Hit, "wait 1.5");
			// The fifth caught throw: he shakes his leg and out they come as coins.
			Assert.Contains("stage: Kitchen, MalePlumber shiver", p.Do(Hit, "wait 1.5"));
			Assert.Contains("coins: ", p.Screen);
		}
	}

	[Fact]
	public void G11_PauseStopsTimeAndResumesRestartsOrQuits()
	{
		using (Play p = Menu())
		{
			Start(p, "timeAttackButton");
			p.Do("wait 3", Hit);
			Assert.Contains("+popup PauseMenuPopup", p.Do("tap PauseButton"));
			Assert.Contains("restartButton", p.Screen);
			// Nothing moves while paused: the clock and the throw in the air wait.
			Assert.Equal("> wait 5\n", p.Do("wait 5"));
			string run = p.Do("tap cancelButton", "wait 1.5");
			Assert.Contains("-popup PauseMenuPopup", run);
			Assert.Contains("CRACK IN ONE!", run);
			Assert.Contains("TimeAttackBubble/timeLeft: 29", run);
			run = p.Do("tap PauseButton", "tap restartButton");
			Assert.Contains("TimeAttackBubble/timeLeft: 30", run);
			Assert.Contains("READY...", run);
			run = p.Do("tap PauseButton", "tap quitButton", "wait 3");
			Assert.Contains("scene MainMenu", run);
			// Zen has no restart.
			Start(p, "zenButton");
			p.Do("tap PauseButton");
			Assert.Contains("quitButton", p.Screen);
			Assert.DoesNotContain("restartButton", p.Screen);
		}
	}

	[Fact]
	public void G11_ARestartClearsTheCoinsOfEveryTier()
	{
		using (Play p = Menu())
		{
			Start(p, "arcadeButton");
			// Six hits: coins of the x1 and the x2 tier are out.
			for (int i = 0; i < 6; i++)
				p.Do(Hit, "wait 1.5");
			Assert.Contains("coins: ", p.Screen);
			p.Do("tap PauseButton", "tap restartButton", "wait 1.5");
			Assert.DoesNotContain("coins: ", p.Screen);
		}
	}

	[Fact]
	public void G12_GameOverSumsUpRestartsOffersTheUnlockAndGoesToTheMenu()
	{
		using (Play p = Menu())
		{
			Start(p, "arcadeButton");
			string run = p.Do(Hit, "wait 2", Short, "wait 3", Short, "wait 8");
			Assert.Contains("GameOverPopup/scoreHits: 11", run);
			Assert.Contains("GameOverPopup/scoreMisses: 2", run);
			Assert.Contains("GameOverPopup/scoreAcc: 79%", run);
			Assert.Contains("yourScore: 0", p.Do("tap restartButton"));
			for (int game = 2; game <= 3; game++)
			{
				run = p.Do(Short, "wait 3", Short, "wait 8");
				Assert.Contains("GameOverPopup/scoreAcc: 0%", run);
				if (game == 2)
					Assert.Contains("-popup GameOverPopup", p.Do("tap restartButton"));
			}
			// The third game over offers the full mode; with no bucks, yes opens the bucks popup.
			Assert.Contains("UNLOCK THE FULL ARCADE MODE", run);
			Assert.Contains("+popup DollarMoneyPopup", p.Do("tap yesButton"));
			p.Do("tap cancelButton");
			Assert.Contains("scene MainMenu", p.Do("tap menuButton", "wait 3"));
			Assert.Null(p.Pref("unlocked.ArcadeMode"));
			Assert.NotNull(p.Pref("playerCoins"));
		}
	}
}
