using UnityEngine;

/// <summary>
/// The device shape nearest to the screen's: 3:2 (iPhoneTall), 16:9 (iPhone5Tall) or 4:3 (iPadTall),
/// whichever way the screen is held.
/// </summary>
public static class AspectRatio {

	public enum DeviceRatio { iPhoneTall, iPhone5Tall, iPadTall }

	public static DeviceRatio GetNearest() {
		float longSide = System.Math.Max(Screen.width, Screen.height);
		float shortSide = System.Math.Max(1, System.Math.Min(Screen.width, Screen.height));
		float ratio = longSide / shortSide;

		// The borders are the midpoints between 4:3, 3:2 and 16:9.
		if (ratio < (4f / 3f + 1.5f) / 2f) return DeviceRatio.iPadTall;
		if (ratio > (1.5f + 16f / 9f) / 2f) return DeviceRatio.iPhone5Tall;
		return DeviceRatio.iPhoneTall;
	}
}
