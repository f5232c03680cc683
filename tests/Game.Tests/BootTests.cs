using Xunit;

public class BootTests
{
	[Fact]
	public void FirstLaunchGoesIntoTheZenTutorialGameAndCountsTheLaunch()
	{
		using (Play p = new Play())
		{
			Assert.Contains("scene Game", p.Screen);
			Assert.NotNull(p.Pref("FirStLnchIntoGame"));
		}
	}
}
