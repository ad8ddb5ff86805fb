/*
 * Shows whether a clothes item is blocked on the current look. When it is, it displays a clone of
 * the blocking item. CheckBlock asks the look which worn item blocks the candidate, shows or hides
 * this object to match, and returns the result.
 */
using Model;
using UnityEngine;
using Utils;

namespace UI.Room
{
	public class ItemBlockView : MonoBehaviour
	{
		[FromRegistry]
		CurrentClothesInventoryService currentClothesInventoryService;

		[SerializeField]
		Transform blockedByParent;

		public void Awake()
		{
			Resolver.Resolve(this);
		}

		public void Show(bool state)
		{
			gameObject.SetActive(state);
		}

		private void ShowBlockedBy(ClothesEntity blockedBy)
		{
			// Old clones are cleared so only one blocker is shown.
			blockedByParent.RemoveChildren();

			var go = blockedBy.CreateGameObject(clone: true);
			go.transform.SetParent(blockedByParent, false);

		}

		public bool CheckBlock(LookEntity currentLook, ClothesEntity clothesEntity)
		{
			// Resolving again means the fields are set even if this runs before Awake.
			Resolver.Resolve(this);

			if (clothesEntity != null && currentLook != null)
			{
				// A null result means nothing blocks the item.
				var blockClothes = currentLook.CanSuitUp(clothesEntity, currentClothesInventoryService.Current.Items);
				if (blockClothes != null)
					ShowBlockedBy(blockClothes);

				Show(blockClothes != null);
				return blockClothes != null;
			}
			else
				Show(false);
			return false;
		}
	}
}
