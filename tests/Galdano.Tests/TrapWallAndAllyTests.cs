/*
 * Drives trap, wall, ally and winch word entities through sentence levels built with
 * WordsLevelTests.Level and run with WordsLevelTests.Play, stepping the engine frame by frame and
 * checking states, hit points and side effects. Each test starts with World.Fresh and registers
 * the clips and timed animation events its entity relies on. It then builds a prefab whose
 * components and private fields are set through Set, and summons it on a word index. Instance
 * fetches the live copy from the manager. Every Engine.RunUntil wait has a frame limit, so a state
 * machine that stalls fails the test instead of hanging it, and each test ends by requiring an
 * empty Engine.Exceptions.
 */
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;
using static WordEntityLevelTests;
using E = LorriFen.Galdano.WordEntity.Element;

/// <summary>Word entities: traps (snake, crocodile, dogs), a wall (deep pool), an ally mob (nature guardian) and a winch, each with its own rule.</summary>
public class TrapWallAndAllyTests
{
	// The attack clip hits at 0.2 s (its "attack" trigger) and ends at 0.3 s; a hit hero shows the blood effect.
	static void Bites()
	{
		// The blood prefab path is registered with an Animator-carrying object, so the hit effect
		// loaded during a bite gets something it can animate.
		Engine.RegisterPrefab("Prefabs/FX/DyingFX/Haimrik_dyingFxBlood", Engine.Asset(() => new GameObject("Blood", typeof(Animator))));
		// Each tuple is a time, a handler name and its argument: the trigger carries an
		// AnimationEvent whose string is "attack", and the completion carries the clip name. This
		// overwrites any earlier "Attack" entry.
		AnimatorStates.Events["Attack"] = new[] { (0.2f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "attack" }), (0.3f, "eventAnimationCompleted", (object)"Attack") };
	}

	/// <summary>
	/// Builds an autonomous entity with 1 hit point through Entity, passing the given elements on,
	/// and sets _rewardEntityReferences to a new empty list.
	/// </summary>
	internal static AutonomousEntity Summoned(string name, params E[] weakness)
	{
		AutonomousEntity e = Entity<AutonomousEntity>(name, WordEntity.Type.AUTONOMOUS_ENTITY, 1, weakness);
		Set(e, "_rewardEntityReferences", new List<WordEntity>());
		return e;
	}

	[Fact]
	public void ASnakeBitesTheHeroWhileHeStaysAndOnlyEarthKillsIt()
	{
		World.Fresh();
		Clips("Appear");
		Bites();
		// Zone's third argument is the zone's width, so the 200-wide sensor notices the hero
		// before he is inside the 100-wide fang effector.
		AutonomousEntity snake = Prefab<AutonomousEntity>(() => {
			// Earth and fire are both listed, yet below only earth kills: a fire hit is accepted
			// but leaves the snake alive.
			AutonomousEntity s = Summoned("Snake", E.EART, E.FIRE);
			Set(s, "_damage", 1f);
			s.sensor = new[] { Zone(s.gameObject, "near", 200) };
			s.effector = new[] { Zone(s.gameObject, "fangs", 100) };
			s.gameObject.AddComponent<SnakeAI>();
			return s;
		});
		AutonomousEntity rock = Prefab<AutonomousEntity>(() => Summoned("Rock"));
		// The snake is summoned on word index 2 and the rock on index 4. The rock is later passed
		// as the source of the killing earth hit.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("a snake lies in the grass", l => { Summons(l, 2, snake); Summons(l, 4, rock); }));
		AutonomousEntity s = Instance<AutonomousEntity>(manager, snake), r = Instance<AutonomousEntity>(manager, rock);
		Player hero = manager.player;
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.IDLE, 60));
		// 1000 units to the right lies well outside the 200-wide sensor, so 30 idle frames show
		// that a distant hero is ignored.
		hero.transform.position = new Vector3(s.transform.position.x + 1000, hero.transform.position.y, 0);
		Engine.RunFrames(30);
		Assert.Equal(WordEntityState.IDLE, State(s));
		// This baseline is what the bite must lower.
		int health = hero.health;

		// 30 units to the left lies inside both the sensor and the fangs.
		hero.transform.position = new Vector3(s.transform.position.x - 30, hero.transform.position.y, 0);
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.ATTACK, 10));
		Assert.True(Engine.RunUntil(() => hero.health < health, 30), "the bite never hurt");
		// After the first bite the snake must return to IDLE and then attack again within 40
		// frames while the hero stays, so it bites repeatedly and not once.
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.IDLE, 30));
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.ATTACK, 40), "no second bite");

		// Fire with 5 damage is accepted (true) but does not kill, even though the snake has only
		// 1 hit point.
		Assert.True(s.hitWithElement(5, E.FIRE));
		Engine.RunFrames(1);
		Assert.NotEqual(WordEntityState.DYING, State(s));
		// One point of earth damage with the rock as source kills: the snake goes DYING with 0 hit
		// points, and the rock object is deactivated.
		Assert.True(s.hitWithElement(1, new List<E> { E.EART }, r));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(s));
		Assert.Equal(0, s.hitPoints);
		Assert.False(r.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ADeepPoolFreezesIntoFloorUnderIceOnceAndThawsOnRestart()
	{
		World.Fresh();
		Clips("Appear", "Hurt");
		AutonomousEntity pool = Prefab<AutonomousEntity>(() => {
			// Ice and fire are the listed elements. Only ice changes the pool, and only the first
			// time.
			AutonomousEntity p = Summoned("DeepPool", E.ICE, E.FIRE);
			DeepPoolAI ai = p.gameObject.AddComponent<DeepPoolAI>();
			// The "floor" child is the walkable surface that ice switches on, and the "splash"
			// child, with its collider and animator, is what it switches off.
			Set(ai, "_floor", Child(p.gameObject, "floor"));
			GameObject splash = Child(p.gameObject, "splash", typeof(BoxCollider2D), typeof(Animator));
			splash.AddComponent<WaterSplashPlayerBase>().anim = splash.GetComponent<Animator>();
			Set(ai, "_waterSplash", splash.GetComponent<WaterSplashPlayerBase>());
			return p;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("a deep pool blocks the way", l => Summons(l, 2, pool)));
		AutonomousEntity p = Instance<AutonomousEntity>(manager, pool);
		GameObject floor = p.transform.Find("floor").gameObject, splash = p.transform.Find("splash").gameObject;
		// At the start the floor is off and the splash is on.
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(p));
		Assert.False(floor.activeSelf);
		Assert.True(splash.activeSelf);

		// A fire hit is accepted but the pool stays IDLE and nothing toggles.
		Assert.True(p.hitWithElement(5, E.FIRE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(p));
		// Ice sends the pool through HURT and back to IDLE in sub-state 3, with the floor on and
		// the splash off.
		Assert.True(p.hitWithElement(1, E.ICE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.HURT, State(p));
		Assert.True(Engine.RunUntil(() => State(p) == WordEntityState.IDLE, 60));
		Assert.Equal(3, p.GetComponent<DeepPoolAI>().currentSubStateId);
		Assert.True(floor.activeSelf);
		Assert.False(splash.activeSelf);

		// A second ice hit is still accepted but changes nothing: the pool stays IDLE.
		Assert.True(p.hitWithElement(1, E.ICE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(p));

		// Restarting the level must undo the freeze: floor off, splash on and the hit point back
		// at 1.
		manager.restartLevel();
		Assert.True(Engine.RunUntil(() => State(p) == WordEntityState.IDLE && !floor.activeSelf, 60));
		Assert.True(splash.activeSelf);
		Assert.Equal(1, p.hitPoints);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ANatureGuardianRunsAtTheSoldierAndKillsItWithItsElement()
	{
		World.Fresh();
		Clips("Appear", "Taunt");
		Bites();
		AutonomousEntity guardian = Prefab<AutonomousEntity>(() => {
			// A mob with 3 hit points and fire listed. Its sensors are cut down to the second one
			// only.
			AutonomousEntity g = Mob<NatureGuardianAI>(3, E.FIRE);
			g.sensor = new[] { g.sensor[1] };
			// Wood is the guardian's attack element and matches the soldier's listed element,
			// which is what makes its blow lethal.
			Set(g, "_elementalAttackStrength", new List<E> { E.WOOD });
			return g;
		});
		AutonomousEntity soldier = Prefab<AutonomousEntity>(() => Soldier(1, E.WOOD));
		// The guardian stands on word 3 and the soldier on word 7, to its right, so the guardian
		// must run right to reach him.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("the guardian of the wood meets a soldier", l => { Summons(l, 3, guardian); Summons(l, 7, soldier); }));
		AutonomousEntity g = Instance<AutonomousEntity>(manager, guardian), s = Instance<AutonomousEntity>(manager, soldier);
		float x = g.transform.position.x;
		Assert.True(Engine.RunUntil(() => State(g) == WordEntityState.CHASE, 60), State(g).ToString());
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.DYING, 300), State(g) + " " + g.transform.position + " " + s.transform.position);
		// The guardian must have moved more than 50 units right of where it started, proving it
		// ran rather than struck from afar.
		Assert.True(g.transform.position.x > x + 50);
		// After the kill the guardian taunts, and its 3 hit points are untouched.
		Assert.True(Engine.RunUntil(() => State(g) == WordEntityState.TAUNT, 30), State(g).ToString());
		Assert.Equal(3, g.hitPoints);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AWinchTurnsOneStepPerUseAndRefusesOnceWoundUp()
	{
		World.Fresh();
		Clips("Winch_Start", "Winch_Activation", "Winch_End");
		// Two triggers on the Winch_active clip, at 0.2 s and 0.5 s, carry step numbers 1 and 2 in
		// intParameter.
		AnimatorStates.Events["Winch_active"] = new[] {
			(0.2f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "active", intParameter = 1 }),
			(0.5f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "active", intParameter = 2 }) };
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("turn the winch to open the gate", l => {
			// The winch is built by hand at word 2's position with a 100×400 trigger collider, a
			// limit of two steps, and registration as the level's only scenary entity.
			GameObject go = Child(l.gameObject, "Winch", typeof(Animator), typeof(AnimationEventsController), typeof(AudioSource), typeof(ScenaryElementSoundController));
			go.transform.position = l.wordList[2].transform.position;
			go.AddComponent<BoxCollider2D>().size = new Vector2(100, 400);
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			go.AddComponent<Winch>().maxSteps = 2;
			Set(l, "_scenaryEntity", new ScenaryEntity[] { go.GetComponent<Winch>() });
		}));
		Winch winch = Object.FindObjectOfType<Winch>();
		Animator crank = winch.GetComponent<Animator>();
		Player hero = manager.player;
		Activator(hero);
		InputState.SetAxis("Horizontal", 1f);
		// The hero walks right until he stands in the winch's action zone, for at most 300 frames.
		// The axis is then released so he stops there.
		Assert.True(Engine.RunUntil(() => hero.currentActionZone == ActionZones.WINCH, 300), "the hero never reached the winch");
		InputState.SetAxis("Horizontal", 0f);
		Engine.RunFrames(2);

		// Each press must start the crank (speed 1 while in Winch_active) and then pause it at
		// speed 0. actionCompleted turns true only after step 2, and the hero must be back in Idle
		// before the next press.
		for (int step = 1; step <= 2; step++)
		{
			InputState.Press("Attack");
			Engine.RunFrames(1);
			InputState.Release("Attack");
			Assert.True(Engine.RunUntil(() => crank.speed == 1f && crank.GetCurrentAnimatorStateInfo(0).IsName("Winch_active"), 150), "step " + step);
			Assert.True(Engine.RunUntil(() => crank.speed == 0f, 60));
			Assert.Equal(step == 2, winch.actionCompleted());
			Assert.True(Engine.RunUntil(() => hero.animationManager.currentAnimation == "Idle", 200));
		}
		// Once both steps are done, a further activation is refused.
		Assert.False(winch.playWinchActivation());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ACrocodileFlingsTheHeroBackAndBitesAtWoodWithItsPadOff()
	{
		World.Fresh();
		Clips("Appear", "Attack");
		// The wood bite's clip ends with the same event as the plain attack.
		AnimatorStates.Events["Attack_1"] = AnimatorStates.Events["Attack"];
		AutonomousEntity croc = Prefab<AutonomousEntity>(() => {
			AutonomousEntity c = Summoned("Crocodile", E.WOOD, E.FIRE);
			// Two effectors: the 20-wide jaws at index 0 and the 40-wide pad at index 1, which the
			// later assertions switch on and off.
			c.effector = new[] { Zone(c.gameObject, "jaws", 20), Zone(c.gameObject, "pad", 40) };
			CrocodileAI ai = c.gameObject.AddComponent<CrocodileAI>();
			Transform target = Child(c.gameObject, "target").transform;
			// The jump target sits 300 left of and 300 above the crocodile, so the fling sends the
			// hero back and up. _jumpForceMultiplier scales that push.
			target.localPosition = new Vector3(-300, 300, 0);
			Set(ai, "_jumpTrapTarget", target);
			Set(ai, "_jumpForceMultiplier", new Vector2(500, 900));
			return c;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("the crocodile waits in the river", l => Summons(l, 5, croc)));
		AutonomousEntity c = Instance<AutonomousEntity>(manager, croc);
		Player hero = manager.player;
		Assert.True(Engine.RunUntil(() => State(c) == WordEntityState.IDLE, 60));
		InputState.SetAxis("Horizontal", 1f);
		// Walking right, the hero reaches the crocodile and falls into its trap, which sets
		// isTrapFall.
		Assert.True(Engine.RunUntil(() => hero.isTrapFall, 300), "the hero never reached the crocodile");
		InputState.SetAxis("Horizontal", 0f);
		Vector2 v = hero.GetComponent<Rigidbody2D>().velocity;
		// A negative x and positive y velocity confirm that he is thrown back toward the target.
		Assert.True(v.x < 0 && v.y > 0, v.ToString());

		AchievementsManager achievements = GameController.instance.achievementsManager;
		// A fire hit is accepted but leaves the crocodile IDLE. By this point the pad effector is
		// inactive.
		Assert.True(c.hitWithElement(1, E.FIRE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(c));
		Assert.False(c.effector[1].gameObject.activeSelf);
		// Wood makes it attack with the Attack_1 clip and unlocks achievement 7. Once it returns
		// to IDLE, the pad is active again.
		Assert.True(c.hitWithElement(1, E.WOOD));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.ATTACK, State(c));
		Assert.True(Plays(c, "Attack_1"));
		Assert.True(achievements.isAchievementUnlocked(7));
		Assert.True(Engine.RunUntil(() => State(c) == WordEntityState.IDLE, 60));
		Assert.True(c.effector[1].gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Dogs on the farm word, whose attack clip winds up for 0.2 s ("preAttack"); the hero stands far from them.</summary>
	static AutonomousEntity Dogs(out Player hero, out Vector3 near, out Vector3 far)
	{
		Clips("Appear");
		// Only a preAttack trigger at 0.2 s is registered for Attack. The hero must die at that
		// wind-up, before any bite completes.
		AnimatorStates.Events["Attack"] = new[] { (0.2f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "preAttack" }) };
		AutonomousEntity dogs = Prefab<AutonomousEntity>(() => {
			// Ice freezes the dogs and light thaws them. Dark is also listed but not exercised
			// here.
			AutonomousEntity d = Summoned("Dogs", E.ICE, E.LIGHT, E.DARK);
			// The dogs' rig is scaled 100 times: these are 100 and 60 wide.
			d.sensor = new[] { Zone(d.gameObject, "near", 1) };
			d.effector = new[] { Zone(d.gameObject, "jaws", 0.6f) };
			d.gameObject.AddComponent<DogsAI>();
			return d;
		});
		// The dogs stand on word 7.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("far far away the dogs guard the farm", l => Summons(l, 7, dogs)));
		AutonomousEntity found = Instance<AutonomousEntity>(manager, dogs);
		hero = manager.player;
		// 20 units left of the dogs is inside both the 100-wide sensor and the 60-wide jaws. The
		// far spot is another 1000 units left, outside both.
		near = new Vector3(found.transform.position.x - 20, hero.transform.position.y, 0);
		far = near + new Vector3(-1000, 0, 0);
		hero.transform.position = far;
		return found;
	}

	[Fact]
	public void FrozenDogsLetTheHeroByAndThawedOnesKillHimAtTheirWindUp()
	{
		World.Fresh();
		// The missed bite (substate 2) ends as a plain attack.
		AnimatorStates.Events["Attack_2"] = new[] { (0.3f, "eventAnimationCompleted", (object)"Attack") };
		AutonomousEntity d = Dogs(out Player hero, out Vector3 near, out Vector3 far);
		Engine.RunFrames(60);
		Assert.Equal(WordEntityState.IDLE, State(d));

		// After the ice hit the dogs stay IDLE with the hero right beside them for 30 frames, play
		// Idle_1, and leave him alive.
		Assert.True(d.hitWithElement(1, E.ICE));
		Engine.RunFrames(1);
		hero.transform.position = near;
		Engine.RunFrames(30);
		Assert.Equal(WordEntityState.IDLE, State(d));
		Assert.True(Plays(d, "Idle_1"));
		Assert.True(hero.isLive);

		// The hero is moved away before the light hit so that the thaw completes with no target
		// present. He is then brought back to draw an attack.
		hero.transform.position = far;
		Assert.True(d.hitWithElement(1, E.LIGHT));
		Engine.RunFrames(2);
		hero.transform.position = near;
		Assert.True(Engine.RunUntil(() => State(d) == WordEntityState.ATTACK, 10));
		// Death comes at the 0.2 s preAttack trigger. Afterwards the dogs play Attack_1.
		Assert.True(Engine.RunUntil(() => !hero.isLive, 30), "the dogs never bit");
		Engine.RunFrames(1);
		Assert.True(Plays(d, "Attack_1"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DogsFrozenInTheirWindUpBiteAgainOnceThawed()
	{
		World.Fresh();
		AutonomousEntity d = Dogs(out Player hero, out Vector3 near, out Vector3 far);
		Assert.True(Engine.RunUntil(() => State(d) == WordEntityState.IDLE, 60));

		hero.transform.position = near;
		Assert.True(Engine.RunUntil(() => State(d) == WordEntityState.ATTACK, 10));
		// Freezing mid-attack, before the 0.2 s wind-up trigger, must stop the bite: the hero is
		// moved far and survives 60 frames.
		Assert.True(d.hitWithElement(1, E.ICE)); // before the wind-up ends
		hero.transform.position = far;
		Engine.RunFrames(60);
		Assert.True(hero.isLive);

		// Thawing with light and bringing the hero back must restart the attack and kill him
		// within 40 frames.
		Assert.True(d.hitWithElement(1, E.LIGHT));
		Engine.RunFrames(2);
		hero.transform.position = near;
		Assert.True(Engine.RunUntil(() => !hero.isLive, 40), "the thawed dogs never bit");
		Assert.Empty(Engine.Exceptions);
	}
}
