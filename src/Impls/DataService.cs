/*
 * Builds an Id-keyed registry of DataObjects from an XML asset at Start. Loading takes two passes.
 * First it creates each object from its element name through Factory and registers it under its Id
 * child. Then it fills fields through the meta handler, using an XmlDataReader that sees the full
 * dictionary, so objects can reference each other in any order. Loaded fires after both passes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UI;
using UnityEngine;

namespace Impls
{
	[Service(typeof(IDataService))]
	public class DataService : Service, IDataService
	{
		public TextAsset DataXml;
		Dictionary<string, DataObject> data = new Dictionary<string, DataObject>();

		public event Action<IDataService> Loaded;

		[InspectedProperty]
		public IEnumerable<DataObject> Data
		{
			get
			{
				return data.Values;
			}
		}

		public IEnumerable<T> GetData<T>() where T : DataObject
		{
			foreach (var item in data.Values)
			{
				var result = item as T;
				if (result != null)
				{
					yield return result;
				}
			}
		}

		public DataObject GetData(string id)
		{
			DataObject result;
			if (!data.TryGetValue(id, out result))
			{
				Debug.LogWarningFormat("Can't find data with id: {0}", id);
			}

			return result;
		}

		public T GetData<T>(string id) where T : DataObject
		{
			// A null or empty id returns null without a lookup.
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}
			DataObject result;
			if (!data.TryGetValue(id, out result))
			{
				// The fallback rewrites the id and looks it up again. For example,
				// "Sprite:Hat_[Color:1]" becomes "Metastyle:Hat_[Color:1]_[Sprite]", and then the
				// text is cut before "_[Color:" to give "Metastyle:Hat".
				if (id.Contains("Sprite:"))
				{
					id = id.Replace("Sprite", "Metastyle") + "_[Sprite]";
				}
				if (id.Contains("_[Color:"))
				{
					id = id.Substring(0, id.IndexOf("_[Color:"));
				}
				data.TryGetValue(id, out result);
			}
			// A stored object of another type also yields null.
			return result as T;
		}

		public void Load(string data)
		{
			// If LoadXml fails, the error is logged and Load(XmlNode) is never reached, so the
			// previous data stays.
			try
			{
				var doc = new XmlDocument();
				// Without a resolver, external entities and DTDs referenced by the XML are not
				// fetched.
				doc.XmlResolver = null;
				doc.LoadXml(data);
				Load(doc.DocumentElement);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		public void Load(XmlNode node)
		{
			// A reload replaces all data rather than merging with it.
			this.data.Clear();
			var objects = new List<KeyValuePair<XmlNode, DataObject>>();
			var xmlNodeList = node.SelectNodes("*");
			foreach (XmlNode xmlNode in xmlNodeList)
			{
				string type = xmlNode.Name;
				var obj = Factory.Create<DataObject>(type);
				if (obj != null)
				{
					// Each element needs an Id child. With duplicate ids the first one wins, and
					// later ones are logged and skipped without being filled.
					string id = xmlNode["Id"].InnerText;
					if (this.data.ContainsKey(id))
					{
						Debug.LogError("Data '" + id + " already exist");
						continue;
					}
					this.data.Add(id, obj);
					objects.Add(new KeyValuePair<XmlNode, DataObject>(xmlNode, obj));
				}
				else
				{
					Debug.LogWarning("Factory " + type + " not found");
				}

			}
			foreach (var obj in objects)
			{
				var dataReader = new XmlDataReader(obj.Key, this.data);

				var metaType = obj.Value.GetType();
				var meta = System.Meta.MetaService.GetContainer(metaType);
				var h = meta.GetHandler(DataFieldAttribute.Id);
				h.Compute(obj.Value, dataReader);
			}
			Loaded.Dispatch(this);
		}

		void Start()
		{
			Load(DataXml.text);
			// The asset is unloaded after parsing, so DataXml.text cannot be read again.
			Resources.UnloadAsset(DataXml);
		}
	}
}
