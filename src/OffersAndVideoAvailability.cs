using UnityEngine;

/// <summary>
/// Whether the ad network has rewarded videos or an offer wall to show, and so whether the
/// "free bucks" entry is offered.
/// </summary>
public static class OffersAndVideoAvailability
{
	public static bool VideoAvailable
	{
		get { return BrinerexVideoManager.instance != null && BrinerexVideoManager.instance.IsVideoAvailable(); }
	}

	public static bool OffersAvailable
	{
		get { return BrinerexOfferwallManager.instance != null && BrinerexOfferwallManager.instance.CanShowOffers(); }
	}

	public static bool ShouldShowOffersAndVideosButton
	{
		get { return VideoAvailable || OffersAvailable; }
	}
}
