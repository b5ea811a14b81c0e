/*
 * Drives single word entities through a played level and checks how each reacts to element hits
 * and to being used: sirens, piranha, sheep, cow, two kinds of soil, a goblin, and an ocean with
 * its boat. Most tests reset with World.Fresh, register animation clips, build a prefab, play a
 * one-line level that summons it at a word index, and wait for that instance to reach IDLE; One,
 * Goblin and Ocean wrap this sequence. Each step then advances the engine a fixed number of
 * frames, or runs it until a condition holds within a frame budget. The tests then check the
 * state, the clip playing, hit points, positions or active flags, and each test ends by requiring
 * that the engine recorded no exceptions.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;
using static WordEntityLevelTests;
using static TrapWallAndAllyTests;
using E = LorriFen.Galdano.WordEntity.Element;

/// <summary>Word entities: sirens, piranha, sheep, cow, goblin and the ocean's boat, each with its own rule.</summary>
public class AnimalGoblinAndBoatTests
{
	/// <summary>
	/// Builds a prefab of a summoned entity that carries component T, named after T, with the given
	/// elements. It plays a level made from text with that prefab summoned at index word, and
	/// returns the live instance once it is IDLE. The calling test fails if reaching IDLE takes
	/// more than 60 frames.
	/// </summary>
	static AutonomousEntity One<T>(string text, int word, params E[] weakness) where T : Component
	{
		AutonomousEntity prefab = Prefab<AutonomousEntity>(() => {
			AutonomousEntity a = Summoned(typeof(T).Name, weakness);
			a.gameObject.AddComponent<T>();
			return a;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level(text, l => Summons(l, word, prefab)));
		AutonomousEntity e = Instance<AutonomousEntity>(manager, prefab);
		Assert.True(Engine.RunUntil(() => State(e) == WordEntityState.IDLE, 60));
		return e;
	}

	[Fact]
	public void SirensDieOnlyByWater()
	{
		World.Fresh();
		Clips("Appear", "Dying");
		AutonomousEntity s = One<SirensAI>("the sirens sing on the rocks", 1, E.WATER, E.FIRE);
		// Fire is one of the sirens' elements and the hit is accepted, yet a frame later they are
		// still IDLE. Only the water hit that follows moves them to DYING, and then to DEAD within
		// 60 frames.
		Assert.True(s.hitWithElement(5, E.FIRE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(s));
		Assert.True(s.hitWithElement(1, E.WATER));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(s));
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.DEAD, 60));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APiranhaDiesByAnyToolUsedOnIt()
	{
		World.Fresh();
		Clips("Appear", "Dying");
		// Gives the Dying_1 clip the same event entry as Dying; the piranha plays Dying_1 below,
		// and the test then waits for DEAD.
		AnimatorStates.Events["Dying_1"] = AnimatorStates.Events["Dying"];
		AutonomousEntity p = One<PiranhaAI>("a piranha swims in the river", 1);
		// No elements were passed for the piranha, so a fire hit is refused. Using it with a null
		// tool is enough to start its death.
		Assert.False(p.hitWithElement(5, E.FIRE));
		p.destroyWithUsing(null);
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(p));
		Assert.True(Plays(p, "Dying_1"));
		Assert.True(Engine.RunUntil(() => State(p) == WordEntityState.DEAD, 60));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ASheepFreezesUnderIceThawsInLightAndComesBackFiveSecondsAfterUse()
	{
		World.Fresh();
		Clips("Dying");
		AutonomousEntity s = One<SheepAI>("a sheep grazes on the hill", 1, E.ICE, E.LIGHT);
		BoxCollider2D word = s.word.GetComponent<BoxCollider2D>();
		// Fire is not among the sheep's elements and is refused. Light is accepted and keeps the
		// plain Idle clip.
		Assert.False(s.hitWithElement(1, E.FIRE));
		Assert.True(s.hitWithElement(1, E.LIGHT));
		Engine.RunFrames(1);
		Assert.True(Plays(s, "Idle"));
		// Ice switches to the frozen clip Idle_1 and disables the word's BoxCollider2D.
		Assert.True(s.hitWithElement(1, E.ICE));
		Engine.RunFrames(1);
		Assert.True(Plays(s, "Idle_1"));
		Assert.False(word.enabled);
		// Using a frozen sheep does not kill it: it stays IDLE. A light hit then thaws it back to
		// Idle and re-enables the collider.
		s.destroyWithUsing(null);
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(s));
		Assert.True(s.hitWithElement(1, E.LIGHT));
		Engine.RunFrames(1);
		Assert.True(Plays(s, "Idle"));
		Assert.True(word.enabled);

		// Used while thawed, the sheep dies. An ice hit during DYING is still accepted.
		s.destroyWithUsing(null);
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(s));
		Assert.True(s.hitWithElement(1, E.ICE));
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.DEAD, 60));
		// After DEAD, the sheep returns to IDLE within 330 more frames; this budget covers the
		// five-second return in the test name.
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.IDLE, 330));
		Engine.RunFrames(1);
		Assert.True(Plays(s, "Idle"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AKilledCowRefusesUseAndIsGoneAfterItsDeath()
	{
		World.Fresh();
		Clips("Appear");
		// Built by hand rather than through One, because the cow is an Artifact. It needs use data
		// with the Ride and Failed player animations, a 'use' sensor zone and a MinecartBottom
		// child next to its CowAI.
		Artifact cow = Prefab<Artifact>(() => {
			Artifact a = Entity<Artifact>("Cow", WordEntity.Type.ARTIFACT, 1);
			Set(a, "_usingData", new[] { new ArtifactUsingData { playerAnimations = new PlayerCustomAnimationData { usingAnimation = "Ride", failAnimation = "Failed" } } });
			a.sensor = new[] { Zone(a.gameObject, "use", 100) };
			Child(a.gameObject, "Bottom", typeof(MinecartBottom));
			a.gameObject.AddComponent<CowAI>();
			return a;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("the cow in the stable", l => Summons(l, 1, cow)));
		Artifact c = Instance<Artifact>(manager, cow);
		Assert.True(Engine.RunUntil(() => State(c) == WordEntityState.IDLE, 60));
		// canUse is true while the cow is alive. After showDeathCow, the Dying clip plays and
		// canUse turns false.
		Assert.True(c.canUse(null));
		c.GetComponent<CowAI>().showDeathCow();
		Engine.RunFrames(1);
		Assert.True(Plays(c, "Dying"));
		Assert.False(c.canUse(null));
		// CowAI.initialized turning false within 160 frames is what the test name calls gone.
		Assert.True(Engine.RunUntil(() => !c.GetComponent<CowAI>().initialized, 160));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SoilFinishedBeforeAWinterPlantingCanBePlantedAndHarvestedAgain()
	{
		World.Fresh();
		Clips("Appear");
		// Tool prefabs whose names carry the (Clone) suffix that Unity gives instantiated objects.
		AutonomousEntity seeds = Prefab<AutonomousEntity>(() => Summoned("Seeds(Clone)")), fertilizer = Prefab<AutonomousEntity>(() => Summoned("Fertilizer(Clone)"));
		// A winter environment whose elemental attack list holds only ice; once set as the level's
		// current environment, it resets the soil.
		Environment winter = Prefab<Environment>(() => {
			Environment w = Entity<Environment>("Winter", WordEntity.Type.ENVIRONMENT, 1);
			Set(w, "_elementalAttackStrength", new System.Collections.Generic.List<E> { E.ICE });
			return w;
		});
		AutonomousEntity soil = One<SoilFinalAI>("the soil waits for seeds", 1, E.WATER, E.METAL);
		SoilFinalAI ai = soil.GetComponent<SoilFinalAI>();
		soil.word.level.setCurrentEnvironment(winter);
		soil.destroyWithUsing(seeds);
		Assert.True(soil.hitWithElement(1, E.WATER));
		soil.destroyWithUsing(fertilizer);
		// Seeds, water and fertilizer bring the sub-state to 3. With winter current, it falls back
		// to 0 within 150 frames, and seeds then give sub-state 1 again.
		Assert.Equal(3, ai.currentSubStateId);
		Assert.True(Engine.RunUntil(() => ai.currentSubStateId == 0, 150), "the winter never reset the soil");
		soil.destroyWithUsing(seeds);
		Assert.Equal(1, ai.currentSubStateId);
		// finished and harvested, it comes back with its colliders
		soil.defense = new[] { Zone(soil.gameObject, "defense", 40) };
		Assert.True(soil.hitWithElement(1, E.WATER));
		soil.destroyWithUsing(fertilizer);
		// A metal hit after water and fertilizer harvests the soil, returning it to IDLE.
		Assert.True(soil.hitWithElement(1, E.METAL));
		Assert.Equal(WordEntityState.IDLE, State(soil));
		Assert.True(soil.defense[0].gameObject.activeSelf, "the harvested soil lost its colliders");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AHarvestedSoilComesBackReadyToBePlantedAgain()
	{
		World.Fresh();
		Clips("Appear");
		AutonomousEntity hoe = Prefab<AutonomousEntity>(() => Summoned("Hoe"));
		AutonomousEntity soil = One<SoilAI>("the soil gives wheat", 1, E.WATER, E.LIGHT, E.METAL);
		SoilAI ai = soil.GetComponent<SoilAI>();
		soil.defense = new[] { Zone(soil.gameObject, "defense", 40) };
		// Hoe, water and light lead to sub-state 3. Metal then harvests: IDLE, sub-state 0, with
		// the defense zone still active. The hoe starts the cycle again at sub-state 1.
		soil.destroyWithUsing(hoe);
		Assert.True(soil.hitWithElement(1, E.WATER));
		Assert.True(soil.hitWithElement(1, E.LIGHT));
		Assert.Equal(3, ai.currentSubStateId);
		Assert.True(soil.hitWithElement(1, E.METAL));
		Assert.Equal(WordEntityState.IDLE, State(soil));
		Assert.Equal(0, ai.currentSubStateId);
		Assert.True(soil.defense[0].gameObject.activeSelf, "the harvested soil lost its colliders");
		soil.destroyWithUsing(hoe);
		Assert.Equal(1, ai.currentSubStateId);
		Assert.Empty(Engine.Exceptions);
	}

	// A goblin 5 points strong whose third sensor looks for the next word; the camera holds its blast.
	static AutonomousEntity Goblin(out WordsLevelsManager manager)
	{
		// Hurt_1 comes from Clips. Hurt_2 gets a single event at 0.3 that calls
		// eventAnimationCompleted with "Hurt"; the tests wait for Idle_1 after Hurt_2 plays.
		Clips("Appear", "Hurt_1");
		AnimatorStates.Events["Hurt_2"] = new[] { (0.3f, "eventAnimationCompleted", (object)"Hurt") };
		AutonomousEntity goblin = Prefab<AutonomousEntity>(() => {
			AutonomousEntity g = Mob<GoblinAI>(5, E.DARK, E.FIRE, E.WATER);
			// Keeps the first two sensors that Mob created and adds the 'ahead' zone as sensor[2];
			// the blast test moves that sensor by this index.
			g.sensor = new[] { g.sensor[0], g.sensor[1], Zone(g.gameObject, "ahead", 4, 150) };
			return g;
		});
		// The player setup adds a Blast child to the main camera with an Animator, audio and
		// scenery components. The blast test waits for it to become active.
		manager = WordsLevelTests.Play<PlayerBase>(h => Child(GameObject.FindWithTag("MainCamera"), "Blast", typeof(Animator), typeof(AudioSource), typeof(IndependentSound), typeof(ScenaryEntity)),
			WordsLevelTests.Level("far far far away a goblin burns the house", l => {
				// The goblin is summoned at word 4, and word 5 is also summoned, with no prefab.
				// The blast test reads wordList[5], and the level's only scenery entity is the
				// House.
				Summons(l, 4, goblin);
				Summons(l, 5);
				Set(l, "_scenaryEntity", new[] { Child(l.gameObject, "House", typeof(ScenaryEntity)).GetComponent<ScenaryEntity>() });
			}));
		AutonomousEntity e = Instance<AutonomousEntity>(manager, goblin);
		Assert.True(Engine.RunUntil(() => State(e) == WordEntityState.IDLE, 60));
		return e;
	}

	[Fact]
	public void AGoblinTurnsToTarThenBurnsAndOnlyWaterPutsItOut()
	{
		World.Fresh();
		AutonomousEntity g = Goblin(out WordsLevelsManager _);
		// Before tar, fire and water are both accepted but the goblin keeps all 5 hit points.
		Assert.True(g.hitWithElement(1, E.FIRE));
		Assert.True(g.hitWithElement(1, E.WATER));
		Engine.RunFrames(1);
		Assert.Equal(5, g.hitPoints);
		// Dark plays Hurt_2 and then Idle_1 (tar). Fire on tar gives Idle_2 (burning) and drops
		// hit points from 5 to 3.
		Assert.True(g.hitWithElement(1, E.DARK));
		Engine.RunFrames(1);
		Assert.True(Plays(g, "Hurt_2"));
		Assert.True(Engine.RunUntil(() => Plays(g, "Idle_1"), 30));
		Assert.True(g.hitWithElement(1, E.FIRE));
		Assert.True(Engine.RunUntil(() => Plays(g, "Idle_2"), 30));
		Assert.Equal(3, g.hitPoints);
		// While burning, the goblin moves toward larger x over ten frames.
		float x = g.transform.position.x;
		Engine.RunFrames(10);
		Assert.True(g.transform.position.x > x);
		// Water kills the burning goblin; once it is DEAD, its x stays the same over ten frames.
		Assert.True(g.hitWithElement(1, E.WATER));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DEAD, State(g));
		x = g.transform.position.x;
		Engine.RunFrames(10);
		Assert.Equal(x, g.transform.position.x);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ABurningGoblinReachingTheNextWordBlowsUpTheHouseAndTheHero()
	{
		World.Fresh();
		AutonomousEntity g = Goblin(out WordsLevelsManager manager);
		GameObject blast = Camera.main.transform.Find("Blast").gameObject, house = manager.currentLevel.scenaryEntity[0].gameObject;
		Assert.False(blast.activeSelf);
		Assert.True(house.activeSelf);
		// Places the ahead sensor 6 units left of word 5's collider, so the burning goblin reaches
		// the word soon. Within 120 frames the blast activates and the house hides. The blast
		// Animator shows Attack, the goblin is DEAD and the player is no longer alive.
		g.sensor[2].transform.position = new Vector3(manager.currentLevel.wordList[5].GetComponent<BoxCollider2D>().bounds.min.x - 6, g.transform.position.y, 0);
		Assert.True(g.hitWithElement(1, E.DARK));
		Assert.True(Engine.RunUntil(() => Plays(g, "Idle_1"), 30));
		Assert.True(g.hitWithElement(1, E.FIRE));
		Assert.True(Engine.RunUntil(() => blast.activeSelf, 120), "the goblin never reached the word");
		Assert.False(house.activeSelf);
		Assert.True(blast.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Attack"));
		Assert.Equal(WordEntityState.DEAD, State(g));
		Assert.False(manager.player.isLive);
		// Both then reset within 120 frames: the house is active again and the goblin is IDLE with
		// its full 5 hit points.
		Assert.True(Engine.RunUntil(() => house.activeSelf && State(g) == WordEntityState.IDLE, 120));
		Assert.Equal(5, g.hitPoints);
		Assert.Empty(Engine.Exceptions);
	}

	// An ocean with its hidden boat; the hero can grab the boat's lateral platform.
	static Boat Ocean(out AutonomousEntity ocean)
	{
		// The boat is a child of the ocean with a 40x40 collider, a Body animator and a Ray
		// animator used as its explosion effect. It also has thunder, smoke and effectBroke
		// children, each stored in the Boat field of that name and started inactive.
		Clips("Appear");
		AutonomousEntity prefab = Prefab<AutonomousEntity>(() => {
			AutonomousEntity o = Summoned("Ocean", E.WIND, E.WATER);
			GameObject b = Child(o.gameObject, "Boat", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(AudioSource), typeof(WordEntitySounds));
			b.GetComponent<BoxCollider2D>().size = new Vector2(40, 40);
			Boat boat = b.AddComponent<Boat>();
			boat._anim = Child(b, "Body").AddComponent<Animator>();
			boat._explosionEffect = Child(b, "Ray").AddComponent<Animator>();
			GameObject c;
			// c is assigned inside the Set call, so SetActive acts on the child just stored.
			foreach (string f in new[] { "thunder", "smoke", "effectBroke" }) { Set(boat, f, c = Child(b, f)); c.SetActive(false); }
			boat.center = boat.forcePos = b.transform;
			o.gameObject.AddComponent<OceanAI>().boat = boat;
			return o;
		});
		// The hero gets PlayerGrab, a Grab child with GrabLateralPlatform, and a DownCollider
		// child.
		WordsLevelsManager manager = WordsLevelTests.Play<PlayerBase>(h => {
			h.gameObject.AddComponent<PlayerGrab>();
			Child(h.gameObject, "Grab", typeof(GrabLateralPlatform));
			Child(h.gameObject, "DownCollider");
		}, WordsLevelTests.Level("sail the boat across the wide sea", l => Summons(l, 6, prefab)));
		AutonomousEntity o = ocean = Instance<AutonomousEntity>(manager, prefab);
		Assert.True(Engine.RunUntil(() => State(o) == WordEntityState.IDLE, 60));
		// Passing true makes GetComponentInChildren include inactive objects; this is needed
		// because the boat starts inactive.
		return o.GetComponentInChildren<Boat>(true);
	}

	[Fact]
	public void ALaunchedBoatIsStruckByTheStormAndGoneFiveSecondsLater()
	{
		World.Fresh();
		Boat boat = Ocean(out AutonomousEntity ocean);
		// The boat stays hidden until the ocean is used; using it shows the boat with its smoke.
		Assert.False(boat.gameObject.activeSelf);
		ocean.destroyWithUsing(null);
		Engine.RunFrames(1);
		Assert.True(boat.gameObject.activeSelf);
		Assert.True(boat.smoke.activeSelf);
		// Water brings thunder within 40 frames, shows the ray effect and moves the boat left. The
		// thunder then ends, and within 320 more frames the boat and its ray are both inactive.
		Assert.True(ocean.hitWithElement(1, E.WATER));
		Assert.True(Engine.RunUntil(() => boat.thunder.activeSelf, 40));
		Assert.True(boat._explosionEffect.gameObject.activeSelf);
		Assert.True(boat.GetComponent<Rigidbody2D>().velocity.x < 0);
		Assert.True(Engine.RunUntil(() => !boat.thunder.activeSelf, 40));
		Assert.True(Engine.RunUntil(() => !boat.gameObject.activeSelf, 320));
		Assert.False(boat._explosionEffect.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AWindBlownBoatCarriesTheHeroAndBreaksOnAShield()
	{
		World.Fresh();
		Boat boat = Ocean(out AutonomousEntity ocean);
		ocean.destroyWithUsing(null);
		// Wind leaves the boat at rest until the player stands on it; then it moves right at 200.
		Assert.True(ocean.hitWithElement(1, E.WIND));
		Engine.RunFrames(1);
		Assert.Equal(Vector2.zero, boat.GetComponent<Rigidbody2D>().velocity);
		Object.FindObjectOfType<Player>().transform.position = boat.transform.position;
		Engine.RunFrames(2);
		Assert.Equal(200, boat.GetComponent<Rigidbody2D>().velocity.x);
		// A Shield-tagged collider at the boat's position reverses it to -700, shows effectBroke
		// and swaps in the boatBroke sprite. Within 220 frames the boat and that effect are gone.
		GameObject shield = new GameObject("Shield", typeof(BoxCollider2D)) { tag = "Shield" };
		shield.transform.position = boat.transform.position;
		Engine.RunFrames(2);
		Assert.Equal(-700, boat.GetComponent<Rigidbody2D>().velocity.x);
		Assert.True(boat.effectBroke.activeSelf);
		Assert.Same(boat.boatBroke, boat.GetComponent<SpriteRenderer>().sprite);
		Assert.True(Engine.RunUntil(() => !boat.gameObject.activeSelf, 220));
		Assert.False(boat.effectBroke.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}
}
