// Stand-in for the Amazon GameCircle plug-in (GameCircle, GameCircleManager): inert, the service never becomes
// ready and no event fires.
using System;
using UnityEngine;

public static class GameCircle
{
	public static void init(bool supportsAchievements, bool supportsLeaderboards, bool supportsWhispersync, bool showPopups)
	{
	}

	public static void submitScore(string leaderboardId, long score)
	{
	}

	public static void updateAchievementProgress(string achievementId, float progress)
	{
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
