/*
 * Pools wardrobe item views keyed by clothes id. Each id gets one instance from the prefab, parked
 * inactive under the pool root. Later requests for that id reuse the instance with its entity
 * replaced. Release only reparents a view back to the pool root; it stays in the dictionary.
 */
using System.Collections.Generic;
using Protocol;
using UI.Room;
using UnityEngine;

namespace UI.Wardrobe
{
	public class ClothesFactory : MonoBehaviour
	{
		Dictionary<Id, WardrobeClothesViewItem> Clothes = new Dictionary<Id, WardrobeClothesViewItem>();

		#region Inspector

		[SerializeField]
		WardrobeClothesViewItem viewItemPrefab;

		[SerializeField]
		Transform _poolRoot;

		#endregion

		public WardrobeClothesViewItem Get(Model.ClothesEntity clothesEntity)
		{
			// An existing view is reused and pointed at the newly passed entity, so entities
			// sharing an id share one view.
			if (Clothes.ContainsKey(clothesEntity.ClothesInfo.Id))
			{
				var item = Clothes[clothesEntity.ClothesInfo.Id];
				item.ClothesEntity = clothesEntity;

				return item;
			}

			return AddChild(clothesEntity);
		}

		WardrobeClothesViewItem AddChild(Model.ClothesEntity clothesEntity)
		{
			// This repeats the check in Get, so AddChild never creates a second view for an id.
			if (Clothes.ContainsKey(clothesEntity.ClothesInfo.Id))
				return Clothes[clothesEntity.ClothesInfo.Id];

			var instance = Instantiate(viewItemPrefab.gameObject);
			// New views start inactive; activating them is left to the caller.
			instance.gameObject.SetActive(false);

			// Passing false keeps local values, and the scale is then forced to one.
			instance.transform.SetParent(_poolRoot, false);
			instance.transform.localScale = Vector3.one;
			var view = instance.GetComponent<WardrobeClothesViewItem>();
			view.ClothesEntity = clothesEntity;
			Clothes[clothesEntity.ClothesInfo.Id] = view;

			return view;
		}

		/// <summary>
		/// Возвращает ранее занятый WardrobeClothesViewItem в пул объектов
		/// </summary>
		/// <param name="item">WardrobeClothesViewItem</param>
		public void Release(WardrobeClothesViewItem item)
		{
			item.transform.SetParent(_poolRoot, false);
		}
	}
}
