using SmartLocalization.Scripts.uGUI;
using UI;
using UI.General.Buttons;
using UI.Room;
using UI.Wardrobe;
using UI.Wardrobe.LookEvaluation;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>
	/// Set by StudioScreen together with Slots, ClothesList and Evaluation. The studio's components
	/// take these same objects.
	/// </summary>
	public static WardrobeLookConstructUIStateComponent Room { get; private set; }

	public static SlotUIStateComponent Slots { get; private set; }

	public static WardrobeClothesView ClothesList { get; private set; }

	public static LookEvaluationPopup Evaluation { get; private set; }

	/// <summary>
	/// The screens the studio goes to, empty here: their own parts add their components.
	/// </summary>
	public static UIState Atelier { get; private set; }

	public static UIState Album { get; private set; }

	/// <summary>
	/// The studio screen: the look's place, the slot buttons, the garment list with its tiles, the
	/// Approve/Atelier/switch-order buttons, and the evaluation popup under the popup manager's object
	/// (popups), which resolves it before its first show. Prefabs (a slot button, a garment tile, the
	/// atelier tile) sit under an inactive holder, as assets outside the scene.
	/// </summary>
	static void StudioScreen(UIState studio, Transform popups)
	{
		var ui = studio.transform.parent;
		// The atelier and album screens are made beside the studio, under the studio's own parent.
		Atelier = Screen("AtelierUI", ui);
		Album = Screen("Album", ui);
		// Made before any prefab, because every prefab below is parented to it.
		var prefabs = Prefab.Object("StudioPrefabs", null, false).transform;

		var slot = Prefab.Object("SlotButton", prefabs);
		slot.AddComponent<Button>();
		Prefab.Add<SlotButton>(slot, "Tag", Text("Tag", slot.transform), "_image", slot.AddComponent<Image>(), "animator", slot.AddComponent<Animator>());

		var tile = Prefab.Object("ClothesTile", prefabs);
		tile.AddComponent<Button>();
		var background = Button("Background", tile.transform);
		var blocked = Prefab.Object("Blocked", tile.transform, false);
		Prefab.Add<WardrobeClothesViewItem>(tile, "EditButton", Button("Edit", tile.transform), "_buttonBgRenderer", background.gameObject.AddComponent<Image>(),
			"_checkImage", Prefab.Add<Image>(Prefab.Object("Check", tile.transform, false)), "_suitUpButton", Prefab.Object("SuitUp", tile.transform),
			"itemParent", Prefab.Object("Item", tile.transform).transform, "shopButton", Button("Buy", tile.transform), "atelierButton", Button("Atelier", tile.transform),
			"itemBlockView", Prefab.Add<ItemBlockView>(blocked, "blockedByParent", Prefab.Object("BlockedBy", blocked.transform).transform),
			"unblockLabel", Prefab.Object("Locked", tile.transform));

		var atelierTile = Button("AtelierTile", prefabs);
		Prefab.Add<AtelierDefaultItem>(atelierTile.gameObject, "_thereIsCustomClothes", Prefab.Add<LocalizedText>(Text("CustomClothes", atelierTile.transform).gameObject, "localizedKey", "#Atelier.CustomClothes"),
			"_thereIsNoCustomClothes", Prefab.Add<LocalizedText>(Text("NoCustomClothes", atelierTile.transform).gameObject, "localizedKey", "#Atelier.NoCustomClothes"));

		var lookParent = Prefab.Object("LookParent", studio.transform).transform;
		var panel = Prefab.Object("Buttons", studio.transform);
		var list = Prefab.Object("ClothesList", studio.transform, false);
		// Built after Atelier and the tile prefabs, because it keeps references to them. The
		// clothes state component and Room below reuse ClothesList.
		ClothesList = Prefab.Add<WardrobeClothesView>(list, "CloseButtons", new[] { Button("Close", list.transform) },
			"_clothesFactory", Prefab.Add<ClothesFactory>(list, "viewItemPrefab", tile.GetComponent<WardrobeClothesViewItem>(), "_poolRoot", Prefab.Object("Pool", list.transform).transform),
			"_itemRoot", Prefab.Object("Items", list.transform).transform, "hideOnShow", new[] { panel }, "atelierDefaultViewItemPrefab", atelierTile, "atelierUI", Atelier);

		// Must exist before Room is added, because Room takes this popup.
		Evaluation = Popup<LookEvaluationPopup>("LookEvaluationPopup", popups);
		var popup = Evaluation.transform;
		Prefab.Set(Evaluation, "PublishButton", Button("Publish", popup), "lookParent", (RectTransform)Prefab.Object("Look", popup).transform, "albumState", Album);
		Evaluation.gameObject.AddComponent<Animator>();
		var stars = Prefab.Object("Stars", popup).transform;
		// Five star views, Star0 to Star4, each with its own animator and a half-second appearing
		// clip.
		for (var i = 0; i < 5; i++)
		{
			var star = Prefab.Object("Star" + i, stars);
			Prefab.Add<StarView>(star, "AppearingAnimation", new AnimationClip { name = "Star", length = 0.5f }, "fullStar", Prefab.Object("FullStar", star.transform, false).transform,
				"star", Prefab.Object("Star", star.transform).transform, "Animator", star.AddComponent<Animator>());
		}

		Prefab.Add<RememberStateAsPrevious>(studio.gameObject);
		Slots = Prefab.Add<SlotUIStateComponent>(studio.gameObject, "slotPrefab", slot, "slotsParent", Prefab.Object("Slots", studio.transform).transform);
		Prefab.Add<WardrobeClothesUIStateComponent>(studio.gameObject, "view", ClothesList, "AtelierState", Atelier);
		// Added last because it takes the Buttons panel, the evaluation popup and ClothesList, all
		// made above.
		Room = Prefab.Add<WardrobeLookConstructUIStateComponent>(studio.gameObject, "approveButton", Button("Approve", panel.transform), "EvaluationPopup", Evaluation,
			"LookParent", lookParent, "_atelierButton", Button("Atelier", panel.transform), "_atelierUI", Atelier,
			"_switchClothesOrderButton", Button("SwitchOrder", panel.transform), "_wardrobeClothesView", ClothesList);
	}
}
