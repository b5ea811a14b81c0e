using System.Collections.Generic;
using System.Reflection;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;
using E = LorriFen.Galdano.WordEntity.Element;

public class BossTests
{
	/// <summary>
	/// Makes a named object, tags it only when a tag is given, puts it under parent's transform (at
	/// the root when parent is null) and returns a new component of type T on it.
	/// </summary>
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
		// The MainCamera tag is what lets Camera.main in MurdockLevel find this camera.
		Camera cam = Child<Camera>(null, "Main Camera", "MainCamera");
		cam.orthographicSize = 540;
		cam.gameObject.AddComponent<AudioSource>();
		cam.gameObject.AddComponent<Fade>().blackFade = cam.gameObject.AddComponent<MeshRenderer>();
		cam.gameObject.AddComponent<CameraWordsLevel>();
		Player hero = Child<Player>(null, "Player_diffuse", "Player");
		Child<Animator>(hero.gameObject, "Haimrik_Avatar");
		// Builds the chain Player_diffuse, TargetViewPivots, Target, with Point and Sight under
		// Target.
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
		// With one text (second null) the same text fills both slots, so a cut-scene level reads
		// one sentence twice.
		creator.levelName = first; creator.firstText = first; creator.secondText = second ?? first;
		creator.font = new Font(); creator.layerName = ""; creator.fontSize = 40; creator.fontColor = Color.white; creator.wordSpacing = 20; creator.lineHeight = 300;
		// The cut-scene flag is set before createWordsLevel runs, so the creator builds with it
		// already in place.
		Set(creator, "_cuteScene", second == null);
		creator.createWordsLevel();
		// The creator keeps the built level in a private field, so it is read back by reflection.
		WordsLevel level = (WordsLevel)typeof(BossLevelCreator).GetField("_levelController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(creator);
		// One text gives WORD_GAME and two give BOSS_LEVEL; the player, audio, camera and
		// independent-entity setups are fixed neutral values.
		Set(level, "_wordsLevelType", second == null ? WordsLevel.WordsLevelType.WORD_GAME : WordsLevel.WordsLevelType.BOSS_LEVEL);
		Set(level, "_playerSetup", new WordsLevel.PlayerSetup(0, 0, 0));
		Set(level, "_audioSetup", new AudioClipData());
		Set(level, "_cameraSetup", new WordsLevel.CameraSetup(CameraWordsLevel.MovementType.STATIC, 0, false, Vector3.zero, 0, 0, 0));
		Set(level, "_independentEntity", new WordEntity[0]);
		level.setManagerReference(manager);
		// Levels are appended, so the order of Level calls is the order in which the manager plays
		// them.
		manager.levels.Add(level);
		return level;
	}

	// Murdock as the boss level holds him: walker, sounds, animator with its state timer, the word over his head, arm and hand.
	static Boss Murdock(WordsLevel level)
	{
		// Boss is added to the object that already holds BossMovement.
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
		// The four word references are picked from the first wordline by index: 1 for the iceberg,
		// 2 for the wand, 3 for the beams and 0 for "again". The tests aim at index 2 for the wand
		// and index 1 for the iceberg.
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
		// Behaviours is a static list, so the check keeps repeated calls from adding
		// AnimationController twice.
		if (!AnimatorStates.Behaviours.Contains(typeof(AnimationController))) AnimatorStates.Behaviours.Add(typeof(AnimationController));
		WordsLevelsManager m = Scene();
		WordsLevel after = null; Boss boss = null;
		// The lambda writes the built levels and boss into the outer locals, which are read once
		// Setup returns.
		Engine.Setup(() =>
		{
			WordsLevel level = Level(m, "the hero walks on", "ice wand beams again");
			// The boss level is added first and the plain level second, so levels[0] is Murdock's
			// and "next" is the level that should follow him.
			after = Level(m, "after the storm", null);
			boss = Murdock(level);
		});
		// The camera gets the player before the first level is activated, and 120 frames then run
		// before the boss is handed back.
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
		// Each pass aims at the wand word and strikes once. Health goes from 3 to 2, to 1 and then
		// to 0, so three wand hits are exactly enough.
		for (int hit = 0; hit < 3; hit++)
		{
			boss.overWord = manager.levels[0].wordlines[0].words[2];	// the wand, as WordCollision sets it
			boss.showDown();
			boss.showDamage();	// the lightning's strike
			Engine.RunFrames(360);
		}
		Assert.Equal(0, boss.currentHealth);
		// RunUntil is expected to meet the condition within its frame budget; with the boss level
		// first, the level after it becomes current.
		Assert.True(Engine.RunUntil(() => manager.currentLevel == next, 300));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MurdockWithoutTheWandTakesNoDamage()
	{
		World.Fresh();
		Boss boss = MurdockLevel(out WordsLevelsManager manager, out WordsLevel next);
		// Index 1 is the iceberg word, not the wand. The test expects health to stay at 3 and the
		// level index to stay at 0.
		boss.overWord = manager.levels[0].wordlines[0].words[1];	// the iceberg word
		boss.showDown();
		boss.showDamage();
		Engine.RunFrames(120);
		Assert.Equal(3, boss.currentHealth);
		Assert.Equal(0, manager.indexLevel);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// Shorthand for World.Child, which makes a named child with the given component types.
	/// </summary>
	static GameObject Kid(GameObject parent, string name, params System.Type[] comps) { return World.Child(parent, name, comps); }

	// A word that summons its entity with the level.
	internal static void Summoner(Word word, WordEntity entity)
	{
		word.type = Word.Type.SUMMONER;
		// One entity that comes with the level and needs no other entity; the empty requirement
		// array means the word asks for nothing.
		word.entitiesData = new[] { new WordEntityData { entity = entity, initializeWithLevel = true, requiredEntity = new WordEntity[0] } };
		word.requirementEntities = new RequirementData[0];
	}

	// A mob of the boss levels: sensors, effector, defense, walker and its AI.
	internal static GameObject Mob<T>(string name, WordEntity.Type type, float hitPoints, params E[] weakness) where T : Component
	{
		// ARTIFACT gives an Artifact and any other type gives an AutonomousEntity. Artifacts get
		// one using-data entry and the rest an empty reward list.
		WordEntity e = type == WordEntity.Type.ARTIFACT ? Entity<Artifact>(name, type, hitPoints, weakness) : Entity<AutonomousEntity>(name, type, hitPoints, weakness);
		if (e is Artifact) Set(e, "_usingData", new[] { new ArtifactUsingData() });
		else Set(e, "_rewardEntityReferences", new List<WordEntity>());
		// The zones are named near, attackZone, hit and defense; the defense zone is the only one
		// passed a "WordEntity" argument.
		e.sensor = new[] { Zone(e.gameObject, "near", 1), Zone(e.gameObject, "attackZone", 1) };
		e.effector = new[] { Zone(e.gameObject, "hit", 1) };
		e.defense = new[] { Zone(e.gameObject, "defense", 40, 0, "WordEntity") };
		e.gameObject.AddComponent<MobMovement>();
		// The AI component T is added last, after the entity, zones and MobMovement are in place.
		e.gameObject.AddComponent<T>();
		return e.gameObject;
	}

	// ---- 6. Jester ----

	// The leeches level: "jester" summons him (his arm and leg take the leeches); "leeches" is the word whose function fills the leech pool.
	static JesterAI Jester(out WordsLevelsManager manager)
	{
		// The Jester asset has 10 hit points and is weak to WATER and EART; his arm and leg are
		// the parts that take the leeches.
		AutonomousEntity jester = Engine.Asset(() => {
			AutonomousEntity e = Entity<AutonomousEntity>("Jester", WordEntity.Type.AUTONOMOUS_ENTITY, 10, E.WATER, E.EART);
			Set(e, "_rewardEntityReferences", new List<WordEntity>());
			e.gameObject.AddComponent<JesterAI>().parts = new[] { Kid(e.gameObject, "Arm").transform, Kid(e.gameObject, "Leg").transform };
			return e.gameObject;
		}).GetComponent<AutonomousEntity>();
		// The level reads "the jester drinks leeches". Word 1 (jester) summons him, word 3
		// (leeches) gets the leech function with a pool of 4, and word 2 (drinks) is its bucket
		// word.
		manager = WordsLevelTests.Play(WordsLevelTests.Level("the jester drinks leeches", l => {
			Summoner(l.wordList[1], jester);
			GameObject leech = Kid(l.gameObject, "Leech", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(ColliderEventsController));
			LeechesAI ai = leech.AddComponent<LeechesAI>();
			ai.sprite = Kid(leech, "Sprite", typeof(SpriteRenderer), typeof(Animator), typeof(StateManager)).GetComponent<SpriteRenderer>();
			ai._animEffect = Kid(leech, "Blood", typeof(Animator)).GetComponent<Animator>();
			Word word = l.wordList[3];
			word.type = Word.Type.FUNCTION;
			word.entitiesData = new WordEntityData[0];
			word.requirementEntities = new RequirementData[0];
			WorkFunctionLeeches f = word.gameObject.AddComponent<WorkFunctionLeeches>();
			f.leechesController = Kid(l.gameObject, "Leeches").AddComponent<LeechesController>();
			f.leechesController.leeches = ai;
			f.leechesController.amountLeeches = 4;
			f.fixedPart = "Haimrik_Avatar";
			f.bucketWord = l.wordList[2];
		}));
		// The summoned JesterAI is reached through the summoner word's entity data, the same
		// reference the level uses.
		return manager.currentLevel.wordList[1].entitiesData[0].entity.GetComponent<JesterAI>();
	}

	[Fact]
	public void JesterWithLeechesDiesOfEarth()
	{
		World.Fresh();
		JesterAI jester = Jester(out WordsLevelsManager manager);
		AutonomousEntity e = jester.GetComponent<AutonomousEntity>();
		Engine.RunFrames(2);
		Assert.Equal(WordEntityState.IDLE, jester.currentState);
		// The water hit must be accepted, and afterwards each of his two parts must carry exactly
		// one child, the leeches.
		Assert.True(e.hitWithElement(1, E.WATER));
		Assert.True(jester.parts[0].childCount == 1 && jester.parts[1].childCount == 1, "no leeches on him");
		// One point of earth is enough here: the test expects DYING at once although he has 10 hit
		// points, with the leeches gone from his arm.
		e.hitWithElement(1, E.EART);
		Assert.Equal(WordEntityState.DYING, jester.currentState);
		Assert.Equal(0, jester.parts[0].childCount);
		// The dying clip's end, plus two frames, takes him from DYING to DEAD.
		ClipEnds(e, "dying");
		Engine.RunFrames(2);
		Assert.Equal(WordEntityState.DEAD, jester.currentState);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void JesterServedAWrongPotionRestartsTheLevel()
	{
		World.Fresh();
		// The judge is an artifact mob with one hit point, and its JesterHelpAI gets a Blocker
		// child as blockerPlayer.
		Artifact judge = Engine.Asset(() => {
			GameObject go = Mob<JesterHelpAI>("JesterHelp", WordEntity.Type.ARTIFACT, 1);
			go.GetComponent<JesterHelpAI>().blockerPlayer = Kid(go, "Blocker");
			return go;
		}).GetComponent<Artifact>();
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("the jester judges my potion", l => {
			Summoner(l.wordList[1], judge);
			Ingredients bowl = Entity<Ingredients>("Bowl", WordEntity.Type.HAND_EQUIPMENT, 1);
			bowl.gameObject.AddComponent<SpriteRenderer>(); bowl.gameObject.AddComponent<ItemMovement>(); bowl.gameObject.AddComponent<PotionFinal>();
			bowl.transform.parent = l.transform;
			// The bowl is the level's only independent entity, so independentEntity[0] below is
			// this potion.
			Set(l, "_independentEntity", new WordEntity[] { bowl });
			Kid(l.gameObject, "Door", typeof(Animator), typeof(DoorScenary));
		}));
		PlayerBase hero = (PlayerBase)manager.player;
		hero.gameObject.AddComponent<PlayerAppear>();
		Artifact jester = manager.currentLevel.wordList[1].entitiesData[0].entity.ToArtifact();
		// His appear clip is ended first so that he can be used.
		ClipEnds(jester, "appear");
		HandEquipment potion = manager.currentLevel.independentEntity[0].ToHandEquipment();
		potion.initialize();
		hero.putItemInHand(potion);
		// The potion's state is forced to EXCESSIVE so the jester judges a wrong brew; the counter
		// then records each level restart.
		potion.GetComponent<PotionFinal>().currentStatePotion = PotionFinal.statePotion.EXCESSIVE;	// as the cauldron judged the brew
		int restarts = 0;
		manager.levelRestartEvent += level => restarts++;
		Engine.RunFrames(2);
		Assert.True(jester.ai.startUse(hero, 0, 0));
		jester.ai.playerProcessingCompleted();
		// Ending the use_start clip is where the test expects the potion to leave the hero's hand.
		ClipEnds(jester, "use_start");
		Assert.Null(hero.currentHandItem);
		Assert.True(Engine.RunUntil(() => restarts == 1, 900), "the level never restarted");
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 3. Golem ----

	// A clip's trigger event, as the clip sends it to the animator's object.
	internal static void Trigger(Component e, string name)
	{
		// GetComponentInChildren also searches e's own object, so the event reaches the
		// AnimationEventsController on the entity or below it.
		e.GetComponentInChildren<AnimationEventsController>().SendMessage("eventAnimationTrigger", new AnimationEvent { stringParameter = name });
	}

	// The golem level: "ram" summons the battering ram (two upgrades), "golem" the golem (150 points), the crank fires the ram;
	// the strips the level scrolls, the second phase's trigger, and a level after it.
	static GolemLevelController Golem(out WordsLevelsManager manager, out Lever crank)
	{
		// The ram state is cleared through BatteringAI's static reset before a new golem level is
		// built.
		BatteringAI.resetBatterings();
		AutonomousEntity golem = Engine.Asset(() => {
			// The golem has 150 hit points and is weak to METAL, NEUTRAL and EART; its rock prefab
			// is a root object, not a child.
			GameObject e = Mob<GolemAI>("Golem", WordEntity.Type.AUTONOMOUS_ENTITY, 150, E.METAL, E.NEUTRAL, E.EART);
			GolemAI ai = e.GetComponent<GolemAI>();
			ai._wordsDetector = Zone(e, "words", 1);
			ai.rockPrefab = Kid(null, "Rock", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BoxCollider2D), typeof(Rock));
			ai.puffs = Kid(e, "Puffs").transform;
			Kid(ai.puffs.gameObject, "Puff", typeof(ParticleSystem));
			GameObject name = Kid(e, "Name", typeof(TextMesh), typeof(MeshRenderer));
			name.GetComponent<TextMesh>().text = "golem";
			Kid(name, "BG", typeof(SpriteRenderer));
			name.AddComponent<ChangeColorWord>().splashBlood = Kid(name, "Blood", typeof(Animator)).GetComponent<Animator>();
			return e;
		}).GetComponent<AutonomousEntity>();
		Artifact ram = Engine.Asset(() => {
			Artifact e = Entity<Artifact>("Ram", WordEntity.Type.ARTIFACT, 1);
			Set(e, "_usingData", new[] { new ArtifactUsingData(), new ArtifactUsingData() });
			// A 5000 by 5000 attack box puts the golem in the ram's reach wherever the two stand.
			// The ram has two using-data entries for its two upgrades.
			ColliderEventsController reach = e.gameObject.AddComponent<BatteringAI>().attackCollider = Zone(e.gameObject, "attack", 5000);
			reach.GetComponent<BoxCollider2D>().size = new Vector2(5000, 5000);
			Kid(e.gameObject, "Puff", typeof(ParticleSystem));
			return e.gameObject;
		}).GetComponent<Artifact>();
		// The level reads "the ram and the golem": word 1 summons the ram and word 4 the golem,
		// and the crank fires word 1.
		manager = WordsLevelTests.Play(WordsLevelTests.Level("the ram and the golem", l => {
			Summoner(l.wordList[1], ram);
			Summoner(l.wordList[4], golem);
			GameObject go = l.gameObject;
			Lever lever = Kid(go, "Crank", typeof(Animator), typeof(AnimationEventsController), typeof(AudioSource), typeof(ScenaryElementSoundController)).AddComponent<Lever>();
			lever.battering = l.wordList[1];
			Set(l, "_scenaryEntity", new ScenaryEntity[] { lever });
			WordsReferenceGolem words = go.AddComponent<WordsReferenceGolem>();
			words.rockWords = words.earthquakeWords = words.armor = new Word[0];
			// The second-phase trigger sits at x = -3000, away from the level's origin; the test
			// moves the player onto it.
			Kid(go, "SecondPhase", typeof(BoxCollider2D), typeof(SummonGolemSecondPhase)).transform.position = new Vector3(-3000, 0, 0);
			GolemLevelController c = go.AddComponent<GolemLevelController>();
			// Strips(n) makes n strips, each with an End child as its end indicator; the five
			// groups get 1, 2, 2, 2 and 2 strips.
			GolemLevelController.WordlinesRepeat[] Strips(int n) => System.Array.ConvertAll(new int[n], _ => {
				GameObject strip = Kid(go, "Strip");
				return new GolemLevelController.WordlinesRepeat { line = strip.transform, endLineIndicator = Kid(strip, "End").transform };
			});
			c.initialFirstLines = Strips(1); c.initialSecondLines = Strips(2); c.initialThirdLines = Strips(2); c.initialFourthLines = Strips(2); c.initialFifthLines = Strips(2);
			// Start, end and player position all share the level's own transform.
			c.startInidicador = c.endIndicator = c.playerPos = go.transform;
			c.spaceRight = 100000;
			c.golem = l.wordList[4];
			c.slingshots = c.fallingWords = new Word[0];
			c.floors = new Transform[0];
			c.hudRock = Kid(go, "HudRock");
			Kid(c.hudRock, "Count", typeof(TextMesh));
		}), WordsLevelTests.Level("after the golem"));
		manager.player.gameObject.AddComponent<DashMove>();
		crank = (Lever)manager.currentLevel.scenaryEntity[0];
		// The appear clips of the ram and the golem are ended so both are ready before the test
		// begins.
		ClipEnds(crank.battering.entitiesData[0].entity, "appear");
		ClipEnds(manager.currentLevel.wordList[4].entitiesData[0].entity, "appear");
		Engine.RunFrames(2);
		return manager.currentLevel.GetComponent<GolemLevelController>();
	}

	// The crank turned: the ram swings and its clip's "attack" event strikes whatever stands before it.
	static void Crank(Lever crank)
	{
		// The crank must accept the turn; the attack event then comes two frames later, and 130
		// frames let the strike play out.
		Assert.True(crank.playWinchActivation());
		Engine.RunFrames(2);
		Trigger(crank.battering.entitiesData[0].entity, "attack");
		Engine.RunFrames(130);
	}

	[Fact]
	public void GolemFallsToThreeRamShotsAndTheNextLevelStarts()
	{
		World.Fresh();
		GolemLevelController level = Golem(out WordsLevelsManager manager, out Lever crank);
		AutonomousEntity golem = level.golem.entitiesData[0].entity.ToAutonomousEntity();
		BatteringAI ram = crank.battering.entitiesData[0].entity.GetComponent<BatteringAI>();
		WordsLevel next = manager.levels[1];
		// The rock takes 30 points (150 to 120) and the first crank another 30 (to 90), which also
		// puts the golem in TAUNT.
		golem.hitWithElement(30, E.EART);	// a slingshot's rock
		ClipEnds(golem, "hurt");
		Crank(crank);
		Assert.Equal(90, golem.hitPoints);
		Assert.Equal(WordEntityState.TAUNT, State(golem));
		// Stepping onto the second-phase trigger costs the golem 30 more points (90 to 60) within
		// 60 frames.
		manager.player.transform.position = level.GetComponentInChildren<SummonGolemSecondPhase>().transform.position;
		Engine.RunFrames(60);
		Assert.Equal(60, golem.hitPoints);
		ClipEnds(golem, "taunt");
		for (int upgrade = 0; upgrade < 2; upgrade++)
		{
			// Each upgrade, 0 then 1, is applied before the next crank. The golem goes from 60 to
			// 30, then to 0 (30 - 30 * upgrade), and ends in DYING.
			ram.startUse(manager.player, upgrade, 0);
			ram.playerProcessingCompleted();
			Crank(crank);
			Assert.Equal(30 - 30 * upgrade, golem.hitPoints);
			ClipEnds(golem, "hurt");
		}
		Assert.Equal(WordEntityState.DYING, State(golem));
		Assert.True(Engine.RunUntil(() => manager.currentLevel == next, 400));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheRamWithoutItsUpgradeOnlyScratchesTheGolem()
	{
		World.Fresh();
		GolemLevelController level = Golem(out WordsLevelsManager manager, out Lever crank);
		AutonomousEntity golem = level.golem.entitiesData[0].entity.ToAutonomousEntity();
		// With no upgrade the first crank takes 30 points (150 to 120), but the second only 1 (120
		// to 119).
		Crank(crank);
		Assert.Equal(120, golem.hitPoints);
		Crank(crank);
		Assert.Equal(119, golem.hitPoints);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 2. Dragon ----

	// The dragon's level: towers, shields, floor, door that fall; `more` adds to it.
	internal static Dragon DragonLevel(out WordsLevelsManager manager, out DragonTowersDestruction towers, System.Action<WordsLevel> more = null)
	{
		GameObject emitter = Engine.Asset(() => {
			// The flame emitter is an asset outside the level; it is handed to the flame-throw
			// parts below.
			GameObject go = Kid(null, "Flame", typeof(CapsuleCollider), typeof(AudioSource), typeof(WordEntitySounds), typeof(FireBallShotForward));
			GameObject anim = Kid(go, "Anim", typeof(Animator));
			Kid(anim, "Glow"); Kid(anim, "Ball", typeof(SpriteRenderer));
			return go;
		});
		manager = WordsLevelTests.Play(WordsLevelTests.Level("the dragon burns the towers", l => {
			GameObject go = Kid(l.gameObject, "DragonBoss", typeof(Animator), typeof(AudioSource), typeof(WordEntitySounds), typeof(AnimationEventsController));
			Dragon d = go.AddComponent<Dragon>();
			d.wing = Kid(go, "Wing", typeof(AnimationEventsController)).GetComponent<AnimationEventsController>();
			d.wings = Kid(go, "Wings");
			Kid(d.wings, "Mesh", typeof(SkinnedMeshRenderer));
			d.wingsAudio = Kid(go, "WingsAudio", typeof(AudioSource), typeof(WordEntitySounds)).GetComponent<AudioSource>();
			d.heart = Kid(go, "Heart").AddComponent<DragonHeart>();
			d.heart.heart = Kid(d.heart.gameObject, "Fases", typeof(Animator)).GetComponent<Animator>();
			d.heart.shield = Kid(d.heart.gameObject, "Shield", typeof(Animator)).GetComponent<Animator>();
			d.flameThrowParts = Kid(go, "Flames").AddComponent<FlameThrowParts>();
			d.flameThrowParts.emitter = emitter;
			d.flameThrowParts.animator = go.GetComponent<Animator>();
			d.flameThrowParts.chin = Kid(go, "Chin");
			d.flameThrow = Kid(Kid(go, "FlamePivot"), "Flamethrow", typeof(AudioSource), typeof(WordEntitySounds)).AddComponent<Flamethrow>();
			Kid(d.flameThrow.gameObject, "Fire", typeof(ParticleSystem));
			d.fireBall = Kid(go, "FireBalls").AddComponent<FireBallManager>();
			d.fireBall.fireBallPrefab = Engine.Asset(() => new GameObject("FireBall"));
			(d.appearStartPoint = Kid(l.gameObject, "Start").transform).position = new Vector3(0, 1500, 0);
			d.appearEndPoint = Kid(l.gameObject, "End").transform;
			DragonTowersDestruction t = l.gameObject.AddComponent<DragonTowersDestruction>();
			// The same dragon fills the public field and the private _dragon field.
			Set(t, "_dragon", t.dragon = d);
			t.platformToReplace = Kid(l.gameObject, "Platform");
			t.platformAnimated = Kid(l.gameObject, "PlatformFalling");
			t.floor = Kid(l.gameObject, "Floor").transform;
			t.doorAnimator = Kid(l.gameObject, "Door", typeof(Animator), typeof(AudioSource), typeof(GenericAudioController)).GetComponent<Animator>();
			t.leftTower = t.backTowers = new GameObject[0];
			// Only the right tower has pieces (top, middle, base); the left and back towers are
			// empty arrays.
			t.rightTower = new[] { Kid(l.gameObject, "Top"), Kid(l.gameObject, "Middle"), Kid(l.gameObject, "Base") };
			t.shields = new[] { Kid(l.gameObject, "Shield1", typeof(Rigidbody2D)), Kid(l.gameObject, "Shield2", typeof(Rigidbody2D)) };
			// The caller's extra setup runs last, on the finished level.
			more?.Invoke(l);
		}), WordsLevelTests.Level("out of the towers"));
		// The dragon and the towers are built inside the lambda, so they are found again by type.
		towers = Object.FindObjectOfType<DragonTowersDestruction>();
		return Object.FindObjectOfType<Dragon>();
	}

	[Fact]
	public void DragonDiesOfNineHitsAndTheTowersFall()
	{
		World.Fresh();
		Dragon dragon = DragonLevel(out WordsLevelsManager manager, out DragonTowersDestruction towers);
		// A hit while the dragon is still flying in is expected to cost nothing, so his life stays
		// at 9.
		dragon.showDamage();	// still flying in: no hit
		Assert.Equal(9, dragon.currentLife);
		Engine.RunFrames(600);
		// Each pass strikes twice; only the first hit counts, so life falls by one per pass.
		// isThird turns true from hit 7 on (life 2), and 310 frames pass before the next hit.
		for (int hit = 1; hit <= 9; hit++)
		{
			dragon.showDamage();
			dragon.showDamage();	// hit again at once: it is shielded
			Assert.Equal(9 - hit, dragon.currentLife);
			Assert.Equal(hit >= 7, dragon.isThird);
			Engine.RunFrames(310);
		}
		Assert.True(dragon.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Dragon_dying"));
		Assert.True(Engine.RunUntil(() => towers.doorAnimator.GetCurrentAnimatorStateInfo(0).IsName("Opening"), 600), "the door stays shut");
		// Once the towers fall, the level's first word should no longer be kinematic.
		Assert.False(manager.currentLevel.wordList[0].GetComponent<Rigidbody2D>().isKinematic);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 4. Cooper ----

	// Cooper's first phase: "cooper" summons him (3 points), "torch" gives the torch, four words summon the portals; a portal's mouth.
	static CooperFirstPhaseAI Cooper(out WordsLevelsManager manager, out TeleporterCooper mouth)
	{
		AutonomousEntity cooper = Engine.Asset(() => {
			// Cooper has 3 hit points and is weak to FIRE and METAL; his blood and puff are
			// children of his object.
			GameObject go = Mob<CooperFirstPhaseAI>("Cooper", WordEntity.Type.AUTONOMOUS_ENTITY, 3, E.FIRE, E.METAL);
			go.GetComponent<CooperFirstPhaseAI>().blood = Kid(go, "Blood", typeof(Animator)).GetComponent<Animator>();
			go.GetComponent<CooperFirstPhaseAI>().puff = Kid(go, "Puff", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			return go;
		}).GetComponent<AutonomousEntity>();
		Artifact portal = Engine.Asset(() => Mob<PortalAI>("Portal", WordEntity.Type.ARTIFACT, 1)).GetComponent<Artifact>();
		// The level reads "the cooper torch gate door arch hole": word 1 summons Cooper and word 2
		// is the torch. GetRange(3, 4) takes gate, door, arch and hole, and each of them summons a
		// portal.
		manager = WordsLevelTests.Play(WordsLevelTests.Level("the cooper torch gate door arch hole", l => {
			GameObject go = l.gameObject;
			Summoner(l.wordList[1], cooper);
			LevelCooperBossFirstPhase c = go.AddComponent<LevelCooperBossFirstPhase>();
			c.portalsWords = l.wordList.GetRange(3, 4).ToArray();
			foreach (Word w in c.portalsWords) Summoner(w, portal);
			c._cooperWord = l.wordList[1];
			c.torch = l.wordList[2];
			c.puffLevel = Kid(go, "Puff");
			c.wordMaterial = new Material();
			c.darkBlackGround = Kid(go, "Dark").transform;
			c.pointLightsPlayer = Kid(go, "Lights").transform;
			c.torchFrontPortal = Kid(go, "TorchPortal");
			TeleporterCooper tele = Kid(go, "TeleCooper", typeof(BoxCollider2D)).AddComponent<TeleporterCooper>();
			tele.cooperWord = c._cooperWord;
			// The mouth's collider is a trigger, so Cooper standing in it is detected without a
			// collision.
			tele.GetComponent<BoxCollider2D>().isTrigger = true;
		}), WordsLevelTests.Level("the second phase"));
		mouth = manager.currentLevel.GetComponentInChildren<TeleporterCooper>();
		AutonomousEntity me = manager.currentLevel.wordList[1].entitiesData[0].entity.ToAutonomousEntity();
		ClipEnds(me, "appear");
		Engine.RunFrames(2);
		return me.GetComponent<CooperFirstPhaseAI>();
	}

	[Fact]
	public void CooperStunnedByFireAndKilledGoesThroughHisPortalAndThePhaseEnds()
	{
		World.Fresh();
		CooperFirstPhaseAI cooper = Cooper(out WordsLevelsManager manager, out TeleporterCooper mouth);
		AutonomousEntity e = cooper.GetComponent<AutonomousEntity>();
		WordsLevel next = manager.levels[1];
		mouth.transform.position = cooper.transform.position;	// he stands in a portal's mouth
		Engine.RunFrames(2);
		// A fire hit should stun him within two frames and leave his 3 hit points as they are.
		e.hitWithElement(1, E.FIRE);
		Assert.True(Engine.RunUntil(() => cooper.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Copper_stun"), 2), "no stun");
		Assert.Equal(3, e.hitPoints);
		// Three points of metal match his 3 hit points; the test expects TELEPORT, not DYING,
		// because he stands in the mouth. Ending portal_in then starts the next level.
		e.hitWithElement(3, E.METAL);
		Assert.Equal(WordEntityState.TELEPORT, cooper.currentState);
		ClipEnds(e, "portal_in");
		Assert.True(Engine.RunUntil(() => manager.currentLevel == next, 300), "the second phase never started");
		Assert.Empty(Engine.Exceptions);
	}
}
