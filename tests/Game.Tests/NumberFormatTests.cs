using Xunit;

public class NumberFormatTests
{
	[Fact]
	public void LargeValuesAreShortenedAndSmallOnesGrouped()
	{
		Assert.Equal("1M234K", UtilScript.FormatLargeValues(1234567));
		Assert.Equal("250K", UtilScript.FormatLargeValues(250000));
		Assert.Equal("45,678", UtilScript.FormatLargeValues(45678));
		Assert.Equal("0", UtilScript.FormatLargeValues(0));
	}
}
