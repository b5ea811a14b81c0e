/*
 * Runs whole words levels the way the stage scene does. Stage registers the scene with its camera,
 * GameController, input, atlas, manager and hero, Level builds level prefabs from a text with
 * WordsLevelCreator, and Play loads the scene and waits until the manager has a current level.
 * Tests then steer the hero through InputState axes and buttons and assert on the level index,
 * save file, hero, words, camera, hints and life bar. Level's fill and Play's dress are where a
 * test sets inspector fields before the assets are used, and Stage starts by resetting
 * GameController's static save values and the shared PlayerMachine.instace.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static World;

/// <summary>Words levels: the scene a words level stage holds, started by GameController.</summary>
public class WordsLevelTests
{
	/// <summary>A level prefab as WordsLevelCreator builds it from a text; `fill` sets up the rest as the inspector would.</summary>
	internal static WordsLevel Level(string text, Action<WordsLevel> fill = null)
	{
		// The creator lays out the text into a WordsLevel held in its private
		// _wordsLevelContainer; the level is built inside Engine.Asset, so the stage receives it
		// as an asset.
		return Engine.Asset(() => {
			WordsLevelCreator creator = new GameObject("Creator").AddComponent<WordsLevelCreator>();
			creator.levelName = "Level";
			creator.levelText = text;
			creator.textSetup = new WordsLevel.TextSetup(new Font(), 200, 1, Color.white, 10f, 600f, 60f, 0f, false, "Default", 0);
			creator.collidersSetup = new WordsLevel.CollidersSetup(-10f, 20f, 20f);
			creator.createWordsLevel();
			WordsLevel level = Get<GameObject>(creator, "_wordsLevelContainer").GetComponent<WordsLevel>();
			// Player, audio, a static camera and an empty independent-entity list are set before
			// fill runs, so fill can replace any of them, as the camera-follow test does with
			// _cameraSetup.
			Set(level, "_playerSetup", new WordsLevel.PlayerSetup(0, 10f, 0f));
			Set(level, "_audioSetup", new AudioClipData());
			Set(level, "_cameraSetup", new WordsLevel.CameraSetup(CameraWordsLevel.MovementType.STATIC, 0, false, Vector3.zero, 0, 0, 0));
			Set(level, "_independentEntity", new WordEntity[0]);
			fill?.Invoke(level);
			return level.gameObject;
		}).GetComponent<WordsLevel>();
	}

	static T Hero<T>(Action<T> dress) where T : PlayerBase
	{
		// The player root carries a body, a radius-20 circle, audio and sounds. The children below
		// give it the avatar animator, word and hand detection, the take-item cards, the tutorial
		// detector, the name life bar and the hint creator.
		GameObject p = new GameObject("Player", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource), typeof(WordEntitySounds));
		p.GetComponent<CircleCollider2D>().radius = 20f;
		GameObject anim = Child(p, "Haimrik_Avatar", typeof(Animator), typeof(AnimationEventsController), typeof(WordEntitySounds), typeof(AnimationEvents));
		GameObject buttons = Child(anim, "ProcessButtons", typeof(Animator), typeof(AnimationEventsController));
		buttons.AddComponent<ProcessButtons>().processButton = Child(buttons, "Button").AddComponent<SpriteRenderer>();
		// The feet are a 10 by 40 trigger tagged Player whose WordCollision points back at the
		// root.
		GameObject feet = Child(p, "WordCollision", typeof(BoxCollider2D));
		feet.GetComponent<BoxCollider2D>().size = new Vector2(10f, 40f);
		feet.GetComponent<BoxCollider2D>().isTrigger = true;
		feet.AddComponent<WordCollision>().player = p;
		feet.tag = "Player";
		Child(p, "DetectCollision", typeof(DetectCollision));
		Child(p, "HandCollision", typeof(HandCollision));
		GameObject hand = Child(anim, "Hand");
		GameObject take = Child(p, "TakeItem", typeof(Animator), typeof(AudioSource));
		AnimationTakeItem item = take.AddComponent<AnimationTakeItem>();
		item.item1 = Child(Child(take, "Card1", typeof(SpriteRenderer)), "Item1").AddComponent<SpriteRenderer>();
		item.item2 = Child(Child(take, "Card2", typeof(SpriteRenderer)), "Item2").AddComponent<SpriteRenderer>();
		PlayerTutorialDetector tuto = Child(p, "Tutorial", typeof(BoxCollider2D)).AddComponent<PlayerTutorialDetector>();
		tuto.tutorial = Child(tuto.gameObject, "Hint", typeof(SpriteRenderer));
		GameObject life = Child(p, "Name", typeof(TextMesh), typeof(TextLifeBar), typeof(TextLayer));
		// The life bar shows the hero's name, which is Warrior unless dress changes it.
		life.GetComponent<TextMesh>().text = "Warrior";
		Child(life, "Paper", typeof(SpriteRenderer));
		TextLifeBar bar = life.GetComponent<TextLifeBar>();
		bar.splashBlood = Child(life, "Splash").AddComponent<Animator>();
		TutorialCreator hints = Child(p, "TutorialCreator").AddComponent<TutorialCreator>();
		// The hint prefab has left, central and right backgrounds, with the text under the right
		// one; the tutorial test finds it as Tutorial(Clone)/RightBackGround/Text.
		hints.tutorialPrefab = Engine.Asset(() => {
			GameObject hint = new GameObject("Tutorial");
			Child(hint, "LeftBackGround", typeof(SpriteRenderer));
			Child(hint, "CentralBackGround").AddComponent<SpriteRenderer>().sprite = new Sprite { rect = new Rect(0, 0, 100, 20) };
			Child(Child(hint, "RightBackGround", typeof(SpriteRenderer)), "Text", typeof(TextMesh));
			return hint;
		});
		T hero = p.AddComponent<T>();
		// dress runs after T is added but before hand, tutorialDetector and nameLifeBar are
		// assigned, so it cannot replace those three.
		dress?.Invoke(hero);
		hero.hand = hand;
		hero.tutorialDetector = tuto;
		hero.nameLifeBar = bar;
		return hero;
	}

	/// <summary>The stage scene: camera, game controller, input, pause HUD, the levels manager with its levels and the hero.</summary>
	static void Stage(params WordsLevel[] levels) { Stage<PlayerBase>(null, levels); }

	/// <summary>The stage with a hero of type T, `dress` setting its inspector fields.</summary>
	static void Stage<T>(Action<T> dress, params WordsLevel[] levels) where T : PlayerBase
	{
		GameController.resetSaveValues();
		PlayerMachine.instace.resetPlayerMachine();
		// Registers AnimationController as an animator behaviour, makes the Down clip call
		// swapItem, and registers the dying-effect prefab under its resource path.
		AnimatorStates.Behaviours.Add(typeof(AnimationController));
		AnimatorStates.Events["Down"] = new[] { (0.5f, "swapItem", (object)null) };
		Engine.RegisterPrefab("Prefabs/FX/DyingFX/Haimrik_dyingFx", Engine.Asset(() => new GameObject("Haimrik_dyingFx", typeof(Animator))));
		// The scene is only registered here; its objects are built when SceneManager.LoadScene
		// loads it.
		Engine.RegisterScene("WordStage_1_Dream", () => {
			GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource), typeof(CameraWordsLevel), typeof(Fade));
			cam.tag = "MainCamera";
			// Fade gets a black MeshRenderer child to fade with.
			cam.GetComponent<Fade>().blackFade = Child(cam, "Black", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			new GameObject("GameController", typeof(GameController), typeof(DataController), typeof(GeneralInformation));
			new GameObject("InputManager", typeof(Rewired.InputManager));
			AtlasController atlas = new GameObject("Atlas").AddComponent<AtlasController>();
			// One empty sprite array is shared by all three atlas fields.
			atlas.spritesKeyBoard = atlas.spritesXbox = atlas.spritesPlay = new Sprite[0];
			Scenes.globalEvents();
			WordsLevelsManager manager = new GameObject("WordsLevelsManager").AddComponent<WordsLevelsManager>();
			// Levels are given only as English levels, so a game in another language finds none.
			manager.wordsLevelsEnglish = levels;
			// After the last level the manager moves on to this scene, which
			// LevelEndStartsTheNextLevelAndSaves waits for.
			manager.nextSceneName = "WordStage_2_Murdock_First_Fight";
			manager.finalFadeSpeed = 2f;
			manager.player = Hero(dress);
		});
	}

	/// <summary>A hand item prefab (a word entity).</summary>
	internal static HandEquipment Item(string name)
	{
		// An item prefab with a body, collider, sprite, audio, sounds and ItemMovement, typed
		// HAND_EQUIPMENT.
		return Engine.Asset(() => {
			GameObject go = new GameObject(name, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(AudioSource), typeof(WordEntitySounds), typeof(ItemMovement));
			Set(go.AddComponent<HandEquipment>(), "_type", WordEntity.Type.HAND_EQUIPMENT);
			return go;
		}).GetComponent<HandEquipment>();
	}

	/// <summary>Makes a word a provider of the given items, as the inspector would.</summary>
	internal static void Provider(Word word, RequirementData[] fusions, params WordEntity[] items)
	{
		word.type = Word.Type.PROVIDER;
		// Unlike Summons in WordEntityLevelTests, the data leave initializeWithLevel unset, so the
		// items come only when the word gives them.
		word.entitiesData = Array.ConvertAll(items, e => new WordEntityData { entity = e, requiredEntity = new WordEntity[0] });
		// A null fusions array becomes an empty one.
		word.requirementEntities = fusions ?? new RequirementData[0];
	}

	/// <summary>Walks the hero right until it stands on the word.</summary>
	internal static void WalkOnto(Player hero, Word word)
	{
		InputState.SetAxis("Horizontal", 1f);
		// Holds the right axis until the hero stands on the word, for at most 300 frames, then
		// releases it and lets 2 frames settle.
		Assert.True(Engine.RunUntil(() => hero.overWord == word, 300), "the hero never reached " + word.text);
		InputState.SetAxis("Horizontal", 0f);
		Engine.RunFrames(2);
	}

	/// <summary>Loads the stage and waits until GameController's start-up has activated the first level.</summary>
	internal static WordsLevelsManager Play(params WordsLevel[] levels) { return Play<PlayerBase>(null, levels); }

	internal static WordsLevelsManager Play<T>(Action<T> dress, params WordsLevel[] levels) where T : PlayerBase
	{
		// The result of RunUntil is not checked, so a stage that never activates a level returns a
		// manager with no current level, or null if no manager exists.
		Stage(dress, levels);
		SceneManager.LoadScene("WordStage_1_Dream");
		Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<WordsLevelsManager>()?.currentLevel != null, 200);
		return UnityEngine.Object.FindObjectOfType<WordsLevelsManager>();
	}

	static string Saved()
	{
		// Reads the save from the persistent data path under DataController's slot and file names;
		// a missing file gives an empty string, which contains nothing.
		string file = System.IO.Path.Combine(Application.persistentDataPath, DataController.slotName, DataController.fileName);
		return System.IO.File.Exists(file) ? System.IO.File.ReadAllText(file) : "";
	}

	// ---- 1. level runtime ----

	[Fact]
	public void LevelEndStartsTheNextLevelAndSaves()
	{
		World.Fresh();
		// With two levels, walking right through the first must end it, switch to level 1, save
		// numQuestLevel 1, and place the hero at the x of level 1's first word to one decimal
		// place.
		WordsLevelsManager manager = Play(Level("the hero walks"), Level("into the dark wood"));
		Assert.Equal(0, manager.indexLevel);
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => manager.indexLevel == 1, 300), "the hero never reached the level end");
		Assert.False(manager.levels[0].gameObject.activeSelf);
		Assert.True(manager.levels[1].gameObject.activeSelf);
		Assert.True(Engine.RunUntil(() => Saved().Contains("\"numQuestLevel\": 1"), 60), "the new level was not saved");
		Assert.Equal(manager.levels[1].wordList[0].transform.position.x, manager.player.transform.position.x, 1);
		// After the last level the manager loads its next scene within 600 frames.
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "WordStage_2_Murdock_First_Fight", 600), "the next scene never loaded");
		Assert.Equal(3, GameController.instance.gameStatsGetValueProgress);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DeathRestartsTheLevelAndCountsADeath()
	{
		World.Fresh();
		// The hero walks more than 60 past its start before taking damage, so the return to the
		// start on restart can be seen.
		WordsLevelsManager manager = Play(Level("the hero falls here"));
		PlayerBase hero = (PlayerBase)manager.player;
		Vector3 start = hero.transform.position;
		InputState.SetAxis("Horizontal", 1f);
		Engine.RunUntil(() => hero.transform.position.x > start.x + 60, 200);
		InputState.SetAxis("Horizontal", 0f);
		int restarts = 0;
		manager.levelRestartEvent += level => restarts++;
		// 12 points of FIRE damage empty the hero, whose full health is 12, since a 1-point hit
		// leaves 11 in AShortNameStaysWholeOnASmallHit. The level restarts once, one death is
		// counted, and health, position and level index are back at their start values.
		hero.showDamage(WordEntity.Element.FIRE, 12);
		Assert.True(Engine.RunUntil(() => restarts == 1, 400), "the level never restarted");
		Assert.Equal(1, GameController.instance.gameStatsGetValueDeath);
		Assert.Equal(start, hero.transform.position);
		Assert.Equal(12, hero.health);
		Assert.Equal(0, manager.indexLevel);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheLineEndTeleportsTheHeroToTheNextLine()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("a long first line of words that wraps over onto the next line of this level"));
		Assert.Equal(2, manager.currentLevel.wordlines.Count);
		Word next = manager.currentLevel.wordlines[1].firstWord;
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => Mathf.Abs(manager.player.transform.position.y - next.transform.position.y - 10f) < 1f, 300), "the hero stayed on the first line");
		Assert.InRange(manager.player.transform.position.x, next.transform.position.x - 30f, next.transform.position.x + 30f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ALanguageWithoutLevelsStartsNothing()
	{
		World.Fresh(language: SystemLanguage.Spanish);
		// Stage and LoadScene are used instead of Play, because Play would wait for a current
		// level that never comes; with Spanish chosen and only English levels, no level exists
		// after 200 frames.
		Stage(Level("only english words"));
		SceneManager.LoadScene("WordStage_1_Dream");
		Engine.RunFrames(200);
		WordsLevelsManager manager = UnityEngine.Object.FindObjectOfType<WordsLevelsManager>();
		Assert.Equal(GameController.LanguageGame.spa, GameController.instance.currentLanguage);
		Assert.Null(manager.currentLevel);
		Assert.Empty(manager.levels);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 2. the hero ----

	[Fact]
	public void CrouchingOnAProviderWordPutsItsItemInHand()
	{
		World.Fresh();
		HandEquipment sword = Item("Sword");
		// Word 2 of "take the sword now" is "sword"; pressing Take while standing on it must put
		// an active instance of the sword prefab under the hero's hand.
		WordsLevelsManager manager = Play(Level("take the sword now", l => Provider(l.wordList[2], null, sword)));
		Player hero = manager.player;
		WalkOnto(hero, manager.currentLevel.wordList[2]);
		InputState.Press("Take");
		Assert.True(Engine.RunUntil(() => hero.currentHandItem != null, 120), "nothing came to hand");
		Assert.True(manager.instanceIsFromPrefab(hero.currentHandItem, sword));
		Assert.Equal(hero.hand.transform, hero.currentHandItem.transform.parent);
		Assert.True(hero.currentHandItem.gameObject.activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 3. word mechanics ----

	[Fact]
	public void ASummonerWordSummonsItsEntity()
	{
		World.Fresh();
		// A bare wolf with only AutonomousEntity; its data leave initializeWithLevel unset, so it
		// stays inactive until the hero walks onto word 2, "wolf".
		AutonomousEntity wolf = Engine.Asset(() => new GameObject("Wolf", typeof(AutonomousEntity))).GetComponent<AutonomousEntity>();
		Set(wolf, "_type", WordEntity.Type.AUTONOMOUS_ENTITY);
		WordsLevelsManager manager = Play(Level("beware the wolf here", l => {
			Word word = l.wordList[2];
			word.type = Word.Type.SUMMONER;
			word.entitiesData = new[] { new WordEntityData { entity = wolf, requiredEntity = new WordEntity[0] } };
			word.requirementEntities = new RequirementData[0];
		}));
		Word summoner = manager.currentLevel.wordList[2];
		// After start-up the word's entity data hold the scene instance, which starts inactive.
		WordEntity instance = summoner.entitiesData[0].entity;
		Assert.False(instance.gameObject.activeSelf);
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => instance.initialized, 300), "the wolf was never summoned");
		Assert.True(instance.gameObject.activeInHierarchy);
		// The summoned wolf stands 10 above its word.
		Assert.Equal(summoner.transform.position + new Vector3(0, 10f, 0), instance.transform.position);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFunctionWordRunsItsFunction()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("now swap these places", l => {
			Word word = l.wordList[1];
			// Word 1, "swap", becomes a FUNCTION word whose ChangeOrderWords moves word 3,
			// "places", to the spot at (100, 200, 0) when the hero presses Take on it.
			word.gameObject.AddComponent<WordFunction>();
			word.type = Word.Type.FUNCTION;
			word.entitiesData = new WordEntityData[0];
			word.requirementEntities = new RequirementData[0];
			ChangeOrderWords order = word.gameObject.AddComponent<ChangeOrderWords>();
			order.words = new[] { l.wordList[3] };
			GameObject spot = Child(l.gameObject, "Spot");
			spot.transform.position = new Vector3(100f, 200f, 0f);
			order.positions = new[] { spot.transform };
		}));
		Word places = manager.currentLevel.wordList[3];
		WalkOnto(manager.player, manager.currentLevel.wordList[1]);
		InputState.Press("Take");
		Assert.True(Engine.RunUntil(() => places.transform.position == new Vector3(100f, 200f, 0f), 120), "the word did not move");
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>"take the sword and sharpen it": the sword word gives a sword, "sharpen" turns a held sword into a sharp one.</summary>
	static WordsLevelsManager Smithy(out HandEquipment sword, out HandEquipment sharp)
	{
		// In "take the sword and sharpen it", word 2 "sword" provides the sword, and word 4
		// "sharpen" provides nothing but fuses a held sword into the sharp one.
		HandEquipment s1 = sword = Item("Sword"), s2 = sharp = Item("SharpSword");
		return Play(Level("take the sword and sharpen it", l => {
			Provider(l.wordList[2], null, s1);
			Provider(l.wordList[4], new[] { new RequirementData { required = s1, result = s2 } });
		}));
	}

	[Fact]
	public void AHeldItemFusesOnItsRequirementWord()
	{
		World.Fresh();
		WordsLevelsManager manager = Smithy(out HandEquipment sword, out HandEquipment sharp);
		Player hero = manager.player;
		WalkOnto(hero, manager.currentLevel.wordList[2]);
		InputState.Press("Take");
		Assert.True(Engine.RunUntil(() => hero.currentHandItem != null, 120));
		// Take is released and 30 frames pass before walking on, so the press on sharpen starts
		// from a released button.
		InputState.Release("Take");
		WordEntity held = hero.currentHandItem;
		Engine.RunFrames(30);
		WalkOnto(hero, manager.currentLevel.wordList[4]);
		InputState.Press("Take");
		// The held sword is replaced by an instance of the sharp prefab, and the old one is
		// deactivated.
		Assert.True(Engine.RunUntil(() => manager.instanceIsFromPrefab(hero.currentHandItem, sharp), 120), "the sword was not sharpened");
		Assert.False(held.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CrouchingOnAWordWithNothingToGiveFails()
	{
		World.Fresh();
		WordsLevelsManager manager = Smithy(out _, out _);
		Player hero = manager.player;
		// With an empty hand, sharpen has nothing to give or fuse; the hero plays Failed, stays
		// empty-handed and returns to IDLE in the player machine.
		WalkOnto(hero, manager.currentLevel.wordList[4]);
		InputState.Press("Take");
		Assert.True(Engine.RunUntil(() => hero.animationManager.currentAnimation == "Failed", 120), "no failure shown");
		Assert.Null(hero.currentHandItem);
		Assert.True(Engine.RunUntil(() => PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.IDLE, 120), "the hero stays stuck");
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 4. camera ----

	[Fact]
	public void TheCameraFollowsTheHero()
	{
		World.Fresh();
		// fill replaces the static camera setup with a HORIZONTAL one.
		WordsLevelsManager manager = Play(Level("the camera keeps up with the running hero", l =>
			Set(l, "_cameraSetup", new WordsLevel.CameraSetup(CameraWordsLevel.MovementType.HORIZONTAL, 0, false, Vector3.zero, 0, -1000f, 1000f))));
		Transform cam = Camera.main.transform;
		Player hero = manager.player;
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => hero.transform.position.x > 100f, 300));
		InputState.SetAxis("Horizontal", 0f);
		// Once the hero is past x 100 the camera has moved right of 0, and it then closes to
		// within 5 of the hero.
		Assert.True(cam.position.x > 0f, "the camera stayed behind");
		Assert.True(Engine.RunUntil(() => Mathf.Abs(cam.position.x - hero.transform.position.x) < 5f, 300), "the camera never caught up");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheStaticCameraSentWhereItStandsFinishesItsMove()
	{
		World.Fresh();
		Play(Level("the camera is already where the scene wants it"));
		CameraWordsLevel cam = Camera.main.GetComponent<CameraWordsLevel>();
		Engine.RunFrames(30);
		bool arrived = false;
		// Sending the static camera to where it already stands must still call the completion
		// callback within 60 frames.
		cam.moveStaticCameraToPosition(cam.transform.position, 1f, () => arrived = true);
		Assert.True(Engine.RunUntil(() => arrived, 60), "the camera move never ended");
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 5. tutorial hints ----

	[Fact]
	public void ATutorialSpotShowsItsHint()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("run along the words", l => {
			// A 20 by 100 trigger tagged TUTORIALRUN sits on the first word line at word 1; no
			// hint exists until the hero walks into it, and the hint's text must then read " =
			// Move".
			GameObject zone = Child(l.wordlines[0].gameObject, "RunSpot", typeof(BoxCollider2D));
			zone.GetComponent<BoxCollider2D>().size = new Vector2(20f, 100f);
			zone.GetComponent<BoxCollider2D>().isTrigger = true;
			zone.transform.position = l.wordList[1].transform.position;
			zone.tag = TagsAndLayers.TUTORIALRUN;
		}));
		TutorialCreator hints = manager.player.GetComponentInChildren<TutorialCreator>();
		Assert.Null(hints.transform.Find("Tutorial(Clone)"));
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => hints.transform.Find("Tutorial(Clone)") != null, 300), "no hint shown");
		Assert.Equal(" = Move", hints.transform.Find("Tutorial(Clone)/RightBackGround/Text").GetComponent<TextMesh>().text);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 6. HUD ----

	[Fact]
	public void TheLifeBarDropsOnAHit()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("a hit hurts"));
		Player hero = manager.player;
		TextMesh name = hero.nameLifeBar.GetComponent<TextMesh>();
		// Damage is applied only once the player machine is IDLE after start-up.
		Assert.True(Engine.RunUntil(() => PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.IDLE, 120));
		Assert.Equal("Warrior", name.text);
		// After 6 of the 12 points are taken, the first four letters stay plain and the remaining
		// three go inside a colour tag; the colour itself is left unchecked.
		hero.showDamage(WordEntity.Element.FIRE, 6);
		Assert.Equal(6, hero.health);
		Assert.StartsWith("Warr<color=#", name.text);
		Assert.EndsWith(">ior</color>", name.text);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AShortNameStaysWholeOnASmallHit()
	{
		World.Fresh();
		// dress renames the hero to Hero through its life bar's TextMesh before the scene runs.
		WordsLevelsManager manager = Play<PlayerBase>(h => h.GetComponentInChildren<TextLifeBar>().GetComponent<TextMesh>().text = "Hero", Level("a hit hurts"));
		Player hero = manager.player;
		TextMesh name = hero.nameLifeBar.GetComponent<TextMesh>();
		Assert.True(Engine.RunUntil(() => PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.IDLE, 120));
		// A 1-point hit leaves 11 of 12 points and keeps the four-letter name unchanged, with no
		// colour tag.
		hero.showDamage(WordEntity.Element.FIRE, 1);
		Assert.Equal(11, hero.health);
		Assert.Equal("Hero", name.text);
		Assert.Empty(Engine.Exceptions);
	}
}
