using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Data
{
    [System.Xml.Serialization.XmlType(TypeName = "settings")]
	public class XmlSettings
	{
		/// <summary>
		/// Имя файла с настройками.
		/// </summary>
		private static string FILENAME = "settings";
		
		/// <summary>
		/// Статическое поле для хранения объекта настроек.
		/// </summary>
		private static XmlSettings _settings;

		/// <summary>
		/// Создает экземпляр объекта настроек на основе xml-файла.
		/// В случае отсутствия файла, объект будет содержать параметры по-умолчанию.
		/// Сам объект содержится в поле _settings.
		/// </summary>
		public static XmlSettings Create(string settings = null)
		{
			// Если настройки уже созданы, прерываем выполенение метода.
			if (_settings != null)
				return _settings;

			// Если настройки не определены, загружаем из ресурсов
			if (settings == null)
			{
				// Later calls return this cached object and ignore any settings string passed to
				// them.
				_settings = XmlResource.LoadFromResources<XmlSettings>(FILENAME);
				return _settings;
			}

			// Производим десериализацию
			using (StringReader reader = new StringReader(settings))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(XmlSettings));
				// A malformed string throws here and leaves _settings unset, so the next call
				// tries again.
				_settings = serializer.Deserialize(reader) as XmlSettings;
			}
			return _settings;
		}

        /// <summary>
        /// Stored as a shop-data-id-list element with one data-id child per id.
        /// </summary>
        [XmlArray("shop-data-id-list"), XmlArrayItem("data-id")]
        public string[] ShopDataIdList;
	}
}
