// Stand-in for the Unity engine (UnityEngine.Application, Debug, PlayerPrefs, Screen): the persistent data path
// from GAME_PERSISTENT_DATA_PATH, PlayerPrefs in a file there, Debug to the console and to logMessageReceived;
// OpenURL/Quit/ExternalCall/LoadLevelAsync keep what they were told in stand-in-only statics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		// Stand-in-only: what the game asked for (there is no browser, page or scene loader).
		public static readonly List<string> OpenedUrls = new List<string>();
		public static readonly List<string> ExternalCalls = new List<string>();
		public static bool QuitRequested;
		public static string LoadedLevel;

		// The setter is stand-in-only, for tests.
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Fixed values here, while Unity reports whether the player is running, the platform, and
		/// the name set in the project.
		/// </summary>
		public static bool isPlaying => true;
		public static bool isWebPlayer => false;
		public static string productName => "DressUp";

		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "dressup-game");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Uses the current UI culture, where Unity asks the device: en-GB gives its parent
				// en, whose English name "English" parses to SystemLanguage.English; a first word
				// that is not in the enum, or Unknown, also gives English.
				var culture = CultureInfo.CurrentUICulture;
				if (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture)
					culture = culture.Parent;
				var language = culture.EnglishName.Split(' ')[0];
				return Enum.TryParse(language, out SystemLanguage result) && language != "Unknown" ? result : SystemLanguage.English;
			}
		}

		public static void OpenURL(string url) => OpenedUrls.Add(url);
		public static void Quit() => QuitRequested = true;
		public static void ExternalCall(string functionName, params object[] args) => ExternalCalls.Add(functionName + "(" + string.Join(", ", args) + ")");

		public static AsyncOperation LoadLevelAsync(string name)
		{
			LoadedLevel = name;
			return new AsyncOperation();
		}

		internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Debug
	{
		/// <summary>
		/// Always false here; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => false;

		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception);
			Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		static void Write(LogType type, object message)
		{
			var text = message?.ToString() ?? "Null";
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.Log(text, "", type);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		// Kept in PlayerPrefs.txt under the persistent data path: one "key=value" line, both URI-escaped.
		static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Values
		{
			get
			{
				var file = File;
				if (file != loadedFrom)
				{
					loadedFrom = file;
					values = !System.IO.File.Exists(file) ? new Dictionary<string, string>() : System.IO.File.ReadAllLines(file)
						.Select(line => line.Split('=')).Where(p => p.Length == 2)
						.ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]));
				}
				return values;
			}
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;
		/// <summary>
		/// Changes stay in memory until Save; Unity also writes them when the application quits.
		/// </summary>
		public static void SetString(string key, string value) => Values[key] = value;

		public static void Save()
		{
			if (values == null)
				return;
			System.IO.File.WriteAllLines(File, Values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
		}
	}

	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
	}
}
