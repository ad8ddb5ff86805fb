/*
 * Builds entities and their subtrees for the model. CreateEntity is the common step: it makes a
 * part through Factory, gives its Entity a fresh id and the type name, optionally binds data, and
 * attaches it to a parent. The clothes and look helpers build their entity unattached, fill in its
 * info and children, and attach it to the given parent last. The parent, its listeners and the
 * model therefore see a finished subtree when the add notifications fire.
 */
using System;
using System.Linq;
using Model;
using Protocol;
using UI;
using UnityEngine;

public static class ModelUtility
{
	public static void CreateOwnUser()
	{
		var service = Registry.GetService<ModelService>();
		// The user goes straight under the model root. The wardrobe and its four inventories are
		// assembled off-model and then attached under the user with one AddChild, which registers
		// the whole subtree.
		var user = CreateAndAddEntity<OwnUserEntity, DataObject>(null);
		var wardrobe = CreateEntity<WardrobeEntity, DataObject>(null).GetComponent<WardrobeEntity>();
		wardrobe.WardrobeLookInventoryEntity = CreateEntity<WardrobeLookInventoryEntity, DataObject>(wardrobe.Entity()).GetComponent<WardrobeLookInventoryEntity>();
		wardrobe.WardrobeClothesInventory = CreateEntity<WardrobeClothesInventoryEntity, DataObject>(wardrobe.Entity()).GetComponent<WardrobeClothesInventoryEntity>();
		wardrobe.AtelierClothesInventory = CreateEntity<AtelierClothesInventoryEntity, DataObject>(wardrobe.Entity()).GetComponent<AtelierClothesInventoryEntity>();
		wardrobe.ShopClothesInventory = CreateEntity<ShopClothesInventoryEntity, DataObject>(wardrobe.Entity()).GetComponent<ShopClothesInventoryEntity>();
		user.AddChild(wardrobe.Entity());
	}

	public static IEntity CreateAndAddEntity<T, TData>(IEntity parent) where T : Part where TData : DataObject
	{
		var service = Registry.GetService<ModelService>();
		// Without a parent, the new entity is attached directly under the current model's root.
		IEntity child = CreateEntity<T, TData>(parent, null);
		// CreateEntity has already attached the child to a given parent.
		if (parent == null) service.CurrentModel.Root.AddChild(child);
		return child;
	}

	public static IEntity CreateEntity<T, TData>(IEntity parent, TData data = null) where T : Part where TData : DataObject
	{
		var dataService = Registry.GetService<IDataService>();
		T part = Factory.Create<T>();


		Entity entity = part.GetComponent<Entity>();
		// Id and type are set before attaching because Entity.AddChild rejects empty ids.
		entity.Id = EntityId.NewEntityId();
		entity.TypeId = typeof(T).Name;

		// Passing DataObject as TData binds no data. Otherwise a missing data argument falls back
		// to the first record of that type, and First throws if there is none.
		if (typeof(TData) != typeof(DataObject))
		{
			if(data == null) data = dataService.GetData<TData>().First();
			if (data != null)
			{
				var db = part.GetComponent<DataBindable>();
				if (db != null)
				{
					db.Data = data;
				}
			}
		}

		if(parent != null) parent.AddChild(entity);

		return entity;
	}

	public static T CreateClothesEntity<T>(IEntity parent, ClothesData dataClothes, Protocol.ClothesInfo clothes) where T : Part
	{
		IEntity child = CreateEntity<T, ClothesData>(null, dataClothes);

		ClothesEntity e = child.GetComponent<ClothesEntity>();
		e.ClothesInfo = clothes;

		if (parent != null) parent.AddChild(child);
		return child.GetComponent<T>();
	}

	public static T CreateClothesEntity<T>(IEntity parent, ClothesData dataClothes) where T : Part
	{
		IEntity child = CreateEntity<T, ClothesData>(null, dataClothes);
		ClothesEntity e = child.GetComponent<ClothesEntity>();
		// Each metaslot starts on its first metastyle and lists all of them, so a metaslot with no
		// metastyles makes First throw.
		e.ClothesInfo = new Protocol.ClothesInfo
		{
			Id = Id.NewId(),
			DataId = dataClothes.Id,
			Metaslots = dataClothes.Metaslots
				.Select(slot => new ClothesMetaslotInfo
				{
					DataId = slot.Id,
					ActiveMetastyleDataId = slot.Metastyles.First().Id,
					MetastyleDataIds = slot.Metastyles.Select(style => style.Id).ToArray()
				}).ToArray()
		};
		if (parent != null) parent.AddChild(child);
		return child.GetComponent<T>();
	}
	public static T CreateClothesEntity<T>(IEntity parent, Protocol.ClothesInfo clothesInfo) where T : Part
	{
		if (clothesInfo == null)
		{
			Debug.Log("ClothesInfo == null");
			return null;
		}

		var dataService = Registry.GetService<IDataService>();
		var data = dataService.GetData<ClothesData>(clothesInfo.DataId);
		// Also null when no record has the info's data id, rather than binding the first record.
		if (data == null)
		{
			return null;
		}
		return CreateClothesEntity<T>(parent, data, clothesInfo);
	}

	public static IEntity CreateLookEntity<T>(IEntity entity, FigureData data, LookInfo look, ClothesInfo[] clothesInfo) where T : Part
	{
		IEntity figure = CreateEntity<T, FigureData>(null, data);
		LookEntity lookEntity = figure.GetComponent<LookEntity>();
		lookEntity.LookInfo = look;
		var dataService = Registry.GetService<IDataService>();
		var slots = dataService.GetData<SlotData>();
		// Each slot entity gets the first of the look's clothes ids whose data uses that slot:
		// with ClothesIds [a,b], both for slot s, s gets a. Ids without a matching ClothesInfo are
		// skipped, and ids whose data is missing log a warning in debug builds only.
		foreach (SlotData slot in slots)
		{
			SlotData s = slot;
			IEntity slotEntity = CreateEntity<SlotEntity, SlotData>(figure, slot);
			var slotEnity = slotEntity.GetComponent<SlotEntity>();
			foreach (Id clothes in look.ClothesIds)
			{
				ClothesInfo info = clothesInfo.FirstOrDefault(o => o.Id == clothes);
				if (info != null)
				{
					var clothesData = dataService.GetData<ClothesData>(info.DataId);
					if (clothesData == null)
					{
						if (Debug.isDebugBuild) Debug.LogWarningFormat("No data with id:{0}", info.DataId);
					}
					else if (clothesData.UseSlot == s)
					{
						slotEnity.ClothesId = clothes;
						break;
					}
				}
			}
		}

		// Attaching last registers the figure together with all its slots in one step when entity
		// is in a model.
		if (entity != null) entity.AddChild(figure);
		return figure;
	}

	public static bool IsClothesMutable(this Protocol.ClothesInfo clothes)
	{
		// Only exactly one metaslot holding exactly one metastyle counts as immutable; one
		// metaslot with two metastyles gives true.
		return !(clothes.Metaslots.Length == 1 && clothes.Metaslots[0].MetastyleDataIds.Length == 1);
	}

	public static IEntity CreateRandomLookEntity<T>(IEntity entity, CollectionData collection, IEntity parentForClothesEntity) where T : Part
	{
		// The random pick supplies the figure data. Every slot then gets a random collection item
		// made for it, and slots with no such item are skipped.
		var clothes = RandomUtility.Random(collection.Clothes);
		IEntity figure = CreateEntity<T, FigureData>(null, clothes.Figure);

		LookEntity lookEntity = figure.GetComponent<LookEntity>();
		// ClothesIds stays empty; the chosen clothes are linked only through each slot's
		// ClothesId.
		lookEntity.LookInfo = new WardrobeLookInfo
		{
			Id = Id.NewId(),
			ClothesIds = new Id[] { },
			DataId = clothes.Figure.Id,
			EvaluationMark = 0
		};
		var dataService = Registry.GetService<IDataService>();
		var slots = dataService.GetData<SlotData>();
		foreach (SlotData slot in slots)
		{
			SlotData data = slot;
			var slotClothes = collection.Clothes.Where(x => x.UseSlot == data);
			if (!slotClothes.Any()) continue;

			var slotClothesRandom = RandomUtility.Random(slotClothes);
			SlotEntity slotEntity = CreateEntity<SlotEntity, SlotData>(figure, slot).GetComponent<SlotEntity>();

			// Each filled slot gets a new ClothesEntity with a fresh info id, created under
			// parentForClothesEntity or left unattached when that is null.
			var clothesEntity = CreateClothesEntity<ClothesEntity>(parentForClothesEntity, slotClothesRandom).GetComponent<ClothesEntity>();
			slotEntity.ClothesId = clothesEntity.ClothesInfo.Id;
		}

		if (entity != null) entity.AddChild(figure);

		return figure;
	}

	public static T CreateLookEntity<T>(IEntity entity, FigureData figure) where T : Part
	{
		// With an empty look and no clothes infos, the slots are created but none is filled.
		return CreateLookEntity<T>(entity, figure, new LookInfo
		{
			Id = Id.NewId(),
			DataId = figure.Id,
			ClothesIds = new Id[] { }
		}, new ClothesInfo[]{ }).GetComponent<T>();
	}
}
