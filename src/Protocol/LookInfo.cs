using System;

namespace Protocol
{
	public class LookInfo
	{
		[DataField]
		public Id Id;

		/// <summary>
		/// The FigureData id of the look's figure.
		/// </summary>
		[DataField]
		public string DataId;

		/// <summary>
		/// Starts as an empty array, so a look with no clothes holds no null.
		/// </summary>
		[DataField]
		public Id[] ClothesIds = new Id[0];

		public int EvaluationMark;

		public string Face;

		public UnityEngine.Color? EyeColor;

		public LookSlotOrder[] SlotOrderList = new LookSlotOrder[0];
	}

	public class WardrobeLookInfo : LookInfo
	{
		public bool Published;

		public DateTime PublishTime;

		public bool Liked;

		public int Likes;

		public long[] ClothesIdList = new long[0];

		public long LookId;

		public bool Sold;

		public DateTime UnpublishTimeLimit;
	}

	public class LookSlotOrder
	{
		public string ClothesDataId;

		public int Index;
	}

	public class UserProfileInfo
	{
		public ClothesInfo[] Clothes;

		public LookInfo[] Looks;
	}
}
