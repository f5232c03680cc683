using UnityEngine;

/// <summary>
/// The in-game ad banner. Nothing is shown once ads were bought.
/// </summary>
public static class BannerHandler
{
	static bool created;

	static bool AdsPurchased
	{
		get { return GameData.GetInstance != null && GameData.GetInstance.adsPurchased; }
	}

	/// <summary>
	/// Creates the banner hidden, so it is ready when a game shows it.
	/// </summary>
	public static void PrecacheBanner()
	{
		if (AdsPurchased || created)
			return;
		BrinerexBannerManager.ShowBannerIfAvailable = false;
		BrinerexBannerManager.CreateBanner(false);
		created = true;
	}

	public static void ShowBanner()
	{
		if (AdsPurchased)
		{
			HideBanner();
			return;
		}
		PrecacheBanner();
		BrinerexBannerManager.ShowBannerIfAvailable = true;
	}

	public static void HideBanner()
	{
		BrinerexBannerManager.ShowBannerIfAvailable = false;
	}
}
