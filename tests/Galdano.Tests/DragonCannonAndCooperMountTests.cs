/*
 * Builds two boss stages in the test world and plays them frame by frame. The dragon level gets a
 * summonable cannon that must be loaded with the ball word's item and fired with the torch word's
 * item. Cooper's third-phase chase has a mounted boss that leaps over words and takes arrows in
 * its collar. Each test starts from World.Fresh and builds its scene through CannonLevel or Mount.
 * It then presses inputs or calls detector handlers directly, and waits with Engine.RunUntil for
 * the expected state. Every test ends by asserting that the engine recorded no exceptions.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static World;
using static WordEntityTests;

/// <summary>Boss fights: the dragon's cannon, Cooper's later phases.</summary>
public class DragonCannonAndCooperMountTests
{
	/// <summary>
	/// Short name for the shared Child helper. A null parent is passed straight through, as the HUD
	/// root below uses.
	/// </summary>
	static GameObject Kid(GameObject parent, string name, params System.Type[] comps) { return Child(parent, name, comps); }

	// ---- 2. Dragon: the cannon ----

	// "burns" gives the cannon ball, "the" summons the cannon when the ball is brought, "towers" gives the torch.
	static Cannon CannonLevel(out Dragon dragon, out PlayerBase hero, out Word ball, out Word cannon, out Word torch)
	{
		// Both items come from the words-level item helper and are made before the level, so the
		// provider and summoner words can refer to them. The ball also gets a
		// CannonBallController, and the torch's private custom-animation field is filled with an
		// empty PlayerCustomAnimationData.
		HandEquipment shot = WordsLevelTests.Item("CannonBall"), fire = WordsLevelTests.Item("Torch");
		shot.gameObject.AddComponent<CannonBallController>();
		Set(fire, "_playerCustomAnimations", new PlayerCustomAnimationData());
		// The cannon is built inside Engine.Asset and only its Artifact component is kept. That
		// Artifact is what the summoner word's entity data points at further down.
		Artifact gun = Engine.Asset(() => {
			GameObject go = BossTests.Mob<ArtifactAI>("Cannon", WordEntity.Type.ARTIFACT, 1);
			Set(go.GetComponent<Artifact>(), "_usingData", new ArtifactUsingData[0]);
			// A 200 by 200 trigger box. The firing test sets the hero's position to the cannon's
			// own position before aiming, which is inside this box.
			go.AddComponent<BoxCollider2D>().isTrigger = true;
			go.GetComponent<BoxCollider2D>().size = new Vector2(200, 200);
			// Index 1 depends on the child order Mob gives the cannon. If that hierarchy changes,
			// the ball ends up under a different parent.
			GameObject b = Kid(go.transform.GetChild(1).gameObject, "Ball", typeof(Rigidbody), typeof(BoxCollider));	// the aim's ball
			b.tag = "Projectile";
			b.GetComponent<BoxCollider>().size = new Vector3(50, 50, 50);
			b.SetActive(false);
			go.AddComponent<Cannon>().hudCannon = new Sprite();
			return go;
		}).GetComponent<Artifact>();
		// Builds the ammo HUD as a tree of named children: Icon, then Huds with Down and Up
		// halves. Each half holds a Tutorial (Back, Key, KeyXbox), an Image and a Text. It is made
		// before DragonLevel runs, so the HUD already exists when the level starts.
		GameObject hud = Kid(null, "HUDAmmoShoot");
		Kid(hud, "Icon");
		GameObject huds = Kid(hud, "Huds");
		foreach (string part in new[] { "Down", "Up" })
		{
			GameObject h = Kid(huds, part);
			GameObject tip = Kid(h, "Tutorial");
			Kid(tip, "Back"); Kid(tip, "Key", typeof(Image)); Kid(tip, "KeyXbox", typeof(Image));
			Kid(h, "Image", typeof(Image)); Kid(h, "Text", typeof(Text));
		}
		Object.DontDestroyOnLoad(hud.AddComponent<HUDAmmo>().gameObject);	// the stage's ammo HUD, found by GameController's start-up
		// The callback runs while the dragon level is built, before play. It pushes the dragon's
		// appear point far back and gives the dragon a large trigger body. It also turns words 2,
		// 3 and 4 into the ball provider, the cannon summoner and the torch provider.
		dragon = BossTests.DragonLevel(out WordsLevelsManager manager, out _, l => {
			Dragon d = l.GetComponent<DragonTowersDestruction>().dragon;
			d.appearEndPoint.position = new Vector3(0, 0, 1500);	// far behind the words
			BoxCollider body = d.gameObject.AddComponent<BoxCollider>();
			// A broad 3000 by 3000 by 100 trigger gives the fired ball a large target. The test
			// then waits for the dragon's life to read 8.
			body.size = new Vector3(3000, 3000, 100); body.isTrigger = true;
			WordsLevelTests.Provider(l.wordList[2], null, shot);
			WordsLevelTests.Provider(l.wordList[4], null, fire);
			l.wordList[3].type = Word.Type.SUMMONER;
			// The summoner's required entity is the ball item, which matches the test activating
			// the cannon word with the ball in hand.
			l.wordList[3].entitiesData = new[] { new WordEntityData { entity = gun, isRequiredEntity = true, requiredEntity = new WordEntity[] { shot } } };
			l.wordList[3].requirementEntities = new RequirementData[0];
			DragonBossLevelTutorial tuto = l.gameObject.AddComponent<DragonBossLevelTutorial>();
			// The level's tutorial is given the three words through its private fields.
			Set(tuto, "_cannonBall", l.wordList[2]); Set(tuto, "_cannon", l.wordList[3]); Set(tuto, "_torch", l.wordList[4]);
		});
		hero = (PlayerBase)manager.player;
		// Adds the TargetViewPivots/Target chain under the hero, with Point 300 units along
		// negative z. The level camera is then initialised with the hero, so aim mode can be read
		// from it.
		GameObject target = Kid(Kid(hero.gameObject, "TargetViewPivots"), "Target");
		Kid(target, "Point").transform.localPosition = new Vector3(0, 0, -300);
		Kid(target, "Sight");
		Camera.main.GetComponent<CameraWordsLevel>().initialize(hero);
		WordsLevel level = manager.currentLevel;
		ball = level.wordList[2]; cannon = level.wordList[3]; torch = level.wordList[4];
		// Returns the Cannon reached through the summoner's entity data, which is the component
		// added in the asset above.
		return cannon.entitiesData[0].entity.GetComponent<Cannon>();
	}

	[Fact]
	public void TheCannonLoadedWithTheBallAndFiredWithTheTorchHitsTheDragon()
	{
		World.Fresh();
		Cannon gun = CannonLevel(out Dragon dragon, out PlayerBase hero, out Word ball, out Word cannon, out Word torch);
		Engine.RunFrames(600);	// the dragon has flown in and fights
		// The ball word's entity is turned into hand equipment and put in the hero's hand. Two
		// frames are run before the hero's speed is read.
		hero.putItemInHand(ball.activateWord(hero.currentHandItem).ToHandEquipment());
		Engine.RunFrames(2);
		Assert.Equal(300f, hero.speed);	// the ball is heavy
		// The cannon word is activated with the ball in hand. Afterwards the cannon object must be
		// active and the hand empty.
		cannon.activateWord(hero.currentHandItem);
		Assert.True(gun.gameObject.activeSelf, "the cannon was not loaded");
		Assert.Null(hero.currentHandItem);
		hero.putItemInHand(torch.activateWord(null).ToHandEquipment());
		hero.transform.position = gun.transform.position;
		Engine.RunFrames(2);
		// Aim is held 30 frames before onTargetMode is checked on the camera. Attack is pressed
		// for two frames and then released.
		InputState.Press("Aim");
		Engine.RunFrames(30);
		Assert.True(Camera.main.GetComponent<CameraWordsLevel>().onTargetMode, "no aim");
		InputState.Press("Attack");
		Engine.RunFrames(2);
		InputState.Release("Attack");
		// Waits up to 120 frames for the dragon's life to read 8.
		Assert.True(Engine.RunUntil(() => dragon.currentLife == 8, 120), "the shot missed");
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 4. Cooper: the third phase ----

	// Cooper on his mount in the chase: its detectors, blocker, the two riders' animators and the collar; "leaps", "high",
	// "over" make him leap; the strips the level scrolls; a level after it.
	static CooperThirdPhaseAI Mount(out WordsLevelsManager manager)
	{
		// Plays "cooper leaps high over", followed by "after the chase", so the end of the chase
		// has a next level to move to.
		manager = WordsLevelTests.Play(WordsLevelTests.Level("cooper leaps high over", l => {
			GameObject go = l.gameObject;
			GameObject m = Kid(go, "CooperMasamba", typeof(AudioSource), typeof(WordEntitySounds));
			CooperThirdPhaseAI ai = m.AddComponent<CooperThirdPhaseAI>();
			// Each Zone call makes a named detector under the mount, passing 100.
			ai.playerDetector = Zone(m, "player", 100); ai.defenseDetector = Zone(m, "defense", 100);
			ai.wordsDetector = Zone(m, "words", 100); ai.shield = Zone(m, "shield", 100);
			ai.playerBloker = Kid(m, "Blocker");
			ai.masamba = Kid(m, "Masamba", typeof(Animator), typeof(AnimationEventsController)).GetComponent<AnimationEventsController>();
			ai.cooper = Kid(m, "Cooper", typeof(Animator), typeof(AnimationEventsController)).GetComponent<AnimationEventsController>();
			ai.collarAnim = Kid(m, "Collar", typeof(Animator)).GetComponent<Animator>();
			ai.collarSprite = ai.collarAnim.gameObject.AddComponent<SpriteRenderer>();
			ai.speed = 100;
			// blow and bite share one empty array. GetRange(1, 3) takes indices 1 to 3, so jump
			// holds "leaps", "high" and "over".
			ai.blow = ai.bite = new Word[0];
			ai.jump = l.wordList.GetRange(1, 3).ToArray();
			LevelCooperBossThirdPhase c = go.AddComponent<LevelCooperBossThirdPhase>();
			c._cooper = ai;
			// The scroll bounds are set far out of reach so the world stays still. The restart
			// test pulls spaceRight in to make it scroll.
			c.spaceRight = 100000; c.spaceLeft = -100000;
			// All four markers share the level root's transform.
			c.startInidicador = c.endIndicator = c.playerPos = c.masambaPos = go.transform;
			c.floor = Zone(go, "floor", 100);
			// Each strip gets an End child that serves as its end-of-line indicator. There is one
			// first line, two second lines and two platforms.
			WordlinesRepeat Strip() { GameObject strip = Kid(go, "Strip"); return new WordlinesRepeat { line = strip.transform, endLineIndicator = Kid(strip, "End").transform }; }
			c.firstLine = Strip(); c.secondLines = new[] { Strip(), Strip() }; c.platforms = new[] { Strip(), Strip() };
		}), WordsLevelTests.Level("after the chase"));
		// A child named defense, tagged Player, under the hero. The collar test passes it to the
		// player detector as the hero.
		Kid(manager.player.gameObject, "defense").tag = "Player";
		return manager.currentLevel.GetComponent<LevelCooperBossThirdPhase>()._cooper;
	}

	[Fact]
	public void ThreeArrowsInTheCollarWhileTheMountLeapsEndTheChase()
	{
		World.Fresh();
		CooperThirdPhaseAI ai = Mount(out WordsLevelsManager manager);
		WordsLevel next = manager.levels[1];
		// Clip sends the completion message for a clip name to the mount's events controller, as a
		// finished clip would. Collar checks the collar animator's current state on layer 0.
		void Clip(string clip) { ai.masamba.SendMessage("eventAnimationCompleted", clip); }
		bool Collar(string state) { return ai.collarAnim.GetCurrentAnimatorStateInfo(0).IsName(state); }
		GameObject arrow = null;
		Engine.Setup(() => {	// the crossbow's arrow
			arrow = Kid(null, "Projectile_Arrow_2D", typeof(Rigidbody2D));
			arrow.transform.position = new Vector3(0, 100000, 0);	// it reaches the mount through the handler below
			Kid(arrow, "Tip", typeof(BoxCollider2D), typeof(ColliderEventsController));
			arrow.AddComponent<Arrow2D>().lifeTime = 100;
		});
		Arrow2D shot = arrow.GetComponent<Arrow2D>();
		GameObject defense = manager.player.transform.Find("defense").gameObject;
		// The mount must reach WALK within 300 frames. The arrow hit that follows it leaves the
		// collar on riel1.
		Assert.True(Engine.RunUntil(() => ai.currentState == MasambaStates.WALK, 300), "he never set off");
		shot.init();
		ai.defenseDetector.triggerEventHandler(true, true, arrow, 0);	// on the ground the armour holds
		Engine.RunFrames(1);
		Assert.True(Collar("masambaCollar_riel1"));
		// The expected collar state after each leap's arrow: riel3, then riel4, then broke.
		string[] collar = { "masambaCollar_riel3", "masambaCollar_riel4", "masambaCollar_broke" };
		for (int hit = 0; hit < 3; hit++)
		{
			// A leap word reaching the words detector puts the mount into WAIT at once. Completing
			// init_wait must then lead to JUMP.
			ai.wordsDetector.triggerEventHandler(true, true, ai.jump[hit].gameObject, 0);
			Assert.Equal(MasambaStates.WAIT, ai.currentState);
			Clip("init_wait");
			Assert.True(Engine.RunUntil(() => ai.currentState == MasambaStates.JUMP, 300), "no leap");
			arrow.SetActive(true);	// the crossbow shoots its pooled arrow again
			shot.init();
			ai.defenseDetector.triggerEventHandler(true, true, arrow, 0);
			Engine.RunFrames(1);
			Assert.True(Collar(collar[hit]), collar[hit]);
			// After the hit, the mount must land back in WAIT within 600 frames.
			Assert.True(Engine.RunUntil(() => ai.currentState == MasambaStates.WAIT, 600), "no landing");
			Clip("init_wait");
			// After the third hit the collar is broken, so the bite step is skipped and the test
			// waits for the chase to end.
			if (hit == 2) break;
			ai.playerDetector.triggerEventHandler(true, true, defense, 0);	// he runs the hero down and bites
			Clip("attack");
			// The exit trigger ends the hero's contact with the player detector.
			ai.playerDetector.triggerEventHandler(true, false, defense, 0);
		}
		// The chase must hand over to the second level, and Time.timeScale must be 1 afterwards.
		Assert.True(Engine.RunUntil(() => manager.currentLevel == next, 300), "the chase never ended");
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ARestartPutsTheScrolledPlatformsBackAndForgetsWhatLayOnTheFloor()
	{
		World.Fresh();
		Mount(out WordsLevelsManager manager);
		LevelCooperBossThirdPhase chase = manager.currentLevel.GetComponent<LevelCooperBossThirdPhase>();
		// Each platform's end indicator is placed 1000 units to the right, locally, before any
		// scrolling.
		foreach (WordlinesRepeat p in chase.platforms) p.endLineIndicator.localPosition = new Vector3(1000, 0, 0);
		Vector3 platform = chase.platforms[0].line.position;
		GameObject rock = Kid(null, "Rock");
		chase.floor.colliderEventHandler(false, true, rock, 0);	// a rock lands on the floor
		chase.spaceRight = manager.player.transform.position.x - 50;	// the hero passes the right bound: the world scrolls
		Engine.RunFrames(1);
		Assert.NotEqual(platform, chase.platforms[0].line.position);
		// The restart must put the platform back at the position stored before scrolling. After
		// scrolling again, the rock that landed before the restart must stay where it is.
		manager.restartLevel();
		Assert.Equal(platform, chase.platforms[0].line.position);
		Vector3 at = rock.transform.position;
		chase.spaceRight = manager.player.transform.position.x - 50;
		Engine.RunFrames(1);
		Assert.Equal(at, rock.transform.position);
		Assert.Empty(Engine.Exceptions);
	}
}
