using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The game's analytics: every event is written to the log as one "Stats:" line. Per-game counters
/// are gathered between StartGameSession and EndGameSession and reported with the session's end.
/// The Yerdy calls the game needs are made by the callers themselves.
/// </summary>
public static class StatsTracking
{
	// Special shots of the current game (Projectile counts them).
	public static int swoosh;
	public static int sniper;
	public static int rim;
	public static int trick;
	public static int spine;

	/// <summary>
	/// Bucket bounds for reporting scores.
	/// </summary>
	public static int[] scoreRanges = { 0, 10, 25, 50, 100, 250, 500, 1000, 2500, 5000, 10000 };

	static Dictionary<string, float> timedEvents = new Dictionary<string, float>();

	static bool inSession;
	static string sessionMode;
	static string sessionModel;
	static float sessionStart;
	static float coinsEarned;
	static float secondsIdle;
	static int bucksEarned;
	static int bombsUsed;
	static int shotsMade;
	static int shotsMissed;

	public static void logEvent(string eventName)
	{
		Record(eventName, null);
	}

	public static void logEvent(string eventName, string paramName, string paramValue)
	{
		Record(eventName, paramName + "=" + paramValue);
	}

	public static void logEvent(string eventName, params Pair<string, string>[] parameters)
	{
		StringBuilder sb = new StringBuilder();
		foreach (Pair<string, string> parameter in parameters)
		{
			if (sb.Length > 0)
				sb.Append(", ");
			sb.Append(parameter.First).Append("=").Append(parameter.Second);
		}
		Record(eventName, sb.ToString());
	}

	public static void startTimedEvent(string eventName)
	{
		timedEvents[eventName] = Time.realtimeSinceStartup;
	}

	public static void endTimedEvent(string eventName)
	{
		float started;
		if (timedEvents.TryGetValue(eventName, out started))
		{
			timedEvents.Remove(eventName);
			Record(eventName, "Seconds=" + (int)(Time.realtimeSinceStartup - started));
		}
	}

	public static void StartGameSession(string gameMode, Outfit.CharacterModel model)
	{
		inSession = true;
		sessionMode = gameMode;
		sessionModel = model.ToString();
		sessionStart = Time.realtimeSinceStartup;
		coinsEarned = 0;
		secondsIdle = 0;
		bucksEarned = bombsUsed = shotsMade = shotsMissed = 0;
		swoosh = sniper = rim = trick = spine = 0;
		Record("Game Session Start", "Mode=" + gameMode + ", Model=" + sessionModel);
	}

	/// <summary>
	/// A null score is a game without one (Zen). Ending with no session open does nothing.
	/// </summary>
	public static void EndGameSession(int? score)
	{
		if (!inSession)
			return;
		inSession = false;
		Record("Game Session End", "Mode=" + sessionMode + ", Model=" + sessionModel
			+ ", Score=" + (score.HasValue ? ToRange(score.Value, scoreRanges) : "none")
			+ ", Seconds=" + (int)(Time.realtimeSinceStartup - sessionStart)
			+ ", Coins=" + (int)coinsEarned + ", Bucks=" + bucksEarned + ", Bombs=" + bombsUsed
			+ ", Made=" + shotsMade + ", Missed=" + shotsMissed + ", Idle=" + (int)secondsIdle
			+ ", CrackInOne=" + swoosh + ", Sniper=" + sniper + ", Rim=" + rim + ", Trick=" + trick + ", BackSurf=" + spine);
	}

	public static void LogStoreEnter(string origin)
	{
		Record("Store Enter", "Origin=" + origin);
	}

	public static void LogUnlock(string how, string where, string itemName, bool inGame)
	{
		Record("Unlock", "How=" + how + ", Where=" + where + ", Item=" + itemName + ", InGame=" + inGame);
	}

	public static void CoinsEarned(float amount)
	{
		coinsEarned += amount;
	}

	public static void BuckEarned()
	{
		bucksEarned++;
	}

	public static void BombUsed()
	{
		bombsUsed++;
	}

	public static void ShotMade()
	{
		shotsMade++;
	}

	public static void ShotMissed()
	{
		shotsMissed++;
	}

	public static void SecondsIdle(float seconds)
	{
		secondsIdle += seconds;
	}

	/// <summary>
	/// tierIndex 0..4 is reaching the first to fifth combo tier.
	/// </summary>
	public static void CoinMultiplierBoost(int tierIndex)
	{
		Record("Coin Multiplier", "Tier=" + (tierIndex + 1));
	}

	/// <summary>
	/// The bucket holding value: "25-49" between two bounds, "10000+" past the last, "<0" before
	/// the first.
	/// </summary>
	public static string ToRange(int value, int[] ranges)
	{
		if (ranges == null || ranges.Length == 0)
			return value.ToString();
		if (value < ranges[0])
			return "<" + ranges[0];
		for (int i = 0; i < ranges.Length - 1; i++)
		{
			if (value < ranges[i + 1])
				return ranges[i] + "-" + (ranges[i + 1] - 1);
		}
		return ranges[ranges.Length - 1] + "+";
	}

	static void Record(string eventName, string parameters)
	{
		Debug.Log("Stats: " + eventName + (string.IsNullOrEmpty(parameters) ? "" : " {" + parameters + "}"));
	}
}
