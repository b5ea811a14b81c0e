/*
 * Builds mine levels with the shared builders (Play, Level, Zone, Entity, Summoner) and checks
 * cart pushing and each mine level's rules. Clips makes every listed animation fire its completion
 * event early, so entities can leave the states that wait on those clips. Usable builds a
 * process-button artifact prefab. Lines adds two kinematic wordlines; Falls reads a collapse as a
 * line whose Rigidbody has stopped being kinematic. Each theory runs both values of its flag,
 * comparing one outcome against the other.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;
using static WordsLevelTests;

/// <summary>The mines: the cart the hero pushes, and the mine levels' rules.</summary>
public class MineTests
{
	static void Clips()
	{
		// Each clip gets one event at 0.2 that calls eventAnimationCompleted with the clip's name,
		// so states waiting on Appear, Use_Start and the others can move on.
		foreach (string clip in new[] { "Appear", "Use_Completed", "Use_Start", "S_Process", "Damage" }) AnimatorStates.Events[clip] = new[] { (0.2f, "eventAnimationCompleted", (object)clip) };
	}

	// An artifact used with the process button held; by default with pillars (ores, columns).
	static Artifact Usable<T>(string name, System.Action<Artifact, T> fill = null) where T : ArtifactAI
	{
		// Built through Engine.Asset, so the result is a prefab the level summons, not a live
		// object.
		return Engine.Asset(() => {
			Artifact a = Entity<Artifact>(name, WordEntity.Type.ARTIFACT, 1, WordEntity.Element.FIRE);
			ArtifactUsingData use = TailorTests.Use(null);
			use.usingTime = 0.1f; // the process button's hold
			Set(a, "_usingData", new[] { use, TailorTests.Use(null) });
			a.sensor = new[] { Zone(a.gameObject, "use", 100) };
			T ai = a.gameObject.AddComponent<T>();
			if (fill != null) fill(a, ai);
			else Set(ai, "_pillars", Child(Child(a.gameObject, "Pillars"), "Pillar", typeof(Animator)).transform.parent.gameObject);
			return a.gameObject;
		}).GetComponent<Artifact>();
	}

	// Two wordlines of the level that can fall, and the level's sounds.
	static WordlineCollision[] Lines(WordsLevel l)
	{
		l.gameObject.AddComponent<GenericAudioController>();
		// Line0 and Line1 start kinematic and have empty damage and physics collider arrays; a
		// controller making one non-kinematic is what Falls later detects.
		return System.Array.ConvertAll(new[] { 0, 1 }, i => {
			GameObject go = Child(l.gameObject, "Line" + i, typeof(Rigidbody));
			go.GetComponent<Rigidbody>().isKinematic = true;
			return Set(Set(go.AddComponent<WordlineCollision>(), "_damageColliders", new ColliderEventsController[0]), "_physicColliders", new Collider[0]);
		});
	}

	static bool Falls(WordsLevel level, int line) { return !level.transform.Find("Line" + line).GetComponent<Rigidbody>().isKinematic; }

	[Fact]
	public void TheHeroGrabsTheCartPushesItAndLetsGoWhenHurt()
	{
		World.Fresh();
		Clips();
		// The hero's blood effect is registered under that resource path before the hero is hurt.
		Engine.RegisterPrefab("Prefabs/FX/DyingFX/Haimrik_dyingFxBlood", Engine.Asset(() => new GameObject("Blood", typeof(Animator))));
		Artifact prefab = Usable<MinecartLvl1AI>("Minecart", (a, ai) => {
			// The CART action zone, a Bottom and one wheel make this artifact the cart the hero
			// grabs.
			Set(a, "_actionZone", ActionZones.CART);
			Child(a.gameObject, "Bottom", typeof(MinecartBottom));
			Set(ai, "_wheels", new[] { Child(a.gameObject, "Wheel").transform });
		});
		WordsLevelsManager manager = Play<PlayerMinecart>(h => {
			h.defenseWithCar = Child(h.gameObject, "DefenseWithCar");
			h.nameLifeBar = Child(h.gameObject, "Name", typeof(MeshRenderer), typeof(TextMesh), typeof(TextLayer)).AddComponent<TextLifeBar>();
			h.nameLifeBar.splashBlood = Child(h.nameLifeBar.gameObject, "Splash", typeof(Animator)).GetComponent<Animator>();
		},
			Level("push the cart now", l => BossTests.Summoner(l.wordList[2], prefab)));
		PlayerMinecart hero = (PlayerMinecart)manager.player;
		Artifact cart = manager.getEntityReferencesByPrefab(prefab)[0].ToArtifact();
		manager.currentLevel.GetComponentInChildren<EndOfLevel>().transform.position += new Vector3(5000, 0, 0); // a long mine road
		WalkAndUse(hero, cart, 12); // held through the process button
		// Grabbing must parent the cart to the hero and show the with-cart defense.
		Assert.True(Engine.RunUntil(() => hero.artifactMinecart == cart, 200), State(cart) + World.Errors());
		Assert.Same(hero.transform, cart.transform.parent);
		Assert.True(hero.defenseWithCar.activeSelf);
		float x = cart.transform.position.x;
		InputState.SetAxis("Horizontal", 1f);
		Engine.RunFrames(30);
		Assert.InRange(cart.transform.position.x - x, 100f, 150f); // half the hero's 500 a second
		InputState.SetAxis("Horizontal", 0f);
		// One point of neutral damage is enough to make the hero let go: the cart is unparented
		// and the defense hidden.
		hero.showDamage(WordEntity.Element.NEUTRAL, 1);
		Assert.True(Engine.RunUntil(() => hero.artifactMinecart == null, 120), World.Errors());
		Assert.NotSame(hero.transform, cart.transform.parent);
		Assert.False(hero.defenseWithCar.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	// Mine level 2: three bandits and their boss on one word, machines killing the bandits.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AllThreeBanditsKilledByOneMachineUnlockAchievement16(bool oneByAnother)
	{
		World.Fresh();
		AutonomousEntity bandit = Engine.Asset(() => {
			GameObject go = BossTests.Mob<BanditAI>("Bandit", WordEntity.Type.AUTONOMOUS_ENTITY, 1);
			go.AddComponent<SoldierAI>();
			Child(Child(go, "LifeBar", typeof(LifeBar)), "Bar", typeof(SpriteRenderer));
			return go;
		}).GetComponent<AutonomousEntity>();
		AutonomousEntity boss = Engine.Asset(() => Soldier(1).gameObject).GetComponent<AutonomousEntity>();
		WordsLevelsManager manager = Play(Level("the bandits wait in the mine", l => {
			WordEntityLevelTests.Summons(l, 1, bandit, bandit, bandit, boss);
			// _banditsWord points at word 1, where the three bandits and their boss were summoned.
			Set(l.gameObject.AddComponent<MineLvl2Controller>(), "_banditsWord", l.wordList[1]);
		}));
		// The thirty frames give the summons time to appear before the switch to stalkers.
		MineLvl2Controller mine = manager.currentLevel.GetComponent<MineLvl2Controller>();
		Engine.RunFrames(30);
		mine.changeBanditToStalkers(); // the hero picks up the ruby
		// Entities are read in summon order, so indices 0 to 2 are the three bandits and the boss
		// comes fourth.
		BanditAI[] bandits = System.Array.ConvertAll(manager.currentLevel.wordList[1].entitiesData, d => d.entity.GetComponent<BanditAI>());
		bandits[0].killWithCrusher();
		bandits[1].killWithCrusher();
		// Achievement 16 needs all three kills by the crusher; a single polisher kill leaves it
		// locked.
		if (oneByAnother) bandits[2].killWithPolisher(); else bandits[2].killWithCrusher();
		Engine.RunFrames(60);
		Assert.Equal(!oneByAnother, GameController.instance.achievementsManager.isAchievementUnlocked(16));
		Assert.Empty(Engine.Exceptions);
	}

	// A hazard over the hero, its damage trigger covering him.
	static GameObject Hazard(Player hero, params System.Type[] body)
	{
		GameObject go = new GameObject("Hazard", body);
		// Created inactive, so the components added next are in place before Awake and OnEnable
		// run when it is activated.
		go.SetActive(false);
		go.transform.position = hero.transform.position;
		Zone(go, "Damage", 200);
		return go;
	}

	[Fact]
	public void AFallingStalactiteKillsTheHeroOnlyOnceFallen()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("mind the roof"));
		GameObject go = Hazard(manager.player, typeof(Rigidbody2D), typeof(BoxCollider2D));
		FallingStalactites stalactite = go.AddComponent<FallingStalactites>();
		go.SetActive(true);
		// resetToInitialState puts it into its hanging state before the ten-frame check.
		stalactite.resetToInitialState();
		Engine.RunFrames(10);
		Assert.NotEqual(PlayerMachine.PlayerMachineState.DYING, PlayerMachine.instace.currentState); // hanging, harmless
		stalactite.fallOverPlayer();
		Assert.True(Engine.RunUntil(() => PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.DYING, 30), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFallingWordlineKillsTheHeroOnceUntilFinalized()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("the line falls"));
		GameObject go = Hazard(manager.player, typeof(Rigidbody));
		go.GetComponent<Rigidbody>().isKinematic = true;
		// The damage colliders are the hazard's own Damage zone, and there are no physics
		// colliders.
		WordlineCollision line = Set(Set(go.AddComponent<WordlineCollision>(), "_damageColliders", go.GetComponentsInChildren<ColliderEventsController>(true)), "_physicColliders", new Collider[0]);
		go.SetActive(true);
		Engine.RunFrames(10);
		Assert.False(line.wasKilling); // at rest its damage is off
		line.startFalling();
		Assert.True(Engine.RunUntil(() => line.wasKilling, 30), World.Errors());
		Assert.Equal(PlayerMachine.PlayerMachineState.DYING, PlayerMachine.instace.currentState);
		// finalize must turn killing off, put the line back at the height it hung from and make it
		// kinematic again.
		line.finalize();
		Assert.False(line.wasKilling);
		Assert.Equal(manager.player.transform.position.y, go.transform.position.y, 1); // back where it hung
		Assert.True(go.GetComponent<Rigidbody>().isKinematic);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BlowingUpAnOreBringsItsLineAndTheMineDown()
	{
		World.Fresh();
		Clips();
		Artifact ore = Usable<MineOreAI>("Ore");
		WordsLevelsManager manager = Play(Level("gold coal rock", l => {
			// Each ore word gets the same ore prefab, and the controller is told which word is
			// gold, which coal and which rock.
			for (int i = 0; i < 3; i++) BossTests.Summoner(l.wordList[i], ore);
			MineLvl3Controller c = l.gameObject.AddComponent<MineLvl3Controller>();
			Set(Set(Set(Set(c, "_wordLines", Lines(l)), "_goldOreWord", l.wordList[0]), "_carbonOreWord", l.wordList[1]), "_solidRockWord", l.wordList[2]);
		}));
		Artifact gold = manager.currentLevel.wordList[0].entitiesData[0].entity.ToArtifact();
		Engine.RunFrames(30);
		gold.hitWithElement(10, WordEntity.Element.FIRE); // the explosives
		Engine.RunFrames(1);
		Assert.True(Falls(manager.currentLevel, 0), State(gold) + World.Errors());
		Assert.True(Engine.RunUntil(() => Falls(manager.currentLevel, 1), 60), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	// Mine level 4: the column shored up (use 0) or not, then the hero meets the detector.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AColumnShoredUpWithPillarsHoldsItsLine(bool shored)
	{
		World.Fresh();
		Clips();
		// Both words summon the column prefab, but only word 1's column is used in the shored
		// case.
		Artifact column = Usable<NaturalColumnAI>("Column");
		WordsLevelsManager manager = Play(Level("walls column", l => {
			BossTests.Summoner(l.wordList[0], column);
			BossTests.Summoner(l.wordList[1], column);
			MineLvl4Controller c = l.gameObject.AddComponent<MineLvl4Controller>();
			Set(Set(Set(Set(c, "_wordLines", Lines(l)), "_mineWallsWord", l.wordList[0]), "_naturalColumnsWord1", l.wordList[1]), "_playerDetector", Zone(l.gameObject, "Detector", 10, 5000));
		}));
		Player hero = manager.player;
		Artifact used = manager.currentLevel.wordList[1].entitiesData[0].entity.ToArtifact();
		if (shored)
		{
			WalkAndUse(hero, used, 12);
			Assert.True(Engine.RunUntil(() => used.GetComponent<NaturalColumnAI>().pillarsActivated, 200), State(used) + World.Errors());
			Animator pillar = used.transform.Find("Pillars/Pillar").GetComponent<Animator>();
			// The pillar animator must reach Appear within 5 frames of the pillars activating.
			Assert.True(Engine.RunUntil(() => pillar.GetCurrentAnimatorStateInfo(0).IsName("Appear"), 5), "the pillars never rose");
		}
		Engine.RunFrames(30);
		manager.currentLevel.transform.Find("Detector").position = hero.transform.position;
		Engine.RunFrames(3);
		Assert.Equal(!shored, Falls(manager.currentLevel, 0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheMineDarkensOnceEnteredAndLightsUpOnRestart()
	{
		World.Fresh();
		AutonomousEntity torch = Engine.Asset(() => Soldier(1).gameObject).GetComponent<AutonomousEntity>();
		LevelDark dark = null;
		WordsLevelsManager manager = Play(Level("into the dark", l => {
			BossTests.Summoner(l.wordList[0], torch);
			Set(Child(l.gameObject, "Door", typeof(Animator)).AddComponent<MineLevel1DoorController>(), "_proximitySensor", new ColliderEventsController[0]);
			BoxCollider2D mouth = l.gameObject.AddComponent<BoxCollider2D>(); // the dark mine's mouth
			mouth.isTrigger = true;
			mouth.size = new Vector2(5000, 5000);
			dark = l.gameObject.AddComponent<LevelDark>();
			dark.backGroundDark = Child(l.gameObject, "Dark", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			dark.backGround = Child(l.gameObject, "Back");
			dark.pointLights = Child(Child(l.gameObject, "Lights"), "Light", typeof(Light)).transform.parent;
			dark.wordMaterial = new Material { color = Color.white };
			// speedDark sets the fade's pace, and finishDark is expected within 60 frames.
			dark.speedDark = 2f;
			dark.torch = l.wordList[0];
		}));
		dark = manager.currentLevel.GetComponent<LevelDark>();
		Light light = manager.player.GetComponentInChildren<Light>();
		Assert.True(Engine.RunUntil(() => dark.finishDark, 60), World.Errors());
		// Once dark, the background is almost opaque and the hero's light is above 4.5.
		Assert.InRange(dark.backGroundDark.color.a, 0.9f, 1f);
		Assert.True(light.intensity > 4.5f);
		int restarts = 0;
		// Restarts are counted through levelRestartEvent; 12 fire damage kills the hero, and the
		// level must restart within 400 frames.
		manager.levelRestartEvent += level => restarts++;
		manager.player.showDamage(WordEntity.Element.FIRE, 12); // the hero dies in the dark
		Assert.True(Engine.RunUntil(() => restarts == 1, 400), "the level never restarted");
		// A restart undoes the darkness, bringing the background alpha and the hero's light back
		// to 0.
		Assert.Equal(0f, dark.backGroundDark.color.a);
		Assert.Equal(0f, light.intensity);
		Assert.Empty(Engine.Exceptions);
	}
}
