/*
 * Maps a custom-clothes XML element: id and data-id attributes plus a metaslot-info-list array of
 * ClothesMetaslotInfo.
 */
using Protocol;
using System.Xml.Serialization;
using UnityEngine;

namespace Data
{
	[XmlType(TypeName = "custom-clothes")]
	public class CustomClothes
	{
		[XmlAttribute("id")]
		public long Id;
		[XmlAttribute("data-id")]
		public string DataId;
		[XmlArray("metaslot-info-list")]
		public ClothesMetaslotInfo[] MetaslotList = new ClothesMetaslotInfo[0];
	}
}
