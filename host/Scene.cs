using System.Collections.Generic;
using System.Linq;
using Impls;
using Services;
using UI;
using UI.ConfirmBuyPopup;
using UI.General.Buttons;
using UI.Login;
using UI.Messages;
using UI.Room;
using UI.Tournament;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects the game's scene holds, with the serialized references the scene would set. Each
/// part is built by the start (Program) and by the tests that need it.
/// </summary>
public static partial class Scene
{
	public static T Service<T>(params object[] fields) where T : Service
	{
		return Prefab.Add<T>(typeof(T).Name, null, fields);
	}

	/// <summary>
	/// The game data, loaded by DataService on its Start.
	/// </summary>
	public static DataService Data()
	{
		return Service<DataService>("DataXml", Resources.Load<TextAsset>("data"));
	}

	/// <summary>
	/// The model, the player's saved data and the wardrobe.
	/// </summary>
	public static void Model()
	{
		Data();
		Service<ModelService>();
		Service<LocalStoreService>();
		Service<AssetService>();
		Service<WardrobeObserver>();
		Service<CurrentClothesInventoryService>();
	}

	public static Text Text(string name, Transform parent)
	{
		return Prefab.Add<Text>(name, parent);
	}

	public static ButtonWithEvent Button(string name, Transform parent)
	{
		var go = Prefab.Object(name, parent);
		go.AddComponent<Button>();
		return Prefab.Add<ButtonWithEvent>(go);
	}

	/// <summary>
	/// A screen: a UIState with its CanvasGroup and the given components, under the UI.
	/// </summary>
	public static UIState Screen(string name, Transform parent)
	{
		return Prefab.Add<UIState>(Prefab.Object(name, parent, false));
	}

	/// <summary>
	/// A popup under the popup manager, with a close button, and its own component T.
	/// </summary>
	public static T Popup<T>(string name, Transform popups) where T : UIStateComponent
	{
		var go = Screen(name, popups).gameObject;
		Prefab.Add<Popup>(go, "closeButtons", new List<ButtonWithEvent> { Button("Close", go.transform) });
		return Prefab.Add<T>(go);
	}

	public static UIService UI { get; private set; }

	public static UIState Login { get; private set; }

	public static UIState Studio { get; private set; }

	/// <summary>
	/// The whole scene of the start: every service, the popups they show, the upper panel, the
	/// loading screen (first) and the studio screen it goes to.
	/// </summary>
	public static void Start()
	{
		Model();
		foreach (var type in new[] { typeof(AnalyticsService), typeof(AppodealService), typeof(InAppService), typeof(BackButtonService),
			typeof(CurrentLookService), typeof(CurrentClothesService), typeof(CurrentSlotService), typeof(LocalizationService), typeof(LookEvaluationService) })
			new GameObject(type.Name).AddComponent(type);

		var popups = Prefab.Object("PopupManager", null, false);
		var messageBox = Popup<MessageBox>("MessageBox", popups.transform);
		var ok = Button("Ok", messageBox.transform);
		Prefab.Get<List<ButtonWithEvent>>(messageBox.GetComponent<Popup>(), "closeButtons").Add(ok);
		Prefab.Set(messageBox, "AcceptButtons", new List<ButtonWithEvent> { ok },
			"Title", Text("Title", messageBox.transform), "Description", Text("Description", messageBox.transform));
		var award = Popup<AwardMessageBox>("AwardMessageBox", popups.transform);
		Prefab.Set(award, "scoreLayout", Prefab.Object("Score", award.transform), "crystalLayout", Prefab.Object("Crystals", award.transform),
			"scoreAwardText", Text("ScoreText", award.transform), "crystalAwardText", Text("CrystalText", award.transform),
			"title", Text("Title", award.transform), "messageText", Text("Message", award.transform));
		var advice = Popup<AdviceMessageBox>("AdviceMessageBox", popups.transform);
		Prefab.Set(advice, "NextButton", Prefab.Add<Button>("Next", advice.transform), "PrevButton", Prefab.Add<Button>("Prev", advice.transform),
			"YesButton", Prefab.Add<Button>("Yes", advice.transform), "icon", Prefab.Add<Image>("Icon", advice.transform), "message", Text("Message", advice.transform));
		advice.AdviceInfos.AddRange(new[] { "#Advice.Slots", "#Advice.Atelier", "#Advice.Album" }.Select(key => new AdviceMessageBox.AdviceInfo { LocalizationKey = key, Icon = Resources.Load<Sprite>("Atlas") }));
		var confirm = Popup<ConfirmBuyPopup>("ConfirmBuyPopup", popups.transform);
		Prefab.Set(confirm, "AcceptButtons", new List<ButtonWithEvent> { Button("Yes", confirm.transform) },
			"DeclineButtons", new List<ButtonWithEvent> { Button("No", confirm.transform) }, "Title", Text("Title", confirm.transform),
			"Description", Text("Description", confirm.transform), "IconParent", Prefab.Object("Icon", confirm.transform).transform,
			"counterText", Prefab.Add<CounterText>("Price", confirm.transform, "text", Text("Amount", confirm.transform),
				"crystalIcon", Prefab.Object("Crystal", confirm.transform), "notCrystalIcon", Prefab.Object("Score", confirm.transform)));
		var unblock = Popup<UnblockPopup>("UnblockPopup", popups.transform);
		Prefab.Set(unblock, "adButton", Prefab.Add<Button>("Video", unblock.transform), "buyButton", Prefab.Add<Button>("Buy", unblock.transform));
		Prefab.Add<PopupManager>(popups);

		var panel = Prefab.Object("UpperPanel", null);
		Prefab.Add<ShowController>(panel);
		var upperPanel = Prefab.Add<UpperPanel>(panel, "titleGameObject", Prefab.Object("Title", panel.transform),
			"IconImage", Prefab.Add<Image>("Icon", panel.transform), "TitleText", Text("TitleText", panel.transform),
			"SubTitleText", Text("SubTitleText", panel.transform));

		var ui = Prefab.Object("UI", null, false);
		Login = Screen("Login", ui.transform);
		Studio = Screen("Studio", ui.transform);
		Prefab.Add<InitializationUI>(Login.gameObject, "nextState", Studio);
		StudioScreen(Studio, popups.transform);

		Service<ErrorMessageBoxService>("messageBox", messageBox, "awardMessageBox", award, "adviceMessageBox", advice, "loginState", Login);
		Service<UpperPanelService>("_upperPanel", upperPanel);
		Service<ConfirmationPopupService>("confirmBuyPopup", confirm);
		Service<UnblockCheckService>("unblockPopup", unblock);
		Service<EnableInputService>("enableInputObject", Prefab.Object("InputBlocker", null, false));
		Service<SoundService>("musicAudioSource", new GameObject("Music").AddComponent<AudioSource>(),
			"clipAudioSource", new GameObject("Clips").AddComponent<AudioSource>(), "buttonClick", Sound("ButtonClick"),
			"okSound", Sound("Ok"), "cancelSound", Sound("Cancel"), "photoshotClip", Sound("Photoshot"), "photoshotClip2", Sound("Photoshot2"),
			"notAllClothes", Sound("NotAllClothes", true), "flightIsOver", Sound("FlightIsOver"), "MainMenuBack", Sound("MainMenuBack", true),
			"studioMusic", new AudioClip { name = "StudioMusic" }, "backgroundMusic", new AudioClip { name = "BackgroundMusic" });
		UnlockServices();
		Service<LookCreationService>("lookRoot", Prefab.Object("LookRoot", null).transform, "ItemManager", Faces(), "FacePrefab", Eyes());
		UI = Prefab.Add<UIService>(ui, "firstState", Login);
		popups.SetActive(true);
		ui.SetActive(true);
	}

	/// <summary>
	/// Runs the player loop until the studio screen is entered, or a minute of game time has passed.
	/// </summary>
	public static bool RunToStudio()
	{
		for (var frame = 0; frame < 3000 && UI.CurrentState != Studio; frame++)
			EngineLoop.Step();
		return UI.CurrentState == Studio;
	}

	static GameSound Sound(string name, bool phrase = false)
	{
		return new GameSound { Clip = new AudioClip { name = name }, IsPhrase = phrase };
	}
}
