/*
 * On entering the state, fills the album drawer with the published looks from the wardrobe
 * inventory, and clears the drawer on exit.
 */
using Model;
using System.Linq;
using UI;
using UI.Album;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Album
{
	public class AlbumUIStateComponent : UIStateComponent
	{
        [FromRegistry]
        private EnableInputService enableInputService;

        [FromRegistry]
		private WardrobeObserver wardrobeObserver;

		[FromRegistry]
		private Services.ErrorMessageBoxService errorMessageBoxService;

		[SerializeField]
		private AlbumLookDrawer lookDrawer;

		public override void OnEnter()
		{
			base.OnEnter();
			enableInputService.AddBlocker(this);
			// The Select and Where chain is lazy and runs inside Init when it copies the pairs, so
			// GetComponent<LookEntity> is called for each item while both input blockers are held.
			lookDrawer.Init(
				wardrobeObserver.Entity
				.WardrobeLookInventoryEntity
				.Items
				.Select(x => x.GetComponent<LookEntity>())
				.Where(x => x.Published)
				.Select(x =>
				{
					UserLookPair userLook = new UserLookPair();
					userLook.Look = x;
					return userLook;
				}));
			enableInputService.RemoveBlocker(this);
		}

		private void RestoreLookOrder()
		{
			foreach (var id in lookDrawer.OriginalIds)
			{
				var view = lookDrawer.CurrentLookViews.FirstOrDefault(_ => _.Look.LookInfo.Id == id);
				if (view == null) continue;
				view.transform.SetAsLastSibling();
			}
		}

		public override void OnExit()
		{
			lookDrawer.RemoveChildren();
			base.OnExit();
		}
	}
}
