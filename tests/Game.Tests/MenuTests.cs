// Menus and meta (M1, M2, M3, M11, M12, M13): the main menu, starting a game, options, mode upgrades,
// quitting and the server's messages, driven through the host's commands.
using System.Collections.Generic;
using Xunit;

public class MenuTests
{
	// Starts mode on level with plumber from the menu's own buttons.
	static string Start(Play p, string mode, string level, string plumber)
	{
		// Each tap names a control that the previous tap brings up: the mode button, then the
		// level in the scene picker, then the plumber in the plumber picker. The output of all
		// four steps is returned, so callers can look for the Load scene and the first lines of
		// the game.
		return p.Do("tap " + mode, "tap " + level, "tap " + plumber, "wait 4");
	}

	// Arcade on trial (two strikes): two throws that fall short end the game.
	static string LoseArcade(Play p)
	{
		// Both throws are the same 200-pixel drag down the screen, each lasting half a second. The
		// longer final wait leaves time for the game-over popup or the upsell that callers check
		// for.
		return p.Do("swipe 320 100 320 300 0.5", "wait 1", "swipe 320 100 320 300 0.5", "wait 6");
	}

	// A message from the game's server, delivered the way the Yerdy SDK calls the game.
	static void Reward(Play p, string currency, int amount)
	{
		// There is one currency per call. The short wait afterwards lets the game run before
		// callers read prefs or the screen.
		YerdyCallbacks.HandleRewards(new Dictionary<string, int> { { currency, amount } });
		p.Do("wait 0.2");
	}

	[Fact]
	public void M1_FirstLaunchPlaysZenThenEveryLaunchOpensTheCountedMenu()
	{
		using (Play first = new Play())
		{
			// The very first launch skips the menu and goes straight into the Kitchen stage.
			// Restart keeps the prefs, so launchCount goes from 1 to 2 and the second launch opens
			// the menu instead.
			Assert.Contains("scene Game", first.Screen);
			Assert.Contains("stage: Kitchen, MalePlumber", first.Screen);
			Assert.Equal("1", first.Pref("FirStLnchIntoGame"));
			Assert.Equal("1", first.Pref("launchCount"));
			using (Play p = first.Restart())
			{
				Assert.Contains("scene MainMenu", p.Screen);
				Assert.Contains("controls: zenButton, arcadeButton, timeAttackButton, sharpShooterButton, trophyButton, storeButton, achievementButton", p.Screen);
				Assert.Contains("sound on, music menu_song", p.Screen);
				Assert.Contains("TAP ZEN TO PLAY WITHOUT LIMITS!", p.Screen);
				Assert.Equal("2", p.Pref("launchCount"));
				Assert.Equal("300", p.Pref("bombRegenSecondsTillNext"));
				Assert.Contains("scene Store", p.Do("tap cancelButton", "tap storeButton"));
			}
		}
	}

	[Fact]
	public void M2_ModeScenePlumberLoadTheChosenGameAndLockedModesRunOnTrial()
	{
		using (Play p = Play.SecondLaunch())
		{
			// Arcade is still locked, so this run is on trial and shows the strike banner. The
			// office and betty buttons give the Office stage with the female plumber.
			string run = Start(p, "arcadeButton", "officeButton", "bettyButton");
			Assert.Contains("scene Load\n", run);
			Assert.Contains("stage: Office, FemalePlumber", run);
			Assert.Contains("ARCADE: EVERY MISS IS A STRIKE", run);
			using (Play q = p.Restart())
			{
				// Restart gives a fresh menu for the second mode, and SharpShooter starts with 10
				// shots left.
				run = Start(q, "sharpShooterButton", "golfCourseButton", "normButton");
				Assert.Contains("stage: Golf, MalePlumber", run);
				Assert.Contains("SharpShooterBubble/shotsLeft: 10", run);
			}
		}
	}

	[Fact]
	public void M2_CancelClosesEachPickerAndNoGameStarts()
	{
		using (Play p = Play.SecondLaunch())
		{
			// Cancel is tried on the scene picker, then on the plumber picker after a level is
			// chosen. Neither may start a game, and time attack must still start afterwards with
			// its trial limit of 30 seconds.
			p.Do("tap timeAttackButton", "tap cancelButton");
			Assert.DoesNotContain("ChooseScenePopup", p.Screen);
			p.Do("tap timeAttackButton", "tap kitchenButton", "tap cancelButton", "wait 1");
			Assert.Contains("scene MainMenu", p.Screen);
			Assert.DoesNotContain("ChoosePlumberPopup", p.Screen);
			Assert.Contains("TimeAttackBubble/timeLeft: 30", Start(p, "timeAttackButton", "kitchenButton", "normButton"));
		}
	}

	[Fact]
	public void M3_OptionsTogglesGovernSoundNotificationsAndTutorials()
	{
		using (Play p = Play.SecondLaunch())
		{
			// Pausing schedules notifications while they are on. The same pause after notifyButton
			// leaves none scheduled.
			p.Do("pause");
			Assert.NotEmpty(AndroidNotificationBinding.Scheduled);
			p.Do("resume", "tap optionsButton");
			Assert.Contains("tutorialButton [On], notifyButton [On], soundButton [On]", p.Screen);
			Assert.Contains("sound off, no music", p.Do("tap soundButton"));
			Assert.Contains("YOU WILL NO LONGER RECEIVE NOTIFICATIONS", p.Do("tap notifyButton"));
			// Once the popups are closed, both choices are saved as 1 in the prefs, unlike sound.
			p.Do("tap cancelButton", "tap tutorialButton", "tap cancelButton");
			Assert.Equal("1", p.Pref("NotificationOff"));
			Assert.Equal("1", p.Pref("hasSeenAllTutorials"));
			// With tutorials marked as seen, arcade starts without its ARCADE: banner, and sound
			// stays off inside the game.
			string run = Start(p, "arcadeButton", "kitchenButton", "normButton");
			Assert.Contains("stage: Kitchen, MalePlumber", run);
			Assert.DoesNotContain("ARCADE:", run);
			Assert.Contains("sound off, no music", p.Screen);
			p.Do("pause");
			Assert.Empty(AndroidNotificationBinding.Scheduled);
		}
	}

	[Fact]
	public void M3_SoundLastsTheRunWhileNotificationAndTutorialChoicesAreSaved()
	{
		using (Play p = Play.SecondLaunch())
		{
			// All three toggles are switched off in one go. After Restart only the notification
			// and tutorial choices are still off, and tapping them again writes 0 back.
			p.Do("tap optionsButton", "tap soundButton", "tap notifyButton", "tap cancelButton", "tap tutorialButton", "tap cancelButton");
			using (Play q = p.Restart())
			{
				Assert.Contains("sound on, music menu_song", q.Screen);
				Assert.Contains("tutorialButton [Off], notifyButton [Off], soundButton [On]", q.Do("tap optionsButton", "show"));
				q.Do("tap notifyButton", "tap cancelButton", "tap tutorialButton");
				Assert.Equal("0", q.Pref("NotificationOff"));
				Assert.Equal("0", q.Pref("hasSeenAllTutorials"));
			}
		}
	}

	[Fact]
	public void M11_UnlockShortsSpendBucksAndTheModeKeepsItsFullLimits()
	{
		using (Play p = Play.SecondLaunch())
		{
			// The reward of 35 bucks, less the 30-buck price, leaves 5. The unlock button leaves
			// the menu at once and stays gone after Restart, when time attack runs its full 60
			// seconds instead of the trial's 30.
			Reward(p, "Bucks", 35);
			Assert.Contains("UNLOCK THE FULL TIME ATTACK MODE, WITH 60 SECONDS, FOR 30 CRACK BUCKS?", p.Do("tap timeAttackUnlockButton"));
			Assert.Contains("-control timeAttackUnlockButton", p.Do("tap yesButton"));
			Assert.Equal("5", p.Pref("bucks"));
			Assert.Equal("1", p.Pref("unlocked.TimeAttackMode"));
			using (Play q = p.Restart())
			{
				Assert.DoesNotContain("timeAttackUnlockButton", q.Screen);
				Assert.Contains("TimeAttackBubble/timeLeft: 60", Start(q, "timeAttackButton", "kitchenButton", "normButton"));
			}
		}
	}

	[Fact]
	public void M11_TooFewBucksOpensTheBucksPopupAndTheModeStaysLocked()
	{
		using (Play p = Play.SecondLaunch())
		{
			// 29 bucks is one short of the 30-buck price, so yes opens the bucks popup instead,
			// and nothing is spent or unlocked.
			Reward(p, "Bucks", 29);
			p.Do("wait 1", "tap arcadeUnlockButton");
			string bucks = p.Do("tap yesButton");
			Assert.Contains("+popup DollarMoneyPopup", bucks);
			Assert.Contains("price25: $0.99", bucks);
			Assert.Equal("29", p.Pref("bucks"));
			Assert.Null(p.Pref("unlocked.ArcadeMode"));
			Assert.Contains("arcadeUnlockButton", p.Screen);
		}
	}

	[Fact]
	public void M11_TheUpsellAtTheThirdGameOverUnlocksAndReplaysWithFullLimits()
	{
		using (Play p = Play.SecondLaunch())
		{
			// The balance is exactly the 30-buck price. The first game over shows the plain popup,
			// the second brings no offer, and only the third brings the unlock offer; accepting it
			// takes the balance to 0.
			Reward(p, "Bucks", 30);
			Start(p, "arcadeButton", "kitchenButton", "normButton");
			p.Do("tap cancelButton");
			Assert.Contains("+popup GameOverPopup", LoseArcade(p));
			p.Do("tap restartButton");
			Assert.DoesNotContain("DialogBuyWait", LoseArcade(p));
			p.Do("tap restartButton");
			Assert.Contains("UNLOCK THE FULL ARCADE MODE, WITH 3 LIVES, FOR 30 CRACK BUCKS?", LoseArcade(p));
			Assert.Contains("UPGRADE COMPLETE!", p.Do("tap yesButton"));
			Assert.Equal("0", p.Pref("bucks"));
			Assert.Equal("1", p.Pref("unlocked.ArcadeMode"));
			p.Do("tap cancelButton");
			// Full arcade has three lives, so the same two short throws only reach the second
			// strike mark and the game does not end.
			string run = LoseArcade(p);
			Assert.Contains("xxx/strike2: X", run);
			Assert.DoesNotContain("GameOverPopup", run);
		}
	}

	[Fact]
	public void M12_EscapeAsksToConfirmNoClosesYesQuits()
	{
		using (Play p = Play.SecondLaunch())
		{
			// Escape on the menu asks before quitting. Cancel closes the dialog and Quit stays
			// false; only yes sets it.
			Assert.Contains("+popup DialogYesNo\n", p.Do("key Escape"));
			Assert.Contains("CONFIRM EXIT", p.Output);
			p.Do("tap cancelButton");
			Assert.DoesNotContain("DialogYesNo", p.Screen);
			Assert.False(p.Quit);
			Assert.Contains("quit", p.Do("key Escape", "tap yesButton"));
			Assert.True(p.Quit);
		}
	}

	[Fact]
	public void M13_ServerMessagesCreditRewardsBuyThePreselectedBucksAndOpenStoreAndCashplay()
	{
		using (Play p = Play.SecondLaunch())
		{
			// On a second launch bucks are unset, as the next test shows, so the 40 bucks are the
			// whole balance.
			YerdyCallbacks.HandleRewards(new Dictionary<string, int> { { "Bucks", 40 }, { "Bombs", 3 } });
			p.Do("wait 0.2");
			Assert.Equal("40", p.Pref("bucks"));
			Assert.Equal("8", p.Pref("bombCount"));

			// TestCompleteNextPurchase lets the next purchase go through. The 40 bucks from the
			// reward plus the 125 from bucks125 make the 165 shown.
			GoogleIAB.TestCompleteNextPurchase();
			YerdyCallbacks.HandleInAppPurchase("bucks125");
			Assert.Contains("PURCHASE SUCCESSFUL, YOU NOW HAVE 165 CRACK BUCKS", p.Do("wait 1"));
			Assert.Equal("165", p.Pref("bucks"));

			// An item purchase opens the store with that item listed.
			YerdyCallbacks.HandleItemPurchase("Elvis");
			string store = p.Do("wait 2");
			Assert.Contains("scene Store", store);
			Assert.Contains("+control Elvis", store);

			// cashplay starts a SharpShooter game in the Kitchen with 10 shots.
			YerdyCallbacks.HandleNavigation("cashplay");
			string run = p.Do("wait 4");
			Assert.Contains("stage: Kitchen, MalePlumber", run);
			Assert.Contains("SharpShooterBubble/shotsLeft: 10", run);
		}
	}

	[Fact]
	public void M13_UnknownMessagesAreIgnoredAndAnUnpaidPurchaseFails()
	{
		using (Play p = Play.SecondLaunch())
		{
			// A currency, a product and a navigation target that the game does not handle change
			// nothing: no popup, no scene, and still no bucks pref.
			YerdyCallbacks.HandleRewards(new Dictionary<string, int> { { "Coins", 50 } });
			YerdyCallbacks.HandleInAppPurchase("bucks999");
			YerdyCallbacks.HandleNavigation("trophies");
			string after = p.Do("wait 1");
			Assert.DoesNotContain("popup", after);
			Assert.DoesNotContain("scene", after);
			Assert.Null(p.Pref("bucks"));

			// Without TestCompleteNextPurchase first, even a known product ends with the failure
			// notice and no bucks.
			YerdyCallbacks.HandleInAppPurchase("bucks25");
			Assert.Contains("PURCHASE WAS NOT COMPLETED", p.Do("wait 1"));
			Assert.Null(p.Pref("bucks"));
		}
	}
}
