/*
 * Builds small scenes for the developer console, fades, the frame counter and play-time overlay,
 * the stats log, level select, the credits and a set of developer test scripts. It drives them
 * with simulated keys and input actions, one frame at a time. Camera and Panel build the shared
 * pieces. Key and Command turn a string into key presses spread over frames. ConsoleScene wires a
 * camera, game controller, player and console together and returns the Text that shows frames.
 * Each test checks what a tool shows or which scene ends up active, and then that
 * Engine.Exceptions is empty.
 */
using System.IO;
using LorriFen.Galdano;
using InputManager = Rewired.InputManager;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class DevToolsTests
{
	// The main camera with its Fade over a black sprite, as the game's scenes hold it.
	static Fade Camera()
	{
		GameObject cam = new GameObject("Main Camera");
		// The MainCamera tag lets code that looks the camera up by tag find this one.
		cam.tag = "MainCamera";
		cam.AddComponent<UnityEngine.Camera>();
		GameObject black = new GameObject("Black");
		black.transform.SetParent(cam.transform, false);
		Fade fade = cam.AddComponent<Fade>();
		fade.blackFade = black.AddComponent<SpriteRenderer>();
		return fade;
	}

	/// <summary>
	/// A bare object with a Text child. The console and the level buttons read their labels through
	/// that first child.
	/// </summary>
	static GameObject Panel(Transform parent, string name)
	{
		GameObject panel = new GameObject(name);
		panel.transform.SetParent(parent, false);
		GameObject text = new GameObject("Text");
		text.transform.SetParent(panel.transform, false);
		text.AddComponent<Text>();
		return panel;
	}

	/// <summary>
	/// The key is held for exactly one frame. The release takes effect in whatever frame runs next.
	/// </summary>
	static void Key(KeyCode key)
	{
		InputState.PressKey(key);
		Engine.RunFrames(1);
		InputState.ReleaseKey(key);
	}

	// Return opens the command line, each character is typed in its own frame ('\b' is Backspace), Return submits.
	static void Command(string command)
	{
		Key(KeyCode.Return);
		foreach (char c in command)
		{
			if (c == '\b')
			{
				Key(KeyCode.Backspace);
				continue;
			}
			InputState.Type(c.ToString());
			Engine.RunFrames(1);
		}
		Key(KeyCode.Return);
	}

	static Text ConsoleScene()
	{
		// Both static flags are cleared first, so a console or FPS display left on by an earlier
		// test does not carry over.
		GameController.canUseConsole = false;
		GameController.CanShowFPS = false;
		Engine.Setup(() => {
			Camera();
			new GameObject("Rewired Input Manager").AddComponent<InputManager>();
			new GameObject("GameController").AddComponent<GameController>();
			new GameObject("Player").AddComponent<Player>();
			ConsoleDev console = new GameObject("ConsoleDev").AddComponent<ConsoleDev>();
			console.eventToSet = Engine.Asset(() => new GameObject("EventSystem")).AddComponent<EventSystem>();
			console.canvasToSet = Engine.Asset(() => {
				GameObject canvas = new GameObject("ConsoleCanvas");
				canvas.AddComponent<Canvas>();
				Panel(canvas.transform, "Frames");
				Panel(canvas.transform, "Command");
				return canvas;
			}).GetComponent<Canvas>();
		});
		Engine.RunFrames(1);
		// The (Clone) suffix shows the canvas asset was instantiated at run time. Child 0 is the
		// Frames panel, and its Text child 0 is the figure returned.
		return GameObject.Find("ConsoleCanvas(Clone)").transform.GetChild(0).GetChild(0).GetComponent<Text>();
	}

	[Fact]
	public void ConsoleCommandsWorkOnlyAfterTheUnlockCode()
	{
		World.Fresh();
		Text frames = ConsoleScene();
		// Before the unlock code is entered, this command must leave the frame display hidden.
		Command("enable fps");
		Assert.False(frames.gameObject.activeInHierarchy);

		Command("CONSOLE_UNLOCK_CODE");
		Command("enable fps");
		Engine.RunFrames(40);
		Assert.True(frames.gameObject.activeInHierarchy);
		// After 40 frames the display must read about 60 frames a second.
		Assert.InRange(float.Parse(frames.text), 59f, 61f);

		Assert.True(GameController.CanUseB);
		// The command is spelled desable here, and it must turn CanUseB off.
		Command("desable B");
		Assert.False(GameController.CanUseB);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ConsoleSceneCommandFadesAndLoadsTheStage()
	{
		World.Fresh();
		ConsoleScene();
		Command("CONSOLE_UNLOCK_CODE");
		string first = SceneManager.GetActiveScene().name;
		// An unknown stage name must leave the active scene unchanged after 100 frames.
		Command("scene stage_golemx");
		Engine.RunFrames(100);
		Assert.Equal(first, SceneManager.GetActiveScene().name);

		// The three leading backspaces act on an empty line, and the trailing one removes the x.
		// The submitted text is therefore scene stage_golem, which must load WordStage_Golem.
		Command("\b\b\bscene stage_golemx\b");
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "WordStage_Golem", 300));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFadeStartedWhileAnotherRunsStillEndsAndRunsItsHandler()
	{
		World.Fresh();
		Fade fade = null;
		Engine.Setup(() => fade = Camera());
		Engine.RunFrames(1);
		bool done = false;
		fade.startFade(false, 1f, 0.5f);
		Engine.RunFrames(10);
		// The second fade starts while the first is still running. It must still call its handler,
		// leave the black sprite fully transparent and leave CAN_PAUSE set.
		fade.startFade(true, 1f, 0f, () => done = true);
		Assert.True(Engine.RunUntil(() => done, 300), "the second fade never ended");
		Assert.Equal(0f, fade.blackFade.material.color.a);
		Assert.True(GlobalValues.getBool(ConstValues.CAN_PAUSE));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PlayTimeOverlayAndFrameCounterShowTheirFigures()
	{
		World.Fresh();
		TextMesh fps = null;
		Engine.Setup(() => {
			new GameObject("TestingConsole").AddComponent<TestingConsole>();
			GameObject frames = new GameObject("Frames");
			frames.AddComponent<MeshRenderer>();
			fps = frames.AddComponent<TextMesh>();
			frames.AddComponent<ShowFrames>();
		});
		Engine.RunFrames(40);
		// The frame counter must read about 60 and draw on the FirstPlane sorting layer.
		Assert.InRange(float.Parse(fps.text), 59f, 61f);
		Assert.Equal("FirstPlane", fps.GetComponent<MeshRenderer>().sortingLayerName);

		// At a time scale of 100, 40 frames of about a sixtieth of a second each add roughly 67
		// seconds of scaled time. The overlay must show 68 seconds, written as 0:1:8, which is 1
		// minute and 8 seconds.
		Time.timeScale = 100f;
		Engine.RunFrames(40);
		Assert.True(Gui.Shown("Time:  0:1:8"));
		Assert.True(Gui.Shown("ts:  68"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void StatsLogCountsThePlayersDeathsAndWritesThemOnQuit()
	{
		World.Fresh();
		Player player = null;
		Engine.Setup(() => {
			new GameObject("Rewired Input Manager").AddComponent<InputManager>();
			// isTown is set on the controller before the player exists.
			new GameObject("GameController").AddComponent<GameController>().isTown = true;
			new GameObject("GeneralInformation").AddComponent<GeneralInformation>();
			player = new GameObject("Player").AddComponent<Player>();
		});
		Engine.RunFrames(2);
		player.launchDeathEndEvent();
		player.launchDeathEndEvent();
		// Quitting is what writes the Analitics file into persistentDataPath. It is then read back
		// for a total of 2 deaths and a line for this scene with 2 deaths.
		Application.Quit();

		string[] lines = File.ReadAllLines(Path.Combine(Application.persistentDataPath, "Analitics"));
		Assert.Contains("Total deaths: 2", lines);
		Assert.Contains(lines, l => l.StartsWith("Scene: '" + SceneManager.GetActiveScene().name + "'") && l.Contains("deaths on level: 2"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevelSelectOffersEveryBuildSceneAndLoadsTheChosenOne()
	{
		World.Fresh();
		CategoryControl.Instance.currentCategory = CategoryControl.Category.Menu;
		Transform list = null;
		GameObject main = null;
		Engine.Setup(() => {
			new GameObject("Rewired Input Manager").AddComponent<InputManager>();
			new GameObject("EventSystem").AddComponent<EventSystem>();
			GameObject panel = new GameObject("LevelPanel");
			list = new GameObject("Levels").transform;
			list.SetParent(panel.transform, false);
			// Sixty buttons are made. Only those for existing scenes are expected to stay active:
			// child 55 is active and labelled 55, and child 56 is hidden.
			for (int i = 0; i < 60; i++)
			{
				GameObject button = Panel(list, "Level" + i);
				button.AddComponent<Button>();
				button.AddComponent<ButtonLevel>();
			}
			list.gameObject.AddComponent<LevelSelection>().mainPanel = main = new GameObject("MainPanel");
			Panel(main.transform, "ButtonNewGame").AddComponent<Button>();
			main.AddComponent<SelectOnInput>().selectedObject = main.transform.GetChild(0).gameObject;
			// The main panel starts hidden, so a Back that works shows up as main becoming active.
			main.SetActive(false);
			list.gameObject.AddComponent<SelectOnInput>().selectedObject = list.GetChild(0).gameObject;
		});
		Engine.RunFrames(1);
		Assert.True(list.GetChild(55).gameObject.activeSelf);
		Assert.False(list.GetChild(56).gameObject.activeSelf);
		Assert.Equal("55", list.GetChild(55).GetChild(0).GetComponent<Text>().text);

		// Back returns to the main menu; the panel opened again still answers Back.
		GameObject panel = list.parent.gameObject;
		InputState.Press("BackFromMenu");
		Engine.RunFrames(2);
		InputState.Release("BackFromMenu");
		Assert.False(panel.activeSelf);
		Assert.True(main.activeSelf);
		main.SetActive(false);
		// The panel is reopened and Back is tried a second time. This checks that it still answers
		// after being closed once.
		panel.SetActive(true);
		Engine.RunFrames(1);
		InputState.Press("BackFromMenu");
		Engine.RunFrames(2);
		InputState.Release("BackFromMenu");
		Assert.True(main.activeSelf, "Back did nothing once the panel was opened again");
		main.SetActive(false);
		panel.SetActive(true);
		Engine.RunFrames(1);

		// With button 24 selected, pressing Start must load Town_Act1_1.
		EventSystem.current.SetSelectedGameObject(list.GetChild(24).gameObject);
		InputState.Press("Start");
		Engine.RunFrames(2);
		Assert.Equal("Town_Act1_1", SceneManager.GetActiveScene().name);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CreditsScrollThenTheThankYouScreenReturnsToStart()
	{
		World.Fresh();
		CreditsBehaviour credits = null;
		GameObject thanks = null, plane = null;
		Engine.Setup(() => {
			Camera().transform.position = new Vector3(0, 10, 0);
			GameObject parallax = new GameObject("Parallax");
			for (int i = 0; i < 6; i++) new GameObject("Plane" + i).transform.SetParent(parallax.transform, false);
			plane = parallax.transform.GetChild(0).gameObject;
			plane.transform.position = new Vector3(3, 2, 0);
			// The expected plane y of 5 after 10 frames equals its starting 2 plus front1Speed 0.3
			// times the camera's y of 10.
			parallax.AddComponent<ParallaxVerticalController>().front1Speed = 0.3f;

			credits = new GameObject("Credits").AddComponent<CreditsBehaviour>();
			credits._haimrikLogo = new GameObject("Logo").AddComponent<SpriteRenderer>();
			credits.endIndicator = new GameObject("End").transform;
			credits.endIndicator.SetParent(credits.transform, false);
			// The end indicator starts 100 units below the credits. After 10 frames of scrolling
			// at 1200 it must be above y = 0.
			credits.endIndicator.localPosition = new Vector3(0, -100, 0);
			credits.appearLogoSpeed = 60f;
			credits.scrollingSpeed = 1200f;
			credits.eventAfterCredits = new UnityEngine.Events.UnityEvent();

			thanks = new GameObject("ThankYou");
			thanks.SetActive(false);
			thanks.AddComponent<AudioSource>();
			thanks.AddComponent<VideoTexture>().imageThank = new GameObject("Image").AddComponent<Image>();
			thanks.GetComponent<VideoTexture>().imageThank.gameObject.SetActive(false);
			// When the credits end, ThankYou is switched on. One frame later its image must be
			// showing, and the Start scene must load within 300 frames.
			credits.eventAfterCredits.AddListener(() => thanks.SetActive(true));
		});
		credits.init();
		Engine.RunFrames(10);
		Assert.Equal(Color.white, credits._haimrikLogo.color);
		Assert.Equal(new Vector3(3, 5, 0), plane.transform.position);
		Assert.True(credits.endIndicator.position.y > 0f);

		Assert.True(Engine.RunUntil(() => thanks.activeSelf, 70));
		Engine.RunFrames(1);
		Assert.True(thanks.GetComponent<VideoTexture>().imageThank.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Start", 300));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DeveloperTestScriptsRunWhenASceneHoldsThem()
	{
		World.Fresh();
		CategoryControl.Instance.currentCategory = CategoryControl.Category.Default;
		GameObject mover = null, hand = null, arrow = null;
		Rigidbody2D hover = null;
		Light torch = null;
		ObjectPruebaTown pen = null;
		TestCrossbowSoldier soldier = null;
		Engine.Setup(() => {
			Camera().gameObject.AddComponent<CameraWordsLevel>();
			new GameObject("Rewired Input Manager").AddComponent<InputManager>().gameObject.AddComponent<ManagerController>();
			// Apart from the final Engine.Exceptions check, these scripts get no assertion of
			// their own.
			foreach (System.Type t in new[] { typeof(Test), typeof(PauseTest), typeof(StopCoroutineTest), typeof(TestInheritance),
				typeof(RayCast), typeof(Gizmo), typeof(ConstantMovementCol), typeof(TestEscapeToMainMenu), typeof(TestSceneSelection) })
				new GameObject(t.Name).AddComponent(t);

			GameObject player = new GameObject("Player");
			player.AddComponent<Player>();
			new GameObject("Ray").AddComponent<RayTest>().transform.SetParent(player.transform, false);
			arrow = Engine.Asset(() => {
				GameObject a = new GameObject("Arrow");
				a.AddComponent<Rigidbody>();
				a.AddComponent<TestArrow>();
				return a;
			});
			TestArrowShooter shooter = player.AddComponent<TestArrowShooter>();
			shooter.arrowPrefab = arrow;
			shooter.arrowSpot = player.transform;
			shooter.arrowStrenght = 100f;

			GameObject start = new GameObject("Start");
			start.transform.position = new Vector3(100, 0, 0);
			mover = new GameObject("Mover");
			mover.AddComponent<MoveTest>().start = start.transform;

			GameObject npc = new GameObject("Npc");
			npc.tag = "Npc";
			// The collider is tagged Npc and is 100 by 10. The hover body starts at y = 20 above
			// it with a floatHeight of 50, and it must be moving upward after 6 frames.
			npc.AddComponent<BoxCollider2D>().size = new Vector2(100, 10);
			hover = new GameObject("Hover").AddComponent<Rigidbody2D>();
			hover.transform.position = new Vector3(0, 20, 0);
			ExampleClass example = hover.gameObject.AddComponent<ExampleClass>();
			example.floatHeight = 50f;
			example.liftForce = 10f;

			TestTorchLight flicker = new GameObject("Torch").AddComponent<TestTorchLight>();
			flicker.minRange = 10f;
			flicker.maxRange = 20f;
			torch = new GameObject("Light").AddComponent<Light>();
			torch.type = LightType.Point;
			torch.transform.SetParent(flicker.transform, false);

			GameObject desk = new GameObject("Desk");
			desk.AddComponent<SpriteRenderer>().enabled = false;
			new GameObject("DeskAnim").AddComponent<Animator>().transform.SetParent(desk.transform, false);
			hand = new GameObject("Hand");
			hand.tag = "Hand";
			pen = new GameObject("Pen").AddComponent<ObjectPruebaTown>();
			pen.haimrikDesk = desk;

			soldier = new GameObject("Soldier").AddComponent<TestCrossbowSoldier>();
			soldier.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			soldier.gameObject.AddComponent<Animator>().gameObject.AddComponent<AnimationEventsController>();
			soldier.arrowPrefab = arrow;
			soldier.arrowSpot = soldier.transform;
		});
		// The mover must already sit on its start spot when setup returns. Six frames of right
		// arrow must carry it 50 units, to x = 150.
		Assert.Equal(new Vector3(100, 0, 0), mover.transform.position);
		InputState.PressKey(KeyCode.RightArrow);
		InputState.Press("Actions");
		Engine.RunFrames(6);
		InputState.ReleaseKey(KeyCode.RightArrow);
		Assert.Equal(150f, mover.transform.position.x, 2);
		Assert.True(hover.velocity.y > 0f);
		Assert.InRange(torch.range, 10f, 20f);

		Engine.RunFrames(30);
		// By this point exactly one arrow must exist. The soldier's attack event adds a second
		// one.
		Assert.Single(Object.FindObjectsOfType<TestArrow>());
		InputState.Press("Throw");
		Engine.RunFrames(1);
		// Pressing Throw must switch the input category to Menu.
		Assert.Equal(CategoryControl.Category.Menu, CategoryControl.Instance.currentCategory);

		pen.init();
		// init must put the pen in the Hand-tagged object's hand.
		Assert.Same(hand.transform, pen.transform.parent);
		soldier.GetComponent<AnimationEventsController>().eventAnimationTrigger(new AnimationEvent { stringParameter = "attack" });
		Assert.Equal(2, Object.FindObjectsOfType<TestArrow>().Length);
		// After 190 frames every arrow must be gone.
		Engine.RunFrames(190);
		Assert.Empty(Object.FindObjectsOfType<TestArrow>());
		Assert.Empty(Engine.Exceptions);
	}
}
