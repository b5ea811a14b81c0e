/*
 * Each test resets the world with World.Fresh and then drives the start one frame at a time
 * through toMainMenu, using the helpers below to read the active scene, tap a key and read a
 * button's label. The tests then check the menu texts, the quit confirmation, the stats log
 * written on quitting, and the language picked from the system setting.
 */
using System.IO;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start: from PreIntro through GameController's start-up and Intro to the title and its main
/// menu, as host/ runs it.
/// </summary>
public class StartTests
{
	internal static string scene()
	{
		return SceneManager.GetActiveScene().name;
	}

	/// <summary>
	/// Holds A down across exactly one frame so that input polled in that frame sees the press; no
	/// frame follows the release.
	/// </summary>
	internal static void key()
	{
		InputState.PressKey(KeyCode.A);
		Engine.RunFrames(1);
		InputState.ReleaseKey(KeyCode.A);
	}

	/// <summary>
	/// Takes the label from the button's first child, so it throws if the button is missing or that
	/// child has no Text.
	/// </summary>
	internal static string label(string button)
	{
		return GameObject.Find(button).transform.GetChild(0).GetComponent<Text>().text;
	}

	/// <summary>
	/// Runs the game from its first scene to the open main menu.
	/// </summary>
	public static void toMainMenu()
	{
		Scenes.Register();
		SceneManager.LoadScene("PreIntro");
		// Every wait is asserted, so a start that stalls fails at the step where it stopped
		// instead of running on.
		Assert.True(Engine.RunUntil(() => scene() == "Intro", 600));
		// Intro waits for a press, after which Start must load within ten frames.
		key();
		Assert.True(Engine.RunUntil(() => scene() == "Start", 10));
		Assert.True(Engine.RunUntil(() => GameObject.Find("TextPressStart") != null, 900));
		// The second press, once the press-start text shows, opens the main menu.
		key();
		Assert.True(Engine.RunUntil(() => GameObject.Find("ButtonNewGame") != null, 120));
	}

	[Fact]
	public void StartUpReachesTheMainMenuWithTheLocationTexts()
	{
		World.Fresh();
		toMainMenu();
		Assert.Equal("Press any button", Object.FindObjectOfType<StartGame>().textButtonstart.text);
		Assert.Equal("New game", label("ButtonNewGame"));
		Assert.Equal("Quit", label("ButtonQuit"));
		Assert.Null(GameObject.Find("ButtonContinue"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NewGameLoadsTheFirstStageAndQuitAsksFirst()
	{
		World.Fresh();
		toMainMenu();
		Gui.Click(GameObject.Find("ButtonQuit"));
		Engine.RunFrames(1);
		Gui.Click(GameObject.Find("ButtonQuitNo"));
		Engine.RunFrames(1);
		Assert.False(Engine.QuitRequested);
		// Answering No must leave the program running and give selection back to the Quit button.
		Assert.Equal("ButtonQuit", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);

		Gui.Click(GameObject.Find("ButtonNewGame"));
		Assert.True(Engine.RunUntil(() => scene() == "WordStage_1_Dream", 120));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void QuitYesEndsTheProgramAndWritesTheStatsLog()
	{
		World.Fresh();
		toMainMenu();
		// GeneralInformation is added by hand so the quit has stats to write; the log must contain
		// a line naming the Start scene.
		new GameObject("GeneralInformation").AddComponent<GeneralInformation>();
		Gui.Click(GameObject.Find("ButtonQuit"));
		Engine.RunFrames(1);
		Gui.Click(GameObject.Find("ButtonQuitYes"));
		Engine.RunFrames(1);
		Assert.True(Engine.QuitRequested);
		Assert.Contains(File.ReadAllLines(Path.Combine(Application.persistentDataPath, "Analitics")), l => l.StartsWith("Scene: 'Start'"));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A system language without texts falls back to English.</summary>
	[Theory]
	[InlineData(SystemLanguage.Spanish, GameController.LanguageGame.spa, "Nueva partida")]
	[InlineData(SystemLanguage.Japanese, GameController.LanguageGame.eng, "New game")]
	public void TheLanguageFollowsTheSystemLanguage(SystemLanguage system, GameController.LanguageGame language, string newGame)
	{
		// Japanese has no texts of its own, so English is expected.
		World.Fresh(language: system);
		toMainMenu();
		Assert.Equal(language, GameController.instance.currentLanguage);
		Assert.Equal(newGame, label("ButtonNewGame"));
	}
}
