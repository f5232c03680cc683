// Menus and meta (M9, M10, M14, M15, M16): the trophy room, achievements, timed bombs and reminders, the
// price list and network time, driven through the host's commands.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using static Play;

public class MetaTests
{
	// Throws that hit, one at a time, closing the tips that come up and opening each mystery box, until
	// done (told all that was printed) or max throws; returns what was printed.
	static string Throw(Play p, int max, Func<string, bool> done)
	{
		// Output from every throw accumulates here, so done also sees banners printed in earlier
		// iterations.
		StringBuilder seen = new StringBuilder();
		// done is checked before each throw, so a condition that is already true stops the loop
		// with no throw; max bounds the loop when the condition never comes true.
		for (int i = 0; i < max && !done(seen.ToString()); i++)
		{
			// The screen is read once per iteration, before any tap, so the tip check and the box
			// search both use the screen as it was before this throw.
			string screen = p.Screen;
			// A tip dialog is closed first so the throw that follows reaches the play field.
			if (screen.Contains("cancelButton"))
				seen.Append(p.Do("tap cancelButton"));
			// Captures the coordinates of the first box listed, so "MysteryBox(Clone) at 120 340"
			// becomes "touch 120 340".
			Match box = Regex.Match(screen, @"MysteryBox\(Clone\) at (\d+) (\d+)");
			// When a box is present it is touched instead of thrown at, so that iteration counts
			// toward max without a hit; the 0.2 s wait lets the result print.
			seen.Append(p.Do(box.Success ? "touch " + box.Groups[1] + " " + box.Groups[2] : Hit, "wait 0.2"));
		}
		return seen.ToString();
	}

	// A Zen game from the menu with the tutorials switched off in the options (bombs work from the start).
	static void Zen(Play p)
	{
		// Tapping tutorialButton inside options turns the tutorials off, and cancel returns to the
		// menu; the final wait lets the level load.
		p.Do("tap optionsButton", "tap tutorialButton", "tap cancelButton", "tap zenButton", "tap kitchenButton", "tap normButton", "wait 1");
	}

	// Waits (in real time: the servers answer in real time, the time server's first answer takes a few
	// seconds here) until the game has saved key.
	static bool Await(Play p, string key, int tenths = 60)
	{
		// Each round sleeps 100 ms of real time and advances game time by 0.1 s, so the default 60
		// rounds give about six seconds of each; the loop stops as soon as the key is saved.
		for (int i = 0; i < tenths && p.Pref(key) == null; i++)
		{
			Thread.Sleep(100);
			p.Do("wait 0.1");
		}
		// Reading the pref again means a key saved during the last round still counts.
		return p.Pref(key) != null;
	}

	// The server stand-ins with the time server's clock moved by offset seconds.
	static ServerStandIns Servers(int offset, string dataFolder = null)
	{
		Environment.SetEnvironmentVariable("SERVERS_NTP_OFFSET", offset.ToString());
		try { return new ServerStandIns(dataFolder); }
		finally { Environment.SetEnvironmentVariable("SERVERS_NTP_OFFSET", null); }
	}

	// ---------------------------------------------------------------------------------------------
	// M9 Trophy room

	// Every wall of the trophy room, from the first page to the last.
	static string Walls(Play p)
	{
		// Three prevPage taps reach the first of the four walls from any page, the screen then
		// shows that wall, and three nextPage taps print the other three, so the joined text
		// covers every wall.
		return p.Do("tap prevPage", "tap prevPage", "tap prevPage") + p.Screen + p.Do("tap nextPage", "tap nextPage", "tap nextPage");
	}

	[Fact]
	public void M9_WonTrophiesShowLitAndNewOnTheirWallsAndARewardIsUnlockedEarlyWithBucks()
	{
		using (Play first = new Play())
		{
			// Throws until at least two trophies are saved as newly won, which is when the
			// comma-separated list contains a comma.
			Throw(first, 200, _ => (first.Pref("NewTrophiesWon") ?? "").Contains(","));
			string[] won = first.Pref("NewTrophiesWon").Split(',');
			// The balance is read before relaunching so the unlock cost can be checked as a
			// difference.
			int bucks = int.Parse(first.Pref("bucks"));
			using (Play p = Play.SecondLaunch(first))
			{
				// Cancel closes the popup that appears on entering the trophy room.
				string walls = p.Do("tap trophyButton", "wait 1", "tap cancelButton") + Walls(p);
				foreach (string t in won)
					Assert.Contains(t + " (new)", walls);
				foreach (string wall in new[] { "GARAGE", "GARDEN", "KITCHEN", "PLUMBING" })
					Assert.Contains("collectionDisplayName: " + wall, walls);
				// Viewing the walls clears the saved list of new trophies.
				Assert.Null(p.Pref("NewTrophiesWon"));
				Assert.Contains("scene MainMenu", p.Do("wait 1", "tap cancelButton"));
				walls = p.Do("tap trophyButton", "wait 1") + Walls(p);
				foreach (string t in won)
					Assert.Matches(Regex.Escape(t) + "(,|\n)", walls);
				Assert.DoesNotContain("(new)", walls);
				Assert.Contains("GARAGE", p.Do("tap prevPage", "tap prevPage", "tap prevPage"));
				// After paging back to the first wall, the locked icon offers the BouncyBall
				// unlock for 10 bucks.
				Assert.Contains("COLLECT THE BOUNCYBALL TROPHY OR UNLOCK NOW FOR 10 CRACK BUCKS", p.Do("tap LockedIconButton(Clone)"));
				Assert.Contains("-control LockedIconButton(Clone)", p.Do("tap yesButton"));
				Assert.Equal("1", p.Pref("unlocked.BouncyBall"));
				Assert.Equal((bucks - 10).ToString(), p.Pref("bucks"));
			}
		}
	}

	[Fact]
	public void TheTrophyRoomPagesOneWallAtATimeAndTooFewBucksForAnUnlockOpensTheBucksPopup()
	{
		using (Play p = Play.SecondLaunch())
		{
			// Cancel closes the popup shown on entering the room; the room opens on the Garage
			// wall with no previous-page control.
			p.Do("tap trophyButton", "wait 1", "tap cancelButton");
			Assert.Contains("shelves: Spark Plug (dark), Tire (dark), Toolbox (dark), Golden Hubcap (dark)", p.Screen);
			Assert.Contains("text Garage/collectionDisplayName: GARAGE", p.Screen);
			Assert.DoesNotContain("GARDEN", p.Screen);
			Assert.DoesNotContain("prevPage", p.Screen);
			string pages = p.Do("tap nextPage", "tap nextPage", "tap nextPage");
			Assert.Contains("text Garden/collectionDisplayName: GARDEN", pages);
			Assert.Contains("text Kitchen/collectionDisplayName: KITCHEN", pages);
			Assert.Contains("text Plumbing/collectionDisplayName: PLUMBING", p.Screen);
			Assert.DoesNotContain("GARAGE", p.Screen);
			Assert.DoesNotContain("nextPage", p.Screen);
			// A fresh second launch cannot afford 50 bucks, so yes opens the bucks popup instead
			// of unlocking, and bucksToDateSpent stays at 0.
			Assert.Contains("UNLOCK NOW FOR 50 CRACK BUCKS", p.Do("tap LockedIconButton(Clone)"));
			Assert.Contains("+popup DollarMoneyPopup", p.Do("tap yesButton"));
			Assert.Null(p.Pref("unlocked.Elvis"));
			Assert.Equal("0", p.Pref("bucksToDateSpent"));
		}
	}

	[Fact]
	public void TheTrophyRoomShowsADotForEachWallWithTheOpenPageLit()
	{
		using (Play p = Play.SecondLaunch())
		{
			p.Do("tap trophyButton", "wait 1", "tap cancelButton");
			Assert.Contains("pages: Garage (lit), Garden, Kitchen, Plumbing", p.Screen);
			p.Do("tap nextPage");
			Assert.Contains("pages: Garage, Garden (lit), Kitchen, Plumbing", p.Screen);
		}
	}

	// ---------------------------------------------------------------------------------------------
	// M10 Achievements

	[Fact]
	public void M10_StreaksOfTenAndThirtyUnlockTheirAchievementsWithABannerAndAreSaved()
	{
		using (Play p = new Play())
		{
			// Throws until the thirty-streak banner appears; the ten-streak banner is printed
			// earlier in the same run.
			string banners = Throw(p, 60, seen => seen.Contains("PRECISION"));
			Assert.Contains("text AchievementsPopup/achievementText: STEADY SHOT", banners);
			Assert.Contains("text AchievementsPopup/achievementText: PRECISION", banners);
			// A finished achievement is saved as "100", and both appear in the new list in the
			// order they were earned.
			Assert.Equal("100", p.Pref("combo.inarow10"));
			Assert.Equal("100", p.Pref("combo.inarow30"));
			Assert.Equal("combo.inarow10,combo.inarow30", p.Pref("achieve.newlist"));
		}
	}

	[Fact]
	public void AnAchievementEarnedShowsDoneAndNewOnTheAchievementsScreenWhoseVisitClearsTheBadge()
	{
		Play first = new Play();
		Throw(first, 15, seen => seen.Contains("STEADY SHOT"));
		// Two bombs are detonated so that Bomb Amateur shows 2 of 20, which prints as 10%.
		first.Do(Hit, "tap bombButton", "wait 1", Hit, "tap bombButton", "wait 1");
		using (Play p = Play.SecondLaunch(first))
		{
			// The badge counts the one achievement that is still new.
			Assert.Contains("text Badge(Clone)/countText: 1", p.Screen);
			string list = p.Do("tap achievementButton", "wait 2");
			Assert.Contains(": Steady Shot - Got 10 in a row - 100% (new)\n", list);
			Assert.Contains(": Precision - Get 30 in a row - 0%\n", list);
			Assert.Contains(": Bomb Amateur - Detonate 20 bombs - 10%\n", list);
			Assert.Contains("scene MainMenu", p.Do("tap backButton"));
			// Leaving the achievements screen removes the badge and clears the saved new list.
			Assert.DoesNotContain("countText", p.Screen);
			Assert.Null(p.Pref("achieve.newlist"));
		}
	}

	[Fact]
	public void AnAchievementReachedAgainIsCountedButAnnouncedOnlyOnce()
	{
		using (Play p = Play.SecondLaunch())
		{
			// Zen mode is used so bombs are available from the start.
			Zen(p);
			Assert.Contains("STEADY SHOT", Throw(p, 15, seen => seen.Contains("STEADY SHOT")));
			// A short throw breaks the streak, and the wait lets the game settle before a second
			// streak of ten begins.
			p.Do(Short, "wait 5");
			// The second streak prints its streak text but no new banner; the extra wait catches a
			// banner that is late.
			Assert.DoesNotContain("STEADY SHOT", Throw(p, 15, seen => seen.Contains("10 SHOT STREAK")) + p.Do("wait 3"));
			// The ".c" key counts how many times the achievement was reached, here 2, while the
			// new list still holds a single entry.
			Assert.Equal("2", p.Pref("combo.inarow10.c"));
			Assert.Equal("combo.inarow10", p.Pref("achieve.newlist"));
		}
	}

	[Fact]
	public void AnOutfitPlayedCountsTowardTopModelWhichNeedsEveryOutfit()
	{
		using (Play p = Play.SecondLaunch())
		{
			// Cancel closes the store's opening popup before the Original outfit is selected.
			p.Do("tap storeButton", "tap cancelButton", "tap OutfitsTab", "tap Original", "tap backButton");
			Assert.DoesNotContain("TOP MODEL", p.Do("tap zenButton", "tap kitchenButton", "tap normButton", "wait 4"));
			// The outfit played is recorded, but Top Model is not earned with only one outfit.
			Assert.Equal("Original", p.Pref("achieve.usedOutfits"));
			Assert.Null(p.Pref("fashion.top"));
		}
	}

	// ---------------------------------------------------------------------------------------------
	// M14 Timed rewards. The game's clock is the phone's: the next launch runs the host in its own
	// process under faketime, on the same saved values, as the phone would be days later.

	static string LaunchLater(Play p, string shift, params string[] commands)
	{
		// The session is closed before the separate process starts on the same prefs file.
		p.Dispose();
		ProcessStartInfo psi = new ProcessStartInfo("faketime") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		// For example, shift "+2d" runs the host two days ahead of the real clock, on the
		// session's prefs file.
		foreach (string a in new[] { "-f", shift, "dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"), Path.Combine(p.Dir, "prefs.txt") })
			psi.ArgumentList.Add(a);
		// Leaves the monotonic clock unshifted, so only wall-clock time moves.
		psi.Environment["FAKETIME_DONT_FAKE_MONOTONIC"] = "1";
		using (Process proc = Process.Start(psi))
		{
			// All commands are written at once, followed by quit, and input is closed so the host
			// runs them and exits; output is read to the end before waiting so a full pipe cannot
			// block the host.
			proc.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
			proc.StandardInput.Close();
			string output = proc.StandardOutput.ReadToEnd();
			proc.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void M14_BackAfterTwoDaysBombsRegenerateUpToTheCapPlusTheComebackBonusAndRemindersWereSet()
	{
		Play p = Play.SecondLaunch();
		Zen(p);
		// Two detonations take the count from the cap of 5 down to 3.
		p.Do(Hit, "tap bombButton", "wait 1", Hit, "tap bombButton", "wait 1");
		Assert.Equal("3", p.Pref("bombCount"));
		string paused = p.Do("pause");
		// Pausing prints the reminders the game schedules.
		Assert.Contains(": You have 5 bombs! Take another crack at it!", paused);
		Assert.Contains("notification 2 at ", paused);
		Assert.Contains("notification 3 at ", paused);
		Assert.Contains("UTC: Plumber Crack misses you. Come back now for 3 free bombs!", paused);
		string later = LaunchLater(p, "+2d", "prefs bombCount");
		Assert.Contains("text DialogOK/mainText: YOU EARNED 5 BOMBS WHILE YOU WERE AWAY!", later);
		// Two days away refill 3 up to the cap of 5 (2 bombs), and the comeback bonus adds 3 more:
		// 3 + 2 + 3 = 8, which matches the 5 earned in the dialog.
		Assert.Contains("bombCount = 8", later);
	}

	[Fact]
	public void TheComebackRemindersAreSetToTheMinuteOfTheirSlot()
	{
		// Reminder 2 always falls on 17:30 UTC, whatever minute the pause happens.
		using (Play p = Play.SecondLaunch())
			Assert.Matches(@"notification 2 at \S+ 17:30 UTC: Plumber Crack misses you", p.Do("pause"));
	}

	[Fact]
	public void InGameABombRegeneratesEveryFiveMinutesOnlyBelowTheCap()
	{
		using (Play p = Play.SecondLaunch())
		{
			Zen(p);
			// At the cap of 5, no countdown is shown.
			Assert.DoesNotContain("bombRegenCountdownText", p.Do("wait 3"));
			p.Do(Hit, "tap bombButton");
			Assert.Contains("text BombCounter/bombCountText: 4", p.Output);
			// One bomb below the cap starts the five-minute countdown.
			Assert.Contains("text BombCounter/bombRegenCountdownText: 4:59", p.Do("wait 2"));
			// 305 s covers the five minutes and brings the count back to 5, and the countdown then
			// disappears.
			Assert.Contains("text BombCounter/bombCountText: 5", p.Do("wait 305"));
			Assert.DoesNotContain("bombRegenCountdownText", p.Do("wait 3"));
			Assert.Equal("5", p.Pref("bombCount"));
		}
	}

	[Fact]
	public void APhoneClockTurnedBackGivesNoBombsOnTheNextLaunch()
	{
		Play p = Play.SecondLaunch();
		Zen(p);
		p.Do(Hit, "tap bombButton", "wait 1", "pause");
		// Moving the clock two days back gives no regeneration, so the count stays at the 4 left
		// after one bomb.
		string later = LaunchLater(p, "-2d", "prefs bombCount");
		Assert.DoesNotContain("WHILE YOU WERE AWAY", later);
		Assert.Contains("bombCount = 4", later);
	}

	// ---------------------------------------------------------------------------------------------
	// M15 Price list

	static string ArcadeUpgradePrice(Play p)
	{
		// The price is taken from the dialog's text, and cancel closes the dialog so later taps
		// start from the menu.
		string dialog = p.Do("tap arcadeUnlockButton");
		p.Do("tap cancelButton");
		// Returns an empty string when no price is found, which fails the equality checks.
		return Regex.Match(dialog, @"FOR (\d+) CRACK BUCKS").Groups[1].Value;
	}

	static string Md5(string file)
	{
		StringBuilder sb = new StringBuilder();
		// Hex-encodes the MD5 of the file's bytes in lowercase, the form compared with the saved
		// FetchPricesSig.
		foreach (byte b in MD5.HashData(File.ReadAllBytes(file)))
			sb.Append(b.ToString("x2"));
		return sb.ToString();
	}

	[Fact]
	public void M15_ANewerPriceListFromTheServerIsAppliedCachedWithItsSignatureAndUsedOffline()
	{
		// A fresh temporary folder per run keeps served price data separate between runs.
		string data = Path.Combine(Path.GetTempPath(), "game-prices-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(data, "prices", "Google", "1.0"));
		// The served list lowers the arcade upgrade to 20 and the time-attack upgrade to 25.
		File.WriteAllText(Path.Combine(data, "prices", "Google", "1.0", "prices.txt"), "[UPG_ARCADE1_KEY][20][normal]\n[UPG_TIMEATTACK1_KEY][25][normal]\n");
		Play first = new Play();
		using (Play p = Play.SecondLaunch(first))
			Assert.Equal("30", ArcadeUpgradePrice(p));
		string cache = Path.Combine(first.Dir, "data", "prices.txt");
		using (Servers(0, data))
		using (Play p = Play.SecondLaunch(first))
		{
			// FetchPricesLastDownload is saved once the served list has been fetched.
			Assert.True(Await(p, "FetchPricesLastDownload"));
			Assert.Equal("20", ArcadeUpgradePrice(p));
			Assert.Contains("FOR 25 CRACK BUCKS", p.Do("tap timeAttackUnlockButton"));
			// The cache holds the served list unchanged, and its MD5 is saved as the signature.
			Assert.Equal(File.ReadAllText(Path.Combine(data, "prices", "Google", "1.0", "prices.txt")), File.ReadAllText(cache));
			Assert.Equal(Md5(cache), p.Pref("FetchPricesSig"));
		}
		// A launch with no servers still uses the cached 20.
		using (Play p = Play.SecondLaunch(first))
			Assert.Equal("20", ArcadeUpgradePrice(p));
	}

	[Fact]
	public void WithNoNetworkTheBundledListIsUsedAndACacheWithABadSignatureIsReplacedByIt()
	{
		using (Play first = new Play())
		{
			string cache = Path.Combine(first.Dir, "data", "prices.txt");
			Assert.Contains("[UPG_ARCADE1_KEY][30][normal]", File.ReadAllText(cache));
			Assert.Equal(Md5(cache), first.Pref("FetchPricesSig"));
			// Changes the cached price to 1 without updating the signature, so the two no longer
			// match.
			File.WriteAllText(cache, File.ReadAllText(cache).Replace("[UPG_ARCADE1_KEY][30]", "[UPG_ARCADE1_KEY][1]"));
			using (Play p = Play.SecondLaunch(first))
			{
				// Because of the mismatch, the bundled list replaces the cache, the price is 30
				// again and the saved signature matches the new file.
				Assert.Equal("30", ArcadeUpgradePrice(p));
				Assert.Contains("[UPG_ARCADE1_KEY][30][normal]", File.ReadAllText(cache));
				Assert.Equal(Md5(cache), p.Pref("FetchPricesSig"));
			}
		}
	}

	// ---------------------------------------------------------------------------------------------
	// M16 Network time

	[Fact]
	public void M16_TheTimeComesFromTheTimeServerAndStampsTheBundle()
	{
		// Sets the time server's clock ten days behind (−864000 s).
		using (Servers(-10 * 86400))
		using (Play p = new Play())
		{
			Assert.True(Await(p, "BundleDate"));
			DateTime bundle = DateTime.Parse(p.Pref("BundleDate"), CultureInfo.CurrentCulture);
			// The bundle date lags the real clock by the ten-day offset, within 0.1 day either
			// way.
			Assert.InRange((DateTime.Now - bundle).TotalDays, 9.9, 10.1);
		}
	}

	[Fact]
	public void ATimeServerThatDoesNotAnswerIsAskedAgainThirtySecondsLater()
	{
		// Each launch asks a time server that takes the question and never answers; 30 s of game time
		// later (sooner than the clock at the main menu here) the game asks again.
		using (new ServerStandIns())
		using (UdpClient silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
		{
			// Points the game at the silent socket; this is set after ServerStandIns because its
			// constructor sets GAME_NTP_PORT too.
			Environment.SetEnvironmentVariable("GAME_NTP_PORT", ((IPEndPoint)silent.Client.LocalEndPoint).Port.ToString());
			using (Play p = Play.SecondLaunch())
			{
				// The questions of the first launch and of this one.
				IPEndPoint from = null;
				// Each receive throws if no question arrives within 5 s, which fails the test.
				silent.Client.ReceiveTimeout = 5000;
				silent.Receive(ref from);
				silent.Receive(ref from);
				// 31 s of game time passes the 30 s retry interval, so a third question arrives.
				p.Do("wait 31");
				silent.Receive(ref from);
			}
		}
	}

	[Fact]
	public void WithTheTimeServerDownThereIsNoNetworkTimeAndNoBundleClock()
	{
		using (Play p = new Play())
			Assert.False(Await(p, "BundleDate", 20));
	}
}
