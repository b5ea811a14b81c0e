/*
 * Builds two cooperative levels in code, a garden and a battle, and drives them one frame at a
 * time with simulated input. The tests check level progress, the handover of controls between the
 * heroes, damage, death and restarts. Each test starts from World.Fresh and builds its level with
 * WordsLevelTests.Level, whose callback adds the scene parts. WordsLevelTests.Play then queues a
 * "next" level behind it, so manager.indexLevel moving from 0 to 1 marks the end of the level.
 * Madeleine and Switch are shared by Garden and Battle, and Battle hands the controller under test
 * to a fill callback. Every test ends by requiring Engine.Exceptions to be empty.
 */
using System;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static SpecialLevelTests;

/// <summary>Witter and Madeleine: two heroes in one level, the switch between them, the garden and the battle.</summary>
public class CoopTests
{
	/// <summary>Madeleine as the level holds her: body, animator with clip events, process buttons, life bar, word sensors and
	/// a defense collider tagged Player (the goals look for it).</summary>
	static PlayerMadeleine Madeleine(GameObject level, int life)
	{
		// Each entry fires eventAnimationCompleted with a short clip name at 0.1 into the clip.
		// This lets her appear, dying and hurt animations report that they have finished without
		// real clips.
		AnimatorStates.Events["PlayerMadeleine_appear"] = new[] { (0.1f, "eventAnimationCompleted", (object)"appear") };
		AnimatorStates.Events["MomWarrior_dying"] = new[] { (0.1f, "eventAnimationCompleted", (object)"dying") };
		AnimatorStates.Events["PlayerMadeleine_hurt"] = new[] { (0.1f, "eventAnimationCompleted", (object)"hurt") };
		// The body is tagged Npc, while the Defense child below is tagged Player. She starts at x
		// = 3000, and the switch and abyss tests read her position from there.
		GameObject m = Child(level, "Madeleine", typeof(Rigidbody2D), typeof(AudioSource), typeof(WordEntitySounds), typeof(PlayerMadeleineMovement), typeof(PlayerMadeleineAnimations), typeof(CircleCollider2D));
		m.tag = "Npc";
		m.transform.position = new Vector3(3000, 0, 0);
		Child(m, "Anim", typeof(Animator), typeof(AnimationEventsController));
		// ProcessButtons is added after its animator and event controller exist. Its processButton
		// sprite sits on a Button child.
		ProcessButtons process = Child(m, "Process", typeof(Animator), typeof(AnimationEventsController)).AddComponent<ProcessButtons>();
		process.processButton = Child(process.gameObject, "Button").AddComponent<SpriteRenderer>();
		GameObject name = Child(m, "Name", typeof(TextMesh), typeof(MeshRenderer));
		name.GetComponent<TextMesh>().text = "Madeleine";
		Child(name, "Paper");
		// The life bar goes on the Name object, beside the TextMesh and the Paper child. Its
		// splashBlood animator lives on a Splash child.
		TextLifeBar bar = name.AddComponent<TextLifeBar>();
		bar.splashBlood = Child(name, "Splash", typeof(Animator)).GetComponent<Animator>();
		GameObject defense = Child(m, "Defense", typeof(BoxCollider2D));
		defense.tag = "Player";
		// Set writes private fields by name. The switch test expects this speed to carry her more
		// than 50 units in 20 frames of full right input.
		Set(m.GetComponent<PlayerMadeleineMovement>(), "_movementSpeed", 300f);
		PlayerMadeleineFSM fsm = m.AddComponent<PlayerMadeleineFSM>();
		// Both word sensors are placed at her own position, so they overlap her from the first
		// frame.
		Set(fsm, "_wordTrigger", Detector(m, "WordTrigger", m.transform.position));
		Set(fsm, "_wordActivator", Detector(m, "WordActivator", m.transform.position));
		Set(fsm, "_handBone", Child(m, "Hand").transform);
		Set(fsm, "_process", process);
		Set(fsm, "_lifeBar", bar);
		Set(fsm, "_useTuto", Child(m, "UseTuto").AddComponent<SpriteRenderer>());
		Set(fsm, "_colliderDefense", defense);
		// PlayerMadeleine is added last, once the FSM holds all its parts. With the tests' life of
		// 3, one blow leaves currentLife at 2, and a restart is expected to bring it back to 3.
		Set(m.AddComponent<PlayerMadeleine>(), "_life", life);
		return m.GetComponent<PlayerMadeleine>();
	}

	/// <summary>The thunder ray and sounds the switch needs, on the level object with the tutorial hint.</summary>
	static void Switch(GameObject level)
	{
		level.AddComponent<WordEntitySounds>();
		// The switch object lives on the level itself. ChangePlayerHandsControlToMadeleineAndBack
		// checks that its Ray child is active after a handover.
		SwitchCooperativePlayers sw = level.AddComponent<SwitchCooperativePlayers>();
		sw.ray = Child(level, "Ray", typeof(Animator)).GetComponent<Animator>();
		Child(sw.ray.gameObject, "Bolt", typeof(SpriteRenderer));
		sw.soundRay = Child(level, "RaySound", typeof(AudioSource), typeof(WordEntitySounds)).GetComponent<WordEntitySounds>();
		level.AddComponent<TutorialChangePlayer>().posTuto = Child(level, "TutoSpot").transform;
	}

	// ---- the garden: each hero has a goal; the level ends only when both are in ----

	static LevelWitterMadeleineTheGarden Garden(out WordsLevelsManager manager)
	{
		// The garden's words are seeds, soil and vine. Madeleine starts with 3 life.
		World.Fresh();
		WordsLevel level = WordsLevelTests.Level("seeds soil vine", l => {
			GameObject go = l.gameObject;
			Madeleine(go, 3);
			Switch(go);
			WaterTank tank = Child(go, "WaterTank").AddComponent<WaterTank>();
			Child(tank.gameObject, "Anim", typeof(Animator));
			LevelWitterMadeleineTheGarden c = go.AddComponent<LevelWitterMadeleineTheGarden>();
			Set(c, "_waterTank", tank);
			// Both goals sit far above the level, at y = 5000 and y = 6000, so neither hero counts
			// as arrived until a test moves a goal onto that hero.
			Set(c, "_madeleineFinal", Detector(go, "MadeleineGoal", new Vector3(0, 5000, 0)));
			Set(c, "_witterFinal", Detector(go, "WitterGoal", new Vector3(0, 6000, 0)));
			Set(c, "_standRadius", 100000f);
			// The second wordline is added before the conversion, so ConvertAll yields one floor
			// entry per line. Each entry gets speed 100, nothing to move, and its own new L and R
			// limit children.
			l.wordlines.Add(Child(go, "Wordline 2").AddComponent<Wordline>());
			Set(c, "_floorElements", Array.ConvertAll(l.wordlines.ToArray(), w => new ScrollableLevelController.ScrollingFloorInfo {
				wordline = w, speed = 100, entitiesToMove = new WordEntity[0], objectsToMove = new Transform[0],
				floorLimitLeft = Child(go, "L").transform, floorLimitRight = Child(go, "R").transform }));
		});
		// The controller was added inside the level callback, so it is looked up by type once play
		// has started.
		manager = WordsLevelTests.Play(level, WordsLevelTests.Level("next"));
		return UnityEngine.Object.FindObjectOfType<LevelWitterMadeleineTheGarden>();
	}

	[Fact]
	public void GardenEndsOnlyWhenBothHeroesReachTheirGoals()
	{
		LevelWitterMadeleineTheGarden garden = Garden(out WordsLevelsManager manager);
		Assert.NotNull(garden);
		// Thirty frames let both heroes settle before a goal is moved.
		Engine.RunFrames(30);
		Transform level = garden.transform;
		level.Find("WitterGoal").position = manager.player.transform.position;
		Engine.RunFrames(5);
		Assert.Equal(0, manager.indexLevel); // Witter alone is not enough
		// Moving the second goal onto Madeleine completes the pair. The level is then allowed 10
		// frames to advance.
		level.Find("MadeleineGoal").position = level.Find("Madeleine").position;
		Assert.True(Engine.RunUntil(() => manager.indexLevel == 1, 10), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	// ---- the switch: ChangePlayer hands the controls to the other hero, only when the one giving them up is ready ----

	static void ChangePlayer()
	{
		// One frame pressed, then one frame released, makes a single tap. The next tap therefore
		// always starts from a released button.
		InputState.Press("ChangePlayer");
		Engine.RunFrames(1);
		InputState.Release("ChangePlayer");
		Engine.RunFrames(1);
	}

	[Fact]
	public void ChangePlayerHandsControlToMadeleineAndBack()
	{
		LevelWitterMadeleineTheGarden garden = Garden(out WordsLevelsManager manager);
		PlayerBase hero = (PlayerBase)manager.player;
		Transform madeleine = garden.transform.Find("Madeleine");
		// A switch is only tried once Witter reports isReadySwitch, with up to 120 frames allowed
		// for that.
		Assert.True(Engine.RunUntil(() => hero.isReadySwitch, 120), World.Errors());
		ChangePlayer();
		Assert.True(hero.isWaiting);
		Assert.True(garden.transform.Find("Ray").gameObject.activeSelf);
		// Only Madeleine may move under the axis input: she must gain more than 50 units while
		// Witter's x stays exactly where it was.
		float heroX = hero.transform.position.x, x = madeleine.position.x;
		InputState.SetAxis("Horizontal", 1f);
		Engine.RunFrames(20);
		Assert.True(madeleine.position.x > x + 50, World.Errors());
		Assert.Equal(heroX, hero.transform.position.x);
		InputState.SetAxis("Horizontal", 0f);
		Engine.RunFrames(2);
		InputState.Press("Jump"); // in the air she is not ready to give the controls back
		Engine.RunFrames(1);
		InputState.Release("Jump");
		ChangePlayer();
		Assert.True(hero.isWaiting);
		// Clearing her velocity and putting a Floor-tagged body where she stands makes her
		// grounded. Two frames later the tap is accepted, and isWaiting turns false.
		madeleine.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		Body("Floor", "Floor", madeleine.position, false); // she lands
		Engine.RunFrames(2);
		ChangePlayer();
		Assert.False(hero.isWaiting);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- Madeleine hurt and killed: a hit below her life hurts her; the abyss kills her and the level restarts ----

	[Fact]
	public void MadeleineFallingIntoTheAbyssRestartsTheLevel()
	{
		LevelWitterMadeleineTheGarden garden = Garden(out WordsLevelsManager manager);
		PlayerMadeleine madeleine = garden.GetComponentInChildren<PlayerMadeleine>();
		Engine.RunFrames(30);
		// The death counter is read before the fall, and restarts are counted through
		// levelRestartEvent. Both checks therefore measure only what this test causes.
		int restarts = 0, deaths = GameController.instance.gameStatsGetValueDeath;
		manager.levelRestartEvent += l => restarts++;
		// A blow of 1 against 3 life leaves 2, which is below a kill. She must become ready to
		// switch again within 60 frames and must not be dead.
		madeleine.registerDamage(1); // a soldier's blow
		Assert.Equal(2, madeleine.GetComponent<PlayerMadeleineFSM>().currentLife);
		Assert.True(Engine.RunUntil(() => madeleine.isReadySwitch, 60), World.Errors());
		Assert.False(madeleine.isDead());
		// A UniversalDeathTrigger at her position must kill her within 5 frames. A single restart
		// must then follow within 300 frames, adding exactly one death to the stats.
		Body("Abyss", null, madeleine.transform.position, true, typeof(UniversalDeathTrigger));
		Assert.True(Engine.RunUntil(() => madeleine.isDead(), 5), World.Errors());
		Assert.True(Engine.RunUntil(() => restarts == 1, 300), World.Errors());
		Assert.Equal(deaths + 1, GameController.instance.gameStatsGetValueDeath);
		Engine.RunFrames(5);
		Assert.Equal(3, madeleine.GetComponent<PlayerMadeleineFSM>().currentLife);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- the battle: both heroes scroll their own lines; the level ends when both are in their goals ----

	/// <summary>A battle level: Madeleine, the switch, a line mover per hero, their start spots, two words whose entities
	/// ride the second line; `fill` adds the controller.</summary>
	internal static T Battle<T>(out WordsLevelsManager manager, Func<GameObject, Word[], Wordline, T> fill) where T : Component
	{
		// The battle's two words are soldier and hole. Each one gets a Soldier(1) entity under the
		// level, with no required entities.
		World.Fresh();
		WordsLevel level = WordsLevelTests.Level("soldier hole", l => {
			GameObject go = l.gameObject;
			Madeleine(go, 3);
			Switch(go);
			foreach (Word w in l.wordList)
			{
				WordEntity e = WordEntityTests.Soldier(1);
				e.transform.SetParent(go.transform);
				w.entitiesData = new[] { new WordEntityData { entity = e, requiredEntity = new WordEntity[0] } };
			}
			Wordline second = Child(go, "Wordline 2").AddComponent<Wordline>();
			l.wordlines.Add(second);
			// The start spots at x = 1000 for Madeleine and x = -500 for Witter are what
			// BattleEndsWhenMadeleineAndThenWitterReachTheirGoals expects the heroes to be moved
			// to.
			Child(go, "InitMadeleine").transform.position = new Vector3(1000, 0, 0);
			Child(go, "InitPlayer").transform.position = new Vector3(-500, 0, 0);
			foreach (string name in new[] { "LineHero", "LineMadeleine" })
			{
				MoveLineByEntity line = Child(go, name).AddComponent<MoveLineByEntity>();
				line.limitLineRight = -1000; line.spaceLeft = -2000; line.spaceRight = 2000; line.speed = 300;
			}
			// fill runs last, so every child it looks up by name (LineHero, LineMadeleine,
			// InitMadeleine, InitPlayer) already exists.
			fill(go, l.wordList.ToArray(), second);
		});
		manager = WordsLevelTests.Play(level, WordsLevelTests.Level("next"));
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	[Fact]
	public void BattleEndsWhenMadeleineAndThenWitterReachTheirGoals()
	{
		ControllerWitterMadeleine c = Battle(out WordsLevelsManager manager, (go, words, second) => {
			ControllerWitterMadeleine ctrl = go.AddComponent<ControllerWitterMadeleine>();
			ctrl.soldierMadeleine = words[0];
			ctrl.hole = words[1];
			ctrl.listWordToShow = new System.Collections.Generic.List<Word>();
			ctrl._madeleineFinal = Detector(go, "MadeleineGoal", new Vector3(0, 5000, 0));
			ctrl._witterFinal = Detector(go, "WitterGoal", new Vector3(0, 6000, 0));
			ctrl.moveLineHaimrik = go.transform.Find("LineHero").GetComponent<MoveLineByEntity>();
			ctrl.moveLineMadeleine = go.transform.Find("LineMadeleine").GetComponent<MoveLineByEntity>();
			ctrl.initPosMadeleine = go.transform.Find("InitMadeleine");
			ctrl.initPosPlayer = go.transform.Find("InitPlayer");
			return ctrl;
		});
		Engine.RunFrames(30);
		Transform level = c.transform, madeleine = level.Find("Madeleine");
		Assert.Equal(1000f, madeleine.position.x);
		Assert.Equal(-500f, manager.player.transform.position.x);
		// The hole word's entity is expected to have been moved under the second wordline.
		Assert.Same(c.GetComponent<WordsLevel>().wordlines[1].transform, c.hole.entitiesData[0].entity.transform.parent);
		level.Find("MadeleineGoal").position = madeleine.position;
		Engine.RunFrames(5);
		Assert.Equal(0, manager.indexLevel);
		level.Find("WitterGoal").position = manager.player.transform.position;
		Assert.True(Engine.RunUntil(() => manager.indexLevel == 1, 10), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void VampireBattleStartsAtNightAndTurnsToDay()
	{
		ControllerWitterMadeleineVampire c = Battle(out WordsLevelsManager manager, (go, words, second) => {
			ControllerWitterMadeleineVampire ctrl = go.AddComponent<ControllerWitterMadeleineVampire>();
			ctrl.vampires = words[0];
			// The vampires word now carries two entities: its own soldier and the one first made
			// for the rock word.
			words[0].entitiesData = new[] { words[0].entitiesData[0], words[1].entitiesData[0] };
			ctrl.rock = words[1];
			ctrl._dayAnimator = Child(go, "Day", typeof(Animator)).GetComponent<Animator>();
			ctrl.moveLineHaimrik = go.transform.Find("LineHero").GetComponent<MoveLineByEntity>();
			ctrl.moveLineMadeline = go.transform.Find("LineMadeleine").GetComponent<MoveLineByEntity>();
			ctrl.initPosMadeleine = go.transform.Find("InitMadeleine");
			ctrl.initPosPlayer = go.transform.Find("InitPlayer");
			return ctrl;
		});
		Engine.RunFrames(5);
		// After 5 frames the level is at night, with ambient intensity 0.5. After changeNigthToDay
		// and 30 frames, the intensity is 1.
		Assert.Equal(0.5f, RenderSettings.ambientIntensity);
		Assert.Equal(1000f, c.transform.Find("Madeleine").position.x);
		c.changeNigthToDay();
		Engine.RunFrames(30);
		Assert.Equal(1f, RenderSettings.ambientIntensity);
		Assert.False(c._dayAnimator.gameObject.activeSelf); // the day scene follows a second later
		Engine.RunFrames(40);
		Assert.True(c._dayAnimator.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WitterDrownsInTheGardenPoolAndTheLevelRestarts()
	{
		Garden(out WordsLevelsManager manager);
		Engine.RunFrames(30);
		int restarts = 0, deaths = GameController.instance.gameStatsGetValueDeath;
		manager.levelRestartEvent += l => restarts++;
		// The pool is placed on Witter's position, so the splash takes him at once.
		GameObject pool = Body("Pool", null, manager.player.transform.position, true, typeof(AudioSource), typeof(WordEntitySounds));
		pool.AddComponent<WaterSplashPlayerBase>().anim = Child(pool, "Splash", typeof(Animator)).GetComponent<Animator>();
		Engine.RunFrames(3);
		Assert.Equal(deaths + 1, GameController.instance.gameStatsGetValueDeath); // once, however long he stays in
		// A drowning player is expected to fall with gravityScale 10.
		Assert.Equal(10f, manager.player.GetComponent<Rigidbody2D>().gravityScale);
		Assert.True(Engine.RunUntil(() => restarts == 1, 200), World.Errors());
		Assert.Equal(deaths + 1, GameController.instance.gameStatsGetValueDeath);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- the scripted Madeleine: she walks from word to word fetching the items; a restart sets her off again ----

	[Fact]
	public void ScriptedMadeleineRestartedDuringHerDetourWalksToTheFirstWordAgain()
	{
		World.Fresh();
		MadeleineCooperativeController c = null;
		Engine.Setup(() => {
			GameObject m = new GameObject("MadeleineScripted");
			m.transform.localScale = new Vector3(-3.5f, 3.5f, 3.5f);
			Child(m, "Anim", typeof(Animator));
			c = m.AddComponent<MadeleineCooperativeController>();
			c.wordsToTake = new System.Collections.Generic.List<Word>();
			// The words lie at x = 100, 200, 300, 150 and 500. The fourth one, at 150, lies behind
			// the third, at 300.
			foreach (float x in new[] { 100f, 200f, 300f, 150f, 500f })
			{
				GameObject w = Child(null, "Word" + x, typeof(BoxCollider2D));
				w.transform.position = new Vector3(x, 0, 0);
				c.wordsToTake.Add(w.AddComponent<Word>());
			}
			Rigidbody2D pot = Child(null, "Pot", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>();
			// The pot is kinematic, so it does not fall while it waits to be carried.
			pot.isKinematic = true;
			c.itemsToTake = new System.Collections.Generic.List<Transform> { pot.transform, Child(null, "Plank").transform };
			c.bridge = Child(null, "Bridge");
			c.boneItem = Child(m, "Hand").transform;
			c.moveLineMadeleine = Child(null, "Line").AddComponent<MoveLineByEntity>();
			c.moveLineMadeleine.spaceLeft = -10000;
			c.moveLineMadeleine.spaceRight = 10000;
		});
		Transform madeleine = c.transform;
		c.init();
		// She is given up to 1200 frames to walk the words before canTakeReceived is set.
		Assert.True(Engine.RunUntil(() => c.canTakeReceived, 1200), World.Errors());
		c.callTakeThirdWord(); // word 3 lies behind her: she turns back for it
		Engine.RunFrames(90);
		// finalize followed by init is the restart. Afterwards she must head back to the first
		// word at x = 100 within 300 frames, and her negative x scale must be the same as at
		// setup.
		c.finalize();
		c.init();
		Assert.True(Engine.RunUntil(() => Mathf.Abs(madeleine.position.x - 100) <= 5, 300), "she walks away from the first word");
		Assert.Equal(new Vector3(-3.5f, 3.5f, 3.5f), madeleine.localScale);
		Assert.Empty(Engine.Exceptions);
	}
}
