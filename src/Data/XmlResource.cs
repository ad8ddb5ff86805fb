using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Data
{
	/// <summary>
	/// Reads and writes the xml-serialized settings and user data. No caller encrypts, so the flag
	/// is kept in the signature only.
	/// </summary>
	public static class XmlResource
	{
		public static T LoadFromResources<T>(string name) where T : class
		{
			var asset = Resources.Load<TextAsset>(name);
			if (asset == null)
				return null;
			using (var reader = new StringReader(asset.text))
				return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
		}

		/// <summary>
		/// Null when the file does not exist under the persistent data path, or cannot be read as T
		/// (empty or cut short by an interrupted write).
		/// </summary>
		public static T LoadSavingFromFile<T>(string fileName, bool encrypted) where T : class
		{
			var path = Path.Combine(Application.persistentDataPath, fileName);
			if (!File.Exists(path))
				return null;
			try
			{
				using (var stream = File.OpenRead(path))
					return new XmlSerializer(typeof(T)).Deserialize(stream) as T;
			}
			catch (InvalidOperationException e)
			{
				Debug.LogWarningFormat("Can't read {0}: {1}", fileName, e.Message);
				return null;
			}
		}

		public static void SaveToFile(string fileName, object data, bool encrypted)
		{
			var path = Path.Combine(Application.persistentDataPath, fileName);
			using (var stream = File.Create(path))
				new XmlSerializer(data.GetType()).Serialize(stream, data);
		}
	}
}
