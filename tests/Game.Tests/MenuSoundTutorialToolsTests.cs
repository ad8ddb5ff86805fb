/*
 * Checks the sound settings, the main menu and its popups, the advice tips, the tutorial arrows,
 * the journey icons panel, the clothes tag export, the sheet download, the gizmo arrows, the
 * inspector handlers and some small helpers. Each case inherits a reset engine, a fresh data
 * folder and a captured log from GameTest. Most cases start the scene first, take services from
 * the registry and build UI objects whose named fields Prefab fills in. Engine time only advances
 * through EngineLoop.Step and RunSeconds, so each delay is checked by stepping just before and
 * just after it. The case then ends by checking that no Exception entry reached the log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Meta;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Model;
using Services;
using UI;
using UI.AppLikeUI;
using UI.General.Buttons;
using UI.Journey;
using UI.MainMenu;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;
using Utility;
using Xunit;
using State = Services.SoundService.SoundState;

/// <summary>
/// Sound, the main menu and its popups, the tutorial, the journey panel and the tools.
/// </summary>
public class MenuSoundTutorialToolsTests : GameTest
{
	/// <summary>
	/// Looks a service up in the registry, so it only returns something once a scene or the model
	/// has been started.
	/// </summary>
	static T Get<T>() where T : class => Registry.GetService<T>();

	/// <summary>
	/// A 1×1 sprite whose texture carries the given name, so a sprite can be matched by reference
	/// or by its texture name.
	/// </summary>
	static Sprite Sprite(string name) => UnityEngine.Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);

	/// <summary>
	/// Rounds to four decimals so that values from trigonometry compare equal; for example 0.1·sin
	/// 25° ≈ 0.0422618 becomes 0.0423.
	/// </summary>
	static float[] Round(params float[] values) => values.Select(x => (float)Math.Round(x, 4)).ToArray();

	/// <summary>
	/// The names of the clips played as one-shots on that source, in the order they played.
	/// </summary>
	static string[] Names(AudioSource source) => source.PlayedOneShots.Select(x => x.name).ToArray();

	// The start scene, run until the studio is entered and input is unblocked.
	static void StartToStudio()
	{
		Scene.Start();
		Scene.RunToStudio();
		EngineLoop.RunSeconds(0.5f);
	}

	/// <summary>
	/// Log entries start with their LogType name, so this fails on any logged exception.
	/// </summary>
	void AssertNoException() => Assert.DoesNotContain(Log, x => x.StartsWith("Exception"));

	[Fact]
	public void SoundButtonCyclesOffSoundOnlySoundAndMusicAndTheNextStartKeepsIt()
	{
		StartToStudio();
		var sound = Get<SoundService>();
		// Prefab.Get reads the service's member by its name; music and effects use separate
		// sources.
		var music = Prefab.Get<AudioSource>(sound, "musicAudioSource");
		var clips = Prefab.Get<AudioSource>(sound, "clipAudioSource");
		// With fresh prefs the service starts at SoundAndMusic, with music already playing.
		Assert.Equal(State.SoundAndMusic, sound.CurrentState);
		Assert.True(music.isPlaying);

		// These are indexed by (int)state further down, so their order must follow the state
		// values Off, SoundOnly, SoundAndMusic.
		var sprites = new[] { Sprite("AllOff"), Sprite("OnlySoundOn"), Sprite("SoundAndMusicOn") };
		var go = Prefab.Object("Sound", null);
		go.AddComponent<Button>();
		var image = Prefab.Add<Image>(go);
		var button = Prefab.Add<SoundStateButton>(go, "AllOff", sprites[0], "OnlySoundOn", sprites[1], "SoundAndMusicOn", sprites[2], "image", image);
		// One step lets the button read the current state and show its sprite.
		EngineLoop.Step();
		Assert.Same(sprites[2], image.sprite);
		// Each click moves to the next state and wraps around: SoundAndMusic → Off → SoundOnly →
		// SoundAndMusic → Off. The wrap therefore happens on the first and on the fourth click.
		foreach (var state in new[] { State.Off, State.SoundOnly, State.SoundAndMusic, State.Off })
		{
			// Counted before the click, so the check below sees only the one-shot this click
			// caused.
			var played = clips.PlayedOneShots.Count;
			ExecuteEvents.Click(button.gameObject);
			Assert.Equal(state, sound.CurrentState);
			Assert.Same(sprites[(int)state], image.sprite);
			// The state is saved by its enum name, and the next start reads it back from here.
			Assert.Equal(state.ToString(), PlayerPrefs.GetString("CURRENT_SOUND_STATE_PREFS"));
			Assert.Equal(state == State.SoundAndMusic, music.isPlaying);
			// The button's own click sounds only when sound is on.
			Assert.Equal(state == State.Off ? played : played + 1, clips.PlayedOneShots.Count);
		}
		AssertNoException();

		// Quit followed by Reset acts as a restart. The last state, Off, must come back from prefs
		// and leave the music silent.
		EngineLoop.Quit();
		EngineLoop.Reset();
		StartToStudio();
		Assert.Equal(State.Off, Get<SoundService>().CurrentState);
		Assert.False(Prefab.Get<AudioSource>(Get<SoundService>(), "musicAudioSource").isPlaying);
	}

	[Fact]
	public void EffectsPlayOnlyWithSoundOnAndAPhraseIsCutByTheNextClip()
	{
		StartToStudio();
		var sound = Get<SoundService>();
		var clips = Prefab.Get<AudioSource>(sound, "clipAudioSource");
		// Sound is switched off before the clear, so only the calls made while Off are counted.
		sound.UpdateSoundState(State.Off);
		clips.PlayedOneShots.Clear();
		foreach (var play in new Action[] { sound.PlayButtonClick, sound.PlayApprove, sound.PlayCancel, sound.PlayPhotoshot, sound.PlayNotAllClothes })
			play();
		// Half a second also covers any follow-up clip that an effect schedules, such as the
		// second photoshot clip.
		EngineLoop.RunSeconds(0.5f);
		Assert.Empty(clips.PlayedOneShots);

		sound.UpdateSoundState(State.SoundOnly);
		sound.PlayPhotoshot();
		// The first photoshot clip plays at once, and the second only plays between 0.25 s and
		// 0.35 s.
		EngineLoop.RunSeconds(0.25f);
		Assert.Equal(new[] { "Photoshot" }, Names(clips));
		EngineLoop.RunSeconds(0.1f);
		Assert.Equal(new[] { "Photoshot", "Photoshot2" }, Names(clips));

		// The source is sounding; plain effects leave it on, the clip after a phrase stops it.
		clips.clip = new AudioClip();
		// The source is made to sound so that stopping it can be seen through isPlaying.
		clips.Play();
		sound.PlayApprove();
		sound.PlayCancel();
		sound.PlayNotAllClothes();
		Assert.True(clips.isPlaying);
		sound.PlayButtonClick();
		Assert.False(clips.isPlaying);
		// Every effect is still recorded as a one-shot, including the click that stopped the
		// source.
		Assert.Equal(new[] { "Photoshot", "Photoshot2", "Ok", "Cancel", "NotAllClothes", "ButtonClick" }, Names(clips));
		AssertNoException();
	}

	[Fact]
	public void MenuOpensSettingsAndTheStorePageEscapeQuitsAndALoaderLoadsItsScene()
	{
		StartToStudio();
		var popups = Get<PopupManager>();
		// A screen built under the UI root; the menu components are added to it below.
		var menu = Scene.Screen("MainMenu", Scene.UI.transform);
		var settingsButton = Scene.Button("Settings", menu.transform);
		var settings = Scene.Popup<AppLikePopup>("Settings", popups.transform);
		var like = Scene.Button("Like", settings.transform);
		Prefab.Set(settings, "likeButton", like);
		// Wires the menu button to open the settings popup.
		Prefab.Add<ShowSettingsPopupComponent>(menu.gameObject, "settingsButton", settingsButton, "settingsPopup", settings.GetComponent<Popup>());
		Prefab.Add<ApplicationExit>(menu.gameObject);
		// The menu becomes the current state, and the half second lets its components settle
		// before clicks.
		Scene.UI.GoToState(menu);
		EngineLoop.RunSeconds(0.5f);

		ExecuteEvents.Click(settingsButton.gameObject);
		// The opened popup sits on top of the popup manager's stack.
		Assert.Same(settings.GetComponent<Popup>(), popups.Popups.Peek());
		Assert.True(settings.gameObject.activeSelf);
		ExecuteEvents.Click(like.gameObject);
		// The like button opens exactly one URL, a store page.
		Assert.Equal(new[] { "market://details?id=com.example.app/" }, Application.OpenedUrls);
		// The popup closes through the first of its close buttons and leaves the stack empty.
		ExecuteEvents.Click(Prefab.Get<List<ButtonWithEvent>>(settings.GetComponent<Popup>(), "closeButtons")[0].gameObject);
		Assert.Equal(0, popups.Count);

		EngineLoop.Step();
		// The step without a key press shows that quitting needs the Escape key.
		Assert.False(Application.QuitRequested);
		Input.PressKey(KeyCode.Escape);
		EngineLoop.Step();
		Assert.True(Application.QuitRequested);

		// The loader names the scene to load. The scene is only loaded on the step after the
		// loader is created.
		Prefab.Add<ChangeSceneOnLoad>("Loader", null, "NewSceneName", "Journey");
		Assert.Null(Application.LoadedLevel);
		EngineLoop.Step();
		Assert.Equal("Journey", Application.LoadedLevel);
		AssertNoException();
	}

	[Fact]
	public void TipsShowOncePerPeriodFromARandomTipPageWithinTheListAndYesCloses()
	{
		StartToStudio();
		var popups = Get<PopupManager>();
		// The advice box is looked up among inactive children as well, since it stays hidden until
		// shown.
		var advice = popups.GetComponentInChildren<AdviceMessageBox>(true);
		var menu = Scene.Screen("MainMenu", Scene.UI.transform);
		var tips = Prefab.Add<ShowAdviceUI>(menu.gameObject);
		// Going out to the studio and back counts as a fresh entry into the menu each time.
		Action enterMenu = () =>
		{
			Scene.UI.GoToState(Scene.Studio);
			Scene.UI.GoToState(menu);
		};
		enterMenu();
		// With no time stored from a previous showing, the first entry shows the tips.
		Assert.Equal(1, popups.Count);
		Assert.Same(advice.gameObject, popups.Popups.Peek().gameObject);

		// The box opens on a random tip, so stepping back until Prev hides always reaches index 0.
		while (advice.PrevButton.gameObject.activeSelf)
			ExecuteEvents.Click(advice.PrevButton.gameObject);
		Assert.Equal(0, advice.Index);
		Assert.Equal("Tap a slot to see its clothes, then tap a garment to put it on.", advice.message.text);
		ExecuteEvents.Click(advice.NextButton.gameObject);
		ExecuteEvents.Click(advice.NextButton.gameObject);
		Assert.Equal("Approve a look to get its stars, then publish it to your album.", advice.message.text);
		// Two Next clicks reach the last tip, which hides Next; the list therefore holds three
		// tips.
		Assert.False(advice.NextButton.gameObject.activeSelf);
		Assert.True(advice.PrevButton.gameObject.activeSelf);
		// Raising Index past the last tip leaves it at 2, the last index.
		advice.Index++;
		Assert.Equal(2, advice.Index);
		ExecuteEvents.Click(advice.YesButton.gameObject);
		Assert.Equal(0, popups.Count);
		Assert.False(advice.gameObject.activeSelf);

		// Not again within the period; once it has passed, from a random tip.
		enterMenu();
		// Entering again within the period shows nothing.
		Assert.Equal(0, popups.Count);
		// A fixed seed makes the random starting tips repeatable.
		UnityEngine.Random.InitState(3);
		var starts = new HashSet<int>();
		for (var i = 0; i < 10; i++)
		{
			// Moving the last showing back by one hour more than the period makes every entry
			// count as after the period.
			tips.LastTimeShown = DateTime.Now.AddHours(-tips.FrequencyInHours - 1);
			enterMenu();
			Assert.Equal(1, popups.Count);
			starts.Add(advice.Index);
			ExecuteEvents.Click(advice.YesButton.gameObject);
		}
		// Over ten showings, more than one starting tip must occur.
		Assert.True(starts.Count > 1);
		AssertNoException();
	}

	[Fact]
	public void TutorialsShowInTurnCompleteOnTheirEventAndDoNotShowAgain()
	{
		StartToStudio();
		var screen = Scene.Screen("Wardrobe", Scene.UI.transform);
		// The menu is hidden whenever a tutorial arrow is showing, and it comes back once none is.
		var menu = Prefab.Add<ShowController>("Menu", screen.transform);
		var button = Scene.Button("Dress", null);
		var keys = new[] { "Tutorial.Dress", "Tutorial.Slot", "Tutorial.Wait" };
		var arrows = keys.Select(x => Prefab.Add<ShowController>(x, screen.transform)).ToArray();
		// Tutorial i has priority i and shows its own arrow. Only the first waits 1 s before
		// showing. Each one requires all the keys before it: none for Dress, Dress for Slot, and
		// Dress and Slot for Wait.
		for (var i = 0; i < 3; i++)
			Prefab.Set(screen.gameObject.AddComponent<TutorialArrowUIStateComponent>(), "Key", keys[i], "Priority", i, "delayShow", i == 0 ? 1f : 0f,
				"showIfTutorial", new[] { arrows[i] }, "hideIfTutorial", new[] { menu }, "actions", new TutorialAction[0],
				"TutorialToCompleteForShow", keys.Take(i).ToArray());
		// These complete the steps: a click on the button completes Dress, a change of clothes
		// completes Slot, and a 2 s wait completes Wait.
		Prefab.Add<ButtonClickedTutorialAction>(screen.gameObject, "PossibleKeys", new[] { keys[0] }, "buttons", new[] { button });
		Prefab.Add<ClothesChangedTutorialAction>(screen.gameObject, "PossibleKeys", new[] { keys[1] });
		Prefab.Add<DelayedTutorialAction>(screen.gameObject, "PossibleKeys", new[] { keys[2] }, "Delay", 2f);
		// Re-enters the screen from the studio and then lets 0.4 s pass.
		Action enter = () =>
		{
			Scene.UI.GoToState(Scene.Studio);
			Scene.UI.GoToState(screen);
			EngineLoop.RunSeconds(0.4f);
		};
		// The arrows in key order, followed by the menu.
		Func<bool[]> shown = () => arrows.Select(x => x.gameObject.activeSelf).Append(menu.gameObject.activeSelf).ToArray();
		// A completed step stores its key in prefs and logs an analytics entry. It also hides
		// every arrow and brings the menu back.
		Action<int> completed = i =>
		{
			Assert.True(PlayerPrefs.HasKey(keys[i]));
			Assert.Contains("Log: Analytics: Tutorial " + keys[i], Log);
			Assert.Equal(new[] { false, false, false, true }, shown());
		};

		// The first waits for its delay with everything hidden, then shows its arrow; its step
		// (a button outside the screen) counts only while the screen is on.
		enter();
		// At 0.4 s the first tutorial is still inside its 1 s delay, so the arrow and the menu are
		// both hidden.
		Assert.Equal(new[] { false, false, false, false }, shown());
		EngineLoop.RunSeconds(1f);
		Assert.Equal(new[] { true, false, false, false }, shown());
		Scene.UI.GoToState(Scene.Studio);
		ExecuteEvents.Click(button.gameObject);
		// The click made while the screen was left completed nothing.
		Assert.False(PlayerPrefs.HasKey(keys[0]));
		enter();
		EngineLoop.RunSeconds(1f);
		Assert.Equal(new[] { true, false, false, false }, shown());
		ExecuteEvents.Click(button.gameObject);
		completed(0);

		enter();
		// The second tutorial shows at once: its delay is 0 and its required key is set.
		Assert.Equal(new[] { false, true, false, false }, shown());
		// The first slot of the current wardrobe look becomes the current slot, and clearing its
		// item counts as a change of clothes.
		var slot = Get<CurrentLookService>().CurrentWardrobeLook.GetComponent<IEntity>().Children.First().GetComponent<SlotEntity>();
		Get<CurrentSlotService>().SlotEntity = slot;
		slot.ChangeItem(null);
		completed(1);

		enter();
		Assert.Equal(new[] { false, false, true, false }, shown());
		// After 0.4 + 1.5 = 1.9 s, the 2 s delay has not yet run out.
		EngineLoop.RunSeconds(1.5f);
		Assert.False(PlayerPrefs.HasKey(keys[2]));
		// At 2.5 s the delay has run out and the Wait step completes.
		EngineLoop.RunSeconds(0.6f);
		completed(2);

		enter();
		// With all three keys stored, no arrow shows even after every delay, and the menu stays
		// visible.
		EngineLoop.RunSeconds(2.5f);
		Assert.Equal(new[] { false, false, false, true }, shown());
		AssertNoException();
	}

	[Fact]
	public void ATutorialScreenLeftBeforeItsCheckRunsCompletesItsStepOnceWhenEnteredAgain()
	{
		StartToStudio();
		var screen = Scene.Screen("Wardrobe", Scene.UI.transform);
		var button = Scene.Button("Dress", null);
		Prefab.Set(screen.gameObject.AddComponent<TutorialArrowUIStateComponent>(), "Key", "Tutorial.Dress", "showIfTutorial", new[] { Prefab.Add<ShowController>("Arrow", screen.transform) },
			"hideIfTutorial", new ShowController[0], "actions", new TutorialAction[0], "TutorialToCompleteForShow", new string[0], "delayShow", 0.5f);
		Prefab.Add<ButtonClickedTutorialAction>(screen.gameObject, "PossibleKeys", new[] { "Tutorial.Dress" }, "buttons", new[] { button });
		Scene.UI.GoToState(screen);
		// The screen is left after 0.1 s, before the 0.5 s delay has run out.
		EngineLoop.RunSeconds(0.1f);
		Scene.UI.GoToState(Scene.Studio);
		EngineLoop.RunSeconds(0.5f);
		Scene.UI.GoToState(screen);
		// After re-entering, 1 s is enough for the delay to pass.
		EngineLoop.RunSeconds(1f);
		ExecuteEvents.Click(button.gameObject);
		// Exactly one analytics entry is expected, so leaving and re-entering must not register
		// the step twice.
		Assert.Single(Log, x => x == "Log: Analytics: Tutorial Tutorial.Dress");
		AssertNoException();
	}

	[Fact]
	public void JourneyPanelShowsTheMatchingSlotsIconsOneByOne()
	{
		// Starts only the model services; the panel is built by hand below.
		Scene.Model();
		EngineLoop.Step();
		var data = Get<IDataService>();
		var assembly = typeof(JourneyWinPopupClothesPanel).Assembly;
		var shoesIcon = Sprite("ShoesIcon");
		// The pair type is created by name through reflection, and its constructor may be
		// non-public.
		var pair = Activator.CreateInstance(assembly.GetType("UI.Tournament.SlotSpritePair"), true);
		Prefab.Set(pair, "Tag", "Shoes", "Sprite", shoesIcon);
		// An array of the pair's own type, to fill the slotSpritePair field.
		var pairs = Array.CreateInstance(pair.GetType(), 1);
		pairs.SetValue(pair, 0);
		// Created inactive so that every field is set before the components become active.
		var go = Prefab.Object("ClothesPanel", null, false);
		var root = Prefab.Object("Icons", go.transform).transform;
		var icons = go.AddComponent(assembly.GetType("UI.Tournament.MatchesIcons"));
		Prefab.Set(icons, "MatchPrefab", Prefab.Add<Image>("Match", null), "root", root, "slotSpritePair", pairs);
		var panel = Prefab.Add<JourneyWinPopupClothesPanel>(go, "matchesIcons", icons);
		go.SetActive(true);

		var ticks = new List<long>();
		var done = false;
		// Passes Upper, null and Shoes. The null is skipped, which leaves two icons.
		panel.Show(new[] { data.GetData<SlotData>("Slots/Upper"), null, data.GetData<SlotData>("Slots/Shoes") }).Subscribe(ticks.Add, () => done = true);
		Func<bool[]> shown = () => Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i).gameObject.activeSelf).ToArray();
		Assert.Equal(new[] { false, false }, shown());
		// Upper has no pair, so its icon comes from the slot data's atlas sprite, while Shoes
		// takes the sprite from its pair.
		Assert.Equal("Atlas", root.GetChild(0).GetComponent<Image>().sprite.texture.name);
		Assert.Same(shoesIcon, root.GetChild(1).GetComponent<Image>().sprite);
		// The icons turn on one at a time: the first by 0.15 s and the second by 0.25 s.
		EngineLoop.RunSeconds(0.15f);
		Assert.Equal(new[] { true, false }, shown());
		EngineLoop.RunSeconds(0.1f);
		Assert.Equal(new[] { true, true }, shown());
		EngineLoop.RunSeconds(0.3f);
		// Within 0.55 s the sequence emits five ticks, 0 to 4, and then completes.
		Assert.Equal(new long[] { 0, 1, 2, 3, 4 }, ticks);
		Assert.True(done);
		AssertNoException();
	}

	[Fact]
	public void TagsExportFindsTagsByNameTextureAndPathAndMergesThem()
	{
		var export = ScriptableObject.CreateInstance<ClothesTagsExport>();
		var texture = new Texture2D(4, 4) { name = "Dress01" };
		export.Add(new ClothesTagsExport.Tag { ClothesTextureName = "Dress01", Texture = texture, Tags = new[] { "b", "c" } });
		// Both entries share a texture name and are merged into one. Their tags are joined as a,
		// b, c, while Crystal stays at the first entry's 0 and the 5 is not taken.
		export.Add(new ClothesTagsExport.Tag { ClothesTextureName = "Dress01", Crystal = 5, Tags = new[] { "a", "b" } });
		var tag = export.GetByName("Dress01");
		Assert.Single(export.Tags);
		Assert.Equal(new[] { "a", "b", "c" }, tag.Tags);
		Assert.Equal(0, tag.Crystal);
		Assert.Same(tag, export.GetByTexture(texture));
		// A file name that holds Dress01 inside a longer name still finds the entry.
		Assert.Same(tag, export.GetByPath("Assets/ArtSource/Collections/MyDress01.asset"));
		Assert.Empty(export.GetByPath("Assets/ArtSource/Collections/Dress02.asset").Tags);
		// A path that is not found returns an entry with no tags and logs nothing.
		Assert.Empty(Log);
		// A name that is not found returns an entry with a null name and logs a warning.
		Assert.Null(export.GetByName("Dress02").ClothesTextureName);
		Assert.Equal(new[] { "Warning: Can't find tags for Dress02" }, Log);
	}

	[Fact]
	public void DownloadSheetReturnsTheBodyAsUtf8Text()
	{
		// Binding to port 0 gets a free port from the system, which is released again for the HTTP
		// listener to use.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		var port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using var server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		// The text is non-ASCII, so any wrong decoding would change it.
		const string sheet = "Name,Tags\r\nПлатье,лето;вечер\r\n";
		var request = server.GetContextAsync().ContinueWith(x =>
		{
			var response = x.Result.Response;
			// The header declares Latin-1 while the body is UTF-8, so a correct result shows that
			// the body is decoded as UTF-8 whatever the header says.
			response.ContentType = "text/csv; charset=iso-8859-1";
			var body = Encoding.UTF8.GetBytes(sheet);
			// The server honours the requested deflate encoding.
			var deflate = x.Result.Request.Headers["Accept-Encoding"].Contains("deflate");
			if (deflate)
				response.AddHeader("Content-Encoding", "deflate");
			using (var stream = deflate ? new DeflateStream(response.OutputStream, CompressionMode.Compress) : response.OutputStream)
				stream.Write(body, 0, body.Length);
			response.Close();
			// Returns the requested path and query, to check that the URL arrives unchanged.
			return x.Result.Request.Url.PathAndQuery;
		});
		string text = null;
		// The result comes through a callback. The assertion right after the call expects the
		// callback to have run before DownloadSheet returns.
		DownloadSheetUtility.DownloadSheet("http://127.0.0.1:" + port + "/sheet?output=csv", x => text = x);
		Assert.Equal(sheet, text);
		Assert.Equal("/sheet?output=csv", request.Result);
	}

	[Fact]
	public void DrawUtilityDrawsTheLinesWithAnArrowheadAtTheEnd()
	{
		var red = new Color(1, 0, 0, 1);
		var green = new Color(0, 1, 0, 1);
		var end = new Vector3(0, 0, 1);
		DrawUtility.DrawLine(Vector3.zero, end, red);
		DrawUtility.DrawLine(new[] { new Vector3(5, 0, 0), new Vector3(5, 0, 1), new Vector3(6, 0, 1) }, green);
		// Gizmos records every line drawn, in drawing order.
		var lines = Gizmos.DrawnLines;
		// The arrowhead legs are 0.1 long and sit 25° to each side of the reversed direction. Each
		// leg therefore lies 0.1·cos 25° back from the tip and 0.1·sin 25° to the side.
		var back = (float)(0.1 * Math.Cos(25 * Math.PI / 180));
		var side = (float)(0.1 * Math.Sin(25 * Math.PI / 180));
		// The single line gives four entries: the shaft, two legs and the bar joining them. The
		// three-point polyline gives five: two segments and three arrowhead lines.
		Assert.Equal(Enumerable.Repeat(red, 4).Concat(Enumerable.Repeat(green, 5)), lines.Select(x => x.color));
		// The line, two points 0.1 back from its end turned 25 degrees to each side, and the line joining them.
		var one = lines[1].to;
		var two = lines[2].to;
		Assert.Equal(new[] { (Vector3.zero, end), (end, one), (end, two), (one, two) }, lines.Take(4).Select(x => (x.from, x.to)));
		// The direction is +z, so the leg points are (±0.0423, 0, 1 − 0.0906).
		Assert.Equal(Round(side, 0, 1 - back, -side, 0, 1 - back), Round(one.x, one.y, one.z, two.x, two.y, two.z));
		// The polyline: its two segments, then the arrowhead at the last point, pointing along +x.
		Assert.Equal((new Vector3(5, 0, 1), new Vector3(6, 0, 1)), (lines[5].from, lines[5].to));
		Assert.Equal((new Vector3(6, 0, 1), new Vector3(6, 0, 1)), (lines[6].from, lines[7].from));
		// The direction is +x, so the legs end at x = 6 − back and z = 1 ∓ side.
		Assert.Equal(Round(6 - back, 1 - side, 6 - back, 1 + side), Round(lines[6].to.x, lines[6].to.z, lines[7].to.x, lines[7].to.z));
	}

	class Inspector : IInspectedPropertyProvider, IExecuteMethodProvider
	{
		public readonly List<string> Calls = new List<string>();
		public object Value;
		public string Execute;

		public void SetName(string name) => Calls.Add("Name " + name);

		public void Has() => Calls.Add("Has");

		/// <summary>
		/// It records the mutable flag and returns the value unchanged, so nothing is written back.
		/// </summary>
		public object DrawProperty(string name, Type type, object value, ref bool changed, bool mutable)
		{
			Calls.Add("Draw " + name + " " + mutable);
			Value = value;
			return value;
		}

		public bool IsNeedExecute(string methodName) => methodName == Execute;
	}

	[Fact]
	public void InspectorGetsTheMarkedMembersAndRunsTheMarkedMethod()
	{
		StartToStudio();
		var inspector = new Inspector();
		var viewer = Prefab.Add<RegistryViewer>("RegistryViewer", null);
		// Gets the meta container for the type; its handlers are looked up by attribute id.
		var container = MetaService.GetContainer(typeof(RegistryViewer));
		container.GetHandler(InspectedPropertyAttribute.HasPropertyId).Compute(viewer, inspector);
		container.GetHandler(InspectedPropertyAttribute.DrawPropertyId).Compute(viewer, inspector);
		// Only one member, Services, is reported, and it is read-only.
		Assert.Equal(new[] { "Has", "Draw Services False" }, inspector.Calls);
		// The drawn value is a sequence that holds the registered services.
		Assert.Contains(Get<SoundService>(), (IEnumerable<object>)inspector.Value);

		// The name handler on slot data reports its data id.
		MetaService.GetContainer(typeof(SlotData)).GetHandler(InspectedPropertyAttribute.NamePropertyId)
			.Compute(Get<IDataService>().GetData<SlotData>("Slots/Shoes"), inspector);
		Assert.Equal("Name Slots/Shoes", inspector.Calls.Last());

		// An interface, whose chain of base types ends at null.
		MetaService.GetContainer(typeof(IInspectedPropertyProvider)).GetHandler(InspectedPropertyAttribute.DrawPropertyId).Compute(inspector, inspector);

		var menu = Scene.Screen("Menu", Scene.UI.transform);
		var states = MetaService.GetContainer(typeof(UIState));
		states.GetHandler(ExecuteMethodAttribute.HasId).Compute(menu, inspector);
		Assert.Equal("Has", inspector.Calls.Last());
		// Execute is still null, so no method runs and the studio remains the current state.
		states.GetHandler(ExecuteMethodAttribute.Id).Compute(menu, inspector);
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		inspector.Execute = "GoToState";
		// With GoToState named, the handler calls that method on the menu state, which makes the
		// menu current.
		states.GetHandler(ExecuteMethodAttribute.Id).Compute(menu, inspector);
		Assert.Same(menu, Scene.UI.CurrentState);
	}

	[Fact]
	public void ColourTextRoundTripsOnACommaCultureAndArrayHelpersGiveNewArrays()
	{
		var culture = CultureInfo.CurrentCulture;
		// A culture with a comma decimal separator, to show that the text form does not depend on
		// the current culture.
		var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		CultureInfo.CurrentCulture = comma;
		try
		{
			var color = new Color(1, 0.5f, 0.25f, 0.75f);
			// The channels r-g-b-a are joined with '-' and written with dot decimals.
			Assert.Equal("1-0.5-0.25-0.75", Util.SerializeColor(color));
			Assert.Equal(color, Util.DeserializeColor("1-0.5-0.25-0.75"));
			// Three parts instead of four give null.
			Assert.Null(Util.DeserializeColor("1-0.5-0.25"));
			Assert.Null(Util.SerializeColor(null));
		}
		finally
		{
			// The original culture is restored, so later cases are not affected.
			CultureInfo.CurrentCulture = culture;
		}

		int[] none = null;
		// Add on a null array starts a new one.
		var items = none.Add(1).AddRange(new[] { 2, 3, 2 });
		Assert.Equal(new[] { 1, 2, 3, 2 }, items);
		// Remove takes out only the first 2.
		Assert.Equal(new[] { 1, 3, 2 }, items.Remove(2));
		Assert.Equal(new[] { 1, 3 }, items.RemoveAll(x => x == 2));
		// RemoveAt removes the item at index 2, here the 3.
		Assert.Equal(new[] { 1, 2, 2 }, items.RemoveAt(2));
		// The source array is unchanged, so each helper returned a new array.
		Assert.Equal(new[] { 1, 2, 3, 2 }, items);
		Assert.Equal(3, items.FindMax(x => x));
		// FindMax on an empty array throws instead of returning a default.
		Assert.Throws<InvalidOperationException>(() => new int[0].FindMax(x => x));
	}

	[Fact]
	public void ShuffleGivesEveryOrderAboutEquallyOften()
	{
		UnityEngine.Random.InitState(7);
		var counts = new Dictionary<string, int>();
		// 60000 shuffles of three items give 10000 per order on average. The standard deviation is
		// about 91, so ±500 is roughly 5.5 of them.
		for (var i = 0; i < 60000; i++)
		{
			var order = string.Concat(new[] { 1, 2, 3 }.Shuffle());
			counts[order] = counts.GetValueOrDefault(order) + 1;
		}
		Assert.Equal(6, counts.Count);
		Assert.All(counts.Values, x => Assert.InRange(x, 9500, 10500));
	}
}
