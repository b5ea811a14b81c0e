/*
 * Drives the game one frame at a time through its input layer. press holds an action for a frame
 * and releases it for another. newGame goes from the title into a small first stage with camera
 * blur, a music source, three glyph atlases and a door playing a looping sound. The pause tests
 * move through the pause menu with counted MenuRight and MenuLeft presses, so those counts fix the
 * entry positions: Continue first, Settings four steps right and Exit six. The device tests
 * connect and unplug pads, then check which atlas supplies the glyph and which pad's motor a
 * rumble reaches.
 */
using System.IO;
using LorriFen.Galdano;
using Rewired;
using Rewired.StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>
/// Input by category and device, the pause and options menu that GlobalEvents opens on
/// the pause action, and the sounds that follow the volume and the pause.
/// </summary>
public class InputPauseTests
{
	/// <summary>
	/// All three glyphs share the name that getKeySprite is asked for, so every device's atlas
	/// answers the same lookup, and Assert.Same tells by reference which array was chosen.
	/// </summary>
	static readonly Sprite keyboardGlyph = new Sprite { name = "Actions" }, xboxGlyph = new Sprite { name = "Actions" }, playGlyph = new Sprite { name = "Actions" };

	/// <summary>
	/// Each call holds the action for one frame and then releases it for one frame, so every call
	/// is seen as its own press and always ends with the action up.
	/// </summary>
	internal static void press(string action)
	{
		InputState.Press(action);
		Engine.RunFrames(1);
		InputState.Release(action);
		Engine.RunFrames(1);
	}

	/// <summary>
	/// Each repetition costs two frames, so press("MenuRight", 4) steps four entries in eight
	/// frames.
	/// </summary>
	internal static void press(string action, int times)
	{
		for (int i = 0; i < times; i++) press(action);
	}

	static GameObject hud()
	{
		// The HUD is reached through GameController.instance, so it needs a stage whose
		// GameController has started.
		return GameController.instance.globalEvents.hudPause;
	}

	/// <summary>
	/// From the title's New game into the first stage, held here as far as these jobs need it: the
	/// camera with its music and blur, the button glyph atlas and a door playing a looping sound.
	/// The player's start then gives input the Default category and the fade-in allows the pause.
	/// </summary>
	static GenericAudioController newGame()
	{
		StartTests.toMainMenu();
		// The builder is registered before the click, so it is in place when New game loads this
		// scene name.
		Engine.RegisterScene("WordStage_1_Dream", () => {
			GameObject cam = Scenes.make("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(BlurOptimized));
			cam.tag = "MainCamera";
			// Blur starts off, so the pause test's check that it is enabled shows that the pause
			// turned it on.
			cam.GetComponent<BlurOptimized>().enabled = false;
			Scenes.make("GameController", null, typeof(DataController)).AddComponent<GameController>();
			AtlasController atlas = Scenes.make("Atlas", null).AddComponent<AtlasController>();
			atlas.spritesKeyBoard = new[] { keyboardGlyph };
			atlas.spritesXbox = new[] { xboxGlyph };
			atlas.spritesPlay = new[] { playGlyph };
			// One looping clip at half volume; the effect level scales this 0.5, so level 6 in the
			// settings test gives 0.5 × 0.855.
			Scenes.make("Door", null, typeof(AudioSource)).AddComponent<GenericAudioController>().soundInfo =
				new[] { new GenericSoundInfo { clip = new AudioClip(), volume = 0.5f, loop = true } };
		});
		Gui.Click(GameObject.Find("ButtonNewGame"));
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "WordStage_1_Dream", 120));
		Engine.RunFrames(90); // the stage's start-up load
		// The pause test expects the pause to move the category from this Default to Menu and back
		// again.
		new Control().setCategory(CategoryControl.Category.Default);
		GlobalValues.set(ConstValues.CAN_PAUSE, true);
		GenericAudioController door = Object.FindObjectOfType<GenericAudioController>();
		// The door's looping sound gives the pause something to stop and Continue something to
		// resume.
		door.playSound(0);
		// The stage's first level saves on its start; its parts are what newSaveSettings rewrites.
		GameController.instance.internalNodePlayer = SimpleJSON.JSON.Parse("{\"GameController\": {}}");
		GameController.instance.internalNodeJson = SimpleJSON.JSON.Parse("{\"Quests\": []}");
		return door;
	}

	static MenuActions menu()
	{
		// Passing true includes inactive children, so the menu is found even while part of the HUD
		// is hidden.
		return hud().GetComponentInChildren<MenuActions>(true);
	}

	// ---- 2. pause and options ----

	[Fact]
	public void PauseActionPausesTheGameAndContinueResumesIt()
	{
		World.Fresh();
		GenericAudioController door = newGame();
		AudioSource sound = door.GetComponent<AudioSource>();
		// A two-second tween is still running when the pause comes; the one frame lets its iTween
		// component attach so it can be fetched.
		iTween.MoveTo(door.gameObject, Vector3.right * 10f, 2f);
		Engine.RunFrames(1);
		iTween tween = door.GetComponent<iTween>();
		BlurOptimized blur = Camera.main.GetComponent<BlurOptimized>();

		// Pausing must set the time scale to 0, turn the blur on, disable the running tween, stop
		// the looping sound and switch input to the Menu category.
		press("PauseButton");
		Assert.True(hud().activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(blur.enabled);
		Assert.False(tween.enabled);
		Assert.False(sound.isPlaying);
		Assert.Equal(CategoryControl.Category.Menu, CategoryControl.Instance.currentCategory);

		// Select on the first entry, Continue, undoes each of these effects.
		press("Select");
		Assert.False(hud().activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(blur.enabled);
		Assert.True(tween.enabled);
		Assert.True(sound.isPlaying);
		Assert.Equal(CategoryControl.Category.Default, CategoryControl.Instance.currentCategory);
		// Every test ends by requiring that no exception was recorded during its frames.
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The settings window opens from the menu's Settings entry once its clip has played.</summary>
	static void openSettings()
	{
		press("PauseButton");
		// From Continue, four steps right reach Settings.
		press("MenuRight", 4);
		press("Select");
		Assert.True(Engine.RunUntil(() => menu().settingsWindow.activeSelf, 60));
	}

	static void closeSettingsAndPause()
	{
		// Back returns to the pause canvas, and four steps left from Settings reach Continue, so
		// the following Select leaves the pause.
		Gui.Click(GameObject.Find("Back"));
		Assert.True(Engine.RunUntil(() => menu()._canvasMenu.activeSelf, 60));
		press("MenuLeft", 4);
		press("Select");
	}

	static string saved()
	{
		// The save file sits at persistentDataPath/slotName/fileName; the tests check that it
		// exists and read its Settings node.
		return Path.Combine(Application.persistentDataPath, DataController.slotName, DataController.fileName);
	}

	[Fact]
	public void AnEffectStepInTheSettingsChangesThePlayingSoundAndIsSaved()
	{
		World.Fresh();
		AudioSource sound = newGame().GetComponent<AudioSource>();
		openSettings();
		Gui.Click(GameObject.Find("EffectDown"));
		Gui.Click(GameObject.Find("ToggleAxis"));
		// One EffectDown step takes the effect level to 6, and the toggle inverts the Y axis; both
		// must reach the save once the settings close.
		Assert.Equal(6, SoundController.Instance.effectLevel);
		Assert.True(GameController.instance.axisInverted);
		closeSettingsAndPause();

		Assert.False(hud().activeSelf);
		Assert.True(sound.isPlaying);
		// Level 6 scales by 0.855, the same factor the mute test reads off the music source, so
		// the door's 0.5 becomes 0.4275, checked to four decimals.
		Assert.Equal(0.5f * 0.855f, sound.volume, 4);
		// The save may land some frames after the menu closes, so the test waits for the file
		// instead of reading it at once.
		Assert.True(Engine.RunUntil(() => File.Exists(saved()), 90));
		string settings = SimpleJSON.JSON.Parse(File.ReadAllText(saved()))["Settings"].ToString();
		// Spaces are stripped because the serialized JSON may put them around the colon.
		Assert.Contains("\"EffectLevel\":6", settings.Replace(" ", ""));
		Assert.Contains("\"InvertY\":true", settings.Replace(" ", ""));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MusicAndEffectLevelsStepInThePauseMenu()
	{
		World.Fresh();
		newGame();
		press("PauseButton");
		// Here MenuRight reaches the music level and MenuUp lowers it: starting from 7, the level
		// unmute restores in the mute test, three ups give 4 and one down gives 5.
		press("MenuRight");
		press("MenuUp", 3);
		press("MenuDown");
		Assert.Equal(5, SoundController.Instance.musicLevel);
		// The next entry is the effect level; one up takes it from 7 to 6.
		press("MenuRight");
		press("MenuUp");
		Assert.Equal(6, SoundController.Instance.effectLevel);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MuteSilencesTheMusicAndThePlayingSoundAndUnmuteGivesFullVolume()
	{
		World.Fresh();
		AudioSource sound = newGame().GetComponent<AudioSource>();
		press("PauseButton");
		// Three steps right reach the mute entry, where MenuDown turns mute on, zeroing both the
		// music level and the camera's music volume.
		press("MenuRight", 3);
		press("MenuDown");
		Assert.Equal("ON", SoundController.Instance.mute);
		Assert.Equal(0, SoundController.Instance.musicLevel);
		Assert.Equal(0f, Camera.main.GetComponent<AudioSource>().volume);
		// Continue is three entries back; the door's volume is checked after leaving the pause and
		// must also be 0.
		press("MenuLeft", 3);
		press("Select");
		Assert.Equal(0f, sound.volume);

		press("PauseButton");
		// MenuUp on the same entry unmutes, restoring level 7 and volume 1. Two steps left then
		// reach the music level, where one up gives 6 and volume 0.855.
		press("MenuRight", 3);
		press("MenuUp");
		AudioSource music = Camera.main.GetComponent<AudioSource>();
		Assert.Equal(7, SoundController.Instance.musicLevel);
		Assert.Equal(1f, music.volume);
		press("MenuLeft", 2);
		press("MenuUp");
		Assert.Equal(6, SoundController.Instance.musicLevel);
		Assert.Equal(0.855f, music.volume, 4);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UnchangedSettingsAreNotSaved()
	{
		World.Fresh();
		newGame();
		// Opening and closing the settings with nothing changed must write no save file, even
		// after 90 more frames.
		openSettings();
		closeSettingsAndPause();
		Engine.RunFrames(90);
		Assert.False(File.Exists(saved()));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ExitFromThePauseQuitsToTheTitle()
	{
		World.Fresh();
		newGame();
		press("PauseButton");
		// Six steps right reach Exit; its Select asks for confirmation, which ExitYes answers.
		press("MenuRight", 6);
		press("Select");
		Gui.Click(GameObject.Find("ExitYes"));
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Start", 10));
		// Quitting from the pause must still leave the HUD hidden and the time scale back at 1 in
		// the title scene.
		Assert.False(hud().activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 1. input by category and device ----

	[Fact]
	public void ThePauseActionDoesNothingInTheTitleMenu()
	{
		World.Fresh();
		StartTests.toMainMenu();
		// CAN_PAUSE is already true on the title, so something other than this flag keeps the
		// pause menu from opening here.
		Assert.True(GlobalValues.getBool(ConstValues.CAN_PAUSE));
		press("PauseButton");
		Assert.False(Object.FindObjectOfType<GlobalEvents>().hudPause.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void APadTakesOverTheGlyphsAndRumblesUntilUnplugged()
	{
		World.Fresh();
		newGame();
		press("Jump"); // the keyboard first: the chosen device is a process-wide static
		Assert.Same(keyboardGlyph, AtlasController.instance.getKeySprite("Actions"));

		// Connecting alone changes nothing; SetLastActive plus a Jump press make the pad the
		// chosen device, whose atlas then supplies the glyph.
		Joystick xbox = Devices.Connect("XInput Gamepad");
		Devices.SetLastActive(xbox);
		press("Jump");
		Assert.Same(xboxGlyph, AtlasController.instance.getKeySprite("Actions"));
		new Control().setVibration(0.5f); // a hit, as PlayerDamage rumbles it
		Assert.Equal(0.5f, xbox.vibrationLeftMotor);

		// A second pad made last active while the first is still plugged in keeps the first pad's
		// glyphs; only after the first is unplugged does the second pad's atlas take over.
		Joystick sony = Devices.Connect("Sony DualShock 4");
		Devices.SetLastActive(sony);
		press("Jump");
		Assert.Same(xboxGlyph, AtlasController.instance.getKeySprite("Actions"));
		Devices.Disconnect(xbox);
		Devices.SetLastActive(sony);
		press("Jump");
		Assert.Same(playGlyph, AtlasController.instance.getKeySprite("Actions"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnActionWithThePadUnpluggedFallsBackToTheKeyboard()
	{
		World.Fresh();
		newGame();
		// The order is keyboard, then the pad, then the pad unplugged; the next action must fall
		// back to the keyboard glyph.
		press("Jump");
		Joystick pad = Devices.Connect("XInput Gamepad");
		Devices.SetLastActive(pad);
		press("Jump");
		Devices.Disconnect(pad);
		press("Jump");
		Assert.Same(keyboardGlyph, AtlasController.instance.getKeySprite("Actions"));
		new Control().setVibration(0.5f);
		// The unplugged pad's motor must stay at 0 after the rumble call, so vibration no longer
		// reaches it.
		Assert.Equal(0f, pad.vibrationLeftMotor);
		Assert.Empty(Engine.Exceptions);
	}
}
