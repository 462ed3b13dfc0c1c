using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ArabicSupport;

/// <summary>
/// The server stand-in on a free loopback port, serving the given questions (title, first, second
/// and extra information, tab-separated), with what it logs of each request.
/// </summary>
sealed class Server : IDisposable
{
	public readonly string Url;
	public readonly List<string> Requests = new List<string>();
	readonly Process process;

	public Server(int batch, params string[] questions)
	{
		string file = Path.GetTempFileName();
		File.WriteAllLines(file, questions);
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/";
		process = Apps.Start("Server.dll", "--port", port.ToString(), "--questions", file, "--batch", batch.ToString());
		process.OutputDataReceived += (sender, e) => { lock (Requests) { Requests.Add(e.Data); } };
		process.BeginOutputReadLine();
		// The first line says that it listens.
		SpinWait.SpinUntil(() => Requests.Count > 0, 10000);
	}

	public string Get(string query)
	{
		return new HttpClient().GetStringAsync(Url + query).Result;
	}

	public void Dispose()
	{
		process.Kill();
	}
}

/// <summary>
/// The player against a server, with a PlayerPrefs file of its own; Do types one command and gives
/// what the player printed for it.
/// </summary>
sealed class Player : IDisposable
{
	public readonly string Prefs;
	readonly Process process;

	public Player(Server server, string prefs = null, bool pastSplash = true)
	{
		Prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		process = Apps.Start("Player.dll", "--server", server.Url, "--prefs", Prefs);
		Read();
		if (pastSplash)
		{
			Do("wait 3");
		}
	}

	public List<string> Do(string command)
	{
		process.StandardInput.WriteLine(command);
		return Read();
	}

	List<string> Read()
	{
		List<string> lines = new List<string>();
		for (string line = process.StandardOutput.ReadLine(); line != null && line != ">"; line = process.StandardOutput.ReadLine())
		{
			lines.Add(line);
		}
		return lines;
	}

	public void Dispose()
	{
		process.StandardInput.WriteLine("quit");
		if (!process.WaitForExit(5000))
		{
			process.Kill();
		}
	}
}

static class Apps
{
	public static Process Start(string program, params string[] args)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program));
		foreach (string arg in args)
		{
			info.ArgumentList.Add(arg);
		}
		info.Environment["TWITTER_SCREEN_NAME"] = "tester";
		return Process.Start(info);
	}

	/// <summary>
	/// Text as the app shows it: shaped, then reversed for right-to-left drawing.
	/// </summary>
	public static string Shown(string text)
	{
		return new string(ArabicFixer.Fix(text).Reverse().ToArray());
	}
}
