// Stand-in for the PlayHaven/MoPub "more games" binding: inert, shows nothing.
public static class PlayhaveniOSMoPubBinding
{
	public static void ShowMoreGames(string placement)
	{
	}
}
