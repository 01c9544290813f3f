// Stand-in for the Unity engine: application, time, input, device information, log and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsWebPlayer, IPhonePlayer, Android }

	public enum iPhoneGeneration { Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen }

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation => iPhoneGeneration.Unknown;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "PC";
		/// <summary>
		/// A fixed identifier, the same on every run, unlike Unity, which gives one per device.
		/// </summary>
		public static string deviceUniqueIdentifier => "0123456789abcdef0123456789abcdef01234567";
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isEditor => false;
		/// <summary>
		/// Fixed here, where Unity reports true inside the editor and the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.WindowsWebPlayer;

		// Takes effect at the end of the current frame.
		public static void LoadLevel(string name) => Engine.pendingLevel = name;

		// A call to the web page that holds the game.
		public static void ExternalCall(string functionName, params object[] args)
		{
			string call = functionName + "(" + string.Join(",", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
			Host.PageCalls.Add(call);
			Host.Print("[page] " + call);
		}
	}

	public static class Time
	{
		/// <summary>
		/// A fixed 0.02 seconds, where Unity gives the measured frame time; time follows from it,
		/// so 50 frames read as 1 second.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static float time => Engine.frame * deltaTime;
	}

	public static class Debug
	{
		public static void Log(object message) => Host.Print("[log] " + message);
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		public static float GetAxis(string axisName) => Host.axes.TryGetValue(axisName, out float v) ? v : 0f;
		public static bool GetButtonDown(string buttonName) => false; // the host sets no buttons
		public static Vector3 acceleration => Host.Acceleration;
		public static int touchCount => Host.touch.HasValue ? 1 : 0;
		public static Touch GetTouch(int index) => new Touch { position = Host.touch.Value };
	}

	// Kept in memory; Save() writes them to the file named by PLAYERPREFS_FILE, read at first use
	// (again after Host.Reset, as at a new start).
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string[]> store;
		static Dictionary<string, string[]> Prefs
		{
			get
			{
				if (store != null) return store;
				string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
				store = !string.IsNullOrEmpty(file) && File.Exists(file)
					? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file))
					: new Dictionary<string, string[]>();
				return store;
			}
		}

		static string Get(string key, string type) => Prefs.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;
		static void Set(string key, string type, string value) => Prefs[key] = new[] { type, value };

		public static int GetInt(string key, int defaultValue = 0) => Get(key, "int") is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Get(key, "float") is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, "string") ?? defaultValue;
		public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		public static void SetString(string key, string value) => Set(key, "string", value);
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) => Prefs.Remove(key);

		public static void Save()
		{
			string file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
			if (!string.IsNullOrEmpty(file)) File.WriteAllText(file, JsonSerializer.Serialize(Prefs));
		}
	}
}
