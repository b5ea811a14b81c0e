using System.Reflection;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class BossTests
{
	// An inspector-set (serialized) field.
	static void Set(object o, string field, object v)
	{
		for (System.Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(o, v); return; }
		}
		throw new System.MissingFieldException(field);
	}

	static T Child<T>(GameObject parent, string name, string tag = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		go.transform.parent = parent == null ? null : parent.transform;
		return go.AddComponent<T>();
	}

	// The camera, the hero and the levels manager of a words level scene.
	static WordsLevelsManager Scene()
	{
		Camera cam = Child<Camera>(null, "Main Camera", "MainCamera");
		cam.orthographicSize = 540;
		cam.gameObject.AddComponent<AudioSource>();
		cam.gameObject.AddComponent<Fade>().blackFade = cam.gameObject.AddComponent<MeshRenderer>();
		cam.gameObject.AddComponent<CameraWordsLevel>();
		Player hero = Child<Player>(null, "Player_diffuse", "Player");
		Child<Animator>(hero.gameObject, "Haimrik_Avatar");
		GameObject target = Child<Transform>(Child<Transform>(hero.gameObject, "TargetViewPivots").gameObject, "Target").gameObject;
		Child<Transform>(target, "Point"); Child<Transform>(target, "Sight");
		WordsLevelsManager manager = Child<WordsLevelsManager>(null, "WordsLevelsManager");
		manager.player = hero;
		return manager;
	}

	// A level as BossLevelCreator builds it from its two texts (one text for a cut scene).
	static WordsLevel Level(WordsLevelsManager manager, string first, string second)
	{
		BossLevelCreator creator = Child<BossLevelCreator>(null, "Creator");
		creator.wordPrefab = new GameObject("word");
		creator.wordPrefab.AddComponent<TextMesh>(); creator.wordPrefab.AddComponent<MeshRenderer>();
		creator.levelName = first; creator.firstText = first; creator.secondText = second ?? first;
		creator.font = new Font(); creator.layerName = ""; creator.fontSize = 40; creator.fontColor = Color.white; creator.wordSpacing = 20; creator.lineHeight = 300;
		Set(creator, "_cuteScene", second == null);
		creator.createWordsLevel();
		WordsLevel level = (WordsLevel)typeof(BossLevelCreator).GetField("_levelController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(creator);
		Set(level, "_wordsLevelType", second == null ? WordsLevel.WordsLevelType.WORD_GAME : WordsLevel.WordsLevelType.BOSS_LEVEL);
		Set(level, "_playerSetup", new WordsLevel.PlayerSetup(0, 0, 0));
		Set(level, "_audioSetup", new AudioClipData());
		Set(level, "_cameraSetup", new WordsLevel.CameraSetup(CameraWordsLevel.MovementType.STATIC, 0, false, Vector3.zero, 0, 0, 0));
		Set(level, "_independentEntity", new WordEntity[0]);
		level.setManagerReference(manager);
		manager.levels.Add(level);
		return level;
	}

	// Murdock as the boss level holds him: walker, sounds, animator with its state timer, the word over his head, arm and hand.
	static Boss Murdock(WordsLevel level)
	{
		Boss boss = Child<BossMovement>(null, "Murdock").gameObject.AddComponent<Boss>();
		boss.gameObject.AddComponent<AudioSource>(); boss.gameObject.AddComponent<WordEntitySounds>();
		boss.animator = Child<Animator>(boss.gameObject, "Animations");
		boss.animator.gameObject.AddComponent<StateManager>(); boss.animator.gameObject.AddComponent<AnimationEventsController>();
		GameObject name = Child<TextMesh>(boss.gameObject, "Name").gameObject;
		name.AddComponent<MeshRenderer>(); Child<SpriteRenderer>(name, "BG");
		boss._changeColorWord = name.AddComponent<ChangeColorWord>();
		boss._changeColorWord.splashBlood = Child<Animator>(name, "Blood");
		Child<SpriteRenderer>(boss._changeColorWord.splashBlood.gameObject, "Splash");
		boss.animArmBoss = Child<Animator>(Child<Transform>(null, "Arm").gameObject, "ArmAnim");
		boss.puff = Child<ParticleSystem>(boss.gameObject, "Puff");
		Child<SpriteRenderer>(boss.gameObject, "Hand", "HandBoss");
		var words = level.wordlines[0].words;
		Set(boss, "_icebergWord", words[1].transform); Set(boss, "_wandWord", words[2].transform);
		Set(boss, "_beamsWord", words[3].transform); Set(boss, "_againWord", words[0].transform);
		BossLevelManager blm = level.GetComponent<BossLevelManager>();
		blm.boss = boss; blm.spaceLeft = -2000; blm.spaceRight = 2000;
		blm.snowEffect = new GameObject("Snow"); blm.blizzardDissapear = new GameObject("Blizzard");
		return boss;
	}

	// The boss level first, a plain level after it; the manager activates the first as its start-up does.
	static Boss MurdockLevel(out WordsLevelsManager manager, out WordsLevel next)
	{
		if (!AnimatorStates.Behaviours.Contains(typeof(AnimationController))) AnimatorStates.Behaviours.Add(typeof(AnimationController));
		WordsLevelsManager m = Scene();
		WordsLevel after = null; Boss boss = null;
		Engine.Setup(() =>
		{
			WordsLevel level = Level(m, "the hero walks on", "ice wand beams again");
			after = Level(m, "after the storm", null);
			boss = Murdock(level);
		});
		Camera.main.GetComponent<CameraWordsLevel>().initialize(m.player);
		m.activeNextLevel();
		Engine.RunFrames(120);
		manager = m; next = after;
		return boss;
	}

	[Fact]
	public void MurdockDiesOfThreeWandHitsAndTheNextLevelStarts()
	{
		World.Fresh();
		Boss boss = MurdockLevel(out WordsLevelsManager manager, out WordsLevel next);
		for (int hit = 0; hit < 3; hit++)
		{
			boss.overWord = manager.levels[0].wordlines[0].words[2];	// the wand, as WordCollision sets it
			boss.showDown();
			boss.showDamage();	// the lightning's strike
			Engine.RunFrames(360);
		}
		Assert.Equal(0, boss.currentHealth);
		Assert.True(Engine.RunUntil(() => manager.currentLevel == next, 300));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MurdockWithoutTheWandTakesNoDamage()
	{
		World.Fresh();
		Boss boss = MurdockLevel(out WordsLevelsManager manager, out WordsLevel next);
		boss.overWord = manager.levels[0].wordlines[0].words[1];	// the iceberg word
		boss.showDown();
		boss.showDamage();
		Engine.RunFrames(120);
		Assert.Equal(3, boss.currentHealth);
		Assert.Equal(0, manager.indexLevel);
		Assert.Empty(Engine.Exceptions);
	}
}
