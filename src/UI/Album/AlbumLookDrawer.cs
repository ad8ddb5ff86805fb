/*
 * Builds and edits a list of look views, each made by the base drawer from a user-and-look pair,
 * and raises Changed after each edit. Init sorts the pairs by publish time and records their ids
 * in OriginalIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Profile;
using UI.Wardrobe;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Album
{
	public class AlbumLookDrawer : LookDrawer<NamedWardrobeLookView>
	{
		[FromRegistry]
		private EnableInputService enableInputService;

		public event Action<AlbumLookDrawer> Changed;

		public virtual void FireChanged() => Changed?.Invoke(this);

		/// <summary>
		/// This is the same list object as buttons, so clearing one clears the other.
		/// </summary>
		public List<NamedWardrobeLookView> CurrentLookViews => buttons;
		public readonly List<Protocol.Id> OriginalIds = new List<Protocol.Id>();

		public void Init(IEnumerable<UserLookPair> lookUserPairs)
		{
			this.Resolve();
			enableInputService.AddBlocker(this);
			RemoveChildren();
			OriginalIds.Clear();
			CurrentLookViews.Clear();

			var sortedPairs = lookUserPairs.ToList();
			sortedPairs.Sort(ByPublishDate);
			foreach( var lookUserPair in sortedPairs )
			{
				var buttonLook = CreateLookViewButton(lookUserPair);
				OriginalIds.Add(buttonLook.Look.LookInfo.Id);
			}
			
			enableInputService.RemoveBlocker(this);
			FireChanged();
		}

		/// <summary>
		/// Publish times are compared only when both looks are WardrobeLookInfo, so 10 sorts before
		/// 20. Any other pair counts as equal.
		/// </summary>
		private int ByPublishDate(UserLookPair x, UserLookPair y)
		{
			var second = y.Look.LookInfo as Protocol.WardrobeLookInfo;
			if (second != null)
			{
				var first = x.Look.LookInfo as Protocol.WardrobeLookInfo;
				if (first != null)
					return first.PublishTime.CompareTo(second.PublishTime);
			}
			return 0;
		}

		public void RemoveLook(UserLookPair userLookPair)
		{
			// ToList copies the matches first, so buttons can be changed while every view with
			// that id is removed.
			buttons.Where(_ => _.Look.LookInfo.Id == userLookPair.Look.LookInfo.Id).ToList().ForEach(look => { buttons.Remove(look); Destroy(look.gameObject); });
			FireChanged();
		}

		protected NamedWardrobeLookView CreateLookViewButton(UserLookPair userLookPair)
		{
			var buttonLook = CreateLookViewButton();
			buttonLook.Init(userLookPair);
			return buttonLook;
		}

		public void AddLook(UserLookPair userLookPair)
		{
			// Removing first keeps one view per id. Changed fires twice, once inside RemoveLook
			// and once below, and OriginalIds is not updated.
			RemoveLook(userLookPair);
			CreateLookViewButton( userLookPair );
			FireChanged();
		}
    }
}
