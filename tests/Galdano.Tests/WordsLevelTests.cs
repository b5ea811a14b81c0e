using System;
using System.Collections.Generic;
using System.Reflection;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Words levels (issue 12): the scene a words level stage holds, started by GameController.</summary>
public class WordsLevelTests
{
	static void Set(object o, string field, object value)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(o, value); return; }
		}
		throw new ArgumentException(field);
	}

	static T Get<T>(object o, string field)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return (T)f.GetValue(o);
		}
		throw new ArgumentException(field);
	}

	static GameObject Child(GameObject parent, string name, params Type[] comps)
	{
		GameObject go = new GameObject(name, comps);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	/// <summary>A level prefab as WordsLevelCreator builds it from a text; `words` sets up its words as the inspector would.</summary>
	static WordsLevel Level(string text, Action<List<Word>> words = null)
	{
		return Engine.Asset(() => {
			WordsLevelCreator creator = new GameObject("Creator").AddComponent<WordsLevelCreator>();
			creator.levelName = "Level";
			creator.levelText = text;
			creator.textSetup = new WordsLevel.TextSetup(new Font(), 200, 1, Color.white, 10f, 600f, 60f, 0f, false, "Default", 0);
			creator.collidersSetup = new WordsLevel.CollidersSetup(-10f, 20f, 20f);
			creator.createWordsLevel();
			WordsLevel level = Get<GameObject>(creator, "_wordsLevelContainer").GetComponent<WordsLevel>();
			Set(level, "_playerSetup", new WordsLevel.PlayerSetup(0, 10f, 0f));
			Set(level, "_audioSetup", new AudioClipData());
			Set(level, "_cameraSetup", new WordsLevel.CameraSetup(CameraWordsLevel.MovementType.STATIC, 0, false, Vector3.zero, 0, 0, 0));
			Set(level, "_independentEntity", new WordEntity[0]);
			words?.Invoke(level.wordList);
			return level.gameObject;
		}).GetComponent<WordsLevel>();
	}

	static PlayerBase Hero()
	{
		GameObject p = new GameObject("Player", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource), typeof(WordEntitySounds));
		p.tag = "Player";
		p.GetComponent<CircleCollider2D>().radius = 20f;
		GameObject anim = Child(p, "Haimrik_Avatar", typeof(Animator), typeof(AnimationEventsController), typeof(WordEntitySounds));
		GameObject buttons = Child(anim, "ProcessButtons", typeof(Animator), typeof(AnimationEventsController), typeof(ProcessButtons));
		Child(p, "DetectCollision", typeof(DetectCollision));
		GameObject hand = Child(p, "Hand", typeof(HandCollision));
		GameObject take = Child(p, "TakeItem", typeof(Animator), typeof(AudioSource));
		AnimationTakeItem item = take.AddComponent<AnimationTakeItem>();
		item.item1 = Child(Child(take, "Card1", typeof(SpriteRenderer)), "Item1").AddComponent<SpriteRenderer>();
		item.item2 = Child(Child(take, "Card2", typeof(SpriteRenderer)), "Item2").AddComponent<SpriteRenderer>();
		PlayerTutorialDetector tuto = Child(p, "Tutorial").AddComponent<PlayerTutorialDetector>();
		tuto.tutorial = Child(tuto.gameObject, "Hint", typeof(SpriteRenderer));
		GameObject life = Child(p, "Name", typeof(TextMesh), typeof(TextLifeBar), typeof(TextLayer));
		life.GetComponent<TextMesh>().text = "Haimrik";
		Child(life, "Paper", typeof(SpriteRenderer));
		TextLifeBar bar = life.GetComponent<TextLifeBar>();
		bar.splashBlood = Child(life, "Splash").AddComponent<Animator>();
		PlayerBase hero = p.AddComponent<PlayerBase>();
		hero.hand = hand;
		hero.tutorialDetector = tuto;
		hero.nameLifeBar = bar;
		return hero;
	}

	/// <summary>The stage scene: camera, game controller, input, pause HUD, the levels manager with its levels and the hero.</summary>
	static void Stage(params WordsLevel[] levels)
	{
		AnimatorStates.Behaviours.Clear();
		AnimatorStates.Behaviours.Add(typeof(AnimationController));
		Engine.RegisterPrefab("Prefabs/FX/DyingFX/Haimrik_dyingFx", Engine.Asset(() => new GameObject("Haimrik_dyingFx", typeof(Animator))));
		Engine.RegisterScene("WordStage_1_Dream", () => {
			GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource), typeof(CameraWordsLevel), typeof(Fade));
			cam.tag = "MainCamera";
			cam.GetComponent<Fade>().blackFade = Child(cam, "Black", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			new GameObject("GameController", typeof(GameController), typeof(DataController));
			new GameObject("InputManager", typeof(Rewired.InputManager));
			GameObject pause = new GameObject("HudPause", typeof(WordEntitySounds), typeof(AudioSource));
			GameObject menu = Child(Child(Child(pause, "Canvas"), "Panel"), "Menu", typeof(Menu));
			foreach (string entry in new[] { "Music", "Effects" })
				Child(Child(menu, entry, typeof(Button)), "Text", typeof(Text)).transform.parent.gameObject.AddComponent<Element>().OnInit = new UnityEngine.Events.UnityEvent();
			MenuActions actions = menu.AddComponent<MenuActions>();
			actions.sliderMusic = Child(menu, "SliderMusic", typeof(Slider)).GetComponent<Slider>();
			actions.sliderEffect = Child(menu, "SliderEffect", typeof(Slider)).GetComponent<Slider>();
			actions.toggle = Child(menu, "Invert", typeof(Toggle)).GetComponent<Toggle>();
			new GameObject("GlobalEvents").AddComponent<GlobalEvents>().hudPause = pause;
			WordsLevelsManager manager = new GameObject("WordsLevelsManager").AddComponent<WordsLevelsManager>();
			manager.wordsLevelsEnglish = levels;
			manager.nextSceneName = "WordStage_2_Murdock_First_Fight";
			manager.finalFadeSpeed = 2f;
			manager.player = Hero();
		});
	}

	/// <summary>Loads the stage and waits until GameController's start-up has activated the first level.</summary>
	static WordsLevelsManager Play(params WordsLevel[] levels)
	{
		Stage(levels);
		SceneManager.LoadScene("WordStage_1_Dream");
		Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<WordsLevelsManager>()?.currentLevel != null, 200);
		return UnityEngine.Object.FindObjectOfType<WordsLevelsManager>();
	}

	static string Saved()
	{
		string file = System.IO.Path.Combine(Application.persistentDataPath, DataController.slotName, DataController.fileName);
		return System.IO.File.Exists(file) ? System.IO.File.ReadAllText(file) : "";
	}

	// ---- 1. level runtime ----

	[Fact]
	public void LevelEndStartsTheNextLevelAndSaves()
	{
		World.Fresh();
		GameController.resetSaveValues();
		WordsLevelsManager manager = Play(Level("the hero walks"), Level("into the dark wood"));
		Assert.Equal(0, manager.indexLevel);
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => manager.indexLevel == 1, 300), "the hero never reached the level end");
		Assert.False(manager.levels[0].gameObject.activeSelf);
		Assert.True(manager.levels[1].gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => Saved().Contains("\"numQuestLevel\": 1"), 60), "the new level was not saved");
		Assert.Equal(manager.levels[1].wordList[0].transform.position.x, manager.player.transform.position.x, 1);
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "WordStage_2_Murdock_First_Fight", 600), "the next scene never loaded");
		Assert.Equal(3, GameController.instance.gameStatsGetValueProgress);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DeathRestartsTheLevelAndCountsADeath()
	{
		World.Fresh();
		GameController.resetSaveValues();
		WordsLevelsManager manager = Play(Level("the hero falls here"));
		PlayerBase hero = (PlayerBase)manager.player;
		Vector3 start = hero.transform.position;
		InputState.SetAxis("Horizontal", 1f);
		Engine.RunUntil(() => hero.transform.position.x > start.x + 60, 200);
		InputState.SetAxis("Horizontal", 0f);
		int restarts = 0;
		manager.levelRestartEvent += level => restarts++;
		hero.showDamage(WordEntity.Element.FIRE, 12);
		bool restarted = Engine.RunUntil(() => restarts == 1, 400);
		System.IO.File.WriteAllText("/tmp/h12/err.txt", World.Errors() + $"\nhealth={hero.health} st={PlayerMachine.instace.currentState} pos={hero.transform.position}");
		Assert.True(restarted, "the level never restarted");
		Assert.Equal(1, GameController.instance.gameStatsGetValueDeath);
		Assert.Equal(start, hero.transform.position);
		Assert.Equal(12, hero.health);
		Assert.Equal(0, manager.indexLevel);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void Explore()
	{
		World.Fresh();
		Stage(Level("one two three four five six seven eight nine ten eleven twelve thirteen"));
		SceneManager.LoadScene("WordStage_1_Dream");
		Engine.RunFrames(300);
		WordsLevelsManager m = UnityEngine.Object.FindObjectOfType<WordsLevelsManager>();
		System.IO.File.WriteAllText("/tmp/h12/out.txt", $"gc={GameController.instance} init={GameController.instance?.isInitialized} idx={m?.indexLevel} levels={m?.levels.Count} pos={m?.player.transform.position}");
		System.IO.File.WriteAllText("/tmp/h12/err.txt", World.Errors()); Assert.Empty(Engine.Exceptions);
	}
}
