using System;
using System.Linq;
using System.Xml.Serialization;
using Protocol;
using UnityEngine;

namespace Data
{
	/// <summary>
	/// Логический класс, описывающий элемент хранилища пользовательских Look-ов.
	/// </summary>
	/// <remarks>
	/// Помимо идентификатора хранит информацию об образе.
	/// </remarks>
	[XmlType(TypeName = "userdata")]
	public sealed class XmlUserData
	{
		/// <summary>
		/// Указывает, следует ли использовать шифрование.
		/// </summary>
		public const bool USE_ENCRYPTION = false;

		/// <summary>
		/// Указывает строку-проверку правильной расшифровки.
		/// </summary>
		/// <remarks>
		/// Может отсутствовать в начале зашифрованных данных. 
		/// В таком случае данные имеют неверный ключ и расшифровке не поддаются.
		/// </remarks>
		public const string ENCRYPTION_CHECK_STRING = "Bad boys!";

		/// <summary>
		/// Имя файла с пользовательскими настройками примерочной.
		/// </summary>
		private const string FILENAME = "userdata.xml";

		/// <summary>
		/// Поле для хранения объекта пользовательских настроек.
		/// </summary>
		private static XmlUserData _userData;

		/// <summary>
		/// Создает экземпляр объекта пользовательских настроек.
		/// </summary>
		public static XmlUserData Create()
		{
			// Every call replaces the previous instance, unlike XmlSettings. If nothing is loaded,
			// the field defaults below apply.
			_userData = XmlResource.LoadSavingFromFile<XmlUserData>(FILENAME, false);
			if (_userData == null)
				_userData = new XmlUserData();

			if (_userData.Loaded != null)
				_userData.Loaded(_userData, null);

			return _userData;
		}

		/// <summary>
		/// Производит сохранение данных пользователя в файловую систему.
		/// </summary>
		public void Save()
		{
			// Handlers run before the write, so any fields they change are included in the saved
			// file.
			if (SaveAttempted != null)
				SaveAttempted(this, null);

			XmlResource.SaveToFile(FILENAME, this, false);
		}
		public void Clear()
		{

		}

		[XmlArray("custom-clothes-list")]
		public CustomClothes[] CustomClothesList = new CustomClothes[0];

		[XmlArray("look-list")]
		public WardrobeLookInfo[] LookList = new[] { new WardrobeLookInfo { DataId = "Figures/Figure58", Published = false } };

		/// <summary>
		/// Ids for new looks are counted from here, above the 0–9999 range of starter looks.
		/// </summary>
		[XmlAttribute("last-id")]
		public int LastId = 10000; // ID стартовых Look-ов варьируются от 0 до 9999

		[XmlIgnore]
		public WardrobeLookInfo CurrentLookInfo
		{
			// The first unpublished look is the current one. This is null when every look is
			// published or the list is empty.
			get { return LookList.FirstOrDefault(x => !x.Published); }
		}

		[XmlAttribute("saved-look-count")]
		public int SavedLookCount = 0; // -1 - не инициализаровано, 0 - нет сохраненных, 1 - есть сохраненные

		[XmlArray("bought-data-id-list"), XmlArrayItem("data-id")]
		public string[] BoughtDataIdList = new string[0];

		#region Сохранение/Загрузка
		public event EventHandler SaveAttempted;
		public event EventHandler Loaded;
		#endregion
	}
}
