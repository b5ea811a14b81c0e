/*
 * Exercises the game's special level controllers by building each one's scene in code, driving the
 * engine frame by frame and asserting on what the controllers change. Scene builds the shared
 * camera, levels manager, player and one level object, then hands that level object to a fill
 * callback; SlideTower and Runner add their level-specific children through it, and CooperChase
 * builds on Runner. Each test starts from World.Fresh, runs frames with Engine.RunUntil or
 * RunFrames, and fires collisions by moving trigger objects onto an actor. Every test ends by
 * requiring Engine.Exceptions to be empty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using LorriFen.Galdano;
using InputManager = Rewired.InputManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using static World;

/// <summary>Runner, ride, co-op and special levels: each level controller as its scene holds it.</summary>
public class SpecialLevelTests
{
	// ---- the scene a special level sits in: main camera, levels manager with its player, the level object ----

	/// <summary>Camera, manager and player, and a level object of the given type under the manager; `fill` adds the
	/// level's own objects. Returns the manager; the first level activates on the next frame.</summary>
	internal static WordsLevelsManager Scene(WordsLevel.WordsLevelType type, Action<GameObject> fill)
	{
		// Assigned inside the setup callback so the method can return it after the engine has run
		// its first frame.
		WordsLevelsManager manager = null;
		// Everything is created inside Engine.Setup so the objects exist together before the first
		// frame; the level's private fields are filled by name through Set.
		Engine.Setup(() => {
			new GameObject("Rewired Input Manager", typeof(InputManager));
			// The keyboard sprite list holds a single sprite named Jump, the same name as the
			// input the slide-tower jumps press.
			new GameObject("GameController", typeof(GameController), typeof(AtlasController), typeof(GeneralInformation)).GetComponent<AtlasController>().spritesKeyBoard = new[] { new Sprite { name = "Jump" } };
			GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource), typeof(CameraWordsLevel));
			// The tag is what lets Camera.main find this camera later in this method.
			cam.tag = "MainCamera";
			cam.AddComponent<Fade>().blackFade = Child(cam, "BlackFade").AddComponent<MeshRenderer>();
			manager = new GameObject("WordsLevelsManager").AddComponent<WordsLevelsManager>();
			manager.finalFadeSpeed = 10;
			// Start is the scene name the final slide-tower test waits for once the level is
			// achieved.
			manager.nextSceneName = "Start";
			manager.player = new GameObject("Player").AddComponent<Player>();
			Child(manager.player.gameObject, "Haimrik_Avatar");
			GameObject target = Child(Child(manager.player.gameObject, "TargetViewPivots"), "Target");
			Child(target, "Point"); Child(target, "Sight");
			GameObject go = Child(manager.gameObject, "Level");
			WordsLevel level = go.AddComponent<WordsLevel>();
			// Every caller passes NO_WORDS; the word lists, entities and setups below are empty or
			// zeroed.
			Set(level, "_wordsLevelType", type);
			Set(level, "_wordlines", new List<Wordline>());
			Set(level, "_wordList", new List<Word>());
			Set(level, "_independentEntity", new WordEntity[0]);
			Set(level, "_playerSetup", new WordsLevel.PlayerSetup(0, 0, 0));
			Set(level, "_audioSetup", new AudioClipData());
			Set(level, "_cameraSetup", new WordsLevel.CameraSetup(CameraWordsLevel.MovementType.STATIC, 0, false, Vector3.zero, 0, 0, 0));
			// The level is linked both ways: it holds the manager and sits in the manager's
			// _levels list as its first level, which is why the Cooper test sees indexLevel reach
			// 1 after the goal.
			level.setManagerReference(manager);
			Get<List<WordsLevel>>(manager, "_levels").Add(level);
			// fill runs last so its components can reach the manager with GetComponentInParent and
			// find the level object already parented.
			fill(go);
		});
		// One frame runs before GameController.instance is used, so the setup objects have had
		// their first frame.
		Engine.RunFrames(1);
		GameController.instance.init();
		GameController.numQuestLevel = 1; // a resumed run: no save on activation (the saves are the words-level job's)
		// The camera is given the player before activation, and activation comes last so the level
		// starts with camera and controller ready.
		Camera.main.GetComponent<CameraWordsLevel>().initialize(manager.player);
		manager.activeNextLevel();
		return manager;
	}

	// ---- 4. slide tower ----

	static PlayerSlideTower SlideTower(out WordsLevelsManager manager, out GameObject spot)
	{
		// Each builder clears and refills the static AnimatorStates tables, since a previous test
		// may have left its own entries there.
		World.Fresh();
		AnimatorStates.Behaviours.Clear();
		AnimatorStates.Behaviours.Add(typeof(AnimationController));
		AnimatorStates.Clips.Clear();
		// SLIDE_LOOP is entered as (1f, true) and SLIDE_END_JUMP as (0.2f, false); Runner enters
		// its loop states in the same form as SLIDE_LOOP.
		AnimatorStates.Clips[States.SLIDE_LOOP] = (1f, true);
		AnimatorStates.Clips[States.SLIDE_END_JUMP] = (0.2f, false);
		PlayerSlideTower player = null;
		GameObject trigger = null;
		manager = Scene(WordsLevel.WordsLevelType.NO_WORDS, go => {
			go.AddComponent<WordEntitySounds>();
			SliderTowerController c = go.AddComponent<SliderTowerController>();
			c.tower = Child(go, "Tower").transform;
			c.firstSlideBlock = Child(go, "FirstBlock").transform;
			c.slideBlocks = new[] { Child(go, "Block").transform };
			c.backTower = Child(go, "BackTower", typeof(Rigidbody2D)).transform;
			c.towerFallPivot = Child(go, "Pivot").transform;
			// The fall pivot sits at (-50, -50), away from the origin where the tower's blocks
			// start, so the final test can see the blocks move.
			c.towerFallPivot.position = new Vector3(-50, -50, 0);
			// The order of PlayerSlide's children matters: Collider is child 0, Spot child 1,
			// SpotBig child 2 and Rating child 3, and Jump reads children 0, 2 and 3 by index.
			GameObject p = Child(go, "PlayerSlide", typeof(Rigidbody2D), typeof(WordEntitySounds));
			Child(p, "Collider", typeof(BoxCollider2D));
			Child(p, "Spot", typeof(SpriteRenderer));
			Child(p, "SpotBig", typeof(SpriteRenderer));
			Child(p, "Rating", typeof(TextMesh));
			Child(p, "Anim", typeof(Animator), typeof(StateManager));
			player = c.playerSliderTower = p.AddComponent<PlayerSlideTower>();
			trigger = Child(go, "JumpSpot", typeof(BoxCollider2D));
			// The jump spot is a trigger parked at x=1000, away from the slide; Jump moves it onto
			// the player to fire the TUTORIALJUMP collision and parks it back afterwards.
			trigger.transform.position = new Vector3(1000, 0, 0);
			trigger.GetComponent<BoxCollider2D>().isTrigger = true;
			trigger.tag = TagsAndLayers.TUTORIALJUMP;
		});
		spot = trigger;
		StateManager anim = player.GetComponentInChildren<StateManager>();
		// The builder returns only once the slide animation has started, within 300 frames;
		// World.Errors supplies the failure message.
		Assert.True(Engine.RunUntil(() => anim.currentAnimation == States.SLIDE_LOOP, 300), World.Errors());
		return player;
	}

	/// <summary>Slides into a jump spot, waits until the shrinking ring is below `scale`, presses jump.</summary>
	static string Jump(PlayerSlideTower player, GameObject spot, float scale)
	{
		StateManager anim = player.GetComponentInChildren<StateManager>();
		// Waiting for the slide loop with the child-0 collider enabled lets a previous jump finish
		// before the spot is placed again.
		Assert.True(Engine.RunUntil(() => anim.currentAnimation == States.SLIDE_LOOP && player.transform.GetChild(0).GetComponent<BoxCollider2D>().enabled, 600), World.Errors());
		spot.transform.position = player.transform.position;
		Transform ring = player.transform.GetChild(2);
		// Child 2 is the shrinking ring; the wait ends on the first frame it is shown with its x
		// scale under the threshold, and the tests pair 2f with Good!, 0.75f with Perfect! and
		// 0.4f with Bad!.
		Assert.True(Engine.RunUntil(() => ring.GetComponent<SpriteRenderer>().enabled && ring.localScale.x < scale, 300));
		// The press lasts exactly one frame, and Jump is released before the spot leaves so the
		// next call starts with the input up.
		InputState.Press("Jump");
		Engine.RunFrames(1);
		InputState.Release("Jump");
		spot.transform.position = new Vector3(1000, 0, 0);
		Engine.RunFrames(1);
		// The rating text on child 3 is read one frame after the spot has moved away.
		return player.transform.GetChild(3).GetComponent<TextMesh>().text;
	}

	[Fact]
	public void SlideTowerRatesTheTimedPress()
	{
		PlayerSlideTower player = SlideTower(out _, out GameObject spot);
		Assert.Equal("Good!", Jump(player, spot, 2f));
		// contJump starts at 1 (the obstacle test still sees 1 with no jump made), so one rated
		// jump gives 2.
		Assert.Equal(2, player.contJump);
		// Once the jump is taken, the ring's renderer is off again.
		Assert.False(player.transform.GetChild(2).GetComponent<SpriteRenderer>().enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SlideTowerPerfectInTheInnerRingBadOutsideTheGreen()
	{
		PlayerSlideTower player = SlideTower(out _, out GameObject spot);
		Assert.Equal("Perfect!", Jump(player, spot, 0.75f));
		Assert.Equal("Bad!", Jump(player, spot, 0.4f));
		// Two jumps from the starting 1 give 3.
		Assert.Equal(3, player.contJump);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SlideTowerObstacleKillsAndRestartsTheLevel()
	{
		PlayerSlideTower player = SlideTower(out WordsLevelsManager manager, out _);
		// The death counter is read before the hit so the test checks an increase of exactly one,
		// whatever earlier tests left.
		int restarts = 0, deaths = GameController.instance.gameStatsGetValueDeath;
		manager.levelRestartEvent += l => restarts++;
		// The rock is a trigger tagged Obstacle placed on the player's position, so the hit comes
		// without moving the player.
		GameObject rock = new GameObject("Rock", typeof(BoxCollider2D));
		rock.GetComponent<BoxCollider2D>().isTrigger = true;
		rock.tag = "Obstacle";
		rock.transform.position = player.transform.position;
		Assert.True(Engine.RunUntil(() => restarts == 1, 300), World.Errors());
		Assert.Equal(deaths + 1, GameController.instance.gameStatsGetValueDeath);
		// No jump was made, so contJump is still the starting 1 after the restart.
		Assert.Equal(1, player.contJump);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SlideTowerFinalJumpAchievesTheLevel()
	{
		PlayerSlideTower player = SlideTower(out WordsLevelsManager manager, out GameObject spot);
		// Block is found by name under the player's parent, which is the level object, before any
		// jump moves it.
		Transform block = player.transform.parent.Find("Block");
		// Three good jumps take contJump from 1 to 4; the test expects the tower to fall and the
		// scene to change after the third.
		Jump(player, spot, 2f);
		Jump(player, spot, 2f);
		Jump(player, spot, 2f);
		Engine.RunFrames(10);
		Assert.NotEqual(Vector3.zero, block.position); // the tower's blocks fall around the pivot
		// The level ends by loading the manager's nextSceneName, Start, and achievement 1 must be
		// unlocked by then.
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Start", 600), World.Errors());
		Assert.True(GameController.instance.achievementsManager.isAchievementUnlocked(1), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 13. triggers and ambience ----

	internal static GameObject Body(string name, string tag, Vector3 at, bool trigger, params Type[] comps)
	{
		// The requested component types are added by the constructor; a BoxCollider2D is added
		// only when none of them is one, so callers may list it or not.
		GameObject go = new GameObject(name, comps);
		BoxCollider2D box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
		box.isTrigger = trigger;
		// A null tag leaves the object's default tag.
		if (tag != null) go.tag = tag;
		go.transform.position = at;
		return go;
	}

	[Fact]
	public void TimeSlowerSlowsTimeAsTheHeroPassesThenRestoresIt()
	{
		World.Fresh();
		GameObject hero = null;
		Engine.Setup(() => {
			Body("Slower", null, Vector3.zero, true, typeof(TimeSlower));
			hero = Body("Hero", "Player", new Vector3(10, 0, 0), false, typeof(Rigidbody2D));
		});
		// The hero starts at x=10, clear of the slower's default one-unit box, so two frames pass
		// with timeScale still 1.
		Engine.RunFrames(2);
		Assert.Equal(1f, Time.timeScale);
		// Moving the hero to the origin overlaps the trigger; time must drop to 0.3 or below
		// within 240 frames and then come back to exactly 1 within 600.
		hero.transform.position = Vector3.zero;
		Assert.True(Engine.RunUntil(() => Time.timeScale <= 0.3f, 240));
		Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 600));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void UniversalDestroyTriggerRemovesWhatFallsIn()
	{
		World.Fresh();
		GameObject rock = null;
		Engine.Setup(() => {
			Body("Pit", null, Vector3.zero, true, typeof(UniversalDestroyTrigger));
			rock = Body("Rock", null, new Vector3(0, 5, 0), false, typeof(Rigidbody2D));
			rock.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -60);
		});
		// The check passes once the rock compares equal to null, which is how Unity reports a
		// destroyed object.
		Assert.True(Engine.RunUntil(() => rock == null, 30));
		Assert.Empty(Engine.Exceptions);
	}

	// ---- runner levels: the hero rides Masamba over scrolling floors ----

	internal static ColliderEventsController Detector(GameObject parent, string name, Vector3 at)
	{
		// A detector is a trigger box with a ColliderEventsController at a world position; those
		// placed far off, such as the HUD counter at y=5000 or the goal at x=5000, stay untouched
		// until a test moves them.
		GameObject go = Child(parent, name, typeof(BoxCollider2D));
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		go.transform.position = at;
		return go.AddComponent<ColliderEventsController>();
	}

	/// <summary>A runner level: the ammo HUD, the rider and Masamba (tagged, with bodies) and two floors; `fill` adds the
	/// controller and what it holds, and returns it.</summary>
	internal static T Runner<T>(out WordsLevelsManager manager, Func<GameObject, T> fill, params string[] loops) where T : RunnerLevelController
	{
		AnimatorStates.Behaviours.Clear();
		AnimatorStates.Behaviours.Add(typeof(AnimationController));
		AnimatorStates.Clips.Clear();
		// Each state name passed in becomes a (1f, true) entry, the same form as the slide tower's
		// loop.
		foreach (string loop in loops) AnimatorStates.Clips[loop] = (1f, true);
		T ctrl = null;
		manager = Scene(WordsLevel.WordsLevelType.NO_WORDS, go => {
			// fill runs inside Scene's setup with the level object already under the manager, so
			// the manager is found from it.
			WordsLevelsManager m = go.GetComponentInParent<WordsLevelsManager>();
			m.hudAmmo = new GameObject("HUDAmmoShoot", typeof(RectTransform)).AddComponent<HUDAmmoRunner>();
			// The HUD's target spot is its own transform.
			m.hudAmmo.targetSpot = m.hudAmmo.transform;
			m.hudAmmo._tutorialImage = Child(m.hudAmmo.gameObject, "Tutorial", typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>();
			m.hudAmmo.arrowCounterCollider = Detector(m.hudAmmo.gameObject, "Counter", new Vector3(0, 5000, 0));
			GameObject rider = Child(go, "PlayerRunner", typeof(Rigidbody2D));
			Child(rider, "Animations", typeof(Animator), typeof(StateManager));
			GameObject name = Child(rider, "Name", typeof(TextMesh), typeof(MeshRenderer));
			Child(name, "Paper");
			TextLifeBar bar = name.AddComponent<TextLifeBar>();
			bar.splashBlood = Child(name, "Splash", typeof(Animator)).GetComponent<Animator>();
			PlayerRunner runner = rider.AddComponent<PlayerRunner>();
			// The rider starts with 3 health and Masamba with 2.
			Set(runner, "_health", 3);
			Set(runner, "_nameLifeBar", bar);
			// Each of these fields gets a plain child object named after the field itself.
			foreach (string f in new[] { "_playerBone", "_handBone", "_defense2DCollider", "_defense3DCollider", "_hudOriginSpot" })
				Set(runner, f, Child(rider, f).transform);
			Set(runner, "_wordDetector", Detector(rider, "WordDetector", Vector3.zero));
			GameObject mas = Child(go, "Masamba", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(WordEntitySounds));
			// Masamba is tagged and placed at the origin; the Cooper tests move their detectors
			// onto its position to fire hits.
			mas.tag = "Masamba";
			mas.transform.position = new Vector3(0, 0, 0);
			GameObject anim = Child(mas, "Anim", typeof(Animator), typeof(AnimationEventsController));
			MasambaRunner masamba = mas.AddComponent<MasambaRunner>();
			masamba.animMasamba = anim.GetComponent<Animator>();
			Set(masamba, "_health", 2);
			Set(masamba, "_player", runner);
			Set(masamba, "_defense2DTrigger", Detector(mas, "Defense", Vector3.zero));
			Set(masamba, "_attackEffector", Detector(mas, "Attack", new Vector3(20, 0, 0)));
			// The caller's fill builds the controller first; the shared runner fields are set on
			// its return value afterwards, so they replace anything fill gave the same names.
			ctrl = fill(go);
			Set(ctrl, "_playerRunner", runner);
			Set(ctrl, "_masamba", masamba);
			// A floor speed of -300 moves the floors toward lower x, which the Cooper test checks
			// on the first floor after ten frames.
			Set(ctrl, "_floorSpeed", -300f);
			Set(ctrl, "_floorReturnPosition", -2000f);
			Set(ctrl, "_floorReturnDistance", 4000f);
			Set(ctrl, "_floors", new[] { Child(go, "Floor0").transform, Child(go, "Floor1").transform });
		});
		return ctrl;
	}

	// ---- 3. Cooper snake chase ----

	static LevelCooperFinalPhase CooperChase(out WordsLevelsManager manager)
	{
		World.Fresh();
		return Runner(out manager, go => {
			// Six camera parts are created under Main Camera, found by name, before the level
			// controller exists.
			for (int i = 0; i < 6; i++) Child(GameObject.Find("Main Camera"), "CameraPart" + i);
			GameObject snake = Child(go, "CooperSnake", typeof(WordEntitySounds));
			Child(snake, "Anim", typeof(Animator), typeof(AnimationEventsController));
			CooperSnakeForm boss = snake.AddComponent<CooperSnakeForm>();
			Set(boss, "_cooper", Child(snake, "Cooper", typeof(Animator)).GetComponent<Animator>());
			Set(boss, "_head", Child(snake, "Head").transform);
			// The bite detector starts at x=-300, behind Masamba at the origin, until a test moves
			// it.
			Set(boss, "_attackEffector", Detector(snake, "Bite", new Vector3(-300, 0, 0)));
			Set(boss, "_pointSpeed", 100f);
			foreach (string f in new[] { "_firstFloorPoints", "_secondFloorPoints", "_thirdFloorPoints" })
				Set(boss, f, new[] { Child(go, f).transform });
			// The floor detector, obstacle and part arrays are left empty, so nothing along the
			// floors triggers on its own.
			Set(boss, "_parts", new Transform[0]);
			LevelCooperFinalPhase c = go.AddComponent<LevelCooperFinalPhase>();
			Set(c, "_boss", boss);
			Set(c, "_cameraTarget", Child(go, "CameraTarget").transform);
			foreach (string f in new[] { "_firstFloorDetectors", "_secondFloorDetectors", "_thirdFloorDetectors", "_fourthFloorDetectors" })
				Set(c, f, new ColliderEventsController[0]);
			Set(c, "_obstacles", new RunnerLevelObstacle[0]);
			Set(c, "_startBlock", Child(go, "StartBlock").AddComponent<DisableAfterTime>());
			Set(c, "_goalCollider", Detector(go, "Goal", new Vector3(5000, 0, 0)));
			Set(c, "_entrance", Child(go, "Entrance"));
			c.snakeZoomPos = Child(go, "SnakeZoom").transform;
			c.wall = Child(go, "Wall", typeof(Animator)).GetComponent<Animator>();
			c.smoke = Child(go, "Smoke", typeof(WordEntitySounds));
			return c;
		}, "Run", "Haimrik_upMasambaRide", "Idle");
	}

	[Fact]
	public void CooperChaseRunsAfterTheSnakeAppearsAndTheGoalAchievesTheLevel()
	{
		LevelCooperFinalPhase level = CooperChase(out WordsLevelsManager manager);
		// Movement has not started when the builder returns and must start within 400 frames.
		Assert.False(level.movementStarted);
		Assert.True(Engine.RunUntil(() => level.movementStarted, 400), World.Errors());
		Transform floor = Get<Transform[]>(level, "_floors")[0];
		float x = floor.position.x;
		Engine.RunFrames(10);
		// The first floor's x must have dropped after ten frames of scrolling.
		Assert.True(floor.position.x < x);
		int achieved = 0;
		manager.levelAchievedEvent += l => achieved++;
		// Moving the goal detector onto Masamba fires the goal; within 5 frames the manager's
		// indexLevel reaches 1.
		level.transform.Find("Goal").position = level.masamba.transform.position;
		Assert.True(Engine.RunUntil(() => manager.indexLevel == 1, 5), World.Errors());
		Assert.True(Engine.RunUntil(() => achieved > 0, 300), World.Errors()); // after the fade
		// Sixty more frames must not fire levelAchievedEvent again while the goal still overlaps,
		// so the count stays 1.
		Engine.RunFrames(60);
		Assert.Equal(1, achieved);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CooperSnakeBiteKillsTheRiderAndRestartsTheLevel()
	{
		LevelCooperFinalPhase level = CooperChase(out WordsLevelsManager manager);
		Assert.True(Engine.RunUntil(() => level.movementStarted, 400), World.Errors());
		int restarts = 0, deaths = GameController.instance.gameStatsGetValueDeath;
		manager.levelRestartEvent += l => restarts++;
		// Moving the bite onto Masamba fires the attack; the restart must come within 300 frames
		// with one more death counted.
		level.transform.Find("CooperSnake/Bite").position = level.masamba.transform.position;
		Assert.True(Engine.RunUntil(() => restarts == 1, 300), World.Errors());
		Assert.Equal(deaths + 1, GameController.instance.gameStatsGetValueDeath);
		// After the restart the runner movement is stopped again.
		Assert.False(level.movementStarted);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 11. falling into a death trigger restarts the level ----

	[Fact]
	public void MasambaFallingIntoTheDeathTriggerRestartsTheLevel()
	{
		LevelCooperFinalPhase level = CooperChase(out WordsLevelsManager manager);
		Assert.True(Engine.RunUntil(() => level.movementStarted, 400), World.Errors());
		int restarts = 0;
		manager.levelRestartEvent += l => restarts++;
		// The abyss is created on Masamba's position during play, so the overlap starts on the
		// next physics step and must restart the level within 120 frames.
		Body("Abyss", null, level.masamba.transform.position, true, typeof(UniversalDeathTrigger));
		Assert.True(Engine.RunUntil(() => restarts == 1, 120), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 7. co-op lines: the floor scrolls under Madeleine near the edge, up to its limit ----

	[Fact]
	public void CoopLineScrollsUnderMadeleineUntilTheLineEnds()
	{
		World.Fresh();
		Transform line = null, madeleine = null;
		Scene(WordsLevel.WordsLevelType.NO_WORDS, go => {
			Wordline wordline = Child(go, "Line").AddComponent<Wordline>();
			line = wordline.transform;
			List<Word> words = Get<List<Word>>(wordline, "_words");
			// The two words sit at x=-100 and x=100 on the line, which starts at the origin.
			foreach (int x in new[] { -100, 100 })
			{
				GameObject w = Child(wordline.gameObject, "Word" + x, typeof(TextMesh), typeof(MeshRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
				w.transform.position = new Vector3(x, 0, 0);
				words.Add(w.AddComponent<Word>());
			}
			Get<List<Wordline>>(go.GetComponent<WordsLevel>(), "_wordlines").Add(wordline);
			madeleine = Child(go, "Madeleine").transform;
			madeleine.tag = "Npc";
			madeleine.position = new Vector3(-95, 0, 0);
			// Madeleine stands at -95, five units right of the first word, with a negative x
			// scale.
			madeleine.localScale = new Vector3(-1, 1, 1);
			ControllerWitterMadeleineLines c = go.AddComponent<ControllerWitterMadeleineLines>();
			Set(c, "_standRadius", 100f);
			Set(c, "_floorElements", new[] { new ScrollableLevelController.ScrollingFloorInfo {
				wordline = wordline, actor = madeleine, speed = 60, entitiesToMove = new WordEntity[0], objectsToMove = new Transform[0],
				floorLimitLeft = Child(go, "LimitL").transform, floorLimitRight = Child(go, "LimitR").transform } });
			// With the first word at -100 and the left limit at -90, the line can move right by 10
			// before the word reaches the limit, which gives the 10 to 11 range checked below.
			Get<ScrollableLevelController.ScrollingFloorInfo[]>(c, "_floorElements")[0].floorLimitLeft.position = new Vector3(-90, 0, 0);
		});
		Engine.RunFrames(30);
		// After 30 frames at speed 60 the line has moved more than 5 to the right.
		Assert.True(line.position.x > 5);
		Engine.RunFrames(30);
		Assert.InRange(line.position.x, 10f, 11f); // stopped once the first word reached the left limit
		// Madeleine herself never moves; only the floor scrolls under her.
		Assert.Equal(-95f, madeleine.position.x);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 9. mines: a hole in the floor tips the hero into a trap fall ----

	[Fact]
	public void MineHoleTipsTheHeroIntoATrapFall()
	{
		World.Fresh();
		Player hero = null;
		Engine.Setup(() => {
			Body("Hole", null, Vector3.zero, true, typeof(HoleActivator));
			GameObject go = new GameObject("Hero", typeof(Rigidbody2D), typeof(CircleCollider2D));
			go.tag = "Player";
			// The hero starts at x=-30 moving right at 600 toward the hole at the origin, and must
			// enter the trap fall within 10 frames.
			go.transform.position = new Vector3(-30, 0, 0);
			go.GetComponent<Rigidbody2D>().velocity = new Vector2(600, 0);
			hero = go.AddComponent<Player>();
		});
		Assert.True(Engine.RunUntil(() => hero.isTrapFall, 10));
		Assert.False(hero.GetComponent<CircleCollider2D>().enabled);
		// The trap fall turns off the collider, sets an angular velocity of -100 and zeroes the
		// linear velocity.
		Assert.Equal(-100f, hero.GetComponent<Rigidbody2D>().angularVelocity);
		Assert.Equal(Vector2.zero, hero.GetComponent<Rigidbody2D>().velocity);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 10. Sheryan: the hanging chain swings when the hero runs into it, and finalize hangs it back ----

	[Fact]
	public void SheryanChainSwingsFromTheHeroPushAndIsRestored()
	{
		World.Fresh();
		SheryanChainController chain = null;
		Engine.Setup(() => {
			chain = new GameObject("Chain").AddComponent<SheryanChainController>();
			for (int i = 0; i < 2; i++)
				Body("Link" + i, null, new Vector3(0, -10 * i, 0), true, typeof(Rigidbody2D), typeof(SheryanChainLink)).transform.SetParent(chain.transform);
		});
		// initialize is called after setup, once the two links are parented under the chain.
		chain.initialize();
		// The hero at y=-10 lines up with link 1 only; link 0 sits at y=0, outside the hero's box.
		GameObject hero = Body("Hero", "Player", new Vector3(-40, -10, 0), false, typeof(Rigidbody2D));
		hero.GetComponent<Rigidbody2D>().velocity = new Vector2(1200, 0);
		Rigidbody2D link = chain.transform.GetChild(1).GetComponent<Rigidbody2D>();
		Assert.True(Engine.RunUntil(() => link.velocity.x > 0, 10));
		// The hero moves at 1200, far above the cap, so exactly 150 is expected.
		Assert.Equal(150f, link.velocity.x); // the push is capped at 15 * 10
		// finalize stops link 1, puts it back at its starting position and leaves link 0
		// kinematic.
		chain.finalize();
		Assert.Equal(Vector2.zero, link.velocity);
		Assert.Equal(new Vector3(0, -10, 0), link.transform.position);
		Assert.True(chain.transform.GetChild(0).GetComponent<Rigidbody2D>().isKinematic);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 8. The Wall: an arrow cuts the chain, the bridge drops, the blockers go; initialize hangs it again ----

	[Fact]
	public void WallArrowBreaksTheChainAndDropsTheBridge()
	{
		World.Fresh();
		BreakableChain chain = null;
		GameObject blockers = null;
		Rigidbody2D bridge = null;
		Engine.Setup(() => {
			GameObject go = new GameObject("Chain", typeof(AudioSource), typeof(GenericAudioController));
			Detector(go, "Head", Vector3.zero);
			GameObject joint = Child(go, "Joint", typeof(Rigidbody2D));
			bridge = Child(go, "Bridge", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>();
			HingeJoint2D hinge = joint.AddComponent<HingeJoint2D>();
			hinge.connectedBody = bridge;
			blockers = Child(go, "Blockers");
			chain = go.AddComponent<BreakableChain>();
			Set(chain, "_joints", new[] { joint.transform });
			Set(chain, "_separationJoint", hinge);
			Set(chain, "_bridgeBody", bridge);
			Set(chain, "_blockers", blockers);
		});
		// initialize comes after setup; the second call below shows it reactivates the blockers
		// and sets the bridge back to Kinematic.
		chain.initialize();
		// The arrow is tagged Projectile and flies right from x=-30 into the Head detector at the
		// origin.
		Body("Arrow", "Projectile", new Vector3(-30, 0, 0), false, typeof(Rigidbody2D)).GetComponent<Rigidbody2D>().velocity = new Vector2(600, 0);
		Assert.True(Engine.RunUntil(() => bridge.bodyType == RigidbodyType2D.Dynamic, 10));
		// The hinge on Joint has lost its connected body once the chain is cut.
		Assert.Null(chain.GetComponentInChildren<HingeJoint2D>().connectedBody);
		Engine.RunFrames(200);
		// The blockers are gone 200 frames after the cut.
		Assert.False(blockers.activeSelf);
		chain.initialize();
		Assert.True(blockers.activeSelf);
		Assert.Equal(RigidbodyType2D.Kinematic, bridge.bodyType);
		Assert.Empty(Engine.Exceptions);
	}
}
