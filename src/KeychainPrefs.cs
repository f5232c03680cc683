using UnityEngine;

/// <summary>
/// The keychain store for progress and purchases. On this Android build it is the same store as
/// PlayerPrefs: GameData writes choices through PlayerPrefs and reads them back through here, so
/// every call forwards to PlayerPrefs.
/// </summary>
public static class KeychainPrefs {

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }

	public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
	public static int GetInt(string key, int defaultValue) { return PlayerPrefs.GetInt(key, defaultValue); }
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }

	public static float GetFloat(string key) { return PlayerPrefs.GetFloat(key); }
	public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }

	/// <summary>
	/// An absent key reads as "", which callers split.
	/// </summary>
	public static string GetString(string key) { return PlayerPrefs.GetString(key, ""); }
	public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }

	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
	public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
	public static void Save() { PlayerPrefs.Save(); }
}
