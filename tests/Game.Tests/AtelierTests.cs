using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
using Xunit.Abstractions;

/// <summary>
/// Issue 8: the atelier (pick a garment, change its styles and colours, cancel, save, try on) and the
/// atelier album. The shared scene runs to the studio; the atelier screens are built here as the scene holds them.
/// </summary>
public class AtelierTests : GameTest
{
	readonly ITestOutputHelper output;
	public AtelierTests(ITestOutputHelper output) { this.output = output; }

	AtelierUI atelier;
	WorkshopView workshop;
	TryOnView tryOn;
	AtelierAlbumUI album;

	static T Get<T>() where T : class => Registry.GetService<T>();

	static WardrobeEntity Wardrobe => Get<WardrobeObserver>().Entity;

	static Transform Find(Component root, string name) => root.GetComponentsInChildren<Transform>(true).First(x => x.name == name);

	static ButtonWithEvent Button(Component root, string name) => Find(root, name).GetComponent<ButtonWithEvent>();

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
		var screen = Scene.Atelier.transform;
		var prefabs = Prefab.Object("AtelierPrefabs", null, false).transform;
		var slot = Prefab.Object("SlotButton", prefabs);
		slot.AddComponent<UnityEngine.UI.Button>();
		Prefab.Add<SlotButton>(slot, "Tag", Scene.Text("Tag", slot.transform), "_image", slot.AddComponent<Image>(), "animator", slot.AddComponent<Animator>());
		var item = Scene.Button("ClothesItem", prefabs).gameObject;
		Prefab.Add<ClothesViewItem>(item, "Container", (RectTransform)Prefab.Object("Container", item.transform).transform);

		var slots = Prefab.Add<SlotUIStateComponent>(screen.gameObject, "slotPrefab", slot, "slotsParent", Prefab.Object("Slots", screen).transform);
		var ok = Scene.Button("Ok", screen);
		var view = Prefab.Object("Workshop", screen);
		var list = Prefab.Add<ListView>(Prefab.Object("List", view.transform, false), "ViewItemParent", (RectTransform)Prefab.Object("Items", view.transform).transform,
			"_buttonBack", Scene.Button("ListBack", view.transform));
		Prefab.Set(list, "ViewItemParent", (RectTransform)Prefab.Object("Items", list.transform).transform, "_buttonBack", Scene.Button("Back", list.transform));
		var picker = Prefab.Object("ColorPicker", view.transform, false);
		var tryOnObject = Prefab.Object("TryOn", screen);
		workshop = Prefab.Add<WorkshopView>(view, "_atelierCollectionDataId", "Collections/Atelier", "_buttonOk", ok, "_buttonBack", Scene.Button("Back", view.transform),
			"_listView", list, "_viewContainer", (RectTransform)Prefab.Object("View", view.transform).transform, "_colorPicker", picker,
			"_buttonColor", Scene.Button("Color", view.transform), "_buttonTexture", Metaslot("Texture", view.transform), "_slotComponent", slots,
			"_clothesViewItemPrefab", item.GetComponent<ClothesViewItem>(), "MetaslotButtonsContainer", (RectTransform)Prefab.Object("Metaslots", view.transform).transform,
			"MetaslotButtonPrefab", Metaslot("Metaslot", prefabs));
		foreach (var color in new[] { new Color(1, 0, 0), new Color(0, 0, 1) })
		{
			var swatch = Scene.Button(color.r == 1 ? "Red" : "Blue", picker.transform).gameObject;
			swatch.AddComponent<Image>().color = color;
			Prefab.Add<ColorButton>(swatch, "_workshop", workshop);
		}
		tryOn = Prefab.Add<TryOnView>(tryOnObject, "_studio", Scene.Studio, "_workshopView", workshop, "_buttonBack", Scene.Button("Back", tryOnObject.transform),
			"_lookViewContainer", (RectTransform)Prefab.Object("Look", tryOnObject.transform).transform, "_atelierFigureDataId", "Figures/Figure58");
		atelier = Prefab.Add<AtelierUI>(screen.gameObject, "_workshopView", workshop, "_tryOnView", tryOn, "_studio", Scene.Studio, "_buttonOk", ok);
		Prefab.Set(workshop, "_atelier", atelier, "_tryOnView", tryOn);

		var tile = Scene.Button("AlbumItem", prefabs).gameObject;
		Prefab.Add<AlbumClothesViewItem>(tile, "_clothesContainer", (RectTransform)Prefab.Object("Clothes", tile.transform).transform,
			"_buttonRemoveClothes", Scene.Button("Delete", tile.transform), "_buttonAddMore", Scene.Button("AddMore", tile.transform));
		var albumScreen = Scene.Screen("AtelierAlbum", Scene.UI.transform);
		album = Prefab.Add<AtelierAlbumUI>(albumScreen.gameObject, "_clothesViewsContainer", (RectTransform)Prefab.Object("Items", albumScreen.transform).transform,
			"_albumClothesViewItemPrefab", tile.GetComponent<AlbumClothesViewItem>());
	}

	static ButtonMetaslot Metaslot(string name, Transform parent)
	{
		var go = Prefab.Object(name, parent);
		go.AddComponent<UnityEngine.UI.Button>();
		Prefab.Add<Image>("Image", go.transform);
		return Prefab.Add<ButtonMetaslot>(go, "_imageContainer", (RectTransform)Prefab.Object("Icon", go.transform).transform, "_lockImage", Prefab.Add<Image>("Lock", go.transform));
	}

	void Studio()
	{
		Unibiller.ResetForTest();
		Scene.Start();
		Build();
		for (var i = 0; i < 100 && Scene.UI.CurrentState != Scene.Studio; i++)
			EngineLoop.Step();
		EngineLoop.RunSeconds(0.5f);
	}

	static void SaveCustomTop()
	{
		new XmlUserData { CustomClothesList = new[] { new CustomClothes { Id = 10000, DataId = "Clothes/atelier_top", MetaslotList = new[] { new ClothesMetaslotInfo {
			DataId = "Metaslots/atelier_top_body", ActiveMetastyleDataId = "Metastyles/atelier_top_body_striped", Color = new Color(1, 0, 0) } } } } }.Save();
	}

	static string Dump(Transform t, string indent = "")
	{
		var s = indent + t.name + (t.gameObject.activeSelf ? "" : " (off)") + (t.GetComponent<Image>() ? " " + t.GetComponent<Image>().color : "") + "\n";
		foreach (Transform c in t)
			s += Dump(c, indent + "  ");
		return s;
	}

	[Fact]
	public void Explore()
	{
		SaveCustomTop();
		Studio();
		Click(Button(Scene.Studio, "Atelier"));
		Assert.Same(Scene.Atelier, Scene.UI.CurrentState);
		output.WriteLine(Dump(Scene.Atelier.transform));
		var upper = Scene.Atelier.GetComponentsInChildren<SlotButton>().Single(x => x.SlotData.Tag == "Upper");
		Click(upper);
		output.WriteLine(Dump(Scene.Atelier.transform));
		Click(workshop.GetComponentsInChildren<ClothesViewItem>().First());
		output.WriteLine("edit " + workshop.IsEditMode);
		output.WriteLine(Dump(Scene.Atelier.transform));
		Click(Button(Scene.Atelier, "Ok"));
		output.WriteLine(string.Join("\n", Log));
		output.WriteLine(System.IO.File.ReadAllText(System.IO.Path.Combine(DataPath, "userdata.xml")));
	}
}
