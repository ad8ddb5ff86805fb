using System;

namespace Protocol
{
	public class ClothesInfo
	{
		[DataField]
		public Id Id;

		[DataField]
		public string DataId;

		[DataField]
		public ClothesMetaslotInfo[] Metaslots;
	}

	[Factory]
	public class WardrobeClothesInfo : ClothesInfo
	{
		[DataField]
		public Id BaseId;

		/// <summary>
		/// Starts empty rather than null, so a record without links can still be iterated.
		/// </summary>
		[DataField]
		public string[] Links = new string[0];

		[DataField]
		public int Score;

		[DataField]
		public int State;

		[DataField]
		public DateTime TimeEnd;

		[DataField]
		public DateTime TimeStart;
	}

	public class ShopClothesInfo : ClothesInfo
	{
		[DataField]
		public int SellCrystalPrice;

		[DataField]
		public int SellScorePrice;
	}

	[Factory]
	public class ClothesMetaslotInfo
	{
		[DataField]
		public string DataId;

		[DataField]
		public string ActiveMetastyleDataId;

		[DataField]
		public string[] MetastyleDataIds;

		[DataField]
		public UnityEngine.Color? Color;

		public ClothesMetaslotInfo()
		{
		}

		/// <summary>
		/// MetastyleDataIds is cloned, so changing the copy's array leaves the other's untouched. A
		/// null array stays null.
		/// </summary>
		public ClothesMetaslotInfo(ClothesMetaslotInfo other)
		{
			DataId = other.DataId;
			ActiveMetastyleDataId = other.ActiveMetastyleDataId;
			MetastyleDataIds = other.MetastyleDataIds == null ? null : (string[])other.MetastyleDataIds.Clone();
			Color = other.Color;
		}
	}
}
