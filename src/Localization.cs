/// <summary>
/// Text lookup by key. The game ships its texts in English only, so there is no table to look in
/// and the English fallback the caller passes is the text.
/// </summary>
public static class Localization {

	public static string LocalizedString(string key, string fallback) {
		return fallback;
	}
}
