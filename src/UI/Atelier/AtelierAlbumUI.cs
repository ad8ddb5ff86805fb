/*
 * Lists the wardrobe's garments as album tiles. Entering the state clears the tiles and loads the
 * wardrobe model with input blocked; on completion it makes the wardrobe's inventory the current
 * one and builds the list. Each build ends with a single add-more tile.
 */
using UnityEngine;
using Utils;
using Model;
using UniRx;

namespace UI.Atelier
{
	public class AtelierAlbumUI : RememberStateAsPrevious
	{
		public int MaxFreeItemsCount = 10;
		public int AdditionalItemCrystalPrice = 50;

		[SerializeField] private RectTransform _clothesViewsContainer;
		[SerializeField] private AlbumClothesViewItem _albumClothesViewItemPrefab;

		[FromRegistry] private WardrobeObserver wardrobeObserver;
		[FromRegistry] private EnableInputService enableInputService;
		[FromRegistry] private Services.ErrorMessageBoxService errorMessageBoxService;
		[FromRegistry] private CurrentClothesInventoryService currentClothesInventoryService;

		public override void OnEnter()
		{
			// Clearing here removes stale tiles while the load is pending.
			Helper.RemoveChildren(_clothesViewsContainer);
			LoadClothesViewItems();

			base.OnEnter();
		}

		private void LoadClothesViewItems()
		{
			enableInputService.AddBlocker(this);
			wardrobeObserver.Entity.LoadModel()
				.Subscribe(_ => { }, 
					e =>
					{
						enableInputService.RemoveBlocker(this);
						errorMessageBoxService.Show(e);
					}, 
					() =>
					{
						// Current must be set before RefreshList, which reads the items from it.
						currentClothesInventoryService.Current = wardrobeObserver.Entity.ClothesInventory;
						RefreshList();
						enableInputService.RemoveBlocker(this);
					});
		}

		public void RefreshList()
		{
			Helper.RemoveChildren(_clothesViewsContainer);

			foreach (var clothes in currentClothesInventoryService.Current.Items)
			{
				// Garments with no active metastyle entries are left out of the album.
				if (clothes.ActiveMetaslyleIdColorDict.Count < 1)
				{
					continue;
				}

				var viewItem = Instantiate(_albumClothesViewItemPrefab);
				viewItem.GetComponent<AlbumClothesViewItem>().Init(this, clothes);
				viewItem.transform.SetParent(_clothesViewsContainer, false);
			}

			AddMoreItem();
		}

		private void AddMoreItem()
		{
			var viewItem = Instantiate(_albumClothesViewItemPrefab);
			viewItem.GetComponent<AlbumClothesViewItem>().Init(this, null);
			viewItem.transform.SetParent(_clothesViewsContainer, false);
			// The add-more tile is parented after every garment tile, so it ends up last.
			viewItem.transform.SetAsLastSibling();
		}
	}
}
