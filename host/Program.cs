// The start: plays Unity's part (scene builders and the command loop arrive with the host issue).
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
