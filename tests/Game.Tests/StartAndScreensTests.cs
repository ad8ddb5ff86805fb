using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Model;
using Protocol;
using Services;
using UI;
using UI.ConfirmBuyPopup;
using UI.General.BackButtonHelper;
using UI.General.Buttons;
using UI.Login;
using UI.Messages;
using UI.Room;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start of the game, screens, popups, messages, localization and input blocking.
/// </summary>
public class StartAndScreensTests : GameTest
{
	/// <summary>
	/// Records its screen's enter and exit, with its priority.
	/// </summary>
	class Recorder : UIStateComponent
	{
		public List<string> Calls;

		public override void OnEnter()
		{
			base.OnEnter();
			Calls.Add("+" + Priority);
		}

		public override void OnExit()
		{
			Calls.Add("-" + Priority);
			base.OnExit();
		}
	}

	static T Get<T>() where T : class
	{
		return Registry.GetService<T>();
	}

	/// <summary>
	/// The start scene, run until the studio is entered and input is unblocked again.
	/// </summary>
	static void Start()
	{
		Scene.Start();
		EngineLoop.RunSeconds(0.5f);
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
	}

	static Popup Popup(string name)
	{
		// Popups may be inactive, and only includeInactive true finds the hidden ones.
		return Get<PopupManager>().GetComponentsInChildren<Popup>(true).Single(x => x.name == name);
	}

	static void Click(Component button)
	{
		// The click must be handled, so a button with no handler fails the test.
		Assert.True(ExecuteEvents.Click(button.gameObject));
	}

	static void Escape()
	{
		// The key press is read on the next step.
		Input.PressKey(KeyCode.Escape);
		EngineLoop.Step();
	}

	/// <summary>
	/// A ButtonNavigateUIStateComponent on the screen from: the button goes to the screen to.
	/// </summary>
	static void Navigate(UIState from, ButtonWithEvent button, UIState to)
	{
		var component = Prefab.Add<ButtonNavigateUIStateComponent>(from.gameObject);
		// ButtonStatePair is a non-public nested type; passing true lets Activator use its
		// non-public constructor.
		var pair = Activator.CreateInstance(typeof(ButtonNavigateUIStateComponent).GetNestedType("ButtonStatePair", BindingFlags.NonPublic), true);
		Prefab.Set(pair, "Button", button, "TargetState", to);
		Prefab.Get<IList>(component, "Buttons").Add(pair);
	}

	[Fact]
	public void StartEntersTheLoadingScreenThenTheStudio()
	{
		Scene.Start();
		// After one step no screen is entered yet; the second step goes through Login to the
		// Studio.
		EngineLoop.Step();
		Assert.Null(Scene.UI.CurrentState);
		EngineLoop.Step();
		var wardrobe = Get<WardrobeObserver>().Entity;
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		Assert.Same(Scene.Login, Scene.UI.PreviousState);
		Assert.False(Scene.Login.gameObject.activeSelf);
		Assert.Same(wardrobe.ClothesInventory, Get<CurrentClothesInventoryService>().Current);
		Assert.Same(wardrobe.WardrobeLookInventoryEntity.CurrentWardrobeLook.GetComponent<LookEntity>(), Get<CurrentLookService>().CurrentWardrobeLook);
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));

		// A screen left shown in the scene is hidden when its UI wakes.
		var ui = Prefab.Object("UI2", null, false);
		var shown = Prefab.Add<UIState>(Prefab.Object("Shown", ui.transform));
		Prefab.Add<UIService>(ui, "firstState", shown);
		ui.SetActive(true);
		Assert.False(shown.gameObject.activeSelf);
	}

	[Fact]
	public void SavedDataThatCannotBeReadGivesTheDefaults()
	{
		Directory.CreateDirectory(DataPath);
		File.WriteAllText(Path.Combine(DataPath, "userdata.xml"), "");
		Scene.Start();
		Assert.True(Scene.RunToStudio());
		Assert.Equal("Figures/Figure58", Get<CurrentLookService>().CurrentWardrobeLook.Data.Id);
		Assert.Contains(Log, x => x.StartsWith("Warning: Can't read userdata.xml"));
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	[Fact]
	public void ALoadingFailureShowsTheErrorAndTheScreenStays()
	{
		// A broken data file: the wardrobe finds no figure for the current look, and loading throws.
		Scene.Start();
		// A data file with no entries makes loading fail, and the exception's message becomes the
		// box text.
		Prefab.Set(Get<IDataService>(), "DataXml", new TextAsset("<data>"));
		EngineLoop.RunSeconds(0.5f);
		Assert.Same(Scene.Login, Scene.UI.CurrentState);
		Assert.Equal("MessageBox", Get<PopupManager>().Popups.Peek().name);
		Assert.Equal("Sequence contains no elements", Prefab.Get<Text>(Popup("MessageBox").GetComponent<MessageBox>(), "Description").text);
		// Input is unblocked again after the failure, so the message box can be used.
		Assert.False(Get<EnableInputService>().IsBlocked);
	}

	[Fact]
	public void ScreensGoForwardAndBack()
	{
		Start();
		var calls = new List<string>();
		var album = Scene.Screen("Album", Scene.UI.transform);
		// The recorders are added with priority 2 before 1, yet the calls read +1 before +2, so
		// the order follows priority, not the order they were added.
		foreach (var priority in new[] { 2, 1 })
			Prefab.Set(album.gameObject.AddComponent<Recorder>(), "Priority", priority, "Calls", calls);
		var back = Scene.Button("Back", album.transform);
		Prefab.Add<BackButtonUIStateComponent>(album.gameObject, "button", back);
		Prefab.Add<RememberStateAsPrevious>(album.gameObject);
		Prefab.Add<SetUpperPanelState>(album.gameObject, "Show", true, "ShowTitle", true, "TitleLocalizationKey", "#Title.Help",
			"SubTitleLocalizationKey", "#Message.BuyTournamentLook");
		var menu = Scene.Screen("Menu", Scene.UI.transform);
		Prefab.Add<RememberStateAsPrevious>(menu.gameObject);
		var toAlbum = Scene.Button("ToAlbum", menu.transform);
		Navigate(menu, toAlbum, album);
		var input = Get<EnableInputService>();
		var panel = Prefab.Get<UpperPanel>(Get<UpperPanelService>(), "_upperPanel");

		Scene.UI.GoToState(menu);
		EngineLoop.RunSeconds(0.3f);
		Click(toAlbum);
		Assert.Same(album, Scene.UI.CurrentState);
		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(new[] { "+1", "+2" }, calls);
		Assert.Contains("Log: Analytics: Screen Menu -> Album", Log);
		Assert.True(panel.gameObject.activeSelf);
		// The title is "Help" followed by 27 spaces, 31 characters in all.
		Assert.Equal("Help" + new string(' ', 27), panel.Title);
		Assert.Equal("Buy this look from the contest?", panel.SubTitle);
		// Input stays blocked for about 0.3 s after navigating: it is still blocked at 0.28 s and
		// free by 0.32 s.
		EngineLoop.RunSeconds(0.28f);
		Assert.True(input.IsBlocked);
		EngineLoop.RunSeconds(0.04f);
		Assert.False(input.IsBlocked);

		Click(back);
		Assert.Same(menu, Scene.UI.CurrentState);
		Assert.Equal(new[] { "+1", "+2", "-1", "-2" }, calls);
		Assert.False(panel.gameObject.activeSelf);

		// Escape closes the popup open on the screen, and only then goes back.
		Click(toAlbum);
		Get<ErrorMessageBoxService>().Show("Title", "Text");
		Escape();
		Assert.Same(album, Scene.UI.CurrentState);
		Assert.Equal(0, Get<PopupManager>().Count);
		Escape();
		Assert.Same(menu, Scene.UI.CurrentState);
	}

	[Fact]
	public void PopupsStack()
	{
		Start();
		var manager = Get<PopupManager>();
		Popup award = Popup("AwardMessageBox"), box = Popup("MessageBox");
		award.Show();
		box.Show();
		award.Show();
		// Popups are listed top first. Showing award again is refused with a warning rather than
		// moving it up.
		Assert.Equal(new[] { box, award }, manager.Popups);
		Assert.Contains("Warning: You already opened this popup - it's not allowed: AwardMessageBox", Log);
		// Only the top popup takes input; the screen underneath does not.
		Assert.False(Scene.Studio.Interactable);
		Assert.False(award.Interactable);
		Assert.True(box.Interactable);

		Click(Prefab.Get<List<ButtonWithEvent>>(box, "closeButtons")[0]);
		Assert.Equal(new[] { award }, manager.Popups);
		Assert.False(box.gameObject.activeSelf);
		Assert.True(award.Interactable);
		Assert.False(Scene.Studio.Interactable);

		// One Escape press closes the top popup only, whichever popup updates first.
		box.Show();
		Escape();
		Assert.Equal(new[] { award }, manager.Popups);
		Assert.True(award.Interactable);
		Escape();
		Assert.Empty(manager.Popups);
		Assert.False(award.gameObject.activeSelf);
		Assert.True(Scene.Studio.Interactable);

		box.Show();
		award.Show();
		manager.CloseAll();
		Assert.Empty(manager.Popups);
		Assert.True(Scene.Studio.Interactable);
	}

	[Fact]
	public void MessagesShowLocalizedTexts()
	{
		Start();
		var errors = Get<ErrorMessageBoxService>();
		var manager = Get<PopupManager>();
		var box = Popup("MessageBox").GetComponent<MessageBox>();
		Text title = Prefab.Get<Text>(box, "Title"), text = Prefab.Get<Text>(box, "Description");
		var ok = Prefab.Get<List<ButtonWithEvent>>(box, "AcceptButtons")[0];
		Func<Vector2> pivot = () => ((RectTransform)text.transform).pivot;
		// Re-logins are counted by their analytics line.
		Func<int> relogins = () => Log.Count(x => x == "Log: Analytics: Screen Studio -> Login");

		errors.Show(RequestError.ItemAlreadyBought);
		Assert.Equal(new[] { "Error", "You already own this item." }, new[] { title.text, text.text });
		// Error boxes centre their text, while the message button below anchors it at the top.
		Assert.Equal(new Vector2(0.5f, 0.5f), pivot());
		Click(ok);
		Assert.Equal(0, relogins());
		manager.CloseAll();

		// Accepting a NotAuthorized error closes the box and logs in again, once.
		errors.Show(new RequestErrorException(RequestError.NotAuthorized));
		Assert.Equal("Please sign in again.", text.text);
		Click(ok);
		Assert.Equal(1, relogins());
		Assert.Equal(0, manager.Count);
		// Logging in again goes through Login and back to the Studio.
		Assert.Same(Scene.Login, Scene.UI.PreviousState);
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		manager.CloseAll();

		errors.Show(new InvalidOperationException("Disk full"));
		Assert.Equal(new[] { "Error", "Disk full" }, new[] { title.text, text.text });
		manager.CloseAll();

		var info = Scene.Button("Info", Scene.Studio.transform);
		Prefab.Add<ShowMessageButton>(info.gameObject, "TitleKey", "#Title.Help", "MessageKey", "#Message.JourneyHelp");
		Click(info);
		Assert.Equal(new[] { "Help", "Dress for each day of the journey to win rewards." }, new[] { title.text, text.text });
		Assert.Equal(new Vector2(0.5f, 1), pivot());
		Assert.Equal("MessageBox", manager.Popups.Peek().name);
		manager.CloseAll();

		var award = Popup("AwardMessageBox").GetComponent<AwardMessageBox>();
		errors.Show(1500);
		Assert.Equal("AwardMessageBox", manager.Popups.Peek().name);
		Assert.Equal(new[] { "Free crowns", "1500", "" }, new[] { award.title.text, award.crystalAwardText.text, award.messageText.text });
		Assert.True(award.crystalLayout.activeSelf);
		Assert.False(award.scoreLayout.activeSelf);
		manager.CloseAll();
		award.ShowWithScore(7, "Well done");
		Assert.Equal(new[] { "7", "Well done" }, new[] { award.scoreAwardText.text, award.messageText.text });
		Assert.True(award.scoreLayout.activeSelf);
		Assert.False(award.crystalLayout.activeSelf);
		manager.CloseAll();

		var confirm = Popup("ConfirmBuyPopup");
		var question = confirm.GetComponent<ConfirmBuyPopup>();
		var answers = new List<bool>();
		Get<ConfirmationPopupService>().Init("Buy", "Sure?", null, Price.Crystal(5)).Subscribe(answers.Add);
		Assert.Equal(new[] { "Buy", "Sure?", "5" }, new[] { question.Title.text, question.Description.text, Prefab.Get<Text>(Prefab.Get<object>(question, "counterText"), "text").text });
		// Accepting records true but leaves the popup open until Close is called.
		Click(question.AcceptButtons[0]);
		Assert.True(confirm.gameObject.activeSelf);
		Get<ConfirmationPopupService>().Close();
		Assert.False(confirm.gameObject.activeSelf);
		Get<ConfirmationPopupService>().Init("Buy", "Sure?").Subscribe(answers.Add);
		Click(question.DeclineButtons[0]);
		Assert.Equal(new[] { true, false }, answers);
		Assert.Empty(manager.Popups);
		Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
	}

	/// <summary>
	/// Unloads any cached localization assets so the next service reads the files under root.
	/// Passing null clears the path again.
	/// </summary>
	static void UseResources(string root)
	{
		foreach (var name in new[] { "Languages", "en", "fr", "de" })
		{
			var asset = UnityEngine.Resources.Load<TextAsset>("Localization/" + name);
			if (asset != null)
				UnityEngine.Resources.UnloadAsset(asset);
		}
		Environment.SetEnvironmentVariable("GAME_RESOURCES_PATH", root);
	}

	[Fact]
	public void LocalizationPicksTheLanguageAndFormats()
	{
		var root = Path.Combine(DataPath, "Resources");
		var folder = Directory.CreateDirectory(Path.Combine(root, "Localization")).FullName;
		File.WriteAllText(Path.Combine(folder, "en.txt"), "#Title.Help=Help");
		File.WriteAllText(Path.Combine(folder, "fr.txt"), "#Title.Help=Aide");
		File.WriteAllText(Path.Combine(folder, "de.txt"), "#Title.Help=Hilfe");
		// The culture is process-wide, so it is restored in finally even when an assertion fails.
		var culture = CultureInfo.CurrentUICulture;
		Func<string, bool, string, string> help = (languages, forceEnglish, system) =>
		{
			File.WriteAllText(Path.Combine(folder, "Languages.txt"), languages);
			UseResources(root);
			CultureInfo.CurrentUICulture = new CultureInfo(system);
			return Scene.Service<LocalizationService>("forceEnglish", forceEnglish).GetValue("#Title.Help");
		};
		try
		{
			Assert.Equal("Help", help("de=German\nen=English\nfr=French", true, "fr-FR"));
			Assert.Equal("Aide", help("de=German\nen=English\nfr=French", false, "fr-FR"));
			// Japanese is not listed, so English is used.
			Assert.Equal("Help", help("de=German\nen=English\nfr=French", false, "ja-JP"));
			// Without an English line, forceEnglish here gives German, the first listed, over the
			// system's French.
			Assert.Equal("Hilfe", help("de=German\nfr=French", true, "fr-FR"));
			Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
			UseResources(null);
		}

		var service = Scene.Service<LocalizationService>("forceEnglish", true);
		Assert.Equal("Help", service.GetValue("#Title.Help"));
		// A missing key comes back unchanged and a warning is logged, while an empty key gives a
		// fixed text.
		Assert.Equal("#Title.Nothing", service.GetValue("#Title.Nothing"));
		Assert.Contains("Warning: No value for key: #Title.Nothing", Log);
		Assert.Equal("no local key", service.GetValue(""));
		Assert.Equal("5\nMarch", service.GetDayMonthDate(new DateTime(2020, 3, 5)));
		// 1 day and 2 hours count as 26 hours, giving 26:03:04.
		Assert.Equal("You can unpublish this look in 26:03:04.", service.CanUnpublishMessage(new TimeSpan(1, 2, 3, 4)));
	}

	[Fact]
	public void InputBlockersHoldTheOverlay()
	{
		Start();
		var input = Get<EnableInputService>();
		var overlay = Prefab.Get<GameObject>(input, "enableInputObject");
		int blocked = 0, unblocked = 0;
		input.Blocked += _ => blocked++;
		input.UnBlocked += _ => unblocked++;
		var saved = Path.Combine(DataPath, "userdata.xml");
		File.Delete(saved);
		MonoBehaviour a = Prefab.Add<ShowController>("A", null), b = Prefab.Add<ShowController>("B", null);

		input.AddBlocker(a);
		Assert.True(overlay.activeSelf);
		// Adding a blocker writes the saved data, which is why the file was deleted first.
		Assert.True(File.Exists(saved));
		input.AddBlocker(b);
		input.AddBlocker(a);
		input.RemoveBlocker(a);
		Assert.True(overlay.activeSelf);
		// Blocked fires once for the first blocker. Removing a leaves b holding the overlay, even
		// though a was added twice.
		Assert.Equal((1, 0), (blocked, unblocked));

		UnityEngine.Object.Destroy(b.gameObject);
		// Destroying b's object releases its block only after frames have run.
		EngineLoop.Run(2);
		Assert.False(overlay.activeSelf);
		Assert.False(input.IsBlocked);
		Assert.Equal((1, 1), (blocked, unblocked));
	}
}
