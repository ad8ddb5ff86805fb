using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Data;
using Model;
using Protocol;
using Services;
using UI;
using UI.Album;
using UI.ConfirmBuyPopup;
using UI.General.Buttons;
using UI.Profile;
using UI.Room;
using UI.Wardrobe;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The album (published looks, filters and sorting, picking and removing a look), the
/// profile list and the layout groups.
/// </summary>
public class AlbumTests : GameTest
{
	WardrobeEntity wardrobe;
	LookEntity current;
	UIState album;
	AlbumLookDrawer drawer;
	Transform grid;
	MultiStateButton onlyMine, date, sort;

	static WardrobeLookInfo Published(long id, int daysAgo, int likes, params long[] clothes)
	{
		return new WardrobeLookInfo { Id = new Id(id), DataId = "Figures/Figure58", Published = true, PublishTime = DateTime.Now.AddDays(-daysAgo),
			Likes = likes, ClothesIds = clothes.Select(x => new Id(x)).ToArray() };
	}

	/// <summary>
	/// The saved looks: the current (unpublished) one and four published ones (published 3, 1, 20
	/// and 90 days ago, liked 2, 1, 9 and 4 times; 10002 may not be removed before tomorrow), then
	/// the shared scene run to the studio, which records itself for the back button.
	/// </summary>
	void Studio()
	{
		var locked = Published(10002, 1, 1, 14, 15);
		locked.UnpublishTimeLimit = DateTime.UtcNow.AddDays(1);
		new XmlUserData { LastId = 10005, LookList = new[] { new WardrobeLookInfo { Id = new Id(0), DataId = "Figures/Figure58" },
			Published(10001, 3, 2, 12, 13), locked, Published(10003, 20, 9, 14), Published(10004, 90, 4, 15) } }.Save();
		Scene.Start();
		Scene.RunToStudio();
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		wardrobe = Registry.GetService<WardrobeObserver>().Entity;
		current = Registry.GetService<CurrentLookService>().CurrentWardrobeLook;
	}

	/// <summary>
	/// The album screen under the UI, as the scene holds it: the drawer with its grid and its
	/// look-view prefab (background, look root, remove button), and the three filter buttons;
	/// entered from the studio.
	/// </summary>
	void Album()
	{
		Studio();
		album = Scene.Screen("Album", Scene.UI.transform);
		var view = Clickable("LookView", Prefab.Object("Prefabs", null, false).transform);
		Prefab.Add<NamedWardrobeLookView>(view, "UnpublishWardrobeLookButton", Prefab.Add<UnpublishWardrobeLookButton>(Clickable("Remove", view.transform)),
			"_bg", Prefab.Add<Image>("Background", view.transform), "_bgStudio", Sprite(), "_bgMakeUp", Sprite(),
			"_lookRoot", Prefab.Object("LookRoot", view.transform).transform, "studioAnchorMin", new Vector2(0.1f, 0), "studioAnchorMax", new Vector2(0.9f, 1));
		grid = Prefab.Add<RelativeGrid>("Grid", album.transform).transform;
		drawer = Prefab.Add<AlbumLookDrawer>(album.gameObject, "root", grid, "wardrobeLookViewPrefab", view.GetComponent<NamedWardrobeLookView>());
		Prefab.Add<AlbumUIStateComponent>(album.gameObject, "lookDrawer", drawer);
		onlyMine = Filter<FilterAlbumButton>("OnlyMine", 2);
		date = Filter<FilterDateAlbumButton>("Date", 3);
		sort = Filter<SortDateLike>("Sort", 2);
		Enter(album);
	}

	MultiStateButton Filter<T>(string name, int states) where T : FilterButton
	{
		var go = Scene.Button(name, album.transform).gameObject;
		var button = Prefab.Add<MultiStateButton>(go, "States", Enumerable.Range(0, states).Select(_ => Sprite()).ToArray(), "image", Prefab.Add<Image>(go));
		Prefab.Add<T>(go, "albumLookDrawer", drawer);
		return button;
	}

	static GameObject Clickable(string name, Transform parent)
	{
		var go = Prefab.Object(name, parent);
		go.AddComponent<Button>();
		return go;
	}

	static Sprite Sprite()
	{
		return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one / 2);
	}

	static void Enter(UIState state)
	{
		state.GoToState();
		EngineLoop.RunSeconds(0.5f);
	}

	static void Click(Component target)
	{
		Assert.True(ExecuteEvents.Click(target.gameObject));
		EngineLoop.Step();
	}

	/// <summary>
	/// The looks the album shows, in their order on screen.
	/// </summary>
	string Shown()
	{
		return string.Join(" ", grid.Cast<Transform>().Where(x => x.gameObject.activeSelf).Select(x => x.name));
	}

	static Transform Child(Component parent, string name)
	{
		return parent.transform.Cast<Transform>().Single(x => x.name == name);
	}

	NamedWardrobeLookView View(long id)
	{
		return drawer.CurrentLookViews.Single(x => x.Look.LookInfo.Id == new Id(id));
	}

	static long[] Ids(IEnumerable<Id> ids)
	{
		return ids.Select(x => x.GetLong()).ToArray();
	}

	static long[] Saved()
	{
		return Ids(XmlResource.LoadSavingFromFile<XmlUserData>("userdata.xml", false).LookList.Select(x => x.Id));
	}

	void NoExceptions()
	{
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void TheAlbumListsThePublishedLooksDrawnWithTheirDateAndLikes()
	{
		Album();
		var views = drawer.CurrentLookViews;
		// Newest first; the look published 90 days ago is out of the default "month" filter.
		Assert.Equal(new long[] { 10002, 10001, 10003, 10004 }, views.Select(x => x.Look.LookInfo.Id.GetLong()));
		Assert.Equal("10002 10001 10003", Shown());
		Assert.Equal(new[] { 1, 3, 20, 90 }, views.Select(x => (DateTime.Now - x.Look.PublishDate).Days));
		Assert.Equal(new[] { 1, 2, 9, 4 }, views.Select(x => x.Look.Likes));
		Assert.Equal(new[] { false, true, true, true }, views.Select(x => x.UnpublishWardrobeLookButton.gameObject.activeSelf));
		foreach (var view in views)
		{
			var lookRoot = (RectTransform)Child(view, "LookRoot");
			Assert.Same(view.Look, lookRoot.GetComponentInChildren<LookEntityView>(true).Look);
			Assert.Equal(new Vector2(0.1f, 0), lookRoot.anchorMin);
		}

		// A look published from the studio shows on the next visit, first, once.
		Enter(Scene.Studio);
		Assert.Equal(0, grid.childCount);
		wardrobe.PublishLook(current).Subscribe(_ => { });
		Enter(album);
		Assert.Equal("10005 10002 10001 10003", Shown());
		Assert.Equal(0, View(10005).Look.Likes);
		NoExceptions();
	}

	[Fact]
	public void FiltersAndSortingChangeWhichLooksShowAndTheirOrder()
	{
		Album();
		Click(date);
		Assert.Equal("10002 10001", Shown());
		Click(date);
		Assert.Equal("10002 10001 10003 10004", Shown());
		Click(sort);
		Assert.Equal("10003 10004 10001 10002", Shown());
		// Past its last state a button starts again at the first: the last 30 days.
		Click(date);
		Assert.Equal(0, date.CurrentState);
		Assert.Equal("10003 10001 10002", Shown());
		Click(sort);
		Assert.Equal("10002 10001 10003", Shown());
		// All looks in the album are the player's own.
		Click(onlyMine);
		Assert.Equal(1, onlyMine.CurrentState);
		Assert.Equal("10002 10001 10003", Shown());
		Click(onlyMine);
		Assert.Equal(0, onlyMine.CurrentState);
		NoExceptions();
	}

	[Fact]
	public void PickingALookMakesItCurrentAndGoesBack()
	{
		Album();
		Click(View(10002));
		EngineLoop.RunSeconds(0.5f);
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		// Copied into the current look, which stays the unpublished one.
		Assert.Same(current, Registry.GetService<CurrentLookService>().CurrentWardrobeLook);
		Assert.Equal(new long[] { 14, 15 }, Ids(current.GetClothesIds()));
		Assert.Equal(0, current.LookInfo.Id.GetLong());
		Assert.False(current.Published);
		Assert.Equal(0, grid.childCount);
		NoExceptions();
	}

	[Fact]
	public void RemovingALookAsksAndDeletesItOnlyWhenAccepted()
	{
		Album();
		var view = View(10001);
		Click(view.UnpublishWardrobeLookButton);
		var popup = Registry.GetService<PopupManager>().Popups.Peek().GetComponent<ConfirmBuyPopup>();
		Assert.Equal("Remove look", popup.Title.text);
		Assert.Equal("Remove this look from the album?", popup.Description.text);
		Click(popup.DeclineButtons[0]);
		Assert.False(popup.gameObject.activeSelf);
		Assert.True(view);
		Assert.Equal(new long[] { 0, 10001, 10002, 10003, 10004 }, Saved());

		Click(view.UnpublishWardrobeLookButton);
		Click(popup.AcceptButtons[0]);
		Assert.False(popup.gameObject.activeSelf);
		Assert.False(view);
		Assert.Equal(new long[] { 0, 10002, 10003, 10004 }, Saved());
		Assert.Equal(new long[] { 0, 10002, 10003, 10004 }, Ids(wardrobe.WardrobeLookInventoryEntity.Items.Select(x => x.GetComponent<LookEntity>().LookInfo.Id)));
		Assert.Equal("10002 10003", Shown());
		// The filters go on working without the removed view.
		Click(date);
		Assert.Equal("10002", Shown());
		NoExceptions();
	}

	[Fact]
	public void TheProfileListShowsLooksAndRaisesItsEvents()
	{
		Studio();
		var prefab = Clickable("LookView", Prefab.Object("Prefabs", null, false).transform);
		Prefab.Add<WardrobeLookView>(prefab, "_likesCountText", Scene.Text("Likes", prefab.transform),
			"_publishButton", Scene.Button("Publish", prefab.transform), "_publishedState", Prefab.Object("Published", prefab.transform),
			"_unpublishButton", Scene.Button("Unpublish", prefab.transform), "_unpublishedState", Prefab.Object("Unpublished", prefab.transform));
		var profile = Prefab.Object("Profile", Scene.UI.transform);
		var list = Prefab.Add<SimpleWardrobeLookDrawer>(profile, "root", profile.transform, "wardrobeLookViewPrefab", prefab.GetComponent<WardrobeLookView>());
		list.Init(wardrobe.WardrobeLookInventoryEntity.Items);
		var views = list.Root.Cast<Transform>().Select(x => x.GetComponent<WardrobeLookView>()).ToArray();
		Assert.Equal(new[] { "0", "10001", "10002", "10003", "10004" }, views.Select(x => x.name));
		Assert.Equal(new[] { "0", "2", "1", "9", "4" }, views.Select(x => Child(x, "Likes").GetComponent<Text>().text));
		Assert.Equal(new[] { false, true, true, true, true }, views.Select(x => Child(x, "Published").gameObject.activeSelf));
		Assert.Equal(new[] { true, false, false, false, false }, views.Select(x => Child(x, "Unpublished").gameObject.activeSelf));
		Assert.All(views, x => Assert.NotNull(x.GetComponentInChildren<LookEntityView>()));

		LookEntity chosen = null, viewChosen = null, published = null, unpublished = null;
		list.Chosen += x => chosen = x;
		views[3].Chosen += x => viewChosen = x;
		views[0].PublishedPressed += x => published = x;
		views[3].UnPublishedPressed += x => unpublished = x;
		Click(views[3]);
		Assert.Same(views[3].Look, chosen);
		Assert.Same(views[3].Look, viewChosen);
		Assert.Equal(new long[] { 14 }, Ids(current.GetClothesIds()));
		Click(Child(views[0], "Publish"));
		Assert.Same(views[0].Look, published);
		Click(Child(views[3], "Unpublish"));
		Assert.Same(views[3].Look, unpublished);
		NoExceptions();
	}

	[Fact]
	public void ALookViewShowsOnePlaceholderOnlyWhileItHasNoLookAndLetsItsLookGoWhenDestroyed()
	{
		Studio();
		var view = Prefab.Add<NamedWardrobeLookView>(Clickable("LookView", Scene.UI.transform), "_noLookPrefab", Prefab.Object("NoLook"));
		Func<string> shown = () => { EngineLoop.Step(); return string.Join(" ", view.transform.Cast<Transform>().Select(x => x.name)); };
		view.Look = null;
		view.Look = null;
		Assert.Equal("NoLook(Clone)", shown());
		view.Look = current;
		Assert.Equal("Look", shown());

		// Destroyed, the view builds no look when its look changes.
		UnityEngine.Object.Destroy(view.gameObject);
		EngineLoop.Step();
		current.EvaluationMark = 1;
		Assert.False(Prefab.Get<LookEntityView>(view, "lookView"));
		NoExceptions();
	}

	/// <summary>
	/// The active children's anchor boxes (min-max), rounded to two places.
	/// </summary>
	static string Anchors(Transform layout)
	{
		Func<float, string> f = x => (Math.Round(x, 2) + 0).ToString(CultureInfo.InvariantCulture);
		return string.Join(" ", layout.Cast<RectTransform>().Where(x => x.gameObject.activeSelf)
			.Select(x => f(x.anchorMin.x) + "," + f(x.anchorMin.y) + "-" + f(x.anchorMax.x) + "," + f(x.anchorMax.y)));
	}

	static T Layout<T>(int children, params object[] fields) where T : LayoutGroup
	{
		var panel = Prefab.Object("Panel", null).GetComponent<RectTransform>();
		panel.sizeDelta = new Vector2(300, 200);
		var layout = Prefab.Add<T>(typeof(T).Name, panel, fields);
		for (var i = 0; i < children; i++)
			Prefab.Object("Child" + i, layout.transform);
		return layout;
	}

	[Fact]
	public void LayoutsPlaceTheirChildrenInTheLayoutPass()
	{
		// Rows of balanced sizes, the larger in the middle, each row's children side by side; the
		// grid as wide as the columns used.
		var grid = Layout<RelativeGrid>(7);
		var rect = (RectTransform)grid.transform;
		EngineLoop.Step();
		Assert.Equal("0,0.67-0.5,1 0.5,0.67-1,1 0,0.33-0.33,0.67 0.33,0.33-0.67,0.67 0.67,0.33-1,0.67 0,0-0.5,0.33 0.5,0-1,0.33", Anchors(grid.transform));
		Assert.Equal(new Vector2(300, 200), rect.sizeDelta);
		Assert.Equal(new Vector2(0, 0.5f), rect.pivot);
		// Hidden children leave no gap: placed again when the count of shown ones changes.
		grid.transform.GetChild(6).gameObject.SetActive(false);
		EngineLoop.Step();
		Assert.Equal("0,0.67-0.5,1 0.5,0.67-1,1 0,0.33-0.5,0.67 0.5,0.33-1,0.67 0,0-0.5,0.33 0.5,0-1,0.33", Anchors(grid.transform));
		Assert.Equal(new Vector2(200, 200), rect.sizeDelta);
		// Fewer children than rows: one row each, centred.
		for (var i = 2; i < 6; i++)
			grid.transform.GetChild(i).gameObject.SetActive(false);
		EngineLoop.Step();
		Assert.Equal("0,0.5-1,1 0,0-1,0.5", Anchors(grid.transform));
		Assert.Equal(new Vector2(100, 200), rect.sizeDelta);
		Assert.Equal(new Vector2(0.5f, 0.5f), rect.pivot);

		// Two items side by side, the first FirstItemWidth wide; a third is hidden; one alone is centred.
		var two = Layout<TwoItemRelativeLayout>(3, "FirstItemWidth", 0.4f);
		EngineLoop.Step();
		Assert.Equal("0,0-0.4,1 0.4,0-1,1", Anchors(two.transform));
		Assert.False(two.transform.GetChild(2).gameObject.activeSelf);
		two.transform.GetChild(1).gameObject.SetActive(false);
		EngineLoop.Step();
		Assert.Equal("0.2,0-0.8,1", Anchors(two.transform));
		// None shown: nothing to place.
		two.transform.GetChild(0).gameObject.SetActive(false);
		EngineLoop.Step();

		// Children on a circle a quarter of the size around the pivot, from the right counter-clockwise; one alone on the pivot.
		var circle = Layout<CircleLayoutGroup>(4, "Width", 0.2f, "Heihgt", 0.1f);
		EngineLoop.Step();
		Assert.Equal("0.65,0.45-0.85,0.55 0.4,0.7-0.6,0.8 0.15,0.45-0.35,0.55 0.4,0.2-0.6,0.3", Anchors(circle.transform));
		for (var i = 1; i < 4; i++)
			UnityEngine.Object.Destroy(circle.transform.GetChild(i).gameObject);
		EngineLoop.Run(2);
		Assert.Equal("0.4,0.45-0.6,0.55", Anchors(circle.transform));
		NoExceptions();
	}
}
