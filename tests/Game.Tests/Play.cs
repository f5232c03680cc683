// Drives the game through the host's own commands, as a player at the terminal would.
using System;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
	// A swipe up the middle that reaches the crack, and one that falls short.
	public const string Hit = "swipe 320 100 320 450 0.25", Short = "swipe 320 100 320 300 0.5";

	public readonly string Dir;
	GameHost host;
	public string Output = "";

	// A new player: fresh saved values and data folder. The servers' addresses point at a closed
	// port of this machine unless a test starts the server stand-in.
	public Play(string dir = null)
	{
		Dir = dir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Dir);
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Dir, "data"));
		if (ServerStandIns.Running == null)
		{
			foreach (string v in new[] { "GAME_PRICES_URL", "GAME_PROPERTIES_URL", "GAME_CONTENT_URL" })
				Environment.SetEnvironmentVariable(v, "http://127.0.0.1:9/");
			Environment.SetEnvironmentVariable("GAME_NTP_HOST", "127.0.0.1");
			Environment.SetEnvironmentVariable("GAME_NTP_PORT", "9");
		}
		host = new GameHost(Path.Combine(Dir, "prefs.txt"));
		Output = host.Show();
	}

	// Runs the commands; returns (and keeps in Output) what they printed.
	public string Do(params string[] commands)
	{
		StringBuilder sb = new StringBuilder();
		foreach (string c in commands)
			sb.Append("> ").Append(c).Append('\n').Append(host.Execute(c));
		return Output = sb.ToString();
	}

	public string Screen { get { return host.Show(); } }
	public bool Quit { get { return host.Quit; } }

	public string Pref(string key)
	{
		foreach (string line in host.Execute("prefs " + key).Split('\n'))
			if (line.StartsWith(key + " = ", StringComparison.Ordinal))
				return line.Substring(key.Length + 3);
		return null;
	}

	// The player's second launch (the first went straight into the Zen tutorial game): the main menu,
	// its Zen hint closed.
	public static Play SecondLaunch(Play first = null)
	{
		Play p = (first ?? new Play()).Restart();
		p.Do("tap cancelButton");
		return p;
	}

	// The same player starts the game again: what was saved stays.
	public Play Restart()
	{
		host.Dispose();
		return new Play(Dir);
	}

	public void Dispose()
	{
		host.Dispose();
	}
}
