/*
 * Holds one look: its slot entities as an inventory, a LookInfo record, the figure data bound
 * through DataBindable and a local evaluation mark. Setting the mark or the LookInfo raises the
 * inventory's Changed. The wardrobe statistics come from LookInfo only when it is a
 * WardrobeLookInfo; otherwise they fall back to true, 0, false and DateTime.MinValue.
 */
using System.Common;
using Protocol;
using System;
using System.Linq;
using UI;

namespace Model
{
	[Factory]
	[Aggregate(typeof(Entity))]
	public class LookEntity : Inventory<SlotEntity>
	{
		public int                EvaluationMark
		{
			get
			{
				return _evaluationMark;
			}
			set
			{
				_evaluationMark = value;
				this.OnChildChanged(null, false);
			}
		}

		public bool               Liked { get { return ((LookInfo as WardrobeLookInfo)?.Liked).GetValueOrDefault(true); } }

		[InspectedProperty]
		public FigureData         Data { get { return dataBindable.GetData<FigureData>(); } }

		public int                Likes { get { return ((LookInfo as WardrobeLookInfo)?.Likes).GetValueOrDefault(0); } }

		public bool               Published { get { return ((LookInfo as WardrobeLookInfo)?.Published).GetValueOrDefault(false); } }

		public DateTime           PublishDate { get { return ((LookInfo as WardrobeLookInfo)?.PublishTime).GetValueOrDefault(DateTime.MinValue); } }

		[InspectedProperty]
		public LookInfo           LookInfo
		{
			get
			{
				return _lookInfo;
			}
			set
			{
				_lookInfo = value;
				// A null value throws here; copying the mark raises Changed once, and the next
				// line raises it again.
				EvaluationMark = _lookInfo.EvaluationMark;

				this.OnChildChanged(null, false);
			}
		}

		[FromThis]
		private DataBindable      dataBindable;

		public ClothesData[]      PinnedClothes = new ClothesData[] { };

		/// <summary>
		/// False for the same object or the same look id; otherwise the ids shared between this
		/// look's ClothesIds and lookEntity.GetClothesIds() must number at least one and equal the
		/// length of lookEntity's ClothesIds. With [a,b,c] here and [a,b] from the other, 2 equals
		/// 2, so the result is true.
		/// </summary>
		public bool               IsSame(Model.LookEntity lookEntity)
		{
			if (lookEntity == this) return false;

			if (this.LookInfo.Id == lookEntity.LookInfo.Id) return false;

			var sharedClothesIds = this.LookInfo.ClothesIds.Intersect(lookEntity.GetClothesIds());

			int count = sharedClothesIds.Count();
			if (count < 1) return false;

			return count == lookEntity.LookInfo.ClothesIds.Length;
		}

		#region private
		private int               _evaluationMark;
		private Protocol.LookInfo _lookInfo;
		#endregion
	}

}
