/// <summary>
/// Bools kept in KeychainPrefs as the ints 1 and 0; an absent key reads as false.
/// </summary>
public static class BoolPrefs {

	public static bool KeychainPrefsGetBool(string key) {
		return KeychainPrefs.GetInt(key, 0) != 0;
	}

	public static void KeychainPrefsSetBool(string key, bool value) {
		KeychainPrefs.SetInt(key, value ? 1 : 0);
	}
}
