// Shared test helper: boots the game in-process as a player would start it (fresh prefs file,
// settings from the environment), runs typed commands, reads the log, and drives a second
// player as its own host process.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

static class H
{
	static StringWriter log = new StringWriter();
	public static string Prefs;

	/// <summary>Boots with a fresh prefs file (or the last one when keep), a stored name unless null,
	/// offline unless server is given; prefs runs before the boot to seed stored values.</summary>
	public static void Boot(string name = "Alice", string server = null, string platform = null, string screen = null,
		Action prefs = null, bool keep = false, int frames = 3, string device = null)
	{
		log = new StringWriter();
		Console.SetOut(TextWriter.Synchronized(log));
		if (!keep && Prefs != null) File.Delete(Prefs);
		if (!keep) Prefs = Path.Combine(Path.GetTempPath(), "pool-test-" + Guid.NewGuid().ToString("N") + ".txt");
		Environment.SetEnvironmentVariable("UNITY_PREFS", Prefs);
		Environment.SetEnvironmentVariable("UNITY_REACHABILITY", server == null ? "NotReachable" : null);
		Environment.SetEnvironmentVariable("PHOTON_SERVER", server);
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", platform);
		Environment.SetEnvironmentVariable("UNITY_SCREEN", screen);
		Environment.SetEnvironmentVariable("UNITY_DEVICE_MODEL", device);
		Engine.Reset();
		if (name != null) PlayerStats.playerName = name;
		if (prefs != null) prefs();
		UnityEngine.Random.InitState(7);
		Game.Boot();
		Game.Frames(frames);
	}

	public static string Do(params string[] commands)
	{
		StringBuilder sb = new StringBuilder();
		foreach (string c in commands) sb.Append(Game.Command(c));
		return sb.ToString();
	}

	public static string Show() { return Game.Command("show"); }
	public static string Log { get { lock (log) return log.ToString(); } }
	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
	public static MultiplayerManager MM { get { return MultiplayerManager.instance; } }

	/// <summary>Boots against a relay on a free port and runs the test once in the lobby; the relay stops after.</summary>
	public static void Online(Action<RelayServer, int> test, Action prefs = null)
	{
		RelayServer relay = new RelayServer();
		try
		{
			int port = relay.Start(0);
			Boot(server: "127.0.0.1:" + port, prefs: prefs);
			Assert.True(Until(() => PhotonNetwork.insideLobby));
			test(relay, port);
		}
		finally { relay.Stop(); }
	}

	/// <summary>The message shows in the text beside the sender's profile (the line after it).</summary>
	public static bool ByProfile(string show, string who, string message)
	{
		return Regex.IsMatch(show, "Player: " + who + "\\s*\\n\\s*[A-Za-z ]+Message: " + Regex.Escape(message));
	}

	/// <summary>Quick match against the AI (offline: the AI is offered at once), accepted and started.</summary>
	public static void AIMatch(Action prefs = null, string platform = null)
	{
		Boot(prefs: prefs, platform: platform);
		Do("click Quick Match", "wait 1", "click Accept", "wait 5");
		Assert.Contains("Both ready, my turn", Log);
	}

	public static BallController Ball(int id)
	{
		foreach (BallController b in InGameScreen.cueController.ballControllers) if (b.id == id) return b;
		return null;
	}

	/// <summary>Takes every ball but the cue ball and those kept off the table, as a pot does.</summary>
	public static void PotAllBut(params int[] keep)
	{
		foreach (BallController b in InGameScreen.cueController.ballControllers)
			if (b.id != 0 && Array.IndexOf(keep, b.id) < 0) b.Place(b.transform.position, true);
	}

	/// <summary>Leaves ball 1 by a corner pocket and pots it with a mouse shot: the last ball.</summary>
	public static void PotLastBall()
	{
		PotAllBut(1);
		Ball(1).Place(new Vector3(18.5f, 0, 8.5f));
		Ball(0).Place(new Vector3(14.5f, 0, 4.5f));
		Shoot(new Vector3(18.5f, 0, 8.5f), 2f);
	}

	/// <summary>The player's mouse shot: aim at a table point, press, pull back `pull` units, release.</summary>
	public static void Shoot(Vector3 at, float pull)
	{
		CueController cue = InGameScreen.cueController;
		at.y = cue.ballController.transform.position.y;
		Vector3 back = at + (cue.ballController.transform.position - at).normalized * pull;
		Do(Mouse(at), "press", Mouse(back), "release");
	}

	static string Mouse(Vector3 world)
	{
		Vector3 s = InGameScreen.cueController.currentCamera.WorldToScreenPoint(world);
		return string.Format(CultureInfo.InvariantCulture, "mouse {0:F1} {1:F1}", s.x, s.y);
	}

	/// <summary>Runs game time (and the other player's) until the condition holds, 30 s real time at most.</summary>
	public static bool Until(Func<bool> done, Peer other = null, int seconds = 30)
	{
		Stopwatch sw = Stopwatch.StartNew();
		while (!done())
		{
			if (sw.Elapsed.TotalSeconds > seconds) return false;
			Game.Command("wait 0.05");
			if (other != null) other.Send("wait 0.05");
			Thread.Sleep(20);
		}
		return true;
	}
}

/// <summary>A second player: the host program in its own process against the same relay.</summary>
sealed class Peer : IDisposable
{
	readonly Process p;
	readonly StringBuilder output = new StringBuilder();
	readonly string prefs;

	public Peer(int port, string name)
	{
		ProcessStartInfo psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
			WorkingDirectory = AppContext.BaseDirectory
		};
		psi.Environment["UNITY_PREFS"] = prefs = Path.Combine(Path.GetTempPath(), "pool-peer-" + Guid.NewGuid().ToString("N") + ".txt");
		psi.Environment["PHOTON_SERVER"] = "127.0.0.1:" + port;
		foreach (string v in new[] { "UNITY_REACHABILITY", "UNITY_PLATFORM", "UNITY_SCREEN" }) psi.Environment.Remove(v);
		p = Process.Start(psi);
		p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
		p.BeginOutputReadLine();
		Send("type NameField " + name);
		Send("click OK");
		Send("click Close");
	}

	public void Send(string command)
	{
		try { p.StandardInput.WriteLine(command); } catch (IOException) { }
	}

	public string Out { get { lock (output) return output.ToString(); } }
	public bool Has(string text) { return Out.Contains(text); }
	public bool Exited { get { return p.HasExited; } }

	public void Dispose()
	{
		try
		{
			if (!p.HasExited) p.StandardInput.Close();
			if (!p.WaitForExit(3000)) p.Kill(true);
		}
		catch (Exception) { }
		p.Dispose();
		File.Delete(prefs);
	}
}
