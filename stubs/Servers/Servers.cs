// Stand-in for the game's servers, on 127.0.0.1 only: the web host of the price list (FetchPrices), the
// properties file (FetchProperties) and the store's downloadable content (ContentDownloader), all served as
// plain files from a data folder; and the NTP time server (FetchTime), answering from this machine's clock
// (moved on by env SERVERS_NTP_OFFSET seconds, so a test can be days later).
// Usage: Servers [dataFolder] [--http PORT] [--ntp PORT]   (or env SERVERS_DATA, SERVERS_HTTP_PORT, SERVERS_NTP_PORT)
// Default folder: data/ beside the program; default ports 0 = a free port. The addresses are printed on stdout.
// Folder layout (the paths the game asks for): <bucketFolder>/<platform>/<minor version>/prices.txt (FetchPrices),
// properties.txt (FetchProperties), <bucket>/content.txt and <bucket>/<file> (ContentDownloader).
// The game reads: GAME_PRICES_URL and GAME_CONTENT_URL = "http://127.0.0.1:PORT/", GAME_PROPERTIES_URL = that + "properties.txt",
// GAME_NTP_HOST = 127.0.0.1, GAME_NTP_PORT = PORT.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class Servers
{
	static string root;

	static void Main(string[] args)
	{
		string dir = Environment.GetEnvironmentVariable("SERVERS_DATA"), httpPort = Environment.GetEnvironmentVariable("SERVERS_HTTP_PORT"), ntpPort = Environment.GetEnvironmentVariable("SERVERS_NTP_PORT");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--http") httpPort = args[++i];
			else if (args[i] == "--ntp") ntpPort = args[++i];
			else dir = args[i];
		}
		root = Path.GetFullPath(dir ?? Path.Combine(AppContext.BaseDirectory, "data")).TrimEnd('/') + "/";

		var http = new TcpListener(IPAddress.Loopback, int.Parse(httpPort ?? "0"));
		http.Start();
		var ntp = new UdpClient(new IPEndPoint(IPAddress.Loopback, int.Parse(ntpPort ?? "0")));
		string web = "http://127.0.0.1:" + ((IPEndPoint)http.LocalEndpoint).Port + "/";
		Console.WriteLine("prices " + web);
		Console.WriteLine("properties " + web + "properties.txt");
		Console.WriteLine("content " + web);
		Console.WriteLine("ntp 127.0.0.1:" + ((IPEndPoint)ntp.Client.LocalEndPoint).Port);
		Console.Out.Flush();

		new Thread(() => Ntp(ntp)) { IsBackground = true }.Start();
		while (true)
		{
			TcpClient client = http.AcceptTcpClient();
			ThreadPool.QueueUserWorkItem(_ => Serve(client));
		}
	}

	// One GET per connection: the file at the path (query ignored), or a 404 with a storage error body,
	// which is what FetchPrices looks for ("<Error><Code>").
	static void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			try
			{
				var reader = new StreamReader(stream, Encoding.ASCII);
				string[] request = (reader.ReadLine() ?? "").Split(' ');
				while (!string.IsNullOrEmpty(reader.ReadLine())) { }
				string path = request.Length > 1 ? Uri.UnescapeDataString(request[1].Split('?')[0]) : "/";
				string file = Path.GetFullPath(Path.Combine(root, path.TrimStart('/')));
				bool found = file.StartsWith(root) && File.Exists(file);
				byte[] body = found ? File.ReadAllBytes(file)
					: Encoding.ASCII.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<Error><Code>NoSuchKey</Code><Message>The specified key does not exist.</Message></Error>");
				string type = !found ? "application/xml" : file.EndsWith(".txt") ? "text/plain; charset=utf-8" : "application/octet-stream";
				Console.Error.WriteLine("http " + (found ? 200 : 404) + " " + path);
				byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: " + type
					+ "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				if (request[0] != "HEAD") stream.Write(body, 0, body.Length);
			}
			catch (IOException) { }
		}
	}

	// SNTP server (RFC 4330): a 48-byte reply whose timestamps (seconds since 1900 UTC, 32.32 fixed point) are
	// this machine's clock; FetchTime reads the transmit timestamp at offset 40.
	static void Ntp(UdpClient udp)
	{
		while (true)
		{
			try
			{
				var from = new IPEndPoint(IPAddress.Any, 0);
				byte[] q = udp.Receive(ref from);
				if (q.Length < 48) continue;
				var a = new byte[48];
				a[0] = (byte)((q[0] & 0x38) | 4);	// no leap warning, the client's version, mode 4 (server)
				a[1] = 1;							// stratum 1: own clock
				a[2] = q[2];
				a[3] = 0xEC;						// precision 2^-20 s
				Encoding.ASCII.GetBytes("LOCL").CopyTo(a, 12);
				Array.Copy(q, 40, a, 24, 8);		// originate = the client's transmit timestamp
				byte[] now = Stamp(DateTime.UtcNow.AddSeconds(double.Parse(Environment.GetEnvironmentVariable("SERVERS_NTP_OFFSET") ?? "0")));
				now.CopyTo(a, 16);					// reference
				now.CopyTo(a, 32);					// receive
				now.CopyTo(a, 40);					// transmit
				udp.Send(a, a.Length, from);
				Console.Error.WriteLine("ntp " + from);
			}
			catch (SocketException) { }
		}
	}

	static byte[] Stamp(DateTime utc)
	{
		long ticks = (utc - new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).Ticks;
		ulong value = ((ulong)(ticks / TimeSpan.TicksPerSecond) << 32) + (ulong)((ticks % TimeSpan.TicksPerSecond << 32) / TimeSpan.TicksPerSecond);
		var b = new byte[8];
		for (int i = 0; i < 8; i++) b[i] = (byte)(value >> (56 - 8 * i));
		return b;
	}
}
