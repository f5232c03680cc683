// Stand-in for the Amazon GameCircle plug-in (GameCircle, GameCircleManager): inert, the service never becomes
// ready and no event fires. Score submissions and achievement reports are recorded in GameCircle.Recorded
// ("submitScore|<id>|<score>", "updateAchievementProgress|<id>|<percent>") for a test to read.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class GameCircle
{
	public static readonly List<string> Recorded = new List<string>();

	public static void init(bool supportsAchievements, bool supportsLeaderboards, bool supportsWhispersync, bool showPopups)
	{
	}

	public static void submitScore(string leaderboardId, long score)
	{
		Recorded.Add("submitScore|" + leaderboardId + "|" + score);
	}

	public static void updateAchievementProgress(string achievementId, float progress)
	{
		Recorded.Add("updateAchievementProgress|" + achievementId + "|" + progress.ToString(CultureInfo.InvariantCulture));
	}

	public static void loadIcon(string achievementId)
	{
	}

	public static void showLeaderboardsOverlay()
	{
	}
}

public class GameCircleManager : MonoBehaviour
{
	public static event Action serviceReadyEvent;
	public static event Action<string> serviceNotReadyEvent;
	public static event Action updateAchievementSucceededEvent;
	public static event Action<string> updateAchievementFailedEvent;
}
