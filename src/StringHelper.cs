using System.Text;

public static class StringHelper {

	/// <summary>
	/// Drops the "(Clone)" Unity adds to the names of instantiated objects.
	/// </summary>
	public static string ParseOutClone(string name) {
		if (name == null) return null;
		return name.Replace("(Clone)", "").Trim();
	}

	/// <summary>
	/// Keeps only letters and digits, e.g. "Female Cop!" gives "FemaleCop"; purchases are saved under
	/// this form of an item's name.
	/// </summary>
	public static string ParseOutSpacesAndSymbols(string s) {
		if (s == null) return null;
		StringBuilder sb = new StringBuilder(s.Length);
		foreach (char c in s) {
			if (char.IsLetterOrDigit(c)) sb.Append(c);
		}
		return sb.ToString();
	}
}
