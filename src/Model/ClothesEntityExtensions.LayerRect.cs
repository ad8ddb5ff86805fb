using System.Linq;
using UnityEngine;

namespace Model
{
	public static partial class ClothesEntityExtensions
	{
		/// <summary>
		/// Draws the garment into the pixel rect that holds all its layers (the preview alone when
		/// a preview is drawn) and gives that rect back.
		/// </summary>
		public static GameObject CreateGameObject(this ClothesEntity clothesEntity, bool preview, out Rect rect, bool drawDefaultMetastylesIfNeeded)
		{
			var dataService = Registry.GetService<IDataService>();
			var spriteInfos = preview && clothesEntity.Data.Preview != null && clothesEntity.Data.Preview.Sprite != null
				? new[] { clothesEntity.Data.Preview }
				: clothesEntity.ActiveMetastyleIds.Select(o => dataService.GetData<ClothesMetastyleData>(o)?.SpriteInfo ?? dataService.GetData<SpriteInfoData>(o)).Where(x => x != null).ToArray();
			rect = Rect.MinMaxRect(0, 0, 0, 0);
			if (spriteInfos.Length > 0)
			{
				rect = Rect.MinMaxRect(spriteInfos.Min(x => x.Offset.x), spriteInfos.Min(x => x.Offset.y),
					spriteInfos.Max(x => x.Offset.x + x.Size.x), spriteInfos.Max(x => x.Offset.y + x.Size.y));
			}
			return CreateGameObject(clothesEntity, rect, preview, drawDefaultMetastylesIfNeeded);
		}

		/// <summary>
		/// The garment itself, not its preview; a clone for a second place on screen also draws the
		/// default metastyles beneath.
		/// </summary>
		public static GameObject CreateGameObject(this ClothesEntity clothesEntity, bool clone = false)
		{
			Rect rect;
			return CreateGameObject(clothesEntity, false, out rect, clone);
		}
	}
}
