/*
 * Drives the atelier and the atelier album end to end through the shared scene. Each test first
 * saves any starting user data. Studio then calls Unibiller.ResetForTest, starts the scene, adds
 * the atelier components with Build, and only then runs to the studio. Clicks go through the event
 * system and are followed by engine time, so state changes and popups settle before the asserts.
 * Results are read three ways: the layers drawn under a container, the garment entity's active
 * metastyles, and userdata.xml reloaded from disk. Lookups go by object name under a root, so the
 * names given in Build are what the tests depend on.
 */
using System;
using System.Linq;
using Data;
using Model;
using Protocol;
using Services;
using UI;
using UI.Atelier;
using UI.General.Buttons;
using UI.Room;
using Unibill;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The atelier (pick a garment, change its styles and colours, cancel, save, try on) and the
/// atelier album. The shared scene runs to the studio; the atelier screens are built here as the scene holds them.
/// </summary>
public class AtelierTests : GameTest
{
	/// <summary>
	/// These are set by Build on every Studio call and are valid only after it.
	/// </summary>
	AtelierUI atelier;
	WorkshopView workshop;
	TryOnView tryOn;
	AtelierAlbumUI album;

	static T Get<T>() where T : class => Registry.GetService<T>();

	static WardrobeEntity Wardrobe => Get<WardrobeObserver>().Entity;

	/// <summary>
	/// Searches inactive objects too and returns the first match in hierarchy order. Tests
	/// therefore narrow root to the object that owns a repeated name, such as "Back" under the
	/// workshop or under the try-on view. First throws when nothing matches.
	/// </summary>
	static Transform Find(Component root, string name) => root.GetComponentsInChildren<Transform>(true).First(x => x.name == name);

	static ButtonWithEvent Button(Component root, string name) => Find(root, name).GetComponent<ButtonWithEvent>();

	/// <summary>
	/// Fails the test when ExecuteEvents.Click reports no handler. It then runs 0.2 s of engine
	/// time, so whatever the click started has finished before the caller asserts.
	/// </summary>
	static void Click(Component target)
	{
		Assert.True(ExecuteEvents.Click(target.gameObject));
		EngineLoop.RunSeconds(0.2f);
	}

	/// <summary>
	/// The atelier screen (slot buttons, the workshop with its garment list, metaslot buttons, colour
	/// picker and try-on view) and the atelier album screen; prefabs sit under an inactive holder.
	/// </summary>
	void Build()
	{
		// Components are added straight to the scene's atelier screen, so the studio's Atelier
		// button and the UI states reach them.
		var screen = Scene.Atelier.transform;
		var prefabs = Prefab.Object("AtelierPrefabs", null, false).transform;
		var slot = Prefab.Object("SlotButton", prefabs);
		slot.AddComponent<UnityEngine.UI.Button>();
		Prefab.Add<SlotButton>(slot, "Tag", Scene.Text("Tag", slot.transform), "_image", slot.AddComponent<Image>(), "animator", slot.AddComponent<Animator>());
		var item = Scene.Button("ClothesItem", prefabs).gameObject;
		Prefab.Add<ClothesViewItem>(item, "Container", (RectTransform)Prefab.Object("Container", item.transform).transform);

		// SlotButtons are cloned from the slot prefab under "Slots". Pick finds them by their
		// SlotData.Tag.
		var slots = Prefab.Add<SlotUIStateComponent>(screen.gameObject, "slotPrefab", slot, "slotsParent", Prefab.Object("Slots", screen).transform);
		var ok = Scene.Button("Ok", screen);
		var view = Prefab.Object("Workshop", screen);
		// The garment list starts inactive. A test checks it is inactive again once a garment is
		// picked.
		var listObject = Prefab.Object("List", view.transform, false);
		var list = Prefab.Add<ListView>(listObject, "ViewItemParent", (RectTransform)Prefab.Object("Items", listObject.transform).transform,
			"_buttonBack", Scene.Button("ListBack", listObject.transform));
		// The picker starts hidden and opens only once the colour is unlocked.
		var picker = Prefab.Object("ColorPicker", view.transform, false);
		var tryOnObject = Prefab.Object("TryOn", screen);
		workshop = Prefab.Add<WorkshopView>(view, "_atelierCollectionDataId", "Collections/Atelier", "_buttonOk", ok, "_buttonBack", Scene.Button("Back", view.transform),
			"_listView", list, "_viewContainer", (RectTransform)Prefab.Object("View", view.transform).transform, "_colorPicker", picker,
			"_buttonColor", Scene.Button("Color", view.transform), "_buttonTexture", Metaslot("Texture", view.transform), "_slotComponent", slots,
			"_clothesViewItemPrefab", item.GetComponent<ClothesViewItem>(), "MetaslotButtonsContainer", (RectTransform)Prefab.Object("Metaslots", view.transform).transform,
			"MetaslotButtonPrefab", Metaslot("Metaslot", prefabs));
		// Each swatch is named by its red channel, so tests click "Red" or "Blue". Drawn then
		// shows these colours as 100 and 001.
		foreach (var color in new[] { new Color(1, 0, 0), new Color(0, 0, 1) })
		{
			var swatch = Scene.Button(color.r == 1 ? "Red" : "Blue", picker.transform).gameObject;
			swatch.AddComponent<Image>().color = color;
			Prefab.Add<ColorButton>(swatch, "_workshop", workshop);
		}
		tryOn = Prefab.Add<TryOnView>(tryOnObject, "_studio", Scene.Studio, "_workshopView", workshop, "_buttonBack", Scene.Button("Back", tryOnObject.transform),
			"_lookViewContainer", (RectTransform)Prefab.Object("Look", tryOnObject.transform).transform, "_atelierFigureDataId", "Figures/Figure58");
		atelier = Prefab.Add<AtelierUI>(screen.gameObject, "_workshopView", workshop, "_tryOnView", tryOn, "_studio", Scene.Studio, "_buttonOk", ok);
		// Workshop and atelier refer to each other. The workshop's _atelier and _tryOnView can
		// only be filled once AtelierUI exists.
		Prefab.Set(workshop, "_atelier", atelier, "_tryOnView", tryOn);

		// The album tile carries a "Clothes" container plus "Delete" and "AddMore" buttons. The
		// album test shows which of the two buttons each kind of tile keeps.
		var tile = Scene.Button("AlbumItem", prefabs).gameObject;
		Prefab.Add<AlbumClothesViewItem>(tile, "_clothesContainer", (RectTransform)Prefab.Object("Clothes", tile.transform).transform,
			"_buttonRemoveClothes", Scene.Button("Delete", tile.transform), "_buttonAddMore", Scene.Button("AddMore", tile.transform));
		var albumScreen = Scene.Screen("AtelierAlbum", Scene.UI.transform);
		album = Prefab.Add<AtelierAlbumUI>(albumScreen.gameObject, "_clothesViewsContainer", (RectTransform)Prefab.Object("Items", albumScreen.transform).transform,
			"_albumClothesViewItemPrefab", tile.GetComponent<AlbumClothesViewItem>());
	}

	/// <summary>
	/// Builds a metaslot button with a Button for clicks, an Icon container for the style's icon
	/// and a Lock image. It serves both as the prefab cloned per metaslot and as the workshop's
	/// single shared texture button.
	/// </summary>
	static ButtonMetaslot Metaslot(string name, Transform parent)
	{
		var go = Prefab.Object(name, parent);
		go.AddComponent<UnityEngine.UI.Button>();
		Prefab.Add<Image>("Image", go.transform);
		return Prefab.Add<ButtonMetaslot>(go, "_imageContainer", (RectTransform)Prefab.Object("Icon", go.transform).transform, "_lockImage", Prefab.Add<Image>("Lock", go.transform));
	}

	/// <summary>
	/// Build sits between Scene.Start and Scene.RunToStudio, so the atelier components are in place
	/// before the studio is reached. The final half second lets the studio finish entering.
	/// </summary>
	void Studio()
	{
		// Clears purchases marked by MarkBoughtForTest, so the colour starts locked.
		Unibiller.ResetForTest();
		Scene.Start();
		Build();
		Scene.RunToStudio();
		EngineLoop.RunSeconds(0.5f);
	}

	/// <summary>
	/// The garment layers drawn under a container, bottom first: the metastyle and its colour ("100" is red).
	/// </summary>
	static string[] Drawn(Transform container)
	{
		// Only the container's last child is read, which is the garment most recently drawn there.
		// Substring(19) strips "Metastyles/atelier_" from each layer name:
		// "Metastyles/atelier_top_body_plain" becomes "top_body_plain". Colour channels are
		// printed as floats, so white reads "111".
		var garment = container.GetChild(container.childCount - 1);
		return garment.Cast<Transform>().Select(x => { var c = x.GetComponent<Image>().color; return x.name.Substring(19) + ":" + c.r + c.g + c.b; }).ToArray();
	}

	/// <summary>
	/// Applies the same 19-character trim to the garment's active metastyle ids, without the
	/// colour.
	/// </summary>
	static string[] Styles(ClothesEntity clothes) => clothes.ActiveMetastyleIds.Select(x => x.Substring(19)).ToArray();

	/// <summary>
	/// Reloads from the file on every read, so asserts see what was actually saved rather than what
	/// is in memory.
	/// </summary>
	static CustomClothes[] Stored => XmlResource.LoadSavingFromFile<XmlUserData>("userdata.xml", false).CustomClothesList;

	/// <summary>
	/// Single throws unless exactly one item of the current look has that slot tag. Id.Empty means
	/// nothing is worn there.
	/// </summary>
	static Id Worn(string slot) => Get<CurrentLookService>().CurrentWardrobeLook.Items.Single(x => x.Data.Tag == slot).ClothesId;

	ButtonMetaslot[] Metaslots => workshop.MetaslotButtonsContainer.GetComponentsInChildren<ButtonMetaslot>();

	Transform View => Find(workshop, "View");

	/// <summary>
	/// Returns the first popup in Popups' enumeration, or null when none is open, which tests
	/// assert after closing one.
	/// </summary>
	static Popup TopPopup => Get<PopupManager>().Popups.FirstOrDefault();

	void Enter() => Click(Button(Scene.Studio, "Atelier"));

	ClothesViewItem[] Pick(string slot)
	{
		// Clicking a slot opens its garment list. The items are then gathered from anywhere under
		// the workshop.
		Click(Scene.Atelier.GetComponentsInChildren<SlotButton>().Single(x => x.SlotData.Tag == slot));
		return workshop.GetComponentsInChildren<ClothesViewItem>();
	}

	void ToAlbum()
	{
		// Enters the album state directly rather than through a button.
		album.GetComponent<UIState>().GoToState();
		EngineLoop.RunSeconds(0.5f);
	}

	AlbumClothesViewItem[] AlbumItems => album.GetComponentsInChildren<AlbumClothesViewItem>();

	/// <summary>
	/// The player's design saved before the start, as the atelier stores it: the top, striped with a v collar, in red.
	/// </summary>
	static void SaveCustomTop()
	{
		// For example, ("body", "striped") gives the metaslot "Metaslots/atelier_top_body" with
		// the style "Metastyles/atelier_top_body_striped".
		Func<string, string, ClothesMetaslotInfo> metaslot = (slot, style) => new ClothesMetaslotInfo { DataId = "Metaslots/atelier_top_" + slot,
			ActiveMetastyleDataId = "Metastyles/atelier_top_" + slot + "_" + style, Color = new Color(1, 0, 0) };
		// LastId 10001 with the design stored as 10000. The first new design that Ok stores gets
		// id 10001, as a later test checks.
		new XmlUserData { LastId = 10001, CustomClothesList = new[] { new CustomClothes { Id = 10000, DataId = "Clothes/atelier_top",
			MetaslotList = new[] { metaslot("body", "striped"), metaslot("collar", "v") } } } }.Save();
	}

	[Fact]
	public void EnteringLoadsTheAtelierGarmentsIfMissingAndShowsTheirSlots()
	{
		Studio();
		// Keeps the studio's own ClothesInfo so the test can check by reference whether entering
		// reused it or loaded new data.
		var template = Wardrobe.AtelierClothesInventory.Items.First().WardrobeClothesInfo;
		Enter();
		Assert.Same(Scene.Atelier, Scene.UI.CurrentState);
		// The studio's inventory holds them already: not loaded again, they become the current inventory.
		var current = Get<CurrentClothesInventoryService>().Current;
		Assert.Same(template, current.Items.First().ClothesInfo);
		Assert.Equal(new[] { "Clothes/atelier_top", "Clothes/atelier_skirt" }, current.Items.Select(x => x.Data.Id));
		Assert.Equal(new[] { "Upper", "Bottom" }, Scene.Atelier.GetComponentsInChildren<SlotButton>().Select(x => x.SlotData.Tag));
		Assert.False(Find(workshop, "Color").gameObject.activeSelf);

		// Missing ones are loaded first.
		Scene.Studio.GoToState();
		// Emptying the studio's atelier inventory forces the next Enter to load the garments anew,
		// giving a different ClothesInfo object.
		Wardrobe.AtelierClothesInventory.ClearClothes();
		Enter();
		Assert.NotSame(template, Get<CurrentClothesInventoryService>().Current.Items.First().ClothesInfo);
		Assert.Equal(new[] { "Upper", "Bottom" }, Scene.Atelier.GetComponentsInChildren<SlotButton>().Select(x => x.SlotData.Tag));
		// Loading must not leave input blocked.
		Assert.False(Get<EnableInputService>().IsBlocked);
	}

	[Fact]
	public void ASlotListsOneGarmentPerDataIdAndAPickedOneOpensWithAButtonPerMetaslot()
	{
		SaveCustomTop();
		Studio();
		Enter();
		var items = Pick("Upper");
		Assert.Null(Get<CurrentSlotService>().SlotEntity);
		// The design is not listed beside the top it was made from; the tile shows the main styles in white.
		Assert.Equal(new[] { "top_body_plain:111", "top_collar_round:111" }, Drawn(items.Single().Container));
		// Ok stays hidden until a garment is picked.
		Assert.False(Find(Scene.Atelier, "Ok").gameObject.activeSelf);
		Click(items[0]);
		Assert.False(Find(workshop, "List").gameObject.activeSelf);
		Assert.True(Find(Scene.Atelier, "Ok").gameObject.activeSelf);
		Assert.Equal("Clothes/atelier_top", atelier.ClothesEntity.Data.Id);
		Assert.False(workshop.IsEditMode);
		Assert.Equal(new[] { "Metaslots/atelier_top_body", "Metaslots/atelier_top_collar" }, Metaslots.Select(x => x.MetaslotData.Id));
		// A new garment starts on each metaslot's main style, in white.
		Assert.Equal(new[] { "top_body_plain:111", "top_collar_round:111" }, Drawn(View));
		Assert.True(Find(workshop, "Color").gameObject.activeSelf);

		Click(Pick("Bottom").Single());
		Assert.Equal("Metaslots/atelier_skirt_body", Metaslots.Single().MetaslotData.Id);
		Assert.Equal(new[] { "skirt_short:111" }, Drawn(View));
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void AGarmentPickedAgainStartsNewAndOkStoresAndWearsIt()
	{
		Studio();
		Enter();
		Click(Pick("Upper")[0]);
		Click(Pick("Bottom")[0]);
		// Picking the top after the bottom starts a fresh garment rather than reopening one.
		// Nothing custom enters the inventory until Ok.
		Click(Pick("Upper")[0]);
		Assert.False(workshop.IsEditMode);
		Assert.DoesNotContain(Wardrobe.AtelierClothesInventory.Items, x => x.GetComponent<ClothesEntity>().IsCustom);
		Click(Button(Scene.Atelier, "Ok"));
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		Assert.Equal("Clothes/atelier_top", Stored.Single().DataId);
		// The worn garment's id is the id of the design just stored.
		Assert.Equal(new Id(Stored.Single().Id), Worn("Upper"));
	}

	[Fact]
	public void AMetaslotButtonCyclesItsStylesAndTheGarmentIsRedrawn()
	{
		Studio();
		Enter();
		Click(Pick("Upper")[0]);
		// The first click moves the body from plain to striped. A second click returns it to
		// plain, and one click on the collar moves it from round to v.
		Click(Metaslots[0]);
		Assert.Equal(new[] { "top_body_striped", "top_collar_round" }, Styles(atelier.ClothesEntity));
		Assert.Equal(new[] { "top_body_striped:111", "top_collar_round:111" }, Drawn(View));
		// Redrawing replaces the old garment rather than adding a second one.
		Assert.Equal(1, View.childCount);
		Click(Metaslots[0]);
		Click(Metaslots[1]);
		Assert.Equal(new[] { "top_body_plain:111", "top_collar_v:111" }, Drawn(View));
	}

	[Fact]
	public void TheSharedTextureButtonShowsOneIconHoweverOftenAGarmentIsPicked()
	{
		Studio();
		// Marks the collar metaslot as a texture so the shared Texture button is filled. Picking
		// the same garment twice must not stack its icon.
		Prefab.Set(Get<IDataService>().GetData<ClothesMetaslotData>("Metaslots/atelier_top_collar"), "IsTexture", true);
		Enter();
		Click(Pick("Upper")[0]);
		Click(Pick("Upper")[0]);
		Assert.Equal(1, Find(Find(workshop, "Texture"), "Icon").childCount);
	}

	[Fact]
	public void TheColourAsksForTheUnlockThenASwatchColoursTheMetaslotAndThoseConnectedWithTheMain()
	{
		Studio();
		Enter();
		Click(Pick("Upper")[0]);
		var picker = Find(workshop, "ColorPicker").gameObject;
		// Locked: the unlock is asked for; closed, it stays locked and is not asked again.
		Click(Button(workshop, "Color"));
		Assert.Equal("UnblockPopup", TopPopup.name);
		Click(Button(TopPopup, "Close"));
		Assert.Null(TopPopup);
		Assert.False(picker.activeSelf);

		// The colour unlocks once the in-app id, read from InAppService's AndroidInAppId field, is
		// marked bought.
		Unibiller.MarkBoughtForTest(Prefab.Get<string>(Get<InAppService>(), "AndroidInAppId"));
		Click(Button(workshop, "Color"));
		Assert.True(picker.activeSelf);
		// The swatch goes to the metaslot last used: the collar; the main body keeps its colour.
		Click(Button(picker.transform, "Red"));
		Assert.False(picker.activeSelf);
		Assert.Equal(new[] { "top_body_plain:111", "top_collar_round:100" }, Drawn(View));
		// The main one's colour goes to the collar too.
		Click(Metaslots[0]);
		Click(Button(workshop, "Color"));
		Click(Button(picker.transform, "Blue"));
		Assert.Equal(new[] { "top_body_striped:001", "top_collar_round:001" }, Drawn(View));
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void CancelPutsTheGarmentBackAsItWasPickedEachTime()
	{
		SaveCustomTop();
		Studio();
		ToAlbum();
		// Opening a saved design from the album puts the workshop into edit mode on that design.
		Click(AlbumItems[0]);
		var clothes = atelier.ClothesEntity;
		Assert.True(workshop.IsEditMode);
		// A slot list opened and left keeps the edits; picking another garment there puts them back.
		Click(Metaslots[0]);
		Pick("Upper");
		Click(Button(workshop, "ListBack"));
		Assert.Same(clothes, atelier.ClothesEntity);
		Assert.Equal(new[] { "top_body_plain", "top_collar_v" }, Styles(clothes));
		Click(Pick("Upper")[0]);
		Assert.Equal(new[] { "top_body_striped", "top_collar_v" }, Styles(clothes));

		// Back puts them back, again after further edits.
		ToAlbum();
		Click(AlbumItems[0]);
		clothes = atelier.ClothesEntity;
		Click(Metaslots[0]);
		Click(Button(workshop, "Back"));
		Assert.Equal(new[] { "top_body_striped", "top_collar_v" }, Styles(clothes));
		Click(Metaslots[1]);
		Click(Button(workshop, "Back"));
		Assert.Equal(new[] { "top_body_striped", "top_collar_v" }, Styles(clothes));
		// Colours are keyed by the full metastyle id. The saved red survives the cancelled edits.
		Assert.Equal(new Color(1, 0, 0), clothes.ActiveMetaslyleIdColorDict["Metastyles/atelier_top_collar_v"]);
	}

	[Fact]
	public void OkStoresANewGarmentOrOverwritesTheEditedOneWearsItAndGoesToTheStudio()
	{
		SaveCustomTop();
		Studio();
		var dress = Wardrobe.ClothesInventory.Items.Single(x => x.Data.Id == "Clothes/studio_dress");
		// Wears the studio dress first, so storing the skirt has to take it off.
		Get<CurrentLookService>().CurrentWardrobeLook.SetClothesEntity(dress);
		Enter();
		Click(Pick("Bottom")[0]);
		Click(Metaslots[0]);
		Click(Button(Scene.Atelier, "Ok"));
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		// One click, one new design, worn (the dress that hides its slot taken off) and among the wardrobe's garments.
		Assert.Equal(Id.Empty, Worn("Upper"));
		Assert.Equal(new long[] { 10000, 10001 }, Stored.Select(x => x.Id));
		var skirt = Stored[1].MetaslotList.Single();
		// One click on the skirt's metaslot moves it from short to long, still in white.
		Assert.Equal("Metastyles/atelier_skirt_long", skirt.ActiveMetastyleDataId);
		Assert.Equal(new Color(1, 1, 1), skirt.Color);
		Assert.Equal(new Id(10001), Worn("Bottom"));
		Assert.Equal("Clothes/atelier_skirt", Wardrobe.ClothesInventory.Items.Single(x => x.ClothesInfo.Id == new Id(10001)).Data.Id);

		// In edit mode the design is overwritten.
		ToAlbum();
		Click(AlbumItems[0]);
		Click(Metaslots[0]);
		Click(Button(Scene.Atelier, "Ok"));
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		// Ok in edit mode keeps the same two ids: design 10000 is overwritten, not added.
		Assert.Equal(new long[] { 10000, 10001 }, Stored.Select(x => x.Id));
		Assert.Equal(new[] { "Metastyles/atelier_top_body_plain", "Metastyles/atelier_top_collar_v" }, Stored[0].MetaslotList.Select(x => x.ActiveMetastyleDataId));
		Assert.Equal(new Id(10000), Worn("Upper"));
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void TryOnShowsTheGarmentOnTheFigure()
	{
		SaveCustomTop();
		Studio();
		ToAlbum();
		Click(AlbumItems[0]);
		Click(Metaslots[0]);
		// Shows the try-on view directly with the edited garment, here red, collar v.
		tryOn.Show(atelier.ClothesEntity);
		var look = tryOn.GetComponentInChildren<LookEntityView>();
		Assert.Equal("Figures/Figure58", look.Look.Data.Id);
		var slots = look.GetComponentsInChildren<SlotEntityView>();
		// Looks only in the figure's Upper slot, where the saved red design is drawn.
		Assert.Equal(new[] { "top_body_plain:100", "top_collar_v:100" }, Drawn(slots.Single(x => x.Entity.Data.Tag == "Upper").transform));
		Click(Button(tryOn, "Back"));
		Assert.False(tryOn.gameObject.activeSelf);
		// After Back the figure's look object is destroyed, so the Unity null check is false.
		Assert.False(look);
		Assert.True(workshop.gameObject.activeSelf);
	}

	[Fact]
	public void TheAlbumListsTheDesignsOpensOneAddsMoreAndDeletesAfterAConfirmation()
	{
		SaveCustomTop();
		Studio();
		ToAlbum();
		var items = AlbumItems;
		// One design gives two tiles: the design itself and the add-more tile.
		Assert.Equal(2, items.Length);
		Assert.Equal(new[] { "top_body_striped:100", "top_collar_v:100" }, Drawn(Find(items[0], "Clothes")));
		Assert.False(Find(items[0], "AddMore").gameObject.activeSelf);
		Assert.False(Find(items[1], "Delete").gameObject.activeSelf);
		Click(items[0]);
		Assert.Same(Scene.Atelier, Scene.UI.CurrentState);
		Assert.Equal(new Id(10000), atelier.ClothesEntity.ClothesInfo.Id);

		ToAlbum();
		Click(Button(AlbumItems[1], "AddMore"));
		Assert.Same(Scene.Atelier, Scene.UI.CurrentState);
		// AddMore opens the atelier with no garment picked.
		Assert.Null(atelier.ClothesEntity);

		// Declined, the design stays; accepted, it leaves the saved data and the list.
		ToAlbum();
		Click(Button(AlbumItems[0], "Delete"));
		Assert.Equal("ConfirmBuyPopup", TopPopup.name);
		Click(Button(TopPopup, "No"));
		Assert.Null(TopPopup);
		Assert.Equal(2, AlbumItems.Length);
		Click(Button(AlbumItems[0], "Delete"));
		Click(Button(TopPopup, "Yes"));
		Assert.Null(TopPopup);
		// Accepting removes the design from userdata.xml. Only the add-more tile remains, still
		// showing its AddMore button.
		Assert.Empty(Stored);
		Assert.True(Find(AlbumItems.Single(), "AddMore").gameObject.activeSelf);
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}
}
