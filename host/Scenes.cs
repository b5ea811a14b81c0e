using System;
using LorriFen.Galdano;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// What the first scenes hold, built from the game's own classes as the scene files would place
/// them (Unity's part: scene content is not in the scripts). PreIntro, Intro and Start are set up;
/// every other scene loads empty.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		if (!AnimatorStates.Behaviours.Contains(typeof(AnimationController)))
		{
			AnimatorStates.Behaviours.Add(typeof(AnimationController));
		}
		// The pause menu's settings clip, played to open and to close the window, ends in this event.
		AnimatorStates.Events["Open_Settings"] = new[] { (0.5f, "hideCanvasMenu", (object)null) };
		Engine.RegisterScene("PreIntro", preIntro);
		Engine.RegisterScene("Intro", intro);
		Engine.RegisterScene("Start", start);
	}

	public static GameObject make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		return go;
	}

	/// <summary>
	/// Each scene's main camera, with its music source and the black fade in front of it.
	/// </summary>
	static Camera camera()
	{
		GameObject go = make("Main Camera", null, typeof(Camera), typeof(AudioSource));
		go.tag = "MainCamera";
		GameObject black = make("BlackFade", go.transform, typeof(MeshRenderer));
		go.AddComponent<Fade>().blackFade = black.GetComponent<MeshRenderer>();
		return go.GetComponent<Camera>();
	}

	/// <summary>
	/// The GameController and DataController each scene holds; the first ones persist and later
	/// ones hand them their scene settings.
	/// </summary>
	static GameController gameController(GameController.Presences presence)
	{
		GameController controller = make("GameController", null, typeof(DataController)).AddComponent<GameController>();
		controller.presence = presence;
		return controller;
	}

	static void preIntro()
	{
		camera();
		gameController(GameController.Presences.none);
		make("Rewired Input Manager", null, typeof(InputManager));
		PreIntro pre = make("PreIntro", null).AddComponent<PreIntro>();
		pre._text0 = textMesh("Text0", pre.transform);
		pre._text = textMesh("Text", pre.transform);
		pre._text2 = textMesh("Text2", pre.transform);
		pre._text3 = textMesh("Text3", pre.transform);
		globalEvents();
	}

	static void intro()
	{
		Camera cam = camera();
		gameController(GameController.Presences.none);
		Intro intro = make("Intro", null).AddComponent<Intro>();
		intro.cam = cam;
		LanguageIntro language = make("LanguageIntro", null).AddComponent<LanguageIntro>();
		intro.stories = new Story[5];
		TextMesh[] texts = new TextMesh[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject story = make("Story" + (i + 1), intro.transform);
			make("Picture", story.transform, typeof(SpriteRenderer), typeof(Animator)).GetComponent<Animator>().enabled = false;
			texts[i] = textMesh("Text", story.transform);
			intro.stories[i] = new Story { obj = story, delay = 1f };
		}
		language.text1 = texts[0];
		language.text2 = texts[1];
		language.text3 = texts[2];
		language.text4 = texts[3];
		language.text5 = texts[4];
		intro.blackWin = make("BlackWin", null);
	}

	static void start()
	{
		camera();
		gameController(GameController.Presences.start);
		make("EventSystem", null, typeof(EventSystem), typeof(RewiredStandaloneInputModule));

		StartGame game = make("StartGame", null).AddComponent<StartGame>();
		game.initScene = "WordStage_1_Dream";
		game._spriteLogo = make("Logo", game.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		game._spriteLoad = make("Loading", game.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		game._spriteLoad.gameObject.SetActive(false);
		game.canvasInit = make("CanvasInit", null, typeof(Canvas));
		game.buttonStart = make("ButtonStart", null);
		game.textButtonstart = textMesh("TextPressStart", game.buttonStart.transform);
		game.textButtonstart.gameObject.SetActive(false);
		game.waitImage = make("WaitImage", null);
		game.waitImage.SetActive(false);

		GameObject canvas = make("CanvasMenu", null, typeof(Canvas), typeof(WordEntitySounds));
		game.canvasMenu = canvas;
		EventStartMenu menu = canvas.AddComponent<EventStartMenu>();
		menu._normalColor = Color.white;
		menu._selectColor = Color.yellow;
		menu.textLoading = textMesh("TextLoading", game._spriteLoad.transform);
		UnityAction press = () => menu.selectButtonMenu(string.Empty);

		menu.panelMenu = make("PanelMenu", canvas.transform);
		menu._newButton = button("ButtonNewGame", menu.panelMenu.transform, press, out menu.textNew);
		menu._buttonContinue = button("ButtonContinue", menu.panelMenu.transform, press, out menu.textContinue);
		menu._quitButton = button("ButtonQuit", menu.panelMenu.transform, press, out menu.textQuit);
		game.firstMenu = selectOnInput(menu.panelMenu, menu._newButton);

		menu.panelNewGame = make("PanelNewGame", canvas.transform);
		GameObject newGameBox = make("Box", menu.panelNewGame.transform);
		menu.textWantNew = text("TextWantNew", newGameBox.transform);
		GameObject yes = button("ButtonYes", newGameBox.transform, press, out menu.textYesWantNew);
		button("ButtonNo", newGameBox.transform, press, out menu.textNoWantNew);
		selectOnInput(menu.panelNewGame, yes);
		menu.panelNewGame.SetActive(false);

		menu.panelExit = make("PanelExit", canvas.transform);
		menu.textWantQuit = text("TextWantQuit", menu.panelExit.transform);
		GameObject quitYes = button("ButtonQuitYes", menu.panelExit.transform, press, out menu.textYesWantQuit);
		button("ButtonQuitNo", menu.panelExit.transform, press, out menu.textNoWantQuit);
		selectOnInput(menu.panelExit, quitYes);
		menu.panelExit.SetActive(false);

		menu.panelSceneSelection = make("PanelSceneSelection", canvas.transform);
		menu.panelSceneSelection.SetActive(false);
		menu.activeUserXbox = make("ActiveUserXbox", canvas.transform);
		text("TextUser", menu.activeUserXbox.transform);
	}

	/// <summary>
	/// The pause HUD that GlobalEvents holds: MenuActions with its Menu of elements under the pause
	/// canvas, whose menu sounds sit three parents up. It is kept across scenes, as every scene
	/// needs it for GameController's start-up. The elements' events are wired to MenuActions as in
	/// the scene.
	/// </summary>
	public static void globalEvents()
	{
		GlobalEvents events = make("GlobalEvents", null).AddComponent<GlobalEvents>();
		UnityEngine.Object.DontDestroyOnLoad(events.gameObject);
		events.hudPause = make("HUDPause", events.transform, typeof(WordEntitySounds));
		GameObject canvas = make("CanvasPause", events.hudPause.transform, typeof(Canvas));
		GameObject panel = make("Panel", canvas.transform);
		GameObject main = make("Menu", panel.transform, typeof(Animator));
		MenuActions actions = main.AddComponent<MenuActions>();
		actions.animPause = main.GetComponent<Animator>();
		actions.animPause.updateMode = AnimatorUpdateMode.UnscaledTime; // it plays while the game is paused
		// The menu's list sits in a child canvas that the submenus hide; Menu keeps it from MenuActions' object.
		actions._canvasMenu = make("CanvasMenu", main.transform);
		Transform list = actions._canvasMenu.transform;
		actions._canvasExit = make("CanvasExit", panel.transform);
		actions._canvasExit.SetActive(false);
		actions.settingsWindow = make("Settings", panel.transform);
		actions.settingsWindow.SetActive(false);
		actions.sliderMusic = make("SliderMusic", actions.settingsWindow.transform).AddComponent<Slider>();
		actions.sliderEffect = make("SliderEffect", actions.settingsWindow.transform).AddComponent<Slider>();
		actions.toggle = make("ToggleAxis", actions.settingsWindow.transform).AddComponent<Toggle>();
		actions.toggle.onValueChanged.AddListener(actions.selectToggle);
		element<ElSelectable>("Continue", list, actions.closeMainPause);
		element<ElSlider>("Music", list, actions.modSoundMusicAdd, actions.modSoundMusicRemove);
		element<ElSlider>("Effect", list, actions.modSoundEffectAdd, actions.modSoundEffectRemove);
		// Mute steps between 0, sound on (muteOn: both levels 7, mute "OFF"), and 1, muted (muteOff).
		ElSlider mute = element<ElSlider>("Mute", list);
		mute.max = 1;
		mute.addEvent.AddListener(() => actions.muteOff(mute));
		mute.removeEvent.AddListener(() => actions.muteOn(mute));
		element<ElSelectable>("Settings", list, actions.openSettingsWindow);
		element<ElSelectable>("Restart", list, actions.restartLevel);
		element<ElSelectable>("Exit", list, actions.openExitOption);
		main.AddComponent<Menu>();
		// The submenus are plain UI: the settings window's level buttons and back, the exit question.
		Text label;
		button("MusicUp", actions.settingsWindow.transform, actions.modSoundMusicAdd, out label);
		button("MusicDown", actions.settingsWindow.transform, actions.modSoundMusicRemove, out label);
		button("EffectUp", actions.settingsWindow.transform, actions.modSoundEffectAdd, out label);
		button("EffectDown", actions.settingsWindow.transform, actions.modSoundEffectRemove, out label);
		button("Back", actions.settingsWindow.transform, actions.closeSettingsWindow, out label);
		button("ExitYes", actions._canvasExit.transform, actions.closeApp, out label);
		button("ExitNo", actions._canvasExit.transform, actions.closeExitOption, out label);
	}

	static T element<T>(string name, Transform parent, UnityAction first = null, UnityAction second = null) where T : Element
	{
		Text label;
		GameObject go = button(name, parent, null, out label);
		T el = go.AddComponent<T>();
		el.OnInit = new UnityEvent();
		el.textVal = label;
		ElSelectable selectable = el as ElSelectable;
		if (selectable != null)
		{
			selectable._event = new UnityEvent();
			if (first != null) selectable._event.AddListener(first);
		}
		ElSlider slider = el as ElSlider;
		if (slider != null)
		{
			slider.max = 7;
			slider.addEvent = new UnityEvent();
			slider.removeEvent = new UnityEvent();
			if (first != null) slider.addEvent.AddListener(first);
			if (second != null) slider.removeEvent.AddListener(second);
			slider.feather = go.transform;
		}
		return el;
	}

	static GameObject button(string name, Transform parent, UnityAction onClick, out Text label)
	{
		GameObject go = make(name, parent);
		Button b = go.AddComponent<Button>();
		if (onClick != null)
		{
			b.onClick.AddListener(onClick);
		}
		label = text("Text", go.transform);
		return go;
	}

	static SelectOnInput selectOnInput(GameObject panel, GameObject selected)
	{
		SelectOnInput select = panel.AddComponent<SelectOnInput>();
		select.selectedObject = selected;
		return select;
	}

	static Text text(string name, Transform parent)
	{
		return make(name, parent).AddComponent<Text>();
	}

	static TextMesh textMesh(string name, Transform parent)
	{
		return make(name, parent, typeof(MeshRenderer)).AddComponent<TextMesh>();
	}
}
