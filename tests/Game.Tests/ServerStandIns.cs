// Starts the game's server stand-ins (stubs/Servers) on this machine for a test, and points the game at them.
using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs Servers.dll as a child process, passing the data folder when one is given, and reads the
/// first four lines it prints, each a name and an address, to set GAME_PRICES_URL,
/// GAME_PROPERTIES_URL, GAME_CONTENT_URL, or GAME_NTP_HOST and GAME_NTP_PORT. Error output is read
/// and discarded so that its pipe cannot fill. Running points at the latest instance until Dispose
/// clears it, then kills the process and waits for it to exit.
/// </summary>
public sealed class ServerStandIns : IDisposable
{
	Process proc;

	public ServerStandIns(string dataFolder = null)
	{
		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Servers.dll"));
		if (dataFolder != null)
			psi.ArgumentList.Add(dataFolder);
		proc = Process.Start(psi);
		proc.ErrorDataReceived += (s, e) => { };
		proc.BeginErrorReadLine();
		for (int i = 0; i < 4; i++)
		{
			string[] p = proc.StandardOutput.ReadLine().Split(' ');
			if (p[0] == "prices") Environment.SetEnvironmentVariable("GAME_PRICES_URL", p[1]);
			if (p[0] == "properties") Environment.SetEnvironmentVariable("GAME_PROPERTIES_URL", p[1]);
			if (p[0] == "content") Environment.SetEnvironmentVariable("GAME_CONTENT_URL", p[1]);
			if (p[0] == "ntp")
			{
				Environment.SetEnvironmentVariable("GAME_NTP_HOST", p[1].Split(':')[0]);
				Environment.SetEnvironmentVariable("GAME_NTP_PORT", p[1].Split(':')[1]);
			}
		}
		Running = this;
	}

	public static ServerStandIns Running;

	public void Dispose()
	{
		Running = null;
		proc.Kill();
		proc.WaitForExit();
	}
}
