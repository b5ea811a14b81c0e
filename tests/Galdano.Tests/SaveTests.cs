using System.IO;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Saving, loading and deleting the one save through each platform's storage, across runs of the game.
/// </summary>
public class SaveTests
{
	const string Saved = "WordStage_5_PetStore";

	/// <summary>
	/// Starts the game as a new process would and goes from PreIntro through Intro to the open
	/// main menu.
	/// </summary>
	void boot(RuntimePlatform platform, bool keepData)
	{
		World.Fresh(platform, keepData: keepData);
		Scenes.Register();
		Engine.RegisterScene("WordStage_1_Dream", level);
		Engine.RegisterScene(Saved, level);
		SceneManager.LoadScene("PreIntro");
		for (int i = 0; i < 60 && GameObject.Find("ButtonNewGame") == null; i++)
		{
			InputState.PressKey(KeyCode.A);
			Engine.RunFrames(1);
			InputState.ReleaseKey(KeyCode.A);
			Engine.RunFrames(9);
		}
		Assert.NotNull(GameObject.Find("ButtonNewGame"));
	}

	/// <summary>A level as far as saving needs: the camera with its fade, the scene's GameController and the player.</summary>
	static void level()
	{
		GameObject cam = Scenes.make("Main Camera", null, typeof(Camera), typeof(AudioSource));
		cam.tag = "MainCamera";
		cam.AddComponent<Fade>().blackFade = Scenes.make("BlackFade", cam.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		Scenes.make("GameController", null, typeof(DataController), typeof(GameController));
		Scenes.make("Player_diffuse", null, typeof(Rigidbody2D), typeof(Player));
	}

	/// <summary>
	/// New game from the menu, then a quest reward moves the player on to the next scene, which
	/// saves the progress first.
	/// </summary>
	void playAndSave(RuntimePlatform platform)
	{
		boot(platform, false);
		Assert.True(Gui.Click(GameObject.Find("ButtonNewGame")));
		Engine.RunFrames(90);
		Assert.Equal("WordStage_1_Dream", SceneManager.GetActiveScene().name);
		RewardController.instance().giveReward(new Reward { type = Reward.TypeReward.CHANGE_SCENE, scene = Saved }, null);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == Saved, 120));
		Engine.RunFrames(10);
	}

	static string savePath(RuntimePlatform platform)
	{
		switch (platform)
		{
			case RuntimePlatform.PS4: return Sony.StandIn.SavePath(DataController.slotName, DataController.fileName);
			case RuntimePlatform.XboxOne: return Xbox.StandIn.BlobPath("MyContainer", DataController.slotName + DataController.fileName);
			default: return Path.Combine(Application.persistentDataPath, DataController.slotName, DataController.fileName);
		}
	}

	[Theory]
	[InlineData(RuntimePlatform.WindowsPlayer)]
	[InlineData(RuntimePlatform.PS4)]
	[InlineData(RuntimePlatform.XboxOne)]
	public void ProgressSavedInOneRunIsContinuedInTheNext(RuntimePlatform platform)
	{
		playAndSave(platform);
		Assert.True(File.Exists(savePath(platform)));

		boot(platform, true);
		Assert.True(Gui.Click(GameObject.Find("ButtonContinue")));
		Engine.RunFrames(2);
		Assert.Equal(Saved, SceneManager.GetActiveScene().name);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The player's part of the save reads back the same where the system writes decimals with a comma.</summary>
	[Fact]
	public void PlayerPositionIsSavedAsValidJsonUnderACommaDecimalCulture()
	{
		World.Fresh();
		Player player = null;
		Engine.Setup(() => player = Scenes.make("Player_diffuse", null, typeof(Rigidbody2D), typeof(Player)).GetComponent<Player>());
		player.transform.position = new Vector3(12.5f, -3.25f, 0);
		var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		System.Globalization.CultureInfo.CurrentCulture = comma;
		string data = player.data();
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		SimpleJSON.JSONNode saved = SimpleJSON.JSON.Parse("{" + data + "}");
		Assert.Equal(12.5f, saved["Player"]["positionX"].AsFloat);
		Assert.Equal(-3.25f, saved["Player"]["positionY"].AsFloat);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(RuntimePlatform.WindowsPlayer)]
	[InlineData(RuntimePlatform.PS4)]
	[InlineData(RuntimePlatform.XboxOne)]
	public void NewGameDeletesTheSaveAndTheNextStartUsesTheBuiltInQuests(RuntimePlatform platform)
	{
		playAndSave(platform);
		boot(platform, true);
		Assert.True(Gui.Click(GameObject.Find("ButtonNewGame")));
		Assert.True(Gui.Click(GameObject.Find("ButtonYes"))); // asked as a save exists
		Engine.RunFrames(2);
		Assert.Equal("WordStage_1_Dream", SceneManager.GetActiveScene().name);
		Assert.False(File.Exists(savePath(platform)));

		boot(platform, true);
		Assert.Null(GameObject.Find("ButtonContinue"));
		Assert.Equal(1, GlobalValues.getInt(ConstValues.CURRENT_SCENE)); // the built-in quests' scene
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A quest whose title and description quote a name is saved as valid JSON and read back as written.</summary>
	[Fact]
	public void AQuestTitleWithQuotesIsSavedAsValidJson()
	{
		World.Fresh();
		QuestJson quest = new QuestJson { id = "3", state = "1", order = "0", title = "Find the \"Old Sword\"", description = "Ask the smith at \"The Anvil\"", objectives = new System.Collections.Generic.List<QuestObjetivesJson>() };
		SimpleJSON.JSONNode saved = SimpleJSON.JSON.Parse(quest.ToString());
		Assert.Equal("Find the \"Old Sword\"", (string)saved["title"]);
		Assert.Equal("Ask the smith at \"The Anvil\"", (string)saved["description"]);
	}

	/// <summary>Music volume and inverted axis changed in the settings window are saved on closing it.</summary>
	[Fact]
	public void SettingsChangedInThePauseMenuAreRestoredOnTheNextStart()
	{
		playAndSave(RuntimePlatform.WindowsPlayer);
		MenuActions menu = Object.FindObjectOfType<GlobalEvents>().hudPause.GetComponentInChildren<MenuActions>(true);
		menu.openSettingsWindow();
		menu.modSoundMusicRemove();
		menu.selectToggle(true);
		menu.closeSettingsWindow();
		Engine.RunFrames(70);

		boot(RuntimePlatform.WindowsPlayer, true);
		menu = Object.FindObjectOfType<GlobalEvents>().hudPause.GetComponentInChildren<MenuActions>(true);
		Assert.Equal(0.855f, menu.sliderMusic.value, 3);
		Assert.True(menu.toggle.isOn);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A delete while a PC save waits on its delay: the save still ends and the next save is written.</summary>
	[Fact]
	public void APcSaveWaitingOnItsDelayEndsThoughAFileIsDeletedMeanwhile()
	{
		World.Fresh();
		PCStorage storage = new PCStorage();
		storage.init(null, () => { });
		string saved = null, deleted = null;
		storage.save("first", "slot", "a.json", d => saved = d, null);
		storage.delete("slot", "b.json", r => deleted = r);
		Assert.Equal("0", deleted);
		Assert.True(Engine.RunUntil(() => { storage.update(); return saved != null; }, 120), "the save never ended");
		Assert.Equal("first", saved);
		storage.save("second", "slot", "a.json", d => saved = d, null);
		Assert.True(Engine.RunUntil(() => { storage.update(); return saved == "second"; }, 120), "the next save was dropped");
		Assert.Equal("second", File.ReadAllText(Path.Combine(Application.persistentDataPath, "slot", "a.json")));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>On Xbox a deleted file stays deleted when another file is saved afterwards.</summary>
	[Fact]
	public void AnXboxFileDeletedStaysDeletedWhenAnotherFileIsSaved()
	{
		World.Fresh(RuntimePlatform.XboxOne);
		XboxStorage storage = new XboxStorage();
		storage.init(Users.UsersManager.FindUserById(Xbox.StandIn.UserId), () => { });
		storage.save("old", "slot", "a.json", null, null);
		storage.delete("slot", "a.json", null);
		Assert.False(File.Exists(Xbox.StandIn.BlobPath("MyContainer", "slota.json")));
		storage.save("other", "slot", "b.json", null, null);
		Assert.True(File.Exists(Xbox.StandIn.BlobPath("MyContainer", "slotb.json")));
		Assert.False(File.Exists(Xbox.StandIn.BlobPath("MyContainer", "slota.json")));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A save cut short on PS4: the player is told, the broken save is deleted and the game goes on without it.</summary>
	[Fact]
	public void BrokenSaveIsDeletedInsteadOfStoppingTheStart()
	{
		playAndSave(RuntimePlatform.PS4);
		string path = savePath(RuntimePlatform.PS4);
		byte[] bytes = File.ReadAllBytes(path);
		File.WriteAllBytes(path, bytes[..(bytes.Length / 2)]);

		boot(RuntimePlatform.PS4, true);
		Assert.False(File.Exists(path));
		Assert.Null(GameObject.Find("ButtonContinue"));
		Assert.Equal("The saved data is corrupted and will be deleted.", Sony.StandIn.LastDialogMessage);
		Assert.Empty(Engine.Exceptions);
	}
}
