/*
 * Wraps one clothes item's server info together with its static data, and tracks each metaslot's
 * active metastyle and optional colour. Changes go through the ChangeActiveMetastyle overloads. A
 * colour set on the main metaslot spreads to the metaslots connected with main. Every effective
 * change raises Changed, while a repeated value is ignored.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Common;


using UnityEngine;

namespace Model
{
	[Factory]
	[Aggregate(typeof(Entity))]
	public class ClothesEntity : DataHolder<ClothesData>
	{
		Protocol.ClothesInfo clothesInfo;

		public event Action<ClothesEntity> Changed;

		public ClothesEntity()
		{
		}

		[InspectedProperty]
		public Protocol.ClothesInfo ClothesInfo
		{
			get
			{
				return clothesInfo;
			}
			set
			{
				clothesInfo = value;

				Changed.Dispatch(this);
			}
		}

		[InspectedProperty]
		public List<string> ActiveMetastyleIds
		{
			get
			{
				// The list can hold null entries for metaslots that have no active style.
				return clothesInfo.Metaslots.Select(x => x.ActiveMetastyleDataId).ToList();
			}
		}

		[InspectedProperty]
		public Dictionary<string, Color> ActiveMetaslyleIdColorDict
		{
			get
			{
				var result = new Dictionary<string, Color>();

				foreach (var metaslot in this.clothesInfo.Metaslots)
				{
					var color = metaslot.Color;

					// A metaslot coloured through the main one before it has an active style has no key.
					if (color.HasValue && metaslot.ActiveMetastyleDataId != null)
					{
						result[metaslot.ActiveMetastyleDataId] = metaslot.Color.Value;
					}
				}

				return result;
			}
		}

		public bool IsCustom
		{
			get
			{
				// An item counts as custom as soon as any one of its metaslots carries a colour.
				return this.clothesInfo.Metaslots.Any(x => x.Color.HasValue);
			}
		}

		void UpdateMetastyleColor(string metaslotId, string metastyleId, Color? color)
		{
			var metaslotInfo = this.clothesInfo.Metaslots.FirstOrDefault(x => x.DataId == metaslotId);
			// First throws if the static data has no metaslot with this id, even when the info
			// lookup above found nothing.
			var metaslotData = this.Data.Metaslots.First(x => x.Id == metaslotId);

			if (metaslotInfo != null)
			{
				// Besides skipping redundant events, this equality check ends the propagation
				// chain. When a connected metaslot is visited once per metastyle, only the first
				// visit changes it.
				if (metaslotInfo.Color == color)
				{
					return;
				}

				metaslotInfo.Color = color;

				if (metaslotData.IsMain)
				{
					// The spread runs before this metaslot's own event, so connected metaslots
					// dispatch first.
					UpdateConnectedWithMainMetaslots(color);
				}

				// Every recoloured metaslot dispatches Change.
				Changed.Dispatch(this);
			}
			else
			{
				Debug.LogWarningFormat("No metaslot for item: {0} with id: {1}", this.clothesInfo.DataId, metaslotId);
			}
		}

		public void ChangeActiveMetastyle(string metaslotId, string metastyleId, Color? color)
		{
			// An empty metaslot id or metastyle id aborts before the colour is touched.
			if (string.IsNullOrEmpty(metaslotId) || string.IsNullOrEmpty(metastyleId))
			{
				return;
			}

			// The colour is applied before the style switch, so a single call can raise Changed
			// more than once.
			UpdateMetastyleColor(metaslotId, metastyleId, color);
			ChangeActiveMetastyle(metaslotId, metastyleId);
		}

		void UpdateConnectedWithMainMetaslots(Color? color)
		{
			var metaslotDatas = this.Data.Metaslots.Where(metaslotData => metaslotData.ConnectedWithMain);

			foreach (var metaslotData in metaslotDatas)
			{
				UpdateMetaslotColor(metaslotData, color);
			}
		}

		void UpdateMetaslotColor(ClothesMetaslotData metaslotData, Color? color)
		{
			// Onlay metastyles are always recoloured. A non-onlay metastyle is recoloured only
			// when no metastyle in the slot names it as its RefMetastyleName. Every call targets
			// the slot's colour, not the style's.
			var onlayMetastyleDatas = metaslotData.Metastyles.Where(x => x.IsOnlay);

			foreach (var ms in onlayMetastyleDatas)
			{
				UpdateMetastyleColor(metaslotData.Id, ms.Id, color);
			}

			var notOnlayMetastyleDatas = metaslotData.Metastyles.Where(x => !x.IsOnlay);

			foreach (var ms in notOnlayMetastyleDatas)
			{
				var notOnlayMSRef = metaslotData.Metastyles.IndexOf(x => x.RefMetastyleName == ms.Name);

				if (notOnlayMSRef > -1) continue;
				UpdateMetastyleColor(metaslotData.Id, ms.Id, color);
			}
		}

		public void ChangeActiveMetastyle(string metaslotId, string metastyleId)
		{
			var metaslotIndex = this.clothesInfo.Metaslots.IndexOf(o => o.DataId == metaslotId);

			if (metaslotIndex == -1)
			{
				Debug.LogWarningFormat("Metaslot {0} not found", metaslotId);

				return;
			}

			// A null or empty metastyleId skips validation and is stored as is, which clears the
			// active style.
			if (!string.IsNullOrEmpty(metastyleId))
			{
				var metastyleData = this.clothesInfo.Metaslots[metaslotIndex].MetastyleDataIds.FirstOrDefault(o => o == metastyleId);

				if (metastyleData == null)
				{
					Debug.LogWarningFormat("Metastyle {0} not found in metaslot {1}", metastyleId, metaslotId);

					return;
				}
			}

			var oldMetastyleDataId = this.clothesInfo.Metaslots[metaslotIndex].ActiveMetastyleDataId;

			if (oldMetastyleDataId == metastyleId)
			{
				return;
			}

			this.clothesInfo.Metaslots[metaslotIndex].ActiveMetastyleDataId = metastyleId;

			Changed.Dispatch(this);
		}

		public void ChangeActiveMetastyle(string metastyleId)
		{
			// The first metaslot listing this metastyle wins when several do.
			var metaslotData = this.clothesInfo.Metaslots.FirstOrDefault(x => x.MetastyleDataIds.Contains(metastyleId));

			if (metaslotData != null)
			{
				ChangeActiveMetastyle(metaslotData.DataId, metastyleId);
			}
		}

		public void ChangeActiveMetastyle(string metastyleId, Color color)
		{
			var metaslotData = this.clothesInfo.Metaslots.FirstOrDefault(x => x.MetastyleDataIds.Contains(metastyleId));

			if (metaslotData != null)
			{
				ChangeActiveMetastyle(metaslotData.DataId, metastyleId, color);
			}
		}

		public ClothesMetaslotData GetClothesMetaslotDataByMetastyle(ClothesMetastyleData metastyleData)
		{
			// Resolves the slot through the item's own info, then loads its static data by DataId
			// from the registered data service.
			if (metastyleData.Id == null)
			{
				return null;
			}

			var metaslotInfo = this.clothesInfo.Metaslots.FirstOrDefault(x => x.MetastyleDataIds.FirstOrDefault(y => y == metastyleData.Id) != null);

			if (metaslotInfo == null)
			{
				return null;
			}

			var dataService = Registry.GetService<IDataService>();
			return dataService.GetData<ClothesMetaslotData>(metaslotInfo.DataId);
		}

		public override string ToString()
		{
			return Data != null ? Data.Id : base.ToString();
		}
	}
}
