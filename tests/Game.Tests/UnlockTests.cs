/*
 * Checks the unlock flow. UnblockCheckService.TryUnblock opens the unlock popup and reports an
 * UnblockState, and garments, the workshop colour button, backgrounds and screenshots wait on that
 * answer. Unibiller is a test store: ResetForTest clears it and MarkBoughtForTest buys the full
 * version, whose id comes from InAppService's AndroidInAppId field. Screens and popups not in the
 * shared scene are built in code and resolved the way PopupManager resolves its own. Start must
 * run first, since it fills the fields the helpers use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Services;
using UI;
using UI.Atelier;
using UI.Room;
using Unibill;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The unlock popup, the purchase and what it unlocks (garments, the colour button,
/// backgrounds, screenshots), restoring purchases and the ad button.
/// </summary>
public class UnlockTests : GameTest
{
	/// <summary>
	/// Filled by Start; null until it runs.
	/// </summary>
	UnblockCheckService unblock;
	PopupManager popups;

	void Start(bool toStudio = true)
	{
		// The store is reset before the scene starts, so each test begins with nothing bought.
		Unibiller.ResetForTest();
		Scene.Start();
		if (toStudio)
			Scene.RunToStudio();
		unblock = Get<UnblockCheckService>();
		popups = Get<PopupManager>();
	}

	static T Get<T>() where T : class
	{
		return Registry.GetService<T>();
	}

	static string FullVersionId
	{
		get { return Prefab.Get<string>(Get<InAppService>(), "AndroidInAppId"); }
	}

	string Top
	{
		// Popups is a stack, so Peek gives the top one; null when nothing is open.
		get { return popups.Count == 0 ? null : popups.Popups.Peek().name; }
	}

	static GameObject Child(Component parent, string name)
	{
		return parent.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
	}

	// Clicks a button of the popup on top.
	void Click(string button)
	{
		// There is no engine step after the click, so any answer checked right after it must come
		// synchronously.
		Assert.True(ExecuteEvents.Click(Child(popups.Popups.Peek(), button)));
	}

	// A popup of a screen not in the shared scene, resolved as PopupManager does for its popups.
	T Popup<T>(string name) where T : UIStateComponent
	{
		var popup = Scene.Popup<T>(name, popups.transform);
		foreach (var behaviour in popup.GetComponents<MonoBehaviour>())
			Resolver.Resolve(behaviour);
		return popup;
	}

	string MessageText
	{
		get { return Child(popups.Popups.Peek(), "Description").GetComponent<Text>().text; }
	}

	[Fact]
	public void UnblockPopupAnswersBuyVideoAndClose()
	{
		Start();
		var states = new List<UnblockState>();
		var completed = 0;
		Action open = () =>
		{
			states.Clear();
			// Errors go to the message box service and completions are counted, so each attempt's
			// whole outcome can be checked.
			unblock.TryUnblock().Subscribe(states.Add, e => Get<ErrorMessageBoxService>().Show(e), () => completed++);
			Assert.Equal("UnblockPopup", Top);
		};
		foreach (var button in new[] { "Buy", "Video" })
		{
			open();
			Click(button);
			// Without a purchase both Buy and Video fail and show a message box.
			Assert.Equal(UnblockState.Fail, states.Last());
			Assert.Equal("MessageBox", Top);
			popups.CloseAll();
		}
		open();
		Click("Close");
		// Close ends the attempt with a single Close and completes it.
		Assert.Equal(new[] { UnblockState.Close }, states);
		Assert.Equal(1, completed);
		Assert.Null(Top);
		Assert.False(unblock.IsUnlocked);

		// Bought: Buy answers at once; the closed attempt above no longer hears the buttons.
		Unibiller.MarkBoughtForTest(FullVersionId);
		Assert.True(unblock.IsUnlocked);
		open();
		Click("Buy");
		Assert.Single(states, UnblockState.Buy);
		// The two failed attempts never completed, so the count reaches two only through Close and
		// this Buy.
		Assert.Equal(2, completed);
		Assert.Null(Top);
	}

	[Fact]
	public void TheBackKeyEndsAnUnlockAttemptWithClose()
	{
		Start();
		var first = new List<UnblockState>();
		var second = new List<UnblockState>();
		unblock.TryUnblock().Subscribe(first.Add);
		Input.PressKey(KeyCode.Escape);
		EngineLoop.Step();
		// One step after Escape, the attempt ends with Close and the popup is gone.
		Assert.Equal(new[] { UnblockState.Close }, first);
		Assert.Null(Top);
		Unibiller.MarkBoughtForTest(FullVersionId);
		unblock.TryUnblock().Subscribe(second.Add);
		Click("Buy");
		// The first subscription ended with Close and does not hear the later Buy.
		Assert.Equal(new[] { UnblockState.Close }, first);
		Assert.Single(second, UnblockState.Buy);
	}

	[Fact]
	public void EveryFourthSavedLookAsksForTheUnlockWhileLocked()
	{
		Start();
		var user = Get<LocalStoreService>().UserData;
		for (var count = 0; count <= 13; count++)
		{
			user.SavedLookCount = count;
			// From 0 to 13 only 4, 8 and 12 ask; 0 does not.
			Assert.Equal(count == 4 || count == 8 || count == 12, unblock.NeedShowPopup);
		}
		user.SavedLookCount = 12;
		unblock.lastTimeAdWatched = DateTime.Now.AddMinutes(-14);
		// An ad watched 14 minutes ago holds the popup back.
		Assert.False(unblock.NeedShowPopup);
		foreach (var minutes in new[] { -16, 16 })
		{
			unblock.lastTimeAdWatched = DateTime.Now.AddMinutes(minutes);
			// Both 16 minutes ago and a time 16 minutes ahead fall outside that window, so the
			// popup shows.
			Assert.True(unblock.NeedShowPopup);
		}
		Unibiller.MarkBoughtForTest(FullVersionId);
		// Once bought, no count asks for the unlock.
		Assert.False(unblock.NeedShowPopup);
	}

	[Fact]
	public void LockedContentOpensOnlyAfterThePurchase()
	{
		Start();
		var target = Prefab.Object("LockSign", null);
		// LockOnBlocked is given the LockSign object to keep shown while locked.
		Prefab.Add<LockOnBlocked>("Lock", null, "Targets", new[] { target.transform });
		ExecuteEvents.Click(Scene.Slots.GetComponentsInChildren<SlotButton>().Single(x => x.SlotData.Tag == "Shoes").gameObject);
		EngineLoop.RunSeconds(0.2f);
		var tile = Scene.ClothesList.GetComponentsInChildren<WardrobeClothesViewItem>().Single(x => x.name == "Clothes/studio_boots");
		// The workshop is built inactive so its fields are set before its components wake, and
		// only then activated.
		var workshop = Prefab.Object("Workshop", null, false);
		var color = Scene.Button("Color", workshop.transform);
		var picker = Prefab.Object("ColorPicker", workshop.transform, false);
		Prefab.Add<WorkshopView>(workshop, "_buttonOk", Scene.Button("Ok", workshop.transform), "_buttonBack", Scene.Button("Back", workshop.transform),
			"_buttonColor", color, "_colorPicker", picker, "_atelierCollectionDataId", "Collections/Atelier",
			"_slotComponent", Prefab.Add<SlotUIStateComponent>("Slots", workshop.transform),
			"_listView", Prefab.Add<ListView>("List", workshop.transform, "_buttonBack", Scene.Button("ListBack", workshop.transform)));
		workshop.SetActive(true);
		EngineLoop.Run(2);
		var backgrounds = Get<BackgroundImageService>();

		Assert.True(target.activeSelf);
		Assert.False(backgrounds.IsUnlocked(backgrounds.Backgrounds[1]));
		// Only the first background is open before the purchase.
		Assert.True(backgrounds.IsUnlocked(backgrounds.Backgrounds[0]));
		Assert.True(Child(tile, "Locked").activeSelf);
		Assert.False(Child(tile, "SuitUp").activeSelf);
		// Closing the unlock popup leaves the garment locked.
		ExecuteEvents.Click(Child(tile, "Background"));
		Click("Close");
		Assert.True(Child(tile, "Locked").activeSelf);
		ExecuteEvents.Click(color.gameObject);
		Assert.Equal("UnblockPopup", Top);
		// The colour button asks for the unlock instead of opening the picker.
		Assert.False(picker.activeSelf);

		Unibiller.MarkBoughtForTest(FullVersionId);
		Click("Buy");
		// Buy opens the picker at once.
		Assert.True(picker.activeSelf);
		EngineLoop.Step();
		// The step lets LockOnBlocked hide its target.
		Assert.False(target.activeSelf);
		Assert.True(backgrounds.IsUnlocked(backgrounds.Backgrounds[1]));
		// The pooled tile keeps its sign until clicked: the unlock then answers Buy at once.
		ExecuteEvents.Click(Child(tile, "Background"));
		Click("Buy");
		Assert.False(Child(tile, "Locked").activeSelf);
		Assert.True(Child(tile, "SuitUp").activeSelf);
		// After Buy the tile shows SuitUp and becomes interactable.
		Assert.True(tile.Interactable);
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void RestorePurchasesBlocksInputUntilTheStoreAnswers()
	{
		// The test stays on the start screen and does not enter the studio.
		Start(false);
		var restore = Scene.Button("Restore", null).gameObject;
		Prefab.Add<RestorePurchasesButton>(restore);
		var input = Get<EnableInputService>();
		// Before the first frame the store is not ready: the restore waits for it.
		ExecuteEvents.Click(restore);
		// Clicked before the first frame, the restore blocks input until the store is ready.
		Assert.True(input.IsBlocked);
		EngineLoop.Step();
		Assert.False(input.IsBlocked);
		// One step later the store answers, input is free and no message shows.
		Assert.Null(Top);

		// A store that never gets ready: the restore times out after two minutes.
		Unibiller.ResetForTest();
		ExecuteEvents.Click(restore);
		EngineLoop.RunSeconds(119);
		// After 119 seconds input is still blocked; after 121 the two-minute timeout has passed.
		Assert.True(input.IsBlocked);
		EngineLoop.RunSeconds(2);
		Assert.False(input.IsBlocked);
		// The timeout frees input and shows a message box.
		Assert.Equal("MessageBox", Top);
	}

	[Fact]
	public void BackgroundChoserAppliesOrUnlocksBackgrounds()
	{
		Start();
		var service = Get<BackgroundImageService>();
		var room = Scene.Screen("Room", Scene.UI.transform);
		var image = Prefab.Add<Image>("Background", room.transform);
		var fitter = image.gameObject.AddComponent<AspectRatioFitter>();
		Prefab.Add<BackgroundImageUIStateComponent>(room.gameObject, "image", image);
		Scene.UI.GoToState(room);
		EngineLoop.Step();
		// On entering the room the default background is current and drawn.
		Assert.Same(service.Backgrounds.Single(x => x.IsDefault), service.CurrentBackground.Value);
		Assert.Same(service.Backgrounds[0].Background, image.sprite);
		// The fitter takes the sprite's aspect, 1920/1080, compared to three decimals.
		Assert.Equal(1920f / 1080, fitter.aspectRatio, 3);

		// The item prefab sits under an inactive parent, so the prefab itself never shows.
		var prefab = Prefab.Object("BackgroundItem", Prefab.Object("Prefabs", null, false).transform);
		Prefab.Add<BackgroundItemButton>(prefab, "preview", Prefab.Add<Image>("Preview", prefab.transform), "button", prefab.AddComponent<Button>(),
			"blockedSign", Prefab.Object("Locked", prefab.transform));
		var chooser = Popup<BackgroundChoser>("BackgroundChoser");
		Prefab.Set(chooser, "parent", Prefab.Object("List", chooser.transform).transform, "prefab", prefab.GetComponent<BackgroundItemButton>());
		Func<BackgroundItemButton[]> open = () =>
		{
			chooser.GetComponent<Popup>().Show();
			// Showing the popup builds one item per background.
			return chooser.parent.GetComponentsInChildren<BackgroundItemButton>();
		};
		var items = open();
		// Only the second background is locked.
		Assert.Equal(new[] { false, true }, items.Select(x => Child(x, "Locked").activeSelf));
		ExecuteEvents.Click(items[1].gameObject);
		Click("Video");
		Assert.Equal("MessageBox", Top);
		// The failed video leaves the current background unchanged.
		Assert.Same(service.Backgrounds[0], service.CurrentBackground.Value);
		popups.CloseAll();

		open();
		ExecuteEvents.Click(items[1].gameObject);
		Assert.Equal("UnblockPopup", Top);
		Unibiller.MarkBoughtForTest(FullVersionId);
		Click("Buy");
		Assert.Null(Top);
		// Buying applies the second background with its own 1080/1440 aspect.
		Assert.Same(service.Backgrounds[1].Background, image.sprite);
		Assert.Equal(1080f / 1440, fitter.aspectRatio, 3);
		Assert.False(Child(items[1], "Locked").activeSelf);
		// An unlocked background applies without a popup.
		ExecuteEvents.Click(open()[0].gameObject);
		Assert.Null(Top);
		Assert.Same(service.Backgrounds[0].Background, image.sprite);
	}

	[Fact]
	public void ScreenshotIsSavedOrAsksForTheUnlockFirst()
	{
		Start();
		var screen = Scene.Screen("Photo", Scene.UI.transform);
		var button = Scene.Button("Shot", screen.transform);
		var animator = Prefab.Add<Animator>("Flash", screen.transform);
		Prefab.Add<ScreenshotTakerUIStateComponent>(screen.gameObject, "_screenshotButton", button, "_screenshotName", "Look",
			"_screenshotAlbumName", "Album", "animator", animator);
		Scene.UI.GoToState(screen);
		EngineLoop.Step();
		var user = Get<LocalStoreService>().UserData;
		user.SavedLookCount = 3;
		ExecuteEvents.Click(button.gameObject);
		Assert.Single(Directory.GetFiles(Path.Combine(DataPath, "Album"), "Look-*.png"));
		// The shot writes one png into the Album folder and raises SavedLookCount from 3 to 4.
		Assert.Equal(4, user.SavedLookCount);
		Assert.Equal(Get<LocalizationService>().ScreenShotTaken, MessageText);
		Assert.True(animator.IsTriggerSet("Flash"));
		Assert.True(button.Interactable);
		popups.CloseAll();

		ExecuteEvents.Click(button.gameObject);
		Assert.Equal("UnblockPopup", Top);
		// At 4 the unlock is asked for first, and the count is not raised.
		Assert.Equal(4, user.SavedLookCount);
		Unibiller.MarkBoughtForTest(FullVersionId);
		Click("Buy");
		// After Buy the screenshot is taken and counted.
		Assert.Equal(5, user.SavedLookCount);
		Assert.Equal(Get<LocalizationService>().ScreenShotTaken, MessageText);
	}

	[Fact]
	public void AdButtonOpensItsPopupAndThePriceFallsBackToZero()
	{
		Start();
		var adPopup = Popup<Popup>("AdPopup");
		var button = Scene.Button("Ad", Scene.Studio.transform);
		Prefab.Add<AdButton>(button.gameObject, "adPopup", adPopup);
		ExecuteEvents.Click(button.gameObject);
		// The button opens the popup it was given.
		Assert.Equal("AdPopup", Top);

		var culture = CultureInfo.CurrentUICulture;
		try
		{
			foreach (var name in new[] { "en-US", "ru-RU" })
			{
				CultureInfo.CurrentUICulture = new CultureInfo(name);
				// The formatted price is the same zero value under both cultures.
				Assert.Equal("0.00$", InAppService.GetLocalizedPrice(FullVersionId));
			}
		}
		finally
		{
			// The culture is restored even when an assert fails, so later tests are not affected.
			CultureInfo.CurrentUICulture = culture;
		}
	}
}
