// Stand-in for the SmartLocalization library (SmartLocalization.LanguageManager, SmartCultureInfo): languages and texts read from
// Resources: "Localization/Languages" holds "code=English name" lines, "Localization/<code>" holds "key=value" lines ("\n" = new line).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SmartLocalization
{
	/// <summary>
	/// Holds only the code and English name; the library's SmartCultureInfo also carries the native
	/// name and whether the language is written right to left.
	/// </summary>
	public class SmartCultureInfo
	{
		public string languageCode;
		public string englishName;

		public SmartCultureInfo(string languageCode, string englishName)
		{
			this.languageCode = languageCode;
			this.englishName = englishName;
		}
	}

	public class LanguageManager
	{
		static LanguageManager instance;

		public string defaultLanguage = "en";
		Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LanguageManager Instance => instance ?? (instance = new LanguageManager());

		// The manager is a plain object here, never unloaded.
		public static void SetDontDestroyOnLoad()
		{
		}

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			return Read("Localization/Languages").Select(pair => new SmartCultureInfo(pair.Key, pair.Value)).ToList();
		}

		public SmartCultureInfo GetSupportedSystemLanguage()
		{
			return GetSupportedLanguages().FirstOrDefault(culture => culture.englishName == Application.systemLanguage.ToString());
		}

		public void LoadDefaultLanguage()
		{
			ChangeLanguage(defaultLanguage);
		}

		public void ChangeLanguage(SmartCultureInfo culture)
		{
			ChangeLanguage(culture.languageCode);
		}

		public void ChangeLanguage(string languageCode)
		{
			if (GetSupportedLanguages().Any(culture => culture.languageCode == languageCode))
			{
				texts = new Dictionary<string, string>();
				foreach (var pair in Read("Localization/" + languageCode))
					texts[pair.Key] = pair.Value;
			}
			else
				Debug.LogError("Language not supported: " + languageCode);
		}

		public bool HasKey(string key)
		{
			return texts.ContainsKey(key);
		}

		public string GetTextValue(string key)
		{
			string text;
			texts.TryGetValue(key, out text);
			return text;
		}

		static IEnumerable<KeyValuePair<string, string>> Read(string path)
		{
			var asset = Resources.Load<TextAsset>(path);
			if (asset == null)
				yield break;
			foreach (var line in asset.text.Split('\n'))
			{
				int split = line.IndexOf('=');
				if (split > 0)
					yield return new KeyValuePair<string, string>(line.Substring(0, split).Trim(), line.Substring(split + 1).TrimEnd('\r').Replace("\\n", "\n"));
			}
		}
	}
}
