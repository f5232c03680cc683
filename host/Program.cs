// The start: runs the game as Unity would and wires standard input and output to the host.
using System;

static class Program
{
	static void Main(string[] args)
	{
		string prefs = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_PREFS_PATH");
		using (GameHost host = new GameHost(prefs))
		{
			Console.Write(host.Show());
			string line;
			while (!host.Quit && (line = Console.ReadLine()) != null)
			{
				// Piped commands are echoed, so the output reads as a transcript.
				if (Console.IsInputRedirected)
					Console.WriteLine("> " + line);
				Console.Write(host.Execute(line));
				Console.Out.Flush();
			}
		}
	}
}
