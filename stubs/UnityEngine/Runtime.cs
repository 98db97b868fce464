// Stands in for the game engine (UnityEngine 5.x API): Time, Application, Screen, Input,
// PlayerPrefs, Debug, Resources, SystemInfo, QualitySettings, LayerMask, enums and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine;

public static class Time
{
	static float scaled, unscaled, dt;
	internal static float fixedTime;
	public static float timeScale = 1f, fixedDeltaTime = 0.02f;
	public static float time => Engine.inFixed ? fixedTime : scaled;
	public static float deltaTime => Engine.inFixed ? fixedDeltaTime : dt;
	public static float unscaledTime => unscaled;
	internal static void Advance(float frame)
	{
		unscaled += frame;
		dt = Mathf.Min(frame, 1f / 3f) * timeScale;
		scaled += dt;
	}
	internal static void Reset() { scaled = unscaled = dt = fixedTime = 0f; timeScale = 1f; fixedDeltaTime = 0.02f; }
}

public enum RuntimePlatform
{
	OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, WindowsWebPlayer = 5, WindowsEditor = 7,
	IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17, WP8Player = 21
}
public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public static class Application
{
	static RuntimePlatform? plat;
	static NetworkReachability? reach;
	static bool quitSent;
	internal static void Reset() { plat = null; reach = null; quitSent = false; }
	static T Setting<T>(string env, T def) where T : struct
	{
		string v = Environment.GetEnvironmentVariable(env);
		return !string.IsNullOrEmpty(v) && Enum.TryParse(v.Trim(), true, out T r) ? r : def;
	}
	// From the settings UNITY_PLATFORM and UNITY_REACHABILITY, read on first use after a reset.
	public static RuntimePlatform platform => (plat ?? (plat = Setting("UNITY_PLATFORM", RuntimePlatform.LinuxPlayer))).Value;
	public static NetworkReachability internetReachability
		=> (reach ?? (reach = Setting("UNITY_REACHABILITY", NetworkReachability.ReachableViaLocalAreaNetwork))).Value;
	public static bool isWebPlayer => platform == RuntimePlatform.OSXWebPlayer || platform == RuntimePlatform.WindowsWebPlayer;
	public static int loadedLevel => Engine.loadedLevel;
	public static string loadedLevelName => Engine.loadedLevelName;
	// Loads happen at the start of the next frame.
	public static void LoadLevel(int index) { Engine.RequestLoad(index, null); }
	public static AsyncOperation LoadLevelAsync(int index) { var op = new AsyncOperation(); Engine.RequestLoad(index, op); return op; }
	/// <summary>
	/// Only writes the address to the log; Unity would open it in the system's browser.
	/// </summary>
	public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	public static void Quit()
	{
		Engine.quitRequested = true;
		if (!quitSent) { quitSent = true; Engine.SendToAll("OnApplicationQuit", null, false); }
	}
}

public static class Screen
{
	public static int width { get; private set; } = 1024;
	public static int height { get; private set; } = 640;
	public static int sleepTimeout = SleepTimeout.SystemSetting;
	/// <summary>
	/// The full argument is ignored and the new size takes effect at once, unlike Unity, which also
	/// switches full-screen mode and applies the change only when the current frame ends.
	/// </summary>
	public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
}
public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

// From the setting UNITY_DEVICE_MODEL.
public static class SystemInfo { public static string deviceModel => Environment.GetEnvironmentVariable("UNITY_DEVICE_MODEL") is string m && m.Trim().Length > 0 ? m.Trim() : "PC"; }

public static class QualitySettings
{
	static int level = 5;
	public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, 5); }
	/// <summary>
	/// applyExpensiveChanges is ignored here; in Unity it decides whether costly changes such as
	/// anti-aliasing are applied along with the level.
	/// </summary>
	public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
}

// Fed by the host through Engine.KeyDown, Engine.SetMouseButton and Engine.mousePosition.
public static class Input
{
	public static Vector3 mousePosition => Engine.mousePosition;
	public static bool GetKeyDown(KeyCode k) => Engine.keysDown.Contains(k);
	public static bool GetMouseButton(int b) => b >= 0 && b < 3 && Engine.mouseNow[b];
	public static bool GetMouseButtonDown(int b) => b >= 0 && b < 3 && Engine.mouseDown[b];
}

// Kept in the text file named by the setting UNITY_PREFS (default PlayerPrefs.txt), one
// "key<TAB>type letter + value" a line, written on every set.
public static class PlayerPrefs
{
	static Dictionary<string, string> data;
	static string FileName { get { string f = Environment.GetEnvironmentVariable("UNITY_PREFS"); return string.IsNullOrEmpty(f) ? "PlayerPrefs.txt" : f; } }
	internal static void Forget() { data = null; }
	static Dictionary<string, string> Data()
	{
		if (data != null) return data;
		data = new Dictionary<string, string>();
		if (File.Exists(FileName))
			foreach (string line in File.ReadAllLines(FileName))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) data[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		return data;
	}
	static void Set(string key, string value)
	{
		Data()[key] = value;
		var sb = new StringBuilder();
		foreach (var kv in data) sb.Append(kv.Key).Append('\t').Append(kv.Value).Append('\n');
		File.WriteAllText(FileName, sb.ToString());
	}
	static string Get(string key, char type) => Data().TryGetValue(key, out string v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
	public static void SetInt(string key, int value) { Set(key, "i" + value.ToString(CultureInfo.InvariantCulture)); }
	public static void SetFloat(string key, float value) { Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture)); }
	public static void SetString(string key, string value) { Set(key, "s" + value); }
	public static int GetInt(string key, int def = 0) => int.TryParse(Get(key, 'i'), NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : def;
	public static float GetFloat(string key, float def = 0f) => float.TryParse(Get(key, 'f'), NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : def;
	public static string GetString(string key, string def = "") => Get(key, 's') ?? def;
	public static bool HasKey(string key) => Data().ContainsKey(key);
}

// Everything goes to standard output, one line a message.
public static class Debug
{
	public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
	public static void LogError(object message) { Log("Error: " + message); }
	/// <summary>
	/// Unlike Unity, which logs the exception as given with its full stack trace, this unwraps
	/// TargetInvocationException to its inner exception and writes a single line holding the
	/// message and only the top stack frame.
	/// </summary>
	public static void LogException(Exception e)
	{
		while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
		string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
		Log("Exception: " + e.GetType().Name + ": " + e.Message.Replace('\n', ' ') + (at.Length > 0 ? " (" + at + ")" : ""));
	}
}

public static class Resources
{
	static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
	internal static void Forget() { cache.Clear(); }
	// Missing art is a blank placeholder: Resources/<name>.png beside the program gives a blank
	// texture, Resources/<name>.guiskin an empty skin; anything else gives null.
	public static Object Load(string path)
	{
		if (cache.TryGetValue(path, out Object o) && o) return o;
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
		if (File.Exists(file + ".png")) o = new Texture2D(64, 64) { name = Path.GetFileName(path) };
		else if (File.Exists(file + ".guiskin")) o = new GUISkin { name = Path.GetFileName(path) };
		else return null;
		return cache[path] = o;
	}
	public static T Load<T>(string path) where T : Object => Load(path) as T;
}

public struct LayerMask
{
	public int value;
	public static implicit operator int(LayerMask m) => m.value;
	public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	public static int NameToLayer(string name)
	{
		foreach (var kv in Engine.layers) if (kv.Value == name) return kv.Key;
		return -1;
	}
	public static string LayerToName(int layer) => Engine.layers.TryGetValue(layer, out string n) ? n : "";
}

public enum KeyCode { Escape = 27, P = 112 }

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
	public Type m_Type0;
	public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
}
