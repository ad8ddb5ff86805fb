/*
 * Drives the shared scene into the studio and checks it end to end. Slot buttons, garment tiles
 * and screen buttons are clicked through Unity's event system, and the engine loop is then stepped
 * so transitions can settle. Small static helpers read live state from services resolved through
 * Registry: the current wardrobe look, a slot by tag, the in-memory user data and the top popup.
 * Drawn reduces a look's view to garment names, so layering can be compared as plain arrays.
 * Restart resets the engine loop and re-enters the studio, which lets tests check what survives
 * through saved data and files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using LanneLin;
using Model;
using Protocol;
using Services;
using UI;
using UI.General.Buttons;
using UI.Room;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The studio. The shared scene runs to the studio screen; slots, tiles and buttons are clicked.
/// </summary>
public class StudioTests : GameTest
{
	/// <summary>
	/// Every helper below reads through the Registry at the moment it is used, so values reflect
	/// current state rather than state when the test began.
	/// </summary>
	static T Service<T>() where T : class => Registry.GetService<T>();

	static LookEntity Look => Service<CurrentLookService>().CurrentWardrobeLook;

	/// <summary>
	/// Single throws when no slot, or more than one, carries the tag, so a mistyped tag fails at
	/// once.
	/// </summary>
	static SlotEntity Slot(string tag) => Look.Items.Single(x => x.Data.Tag == tag);

	/// <summary>
	/// This is the in-memory user data; the Approve test reads the file on disk separately to prove
	/// the store reached it.
	/// </summary>
	static XmlUserData Saved => Service<LocalStoreService>().UserData;

	/// <summary>
	/// FirstOrDefault yields null when no popup is open, and tests assert on that directly.
	/// </summary>
	static Popup TopPopup => Service<PopupManager>().Popups.FirstOrDefault();

	/// <summary>
	/// The shared scene run until the studio is entered and input is free.
	/// </summary>
	static void Studio()
	{
		Scene.Start();
		Scene.RunToStudio();
		// The half second lets the entering transitions finish, so the first click is not
		// swallowed while input is still blocked.
		EngineLoop.RunSeconds(0.5f);
	}

	static void Restart()
	{
		// Resetting the loop drops the running scene, while saved user data and files on disk
		// remain to be read by the fresh start.
		EngineLoop.Reset();
		Studio();
	}

	/// <summary>
	/// The player's own design saved before the start: an atelier top with a coloured body.
	/// </summary>
	static void SaveCustomTop()
	{
		// Saves user data holding one custom garment, id 10000, built on the atelier top. Its body
		// metaslot has a striped metastyle and a red colour. Tests call this before Studio so the
		// studio lists the design.
		new XmlUserData { CustomClothesList = new[] { new CustomClothes { Id = 10000, DataId = "Clothes/atelier_top", MetaslotList = new[] { new ClothesMetaslotInfo {
			DataId = "Metaslots/atelier_top_body", ActiveMetastyleDataId = "Metastyles/atelier_top_body_striped", Color = new Color(1, 0, 0) } } } } }.Save();
	}

	static void Click(Component target)
	{
		// ExecuteEvents.Click returns false when nothing handled the click, so the assert catches
		// missing handlers. The 0.2 second run lets the response settle.
		Assert.True(ExecuteEvents.Click(target.gameObject));
		EngineLoop.RunSeconds(0.2f);
	}

	/// <summary>
	/// Passing true includes inactive children, so hidden buttons such as Buy or Atelier can be
	/// found and their activeSelf checked; First throws if the name is absent.
	/// </summary>
	static Transform Find(Component root, string name) => root.GetComponentsInChildren<Transform>(true).First(x => x.name == name);

	static ButtonWithEvent Button(Component root, string name) => Find(root, name).GetComponent<ButtonWithEvent>();

	/// <summary>
	/// Without the include-inactive flag only active buttons come back, in sibling order, which is
	/// the order shown on screen.
	/// </summary>
	static SlotButton[] SlotButtons => Scene.Slots.GetComponentsInChildren<SlotButton>();

	static WardrobeClothesViewItem[] Pick(string slot)
	{
		// Clicking the slot's button opens the garment list for that slot; the tiles are read from
		// the list only after the click has settled.
		Click(SlotButtons.Single(x => x.SlotData.Tag == slot));
		return Scene.ClothesList.GetComponentsInChildren<WardrobeClothesViewItem>();
	}

	/// <summary>
	/// Tiles are named by data id, so "studio_shirt" selects "Clothes/studio_shirt". Each call
	/// picks the slot again, which reopens the list after a choice has closed it.
	/// </summary>
	static WardrobeClothesViewItem Tile(string slot, string clothes) => Pick(slot).Single(x => x.name == "Clothes/" + clothes);

	/// <summary>
	/// What a look object draws, bottom layer first: each visible slot's garment object, "-" for none.
	/// </summary>
	static string[] Drawn(Component root)
	{
		// A slot view's first child is its garment object, and only the part after the last slash
		// is kept. "Clothes/studio_shirt" gives "studio_shirt", and a view with no child gives
		// "-". Inactive views are skipped.
		return root.GetComponentsInChildren<SlotEntityView>().Select(x => x.transform.childCount == 0 ? "-" : x.transform.GetChild(0).name.Split('/').Last()).ToArray();
	}

	[Fact]
	public void EnteringDrawsTheCurrentLookAndTheUsedSlotsInButtonOrder()
	{
		Studio();
		var view = Scene.Room.LookParent.GetComponentInChildren<LookEntityView>();
		// The view under the room's look parent must be bound to the very look the service holds,
		// not to a copy.
		Assert.Same(Look, view.Look);
		// A new face is made and written back into the look; empty slots are bare, the figure's default on top.
		var faces = Service<LookCreationService>().ItemManager;
		// Saving the drawn face must equal what the look now stores, which shows a generated face
		// was written back.
		Assert.Equal(FaceFactory.Save(view.GetComponentInChildren<Face>(), faces), Look.LookInfo.Face);
		Assert.Equal(new[] { "-", "-", "-", "default_underwear" }, Drawn(view));
		// Only slots in use get buttons, listed in the data's order.
		Assert.Equal(new[] { "Upper", "Bottom", "Shoes" }, SlotButtons.Select(x => x.SlotData.Tag));

		// The look's stored face is drawn, pinned garments take their empty slots, the buttons follow the data's order.
		Look.LookInfo.Face = " 0 0 0 0 1";
		Look.PinnedClothes = new[] { Service<IDataService>().GetData<ClothesData>("Clothes/studio_shirt") };
		// The order array is reversed in place on the shared data object, so re-entering the
		// studio must show the buttons in reverse.
		Array.Reverse(Service<IDataService>().GetData<SlotOrderData>().First().StudioButtonOrder);
		Scene.Studio.GoToState();
		// Re-entering the state rebuilds the view, and one step lets it draw.
		EngineLoop.Step();
		var face = Scene.Room.LookParent.GetComponentInChildren<Face>();
		Assert.Equal(1, face.ItemIndex);
		// The stored string is parsed into the drawn face and saves back unchanged, in both
		// directions.
		Assert.Equal(" 0 0 0 0 1", FaceFactory.Save(face, faces));
		Assert.Equal(" 0 0 0 0 1", Look.LookInfo.Face);
		// The pinned shirt fills the empty Upper slot and is drawn above the underwear.
		Assert.Equal(new[] { "-", "-", "default_underwear", "studio_shirt" }, Drawn(Scene.Room.LookParent));
		Assert.Equal(new[] { "Shoes", "Bottom", "Upper" }, SlotButtons.Select(x => x.SlotData.Tag));

		// A stored face with a part past its list: a new face, written back.
		Look.LookInfo.Face = " 0 0 3 0 1";
		Scene.Studio.GoToState();
		EngineLoop.Step();
		// The part that is out of range is not kept: a fresh face is saved over the stored string.
		Assert.Equal(FaceFactory.Save(Scene.Room.LookParent.GetComponentInChildren<Face>(), faces), Look.LookInfo.Face);
		// An "Exception" line in the log would mean the fallback threw instead of recovering.
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void PickingASlotListsItsWardrobeGarmentsAndClosingClearsTheSlot()
	{
		// The design must be saved before the scene starts so the wardrobe loads it.
		SaveCustomTop();
		Studio();
		var tiles = Pick("Upper");
		// Picking a slot also makes it the current slot in CurrentSlotService, which Close later
		// clears.
		Assert.Same(Slot("Upper"), Service<CurrentSlotService>().SlotEntity);
		// Studio garments and the player's designs (not the atelier's templates), by id, each with its preview.
		Assert.Equal(new[] { "Clothes/atelier_top", "Clothes/studio_dress", "Clothes/studio_shirt" }, tiles.Select(x => x.name));
		// Each tile's Item holds its preview sprite object two levels down.
		Assert.All(tiles, x => Assert.Equal("SpriteInfos/Preview", Find(x, "Item").GetChild(0).GetChild(0).name));
		// A design first: the atelier tile closes the list.
		Assert.Equal(3, Scene.ClothesList.GetComponentInChildren<AtelierDefaultItem>().transform.GetSiblingIndex());

		Assert.Equal(new[] { "Clothes/studio_jeans" }, Pick("Bottom").Select(x => x.name));
		// Bottom has no atelier design, so no atelier tile is added to its list.
		Assert.Null(Scene.ClothesList.GetComponentInChildren<AtelierDefaultItem>());
		Click(Button(Scene.ClothesList, "Close"));
		Assert.False(Scene.ClothesList.gameObject.activeSelf);
		Assert.Null(Service<CurrentSlotService>().SlotEntity);
	}

	[Fact]
	public void ATilePutsItsGarmentOnUnlessAWornOneBlocksItOrItIsLocked()
	{
		Studio();
		var shirt = Tile("Upper", "studio_shirt");
		Click(shirt);
		// Choosing writes the tile's garment id into the slot, marks the tile as chosen and closes
		// the list.
		Assert.Equal(shirt.ClothesEntity.ClothesInfo.Id, Slot("Upper").ClothesId);
		Assert.True(shirt.Chosen);
		Assert.False(Scene.ClothesList.gameObject.activeSelf);
		Assert.Equal(new[] { "-", "-", "default_underwear", "studio_shirt" }, Drawn(Scene.Room.LookParent));

		// The dress disables the bottom slot: the jeans show it as their blocker and stay off.
		Click(Tile("Upper", "studio_dress"));
		var jeans = Tile("Bottom", "studio_jeans");
		// The block view names its blocker by data, here the dress.
		Assert.Equal("ClothesData : Clothes/studio_dress", jeans.GetComponentInChildren<ItemBlockView>().transform.GetChild(0).GetChild(0).name);
		Click(jeans);
		// The click goes through, but the blocked slot stays empty.
		Assert.Equal(Id.Empty, Slot("Bottom").ClothesId);

		// A shop garment stays off until unlocked; its tile's background asks for the unlock.
		var boots = Tile("Shoes", "studio_boots");
		Click(boots);
		Assert.Equal(Id.Empty, Slot("Shoes").ClothesId);
		// On a locked tile the background button is the way to ask for the unlock.
		Click(Button(boots, "Background"));
		Assert.Equal("UnblockPopup", TopPopup.name);
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void ATileShownAgainIsNoLongerBlockedOnceTheBlockingDressIsTakenOff()
	{
		Studio();
		Click(Tile("Upper", "studio_dress"));
		// While the dress is worn, the jeans' tile is not interactable.
		Assert.False(Tile("Bottom", "studio_jeans").Interactable);
		Click(Button(Scene.ClothesList, "Close"));
		// The shirt replaces the dress in Upper, which frees Bottom.
		Click(Tile("Upper", "studio_shirt"));
		var jeans = Tile("Bottom", "studio_jeans");
		// Unity's implicit bool is false for a missing or destroyed component, so the tile shown
		// again must have no block view.
		Assert.False(jeans.GetComponentInChildren<ItemBlockView>());
		Click(jeans);
		Assert.Equal(jeans.ClothesEntity.ClothesInfo.Id, Slot("Bottom").ClothesId);
	}

	[Fact]
	public void SlotsAreLayeredBySlotIndexAndSavedOrderAndSwitchOrderSwapsTopAndBottom()
	{
		Studio();
		var switchOrder = Button(Scene.Studio, "SwitchOrder");
		Click(Tile("Upper", "studio_shirt"));
		// With only Upper worn there is nothing to swap, so the drawing is unchanged.
		Click(switchOrder);
		Assert.Equal(new[] { "-", "-", "default_underwear", "studio_shirt" }, Drawn(Scene.Room.LookParent));
		Click(Tile("Bottom", "studio_jeans"));
		// By slot index the jeans are drawn below the shirt.
		Assert.Equal(new[] { "-", "default_underwear", "studio_jeans", "studio_shirt" }, Drawn(Scene.Room.LookParent));
		Click(switchOrder);
		// Each switch swaps the top and bottom garments, and a second switch restores the order.
		Assert.Equal(new[] { "-", "default_underwear", "studio_shirt", "studio_jeans" }, Drawn(Scene.Room.LookParent));
		Click(switchOrder);
		Assert.Equal(new[] { "-", "default_underwear", "studio_jeans", "studio_shirt" }, Drawn(Scene.Room.LookParent));

		// On a stored look the switch goes into its slot order, which draws it so after a restart.
		Click(Button(Scene.Studio, "Approve"));
		Restart();
		Click(Button(Scene.Studio, "SwitchOrder"));
		// The switch is recorded on the shirt's entry in SlotOrderList rather than only in the
		// view, which is why the swapped order outlives the next Approve and Restart.
		Assert.Equal(19, Look.LookInfo.SlotOrderList.Single(x => x.ClothesDataId == "Clothes/studio_shirt").Index);
		Assert.Equal(new[] { "-", "default_underwear", "studio_shirt", "studio_jeans" }, Drawn(Scene.Room.LookParent));
		Click(Button(Scene.Studio, "Approve"));
		Restart();
		Assert.Equal(new[] { "-", "default_underwear", "studio_shirt", "studio_jeans" }, Drawn(Scene.Room.LookParent));

		// The dress hides the bottom slot it disables.
		Click(Tile("Upper", "studio_dress"));
		// Drawn skips inactive views, so the hidden bottom slot drops out and three entries
		// remain.
		Assert.Equal(new[] { "-", "default_underwear", "studio_dress" }, Drawn(Scene.Room.LookParent));
	}

	[Fact]
	public void ALookBuiltFromGarmentsHasEverySlotWithItsDataAndEachGarmentInItsSlot()
	{
		Studio();
		var data = Service<IDataService>();
		var clothes = new[] { "studio_shirt", "studio_jeans" }.Select(x => data.GetData<ClothesData>("Clothes/" + x)).ToArray();
		// The owner is a fresh OwnUserEntity created with null data; the look is built from the
		// two garments alone.
		var look = LookEntityHelper.CreateLook<LookEntity, FigureData>(ModelUtility.CreateEntity<OwnUserEntity, DataObject>(null).GetComponent<OwnUserEntity>(), clothes);
		var slots = look.Children.Select(x => x.GetComponent<SlotEntity>()).ToArray();
		// The look has one slot for each SlotData, in the data's order.
		Assert.Equal(data.GetData<SlotData>(), slots.Select(x => x.Data));
		// Each garment sits as the only child of the slot named by its UseSlot.
		Assert.All(clothes, x => Assert.Same(x, slots.Single(s => s.Data == x.UseSlot).Entity().Children.Single().GetComponent<ClothesEntity>().Data));
	}

	[Fact]
	public void ApproveStoresTheLookWithInputBlockedThenShowsTheEvaluationOrTheError()
	{
		Studio();
		var shirt = Tile("Upper", "studio_shirt").ClothesEntity.ClothesInfo.Id;
		Click(Tile("Upper", "studio_shirt"));
		var events = new List<string>();
		// Each handler records how many garments the saved look holds at that moment. This shows
		// the store happens between blocking and freeing input.
		Service<EnableInputService>().Blocked += _ => events.Add("blocked " + Saved.LookList.Single().ClothesIds.Length);
		Service<EnableInputService>().UnBlocked += _ => events.Add("free " + Saved.LookList.Single().ClothesIds.Length);
		var approve = Button(Scene.Studio, "Approve");
		Click(approve);
		// The extra time lets the store finish and the evaluation popup open.
		EngineLoop.RunSeconds(0.3f);
		Assert.Equal(new[] { "blocked 0", "free 1" }, events);
		// The file is read from disk, not from memory, so this proves the store was written out.
		Assert.Equal(new[] { shirt }, XmlResource.LoadSavingFromFile<XmlUserData>("userdata.xml", false).LookList.Single().ClothesIds);
		Assert.Same(Scene.Evaluation.GetComponent<Popup>(), TopPopup);
		Assert.Equal(new[] { "-", "-", "default_underwear", "studio_shirt" }, Drawn(Scene.Evaluation));
		// Approve also triggers the flash and plays both photo sounds.
		Assert.True(Scene.Evaluation.GetComponent<Animator>().IsTriggerSet("Flash"));
		var clips = Prefab.Get<AudioSource>(Service<SoundService>(), "clipAudioSource");
		Assert.Equal(new[] { "Photoshot", "Photoshot2" }, clips.PlayedOneShots.Select(x => x.name).Where(x => x.StartsWith("Photo")));

		// With no current look the store fails: the error is shown and Approve works again.
		Click(Button(Scene.Evaluation, "Close"));
		var look = Look;
		// Clearing the service's current look through its backing field makes the next store fail.
		Prefab.Set(Service<CurrentLookService>(), "<CurrentWardrobeLook>k__BackingField", null);
		Click(approve);
		Assert.Equal("MessageBox", TopPopup.name);
		// A failed store still frees input, so the screen is not left locked.
		Assert.False(Service<EnableInputService>().IsBlocked);
		Prefab.Set(Service<CurrentLookService>(), "<CurrentWardrobeLook>k__BackingField", look);
		Click(Button(TopPopup, "Close"));
		Click(approve);
		// With the look back in place and the message closed, the same Approve button works again.
		Assert.Same(Scene.Evaluation.GetComponent<Popup>(), TopPopup);
	}

	[Fact]
	public void PublishInTheEvaluationPublishesTheLookAndGoesToTheAlbumAfterAnUnlockWhenDue()
	{
		Studio();
		var shirt = Tile("Upper", "studio_shirt").ClothesEntity.ClothesInfo.Id;
		Click(Tile("Upper", "studio_shirt"));
		Click(Button(Scene.Studio, "Approve"));
		Click(Button(Scene.Evaluation, "Publish"));
		var published = Saved.LookList.Last();
		// Publishing marks the entry published and raises SavedLookCount.
		Assert.True(published.Published);
		Assert.Equal(new[] { shirt }, published.ClothesIds);
		Assert.Equal(1, Saved.SavedLookCount);
		Assert.Null(TopPopup);
		Assert.Same(Scene.Album, Scene.UI.CurrentState);
		// The Log holds analytics events as text lines, so the event is checked by its exact line.
		Assert.Contains("Log: Analytics: LookSaved", Log);

		// Every fourth saved look asks for an unlock first; the look is published once the unlock popup closes.
		Saved.SavedLookCount = 4;
		Scene.Studio.GoToState();
		// Entering the studio again gives a fresh Approve for the second look.
		EngineLoop.RunSeconds(0.5f);
		Click(Button(Scene.Studio, "Approve"));
		Click(Button(Scene.Evaluation, "Publish"));
		Assert.Equal("UnblockPopup", TopPopup.name);
		// While the unlock popup is open, the publish has not yet added its entry.
		Assert.Equal(2, Saved.LookList.Length);
		Click(Button(TopPopup, "Close"));
		// Closing the popup, even without buying, lets the publish go on: an entry is added and
		// the count reaches 5.
		Assert.Equal(3, Saved.LookList.Length);
		Assert.Equal(5, Saved.SavedLookCount);
		Assert.Same(Scene.Album, Scene.UI.CurrentState);
	}

	[Fact]
	public void TheEvaluationShowsAsManyStarsAsTheMarkAndThePublishedLookKeepsIt()
	{
		Studio();
		// A star counts as shown while its animator is enabled.
		Func<int> shown = () => Scene.Evaluation.GetComponentsInChildren<StarView>().Count(x => x.Animator.enabled);
		// The dress alone is evening: mark 1.
		Click(Tile("Upper", "studio_dress"));
		Click(Button(Scene.Studio, "Approve"));
		Assert.Equal(1, shown());
		Click(Button(Scene.Evaluation, "Close"));
		// The shirt and the jeans are casual: mark 2.
		Click(Tile("Upper", "studio_shirt"));
		Click(Tile("Bottom", "studio_jeans"));
		Click(Button(Scene.Studio, "Approve"));
		Assert.Equal(2, shown());
		Assert.Equal(2, Look.EvaluationMark);
		Click(Button(Scene.Evaluation, "Publish"));
		// The mark is kept on the look and carried into the published entry.
		Assert.Equal(2, Saved.LookList.Last().EvaluationMark);
	}

	[Fact]
	public void ATilesBuyButtonOpensThePurchaseLinksAndItsAtelierButtonGoesToTheAtelier()
	{
		SaveCustomTop();
		Studio();
		var tiles = Pick("Upper");
		// Only the shop shirt shows Buy, and only the design shows Atelier.
		Assert.Equal(new[] { "Clothes/studio_shirt" }, tiles.Where(x => Button(x, "Buy").gameObject.activeSelf).Select(x => x.name));
		Assert.Equal(new[] { "Clothes/atelier_top" }, tiles.Where(x => Button(x, "Atelier").gameObject.activeSelf).Select(x => x.name));
		// The tile order is atelier_top, studio_dress, studio_shirt, so index 2 is the shirt and
		// index 0 is the design.
		Click(Button(tiles[2], "Buy"));
		// Application.OpenedUrls records each link the game opened, so the purchase link can be
		// checked without a browser.
		Assert.Equal(new[] { "https://example.com/shop/shirt" }, Application.OpenedUrls);
		Assert.Contains("Log: Analytics: PurchaseLink Clothes/studio_shirt https://example.com/shop/shirt", Log);
		Click(Button(tiles[0], "Atelier"));
		Assert.Same(Scene.Atelier, Scene.UI.CurrentState);
	}

	[Fact]
	public void TheEvaluationServiceMarksByTagsAndRemembersEvaluatedLooksAfterARestart()
	{
		Studio();
		var evaluation = Service<LookEvaluationService>();
		Func<string[], LookEntity> wear = clothes =>
		{
			// Each wear first resets the look to default, so garments from an earlier call do not
			// carry over.
			var items = Service<CurrentClothesInventoryService>().Current.Items;
			Look.MakeDefault();
			foreach (var x in clothes)
				Look.SetClothesEntity(items.First(y => y.Data.Id == "Clothes/" + x));
			return Look;
		};
		Func<string[], int> mark = clothes => evaluation.Evaluate(wear(clothes), Service<CurrentClothesInventoryService>().Current.Items.Concat(Service<CurrentClothesInventoryService>().Current.Items));
		// An empty look marks 1.
		Assert.Equal(1, mark(new string[0]));
		Assert.Equal(2, mark(new[] { "studio_shirt", "studio_jeans" }));
		Assert.Equal(2, mark(new[] { "studio_dress", "atelier_skirt" }));
		// The boots' anti-tag "-evening" takes one "evening" away.
		Assert.Equal(1, mark(new[] { "studio_dress", "atelier_skirt", "studio_boots" }));

		var hash = LookEvaluationService.Hash(wear(new[] { "studio_shirt", "studio_jeans" }));
		// The hash ends with the metastyle tags in sorted order, so wearing the same garments in
		// another order gives the same hash.
		Assert.EndsWith("[metastyles_studio_jeans][metastyles_studio_shirt]", hash);
		Assert.False(evaluation.IsDuplicate(Look));
		evaluation.AddEvaluatedLook(Look);
		Assert.True(evaluation.IsDuplicate(Look));
		// AddEvaluatedLook writes the hashes as a JSON array to the evaluatedLooks file, which the
		// service reads back after a restart.
		Assert.Equal("[\"" + hash + "\"]", File.ReadAllText(Path.Combine(DataPath, "evaluatedLooks")));
		Restart();
		Assert.True(Service<LookEvaluationService>().IsDuplicate(wear(new[] { "studio_jeans", "studio_shirt" })));
		// A look holding only part of the garments is not a duplicate.
		Assert.False(Service<LookEvaluationService>().IsDuplicate(wear(new[] { "studio_jeans" })));

		// A star of the evaluation popup appears, flies to its target and is put back by Reset.
		Click(Button(Scene.Studio, "Approve"));
		var star = Scene.Evaluation.GetComponentInChildren<StarView>();
		// Appear returns 0.5 here and plays the Star state at normalized time 1, its end.
		Assert.Equal(0.5f, star.Appear(true));
		Assert.Equal("Star", star.Animator.PlayedState);
		Assert.Equal(1, star.Animator.PlayedNormalizedTime);
		var target = (RectTransform)Button(Scene.Evaluation, "Publish").transform;
		target.position = new Vector3(100, 40, 0);
		var arrived = 0;
		star.FlyTo(target, () => arrived++);
		// Flying turns the animator off and shows the full star that moves.
		Assert.False(star.Animator.enabled);
		Assert.True(star.fullStar.gameObject.activeSelf);
		EngineLoop.RunSeconds(0.3f);
		Assert.Equal(0, arrived);
		EngineLoop.RunSeconds(0.3f);
		// The callback fires once, after more than 0.3 and no more than 0.6 seconds.
		Assert.Equal(1, arrived);
		Assert.Equal(target.position, star.fullStar.position);
		star.FlyTo(target, () => arrived++);
		EngineLoop.Step();
		// A Reset in mid-flight cancels the callback, hides the full star and sets its position
		// and the star's scale back to zero.
		star.Reset();
		EngineLoop.RunSeconds(0.6f);
		Assert.Equal(1, arrived);
		Assert.False(star.fullStar.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, star.fullStar.localPosition);
		Assert.Equal(Vector3.zero, star.star.localScale);
	}
}
