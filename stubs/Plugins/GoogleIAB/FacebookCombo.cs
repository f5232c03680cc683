// Stand-in for the Prime31 social plug-in's FacebookCombo (FacebookHandler calls init only): inert.
public static class FacebookCombo
{
	public static void init()
	{
	}
}
