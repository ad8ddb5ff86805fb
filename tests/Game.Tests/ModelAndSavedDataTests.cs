/*
 * Checks the wardrobe model built from game data together with the player's saved userdata.xml:
 * loading, storing, publishing and deleting looks, saving custom garments, the fifty-item limits
 * and survival across a restart. It also checks the rules of the entity tree, the change events of
 * the inventories, and how a clothes entity changes its styles and colours. Start brings up the
 * model, creates the own user and loads the wardrobe; Saved reads the file back from the data
 * folder set by GameTest. ErrorOf and Ok only look at what happens during Subscribe, so these
 * cases rely on wardrobe operations finishing synchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using Model;
using Protocol;
using UI;
using UI.Login;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// The entity model, the wardrobe and the player's saved data (userdata.xml).
/// </summary>
public class ModelAndSavedDataTests : GameTest
{
	/// <summary>
	/// Blue has alpha 0.5, so colour comparisons also check alpha.
	/// </summary>
	static readonly Color Red = new Color(1, 0, 0), Blue = new Color(0, 0, 1, 0.5f);

	/// <summary>
	/// Metaslot and metastyle ids; Top is followed by a suffix to form a full metastyle id.
	/// </summary>
	const string Body = "Metaslots/atelier_top_body", Collar = "Metaslots/atelier_top_collar", Top = "Metastyles/atelier_top_";

	/// <summary>
	/// As the program joins it: the model services start and the data loads, then the own user is
	/// built and the wardrobe loaded.
	/// </summary>
	static WardrobeEntity Start()
	{
		Scene.Model();
		EngineLoop.Step();
		ModelUtility.CreateOwnUser();
		var wardrobe = Registry.GetService<WardrobeObserver>().Entity;
		// Fails at once if loading the wardrobe reports an error.
		Ok(wardrobe.LoadModel());
		return wardrobe;
	}

	static XmlUserData Saved()
	{
		// The file lives in the persistent data folder that GameTest points to DataPath.
		return XmlResource.LoadSavingFromFile<XmlUserData>("userdata.xml", false);
	}

	static Exception ErrorOf<T>(IObservable<T> result)
	{
		Exception error = null;
		// Only an error raised during Subscribe is captured.
		result.Subscribe(_ => { }, e => error = e);
		return error;
	}

	static void Ok<T>(IObservable<T> result)
	{
		Assert.Null(ErrorOf(result));
	}

	static ClothesEntity Clothes(WardrobeEntity wardrobe, long id)
	{
		// Single throws if the id is missing or occurs twice.
		return wardrobe.ClothesInventory.Items.Single(x => x.ClothesInfo.Id == new Id(id));
	}

	static LookEntity Current(WardrobeEntity wardrobe)
	{
		return wardrobe.WardrobeLookInventoryEntity.CurrentWardrobeLook.GetComponent<LookEntity>();
	}

	static string[] Styles(IEnumerable<ClothesMetaslotInfo> metaslots)
	{
		// Each entry is the style id plus its colour. A missing colour adds nothing, as in
		// "Metastyles/studio_shirt " with a trailing space.
		return metaslots.Select(x => x.ActiveMetastyleDataId + " " + x.Color).ToArray();
	}

	static long[] Ids(IEnumerable<Id> ids)
	{
		return ids.Select(x => x.GetLong()).ToArray();
	}

	/// <summary>
	/// The atelier top on a striped body and a v collar, coloured through its main metaslot, stored
	/// as a new custom garment.
	/// </summary>
	static void StoreCustomTop(WardrobeEntity wardrobe)
	{
		// Id 0 is the atelier top from the game data.
		var top = Clothes(wardrobe, 0);
		top.ChangeActiveMetastyle(Top + "collar_v");
		// Body is the main metaslot, so Red spreads to the collar as well.
		top.ChangeActiveMetastyle(Top + "body_striped", Red);
		// Stored with the default copy flag, which gives a new custom garment with id 10000.
		Ok(wardrobe.StoreClothes(top));
	}

	[Fact]
	public void LoadModelBuildsTheWardrobeFromDataAndSavedData()
	{
		// The save is written before Start, so that LoadModel reads it.
		new XmlUserData
		{
			CustomClothesList = new[] { new CustomClothes { Id = 10000, DataId = "Clothes/atelier_top", MetaslotList = new[] {
				new ClothesMetaslotInfo { DataId = Body, ActiveMetastyleDataId = Top + "body_striped", Color = Red },
				new ClothesMetaslotInfo { DataId = Collar, ActiveMetastyleDataId = Top + "collar_v", Color = Blue } } } },
			LookList = new[] { new WardrobeLookInfo { Id = new Id(10001), DataId = "Figures/Figure58", Published = true, ClothesIds = new[] { new Id(10000), new Id(13) } } }
		}.Save();
		var wardrobe = Start();

		// The atelier items are 0 and 1 from data plus the custom 10000; the wardrobe items are 12
		// to 15, all from data.
		Assert.Equal(new long[] { 0, 1, 10000 }, Ids(wardrobe.AtelierClothesInventory.Items.Select(x => x.WardrobeClothesInfo.Id)));
		Assert.Equal(new long[] { 12, 13, 14, 15 }, Ids(wardrobe.WardrobeClothesInventory.Items.Select(x => x.WardrobeClothesInfo.Id)));
		// A garment from data has its style but no colour.
		Assert.Equal(new[] { "Metastyles/studio_shirt " }, Styles(Clothes(wardrobe, 12).ClothesInfo.Metaslots));
		Assert.Equal(new[] { Top + "body_striped " + Red, Top + "collar_v " + Blue }, Styles(Clothes(wardrobe, 10000).ClothesInfo.Metaslots));
		Assert.Equal("Clothes/atelier_top", Clothes(wardrobe, 10000).Data.Id);

		// The stored look is published, so a default unpublished look is added beside it.
		var looks = wardrobe.WardrobeLookInventoryEntity.Items.Select(x => x.GetComponent<LookEntity>()).ToArray();
		Assert.Equal(2, looks.Length);
		// The stored look keeps both ids, the custom 10000 and the data garment 13.
		Assert.Equal(new long[] { 10000, 13 }, Ids(looks[0].GetClothesIds()));
		Assert.True(looks[0].Published);
		// The only stored look is published, so a default unpublished look is added and becomes
		// the current one.
		Assert.Same(looks[1], Current(wardrobe));
		Assert.Equal("Figures/Figure58", looks[1].Data.Id);
		Assert.Empty(looks[1].GetClothesIds());

		// The observer follows the wardrobe in the model.
		var model = Registry.GetService<ModelService>().CurrentModel;
		Assert.Same(model, wardrobe.Entity().Model);
		var observer = Registry.GetService<WardrobeObserver>();
		model.Root.RemoveChild(wardrobe.Entity().Parent);
		// Removing the wardrobe's parent from the root clears the observer.
		Assert.Null(observer.Entity);
		// A destroyed observer no longer follows it.
		UnityEngine.Object.Destroy(observer.gameObject);
		EngineLoop.Step();
		model.Root.AddChild(wardrobe.Entity().Parent);
		// After the destroy and a step, adding the wardrobe back leaves the observer empty.
		Assert.Null(observer.Entity);
	}

	[Fact]
	public void StoreLookWritesTheWornClothesOnceWithTheirSlotOrder()
	{
		var wardrobe = Start();
		// A null look and a look with no info both fail with a NullReferenceException, log an
		// error and write no file.
		Assert.IsType<NullReferenceException>(ErrorOf(wardrobe.StoreLook(null)));
		Assert.IsType<NullReferenceException>(ErrorOf(wardrobe.StoreLook(Factory.Create<LookEntity>())));
		Assert.Contains("Error: Look not selected", Log);
		Assert.Contains("Error: LookInfo not found", Log);
		Assert.False(File.Exists(Path.Combine(DataPath, "userdata.xml")));

		var look = Current(wardrobe);
		look.SetClothesEntity(Clothes(wardrobe, 12));
		look.SetClothesEntity(Clothes(wardrobe, 13));
		// The shoes slot now also holds 12, so 12 is worn twice; it is stored only once.
		look.Items.Single(x => x.Data.Id == "Slots/Shoes").ClothesId = new Id(12);
		LookEntity given = null;
		wardrobe.StoreLook(look).Subscribe(x => given = x);
		Assert.Same(look, given);

		var stored = Saved().LookList.Single();
		Assert.Equal(new long[] { 12, 13 }, Ids(stored.ClothesIds));
		Assert.Equal(new[] { "Clothes/studio_shirt 30", "Clothes/studio_jeans 20" }, stored.SlotOrderList.Select(x => x.ClothesDataId + " " + x.Index));
		// After storing, a new entity with the same clothes replaces the current look.
		Assert.NotSame(look, Current(wardrobe));
		Assert.Equal(new long[] { 12, 13 }, Ids(Current(wardrobe).GetClothesIds()));
	}

	[Fact]
	public void PublishLookStoresACopyUnderANewIdAndKeepsFiftyLooks()
	{
		var wardrobe = Start();
		var look = Current(wardrobe);
		look.SetClothesEntity(Clothes(wardrobe, 14));
		Ok(wardrobe.StoreLook(look));
		Ok(wardrobe.PublishLook(Current(wardrobe)));

		var saved = Saved();
		// LastId holds the next free id: 10000 was handed out, so 10001 is next.
		Assert.Equal(10001, saved.LastId);
		// The stored look keeps id 0, and the published copy gets 10000.
		Assert.Equal(new long[] { 0, 10000 }, Ids(saved.LookList.Select(x => x.Id)));
		Assert.False(saved.LookList[0].Published);
		var published = saved.LookList[1];
		Assert.True(published.Published);
		Assert.Equal("Figures/Figure58", published.DataId);
		Assert.Equal(new long[] { 14 }, Ids(published.ClothesIds));
		Assert.Equal("Clothes/studio_dress", published.SlotOrderList.Single().ClothesDataId);
		Assert.Equal(2, wardrobe.WardrobeLookInventoryEntity.Items.Count());

		// The 51st look pushes out the oldest, here the unpublished one; the model gets a default one.
		for (var i = 0; i < 49; i++)
			Ok(wardrobe.PublishLook(Current(wardrobe)));
		saved = Saved();
		Assert.Equal(50, saved.LookList.Length);
		Assert.Equal(10000, saved.LookList[0].Id.GetLong());
		Assert.All(saved.LookList, x => Assert.True(x.Published));
		// The current look is now a fresh default with no clothes.
		Assert.Empty(Current(wardrobe).GetClothesIds());
	}

	[Fact]
	public void DeleteLookRemovesItFromStorage()
	{
		var wardrobe = Start();
		Ok(wardrobe.PublishLook(Current(wardrobe)));
		// An unknown id succeeds and changes nothing.
		Ok(wardrobe.DeleteLook(new Id(99)));
		Assert.Equal(new long[] { 0, 10000 }, Ids(Saved().LookList.Select(x => x.Id)));

		Ok(wardrobe.DeleteLook(new Id(10000)));
		Assert.Equal(new long[] { 0 }, Ids(Saved().LookList.Select(x => x.Id)));
		// The model loses the deleted look as well.
		Assert.Single(wardrobe.WardrobeLookInventoryEntity.Items);
	}

	[Fact]
	public void StoreClothesSavesCustomGarmentsAndKeepsFifty()
	{
		var wardrobe = Start();
		// An atelier garment comes without active metastyles; it needs one in each metaslot.
		var error = ErrorOf(wardrobe.StoreClothes(Clothes(wardrobe, 0)));
		// The failure is a RequestErrorException carrying IllegalArgument, and nothing is saved.
		Assert.Equal(RequestError.IllegalArgument, Assert.IsType<RequestErrorException>(error).RequestError);
		Assert.False(File.Exists(Path.Combine(DataPath, "userdata.xml")));

		StoreCustomTop(wardrobe);
		var custom = Saved().CustomClothesList.Single();
		Assert.Equal(10000, custom.Id);
		Assert.Equal("Clothes/atelier_top", custom.DataId);
		Assert.Equal(new[] { Body, Collar }, custom.MetaslotList.Select(x => x.DataId));
		// The collar took Red from the main body metaslot.
		Assert.Equal(new[] { Top + "body_striped " + Red, Top + "collar_v " + Red }, Styles(custom.MetaslotList));
		Assert.Equal(Styles(custom.MetaslotList), Styles(Clothes(wardrobe, 10000).ClothesInfo.Metaslots));

		// Without needCopy the stored garment is overwritten.
		Clothes(wardrobe, 10000).ChangeActiveMetastyle(Top + "body_plain", Blue);
		// With the copy flag false, id 10000 is rewritten in place, and the collar follows Blue.
		Ok(wardrobe.StoreClothes(Clothes(wardrobe, 10000), false));
		custom = Saved().CustomClothesList.Single();
		Assert.Equal(new[] { Top + "body_plain " + Blue, Top + "collar_v " + Blue }, Styles(custom.MetaslotList));

		// The 51st custom garment pushes out the oldest and the looks that wear it.
		Current(wardrobe).SetClothesEntity(Clothes(wardrobe, 10000));
		Ok(wardrobe.StoreLook(Current(wardrobe)));
		Assert.Equal(new long[] { 10000 }, Ids(Saved().LookList.Single().ClothesIds));
		// Fifty more skirts make 51 custom garments, so the oldest, 10000, is dropped.
		for (var i = 0; i < 50; i++)
		{
			var skirt = Clothes(wardrobe, 1);
			skirt.ChangeActiveMetastyle("Metastyles/atelier_skirt_long", Red);
			Ok(wardrobe.StoreClothes(skirt));
		}
		var saved = Saved();
		Assert.Equal(50, saved.CustomClothesList.Length);
		Assert.Equal(10001, saved.CustomClothesList[0].Id);
		// The only look wore 10000, so the look is removed with it.
		Assert.Empty(saved.LookList);
		Assert.DoesNotContain(wardrobe.ClothesInventory.Items, x => x.ClothesInfo.Id == new Id(10000));
		Assert.Empty(Current(wardrobe).GetClothesIds());
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void SavedDataSurvivesARestart()
	{
		var wardrobe = Start();
		StoreCustomTop(wardrobe);
		var look = Current(wardrobe);
		look.SetClothesEntity(Clothes(wardrobe, 10000));
		look.SetClothesEntity(Clothes(wardrobe, 13));
		// Eye colour is saved with the look.
		look.LookInfo.EyeColor = Blue;
		Ok(wardrobe.StoreLook(look));
		Ok(wardrobe.PublishLook(Current(wardrobe)));
		Ok(wardrobe.PublishLook(Current(wardrobe)));
		// Deletes the first published copy, leaving the stored look 0 and the copy 10002.
		Ok(wardrobe.DeleteLook(new Id(10001)));

		// Reset acts as a restart; only the saved file carries data over.
		EngineLoop.Reset();
		wardrobe = Start();

		Assert.Equal(new[] { Top + "body_striped " + Red, Top + "collar_v " + Red }, Styles(Clothes(wardrobe, 10000).ClothesInfo.Metaslots));
		var looks = wardrobe.WardrobeLookInventoryEntity.Items.Select(x => x.GetComponent<LookEntity>()).ToArray();
		Assert.Equal(new long[] { 0, 10002 }, Ids(looks.Select(x => x.LookInfo.Id)));
		Assert.Equal(new[] { false, true }, looks.Select(x => x.Published));
		foreach (var stored in looks)
		{
			Assert.Equal(new long[] { 10000, 13 }, Ids(stored.GetClothesIds()));
			Assert.Equal(new[] { "Clothes/studio_jeans 20", "Clothes/atelier_top 30" }, stored.LookInfo.SlotOrderList.Select(x => x.ClothesDataId + " " + x.Index));
			Assert.Equal(Blue, stored.LookInfo.EyeColor);
		}
		// Ids 10000 to 10002 were handed out, so 10003 is next.
		Assert.Equal(10003, Saved().LastId);
	}

	[Fact]
	public void EntityTreeKeepsItsRulesAndTheModelIndex()
	{
		Scene.Model();
		EngineLoop.Step();
		var model = Registry.GetService<ModelService>().CurrentModel;
		var inventory = ModelUtility.CreateEntity<WardrobeClothesInventoryEntity, DataObject>(null);
		var user = ModelUtility.CreateEntity<OwnUserEntity, DataObject>(null);
		// The slot is created under the user, so the two form a subtree before anything is
		// attached.
		var slot = ModelUtility.CreateEntity<SlotEntity, DataObject>(user);
		model.Root.AddChild(inventory);

		var events = new List<string>();
		inventory.GetComponent<WardrobeClothesInventoryEntity>().Changed += _ => events.Add("inventory");
		inventory.Changed += (parent, child, added) => events.Add("entity " + child.TypeId + " " + added);
		// Three listeners: the inventory component, its entity and the model.
		model.Changed += (m, entity, added) => events.Add("model " + entity.TypeId + " " + added);

		// The model registers the whole subtree; parents are reported first on add, last on remove.
		inventory.AddChild(user);
		Assert.Equal(new[] { "inventory", "entity OwnUserEntity True", "model OwnUserEntity True", "model SlotEntity True" }, events);
		// The model indexes every entity of the added subtree by id.
		Assert.Same(slot, model[slot.Id]);
		Assert.Same(model, slot.Model);
		events.Clear();
		inventory.RemoveChild(user);
		Assert.Equal(new[] { "model SlotEntity False", "model OwnUserEntity False", "entity OwnUserEntity False", "inventory" }, events);
		Assert.Null(model[slot.Id]);
		Assert.Null(slot.Model);
		Assert.Null(user.Parent);
		// The detached user keeps its slot, and the subtree stays whole.
		Assert.Same(user, slot.Parent);

		// Self-parenting, a second parent, an empty id and a cycle are refused and change nothing.
		events.Clear();
		Assert.Throws<Exception>(() => inventory.AddChild(inventory));
		// Rejected because the slot already has the user as its parent.
		Assert.Throws<Exception>(() => model.Root.AddChild(slot));
		Assert.Throws<Exception>(() => inventory.AddChild(Factory.Create<Entity>()));
		// The user is the slot's parent, so this would make a cycle.
		Assert.Throws<Exception>(() => slot.AddChild(user));
		Assert.Empty(events);
		Assert.Empty(inventory.Children);
		Assert.Empty(slot.Children);
		Assert.Equal(new[] { inventory }, model.Entities);
	}

	[Fact]
	public void InventoriesFollowTheirEntities()
	{
		var wardrobe = Start();
		var studio = wardrobe.WardrobeClothesInventory;
		// A view of the same inventory that yields ClothesEntity components.
		var proxy = studio.ToClothesEntityInventory();
		var composite = (CompositeInventory<ClothesEntity>)wardrobe.ClothesInventory;
		var events = new List<string>();
		studio.Changed += _ => events.Add("inventory");
		proxy.Changed += _ => events.Add("proxy");
		composite.Changed += _ => events.Add("composite");
		// The composite lists the wardrobe items first, then the atelier items.
		Assert.Equal(new long[] { 12, 13, 14, 15, 0, 1 }, Ids(composite.Items.Select(x => x.ClothesInfo.Id)));
		Assert.Equal(studio.Items.Select(x => x.GetComponent<ClothesEntity>()), proxy.Items);

		// A child without the item type is skipped, yet every change is reported (in reverse on removal).
		studio.Entity().AddChild(ModelUtility.CreateEntity<OwnUserEntity, DataObject>(null));
		studio.RemoveClothes(12);
		Assert.Equal(new[] { "proxy", "inventory", "composite", "composite", "proxy", "inventory" }, events);
		Assert.Equal(new long[] { 13, 14, 15 }, Ids(proxy.Items.Select(x => x.ClothesInfo.Id)));
		Assert.Equal(new long[] { 13, 14, 15, 0, 1 }, Ids(composite.Items.Select(x => x.ClothesInfo.Id)));

		// The composite takes an entity once and lets it go with its handler.
		events.Clear();
		// The studio entity is already in the composite, so adding it again fires nothing.
		composite.Add(studio.Entity());
		Assert.Empty(events);
		composite.Remove(studio.Entity());
		studio.RemoveClothes(13);
		// The removal itself fires "composite". The later change reaches only the proxy and the
		// inventory, and the studio items leave the composite.
		Assert.Equal(new[] { "composite", "proxy", "inventory" }, events);
		Assert.Equal(new long[] { 0, 1 }, Ids(composite.Items.Select(x => x.ClothesInfo.Id)));
	}

	[Fact]
	public void ClothesEntityChangesStylesAndColours()
	{
		var wardrobe = Start();
		var top = Clothes(wardrobe, 0);
		var copy = ModelUtility.CreateClothesEntity<ClothesEntity>(null, top.Data);
		// An unknown data id gives null instead of an entity.
		Assert.Null(ModelUtility.CreateClothesEntity<ClothesEntity>(null, new ClothesInfo { DataId = "Clothes/none" }));
		var changes = 0;
		top.Changed += _ => changes++;

		top.ChangeActiveMetastyle(Top + "body_plain");
		top.ChangeActiveMetastyle(Top + "collar_v");
		top.ChangeActiveMetastyle(Top + "collar_v");
		top.ChangeActiveMetastyle("Metastyles/unknown");
		// Only the first two calls change something: a repeated style and an unknown id fire
		// nothing.
		Assert.Equal(2, changes);
		Assert.Equal(new[] { Top + "body_plain ", Top + "collar_v " }, Styles(top.ClothesInfo.Metaslots));
		Assert.False(top.IsSame(copy));
		top.ChangeActiveMetastyle(Top + "collar_round");
		// IsSame compares metastyles, and after the change to collar_round the top matches the
		// copy taken from data.
		Assert.True(top.IsSame(copy));
		// Without any colour the garment does not count as custom.
		Assert.False(top.IsCustom);

		// A colour on a metaslot other than the main one, its style unchanged, fires Changed too.
		top.ChangeActiveMetastyle(Top + "collar_round", Blue);
		// The earlier change to collar_round made 3, and this colour makes 4.
		Assert.Equal(4, changes);
		Assert.True(top.IsCustom);
		Assert.False(top.IsSame(copy));

		// The main metaslot's colour goes to the metaslots connected with it, with a Changed for each.
		top.ChangeActiveMetastyle(Top + "body_plain", Red);
		// Red goes to both metaslots, and each one fires a Changed: 4 + 2 = 6.
		Assert.Equal(6, changes);
		Assert.Equal(new[] { Top + "body_plain " + Red, Top + "collar_round " + Red }, Styles(top.ClothesInfo.Metaslots));
		Assert.Equal(Red, top.ActiveMetaslyleIdColorDict[Top + "collar_round"]);
		Assert.False(top.IsSame(copy));
		copy.ChangeActiveMetastyle(Top + "body_plain", Red);
		// Once the copy receives the same style and colour, the two match again.
		Assert.True(top.IsSame(copy));
		Assert.False(top.IsSame(Clothes(wardrobe, 1)));
	}
}
