/*
 * Runs single word entities in a level put together by hand, without the stage scene. Level
 * creates the camera, WordsLevelsManager, hero and WordsLevel, and Summoner or Provider add words
 * whose entities are placed at a spot below the word. Objects are built inside Engine.Setup; the
 * test then calls initialize on each word itself and advances frames, using ClipEnds to send clip
 * end events by hand where a state has to move on. The static helpers Zone, Entity, Soldier,
 * WalkAndUse, State and Plays are shared with WordEntityLevelTests through using static, while
 * _hero and _level are filled by Level and read by the test in the same instance.
 */
using System.Collections.Generic;
using System.Reflection;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using E = LorriFen.Galdano.WordEntity.Element;

/// <summary>Word entities in a words level built as its scene holds them: camera, levels manager, hero, level, words.</summary>
public class WordEntityTests
{
	/// <summary>
	/// The hero created by Level; tests move it to put it in or out of reach of entity zones.
	/// </summary>
	Player _hero;
	WordsLevel _level;

	static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		// Passing worldPositionStays as false keeps the given x and y as the position relative to
		// the parent.
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	// A trigger box reporting through a ColliderEventsController, as entities' sensors, effectors and defenses are.
	internal static ColliderEventsController Zone(GameObject parent, string name, float width, float x = 0, string tag = "Untagged")
	{
		GameObject go = Child(parent, name, x);
		go.tag = tag;
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		// The box is width wide, always 100 high, centred on local x, and a trigger; defenses pass
		// the WordEntity tag, while the other zones stay Untagged.
		box.size = new Vector2(width, 100);
		box.isTrigger = true;
		return go.AddComponent<ColliderEventsController>();
	}

	/// <summary>
	/// Builds the objects the stage scene would hold, but no GameController: a camera tagged
	/// MainCamera, the manager, a hero tagged Player with a radius-20 circle, and the level linked
	/// to the manager.
	/// </summary>
	void Level()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		WordsLevelsManager manager = new GameObject("WordsLevelsManager").AddComponent<WordsLevelsManager>();
		GameObject hero = new GameObject("Hero");
		hero.tag = "Player";
		hero.AddComponent<Rigidbody2D>();
		hero.AddComponent<CircleCollider2D>().radius = 20;
		manager.player = _hero = hero.AddComponent<Player>();
		_level = new GameObject("Level").AddComponent<WordsLevel>();
		_level.setManagerReference(manager);
	}

	// A word of the level that gives its entities (PROVIDER) or summons them with the level (SUMMONER).
	Word Provider(string text, float x, WordEntity entity)
	{
		// The word is built as a summoner first, so its entity data keep initializeWithLevel and
		// the custom spot; only the word type changes.
		Word word = Summoner(text, x, entity);
		word.type = Word.Type.PROVIDER;
		return word;
	}

	// A word of the level that summons its entities with the level (SUMMONER, initializeWithLevel).
	Word Summoner(string text, float x, params WordEntity[] entities)
	{
		// Each word sits at x and 100 above the level origin.
		GameObject go = Child(_level.gameObject, text, x, 100);
		go.AddComponent<TextMesh>();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>();
		Word word = go.AddComponent<Word>();
		// Text, type and requirements are private fields, so they are set by reflection through
		// Set.
		Set(word, "_text", text);
		Set(word, "_type", Word.Type.SUMMONER);
		Set(word, "_requirementEntities", new RequirementData[0]);
		WordEntityData[] data = new WordEntityData[entities.Length];
		for (int i = 0; i < entities.Length; i++)
		{
			// customPosition with a spot child 100 below the word puts each entity at world y 0;
			// with x 400 the soldier stands at x 400, as the chase test asserts.
			data[i] = new WordEntityData { entity = entities[i], initializeWithLevel = true, customPosition = true, requiredEntity = new WordEntity[0] };
			data[i].entitySpot = Child(go, "spot", 0, -100).transform;
		}
		word.entitiesData = data;
		return word;
	}

	/// <summary>
	/// The root is tagged WordEntity and has a kinematic body, a radius-20 circle and audio. The
	/// body child's Animator and AnimationEventsController are what Plays and ClipEnds reach, and
	/// the effects child gets its own animator.
	/// </summary>
	internal static T Entity<T>(string name, WordEntity.Type type, float hitPoints, params E[] weakness) where T : WordEntity
	{
		GameObject go = new GameObject(name);
		go.tag = "WordEntity";
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		go.AddComponent<CircleCollider2D>().radius = 20;
		go.AddComponent<AudioSource>();
		GameObject body = Child(go, "body");
		body.AddComponent<Animator>();
		body.AddComponent<AnimationEventsController>();
		GameObject effects = Child(go, "effects");
		effects.AddComponent<Animator>();
		effects.AddComponent<WordEntityEffects>();
		T e = go.AddComponent<T>();
		// Every list and array field gets an empty collection, so the entity starts with none of
		// them null and with NEUTRAL as its only attack strength.
		Set(e, "_type", type);
		Set(e, "_hitPoints", hitPoints);
		Set(e, "_elementalDefenseWeakness", new List<E>(weakness));
		Set(e, "_elementalAttackStrength", new List<E> { E.NEUTRAL });
		foreach (string f in new[] { "_defense", "_sensor", "_effector" }) Set(e, f, new ColliderEventsController[0]);
		Set(e, "_blocker", new Collider2D[0]);
		foreach (string f in new[] { "_existingEntityReferences", "_newEntityReferences" }) Set(e, f, new List<WordEntity>());
		go.AddComponent<WordEntityAnimations>();
		go.AddComponent<WordEntitySounds>();
		return e;
	}

	// A soldier mob: proximity sensor 400 wide, attack sensor and effector 60 wide, defense 40 wide.
	internal static AutonomousEntity Soldier(float hitPoints, params E[] weakness)
	{
		AutonomousEntity e = Entity<AutonomousEntity>("Soldier", WordEntity.Type.AUTONOMOUS_ENTITY, hitPoints, weakness);
		Set(e, "_subtype", AutonomousEntity.Subtype.MOB);
		Set(e, "_damage", 2f);
		Set(e, "_rewardEntityReferences", new List<WordEntity>());
		// sensor[0] is the 400-wide proximity box and sensor[1] the 60-wide attack box; for a
		// soldier at x 400 they span 200 to 600 and 370 to 430.
		e.sensor = new[] { Zone(e.gameObject, "near", 400), Zone(e.gameObject, "attackZone", 60) };
		e.effector = new[] { Zone(e.gameObject, "hit", 60) };
		// For a soldier at x 400 the defense box spans 380 to 420, and it is tagged WordEntity.
		e.defense = new[] { Zone(e.gameObject, "defense", 40, 0, "WordEntity") };
		MobMovement move = e.gameObject.AddComponent<MobMovement>();
		move.maxSpeed = 200;
		move.acceleration = 2000;
		// Mob in WordEntityLevelTests removes this SoldierAI to give the same body another AI.
		e.gameObject.AddComponent<SoldierAI>();
		return e;
	}

	// A metal sword that deals 1 point in melee through its blade effector.
	static HandEquipment Sword()
	{
		HandEquipment sword = Entity<HandEquipment>("Sword", WordEntity.Type.HAND_EQUIPMENT, 1);
		Set(sword, "_registerDamage", true);
		Set(sword, "_damage", 1f);
		Set(sword, "_elementalAttackStrength", new List<E> { E.METAL });
		sword.effector = new[] { Zone(sword.gameObject, "blade", 60) };
		sword.gameObject.AddComponent<ItemMovement>();
		// The sword starts inactive; the provider word's activateWord is what shows it.
		sword.gameObject.SetActive(false);
		return sword;
	}

	// A fresh level whose word summons one soldier (3 hit points) with the level, started as the level starts it.
	AutonomousEntity SummonedSoldier(float x, params E[] weakness)
	{
		// World.Fresh before Engine.Setup starts from an empty world; the soldier has 3 points and
		// appears only once word.initialize runs after setup.
		World.Fresh();
		AutonomousEntity soldier = null;
		Word word = null;
		Engine.Setup(() => {
			Level();
			soldier = Soldier(3, weakness);
			word = Summoner("soldier", x, soldier);
		});
		word.initialize(_level);
		return soldier;
	}

	// The hero's hand: the Activator trigger that meets artifacts and action zones.
	internal static void Activator(Player hero)
	{
		// Uses World.Child with a component type; the hand is a trigger box tagged Activator.
		GameObject hand = World.Child(hero.gameObject, "Activator", typeof(BoxCollider2D));
		hand.tag = "Activator";
		hand.GetComponent<BoxCollider2D>().isTrigger = true;
	}

	// With its hand on, the hero walks right onto the artifact once it idles and holds the action for `hold` frames.
	internal static void WalkAndUse(Player hero, Artifact used, int hold = 1)
	{
		// The hero gets its hand first and waits up to 120 frames for the artifact to idle. It
		// then walks right until the artifact becomes currentArtifact within 300 frames, stops,
		// and lets 2 frames pass before holding Attack for hold frames.
		Activator(hero);
		Assert.True(Engine.RunUntil(() => State(used) == WordEntityState.IDLE, 120), State(used) + World.Errors());
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => hero.currentArtifact == used, 300), "the hero never reached " + used.name + World.Errors());
		InputState.SetAxis("Horizontal", 0f);
		Engine.RunFrames(2);
		InputState.Press("Attack");
		Engine.RunFrames(hold);
		InputState.Release("Attack");
	}

	/// <summary>
	/// Reads the AI's current state through FSMBasedAI; an entity whose ai is of another type makes
	/// the cast throw.
	/// </summary>
	internal static WordEntityState State(WordEntity e) { return ((FSMBasedAI)e.ai).currentState; }

	// The animation clip's end event, as the clip calls it on the animator's object.
	internal static void ClipEnds(WordEntity e, string clip)
	{
		// The body child holds the only AnimationEventsController, so the message reaches the same
		// handler a clip event would.
		e.GetComponentInChildren<AnimationEventsController>().SendMessage("eventAnimationCompleted", clip);
	}

	internal static bool Plays(WordEntity e, string state)
	{
		// The root has no Animator and the body child is created before effects, so
		// GetComponentInChildren returns the body's animator and its layer 0 is read.
		return e.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
	}

	[Fact]
	public void SoldierHitByItsWeakElementDiesAndPlaysItsDeath()
	{
		// Weaknesses are FIRE and NEUTRAL; the soldier stands at x 2000, far from the hero at the
		// origin.
		AutonomousEntity soldier = SummonedSoldier(2000, E.FIRE, E.NEUTRAL);
		var events = new List<string>();
		soldier.dyingEvent += e => events.Add("dying");
		soldier.deadEvent += e => events.Add("dead");
		// Two frames are not enough to leave APPEAR; only the Appear end event sent next lets it
		// reach IDLE.
		Engine.RunFrames(2);
		Assert.Equal(WordEntityState.APPEAR, State(soldier));
		ClipEnds(soldier, "Appear");
		Engine.RunFrames(2);
		Assert.Equal(WordEntityState.IDLE, State(soldier));
		Assert.True(Plays(soldier, "Idle"));

		// ICE is not a weakness, so the hit returns false and the 3 points stay.
		Assert.False(soldier.hitWithElement(1, new List<E> { E.ICE }, null));
		Assert.Equal(3, soldier.hitPoints);
		// The list holds FIRE, a weakness, so the 5-point hit is accepted and takes the 3 points
		// past zero.
		Assert.True(soldier.hitWithElement(5, new List<E> { E.ICE, E.FIRE }, null));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(soldier));
		Assert.True(Plays(soldier, "Dying_2"));
		// On entering DYING the soldier is no longer live, its defense zone is off, and only
		// dyingEvent has fired.
		Assert.False(soldier.isLive);
		Assert.False(soldier.defense[0].gameObject.activeSelf);
		Assert.Equal(new[] { "dying" }, events);

		// The Dying end event moves it to DEAD with Dead_2 and raises deadEvent once.
		ClipEnds(soldier, "Dying");
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DEAD, State(soldier));
		Assert.True(Plays(soldier, "Dead_2"));
		Assert.Equal(new[] { "dying", "dead" }, events);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SoldierWithAColouredRewardButNoRewardInstanceStillDies()
	{
		AutonomousEntity soldier = SummonedSoldier(2000, E.FIRE);
		// The reward is the sword prefab, never instanced in the level, and a coloured reward is
		// set; the soldier must still reach DEAD and raise deadEvent.
		Set(soldier, "_giveRewardAfterDeath", true);
		Get<List<WordEntity>>(soldier, "_rewardEntityReferences").Add(Sword()); // no instance of it in the level
		soldier.changeColorReward(Color.white);
		var events = new List<string>();
		soldier.deadEvent += e => events.Add("dead");
		Engine.RunFrames(2);
		ClipEnds(soldier, "Appear");
		Engine.RunFrames(2);
		Assert.True(soldier.hitWithElement(5, new List<E> { E.FIRE }, null));
		Engine.RunFrames(1);
		ClipEnds(soldier, "Dying");
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DEAD, State(soldier));
		Assert.Equal(new[] { "dead" }, events);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SoldierChasesTheHeroInRangeAndGoesHomeOutOfRange()
	{
		AutonomousEntity soldier = SummonedSoldier(400, E.FIRE);
		Engine.RunFrames(1);
		ClipEnds(soldier, "Appear");
		Engine.RunFrames(5);
		Assert.Equal(WordEntityState.IDLE, State(soldier));
		Assert.Equal(400, soldier.transform.position.x);

		// The hero at 250 with radius 20 reaches 270. That is inside the proximity box from 200 to
		// 600 but short of the attack box from 370 to 430, so the soldier chases and is expected
		// between 320 and 395 after 15 frames.
		_hero.transform.position = new Vector3(250, 0, 0);
		Engine.RunFrames(15);
		Assert.Equal(WordEntityState.CHASE, State(soldier));
		Assert.True(Plays(soldier, "Run"));
		Assert.InRange(soldier.transform.position.x, 320, 395);

		// With the hero at -2000, each change of state is recorded once. The expected sequence
		// runs two rounds of BACK_TO_BASE, TURN and IDLE before the soldier stands within 20 of x
		// 400.
		_hero.transform.position = new Vector3(-2000, 0, 0);
		var seen = new List<WordEntityState>();
		Assert.True(Engine.RunUntil(() => {
			if (seen.Count == 0 || seen[seen.Count - 1] != State(soldier)) seen.Add(State(soldier));
			return State(soldier) == WordEntityState.IDLE && Mathf.Abs(soldier.transform.position.x - 400) <= 20;
		}, 300), string.Join(",", seen));
		Assert.Equal("CHASE,BACK_TO_BASE,TURN,IDLE,BACK_TO_BASE,TURN,IDLE", string.Join(",", seen));
		// localScale.x ends back at 1, the value the soldier was built with.
		Assert.Equal(1, soldier.transform.localScale.x);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SwordSwungInTheHeroesHandHurtsTheSoldierOnce()
	{
		World.Fresh();
		AutonomousEntity soldier = null;
		HandEquipment sword = null;
		Word summoner = null, provider = null;
		Engine.Setup(() => {
			Level();
			soldier = Soldier(3, E.FIRE, E.METAL);
			// The summoner word sits at x 400 and the provider word at x -400.
			summoner = Summoner("soldier", 400, soldier);
			sword = Sword();
			provider = Provider("sword", -400, sword);
		});
		summoner.initialize(_level);
		provider.initialize(_level);
		Engine.RunFrames(1);
		ClipEnds(soldier, "Appear");

		Assert.Same(sword, provider.activateWord());
		Assert.True(sword.gameObject.activeSelf);
		// The hand sits 40 right of the hero and the 60-wide blade is centred on it. With the hero
		// at the origin the blade spans 10 to 70, far from the soldier's defense at 380 to 420, so
		// the points stay at 3.
		GameObject hand = Child(_hero.gameObject, "hand", 40);
		sword.transform.SetParent(hand.transform, false);
		_hero.currentHandItem = sword;
		sword.activateDamage(true);
		Engine.RunFrames(2);
		Assert.Equal(3, soldier.hitPoints);

		// The hero at 330 puts the blade at 340 to 400, overlapping the defense, so one point goes
		// and the soldier shows HURT.
		_hero.transform.position = new Vector3(330, 0, 0);
		Engine.RunFrames(2);
		Assert.Equal(2, soldier.hitPoints);
		Assert.Equal(WordEntityState.HURT, State(soldier));
		Assert.True(Plays(soldier, "Hurt"));

		// Moving out to -400 and back to 330 makes the blade meet the defense a second time, yet
		// the points stay at 2.
		_hero.transform.position = new Vector3(-400, 0, 0);
		Engine.RunFrames(2);
		_hero.transform.position = new Vector3(330, 0, 0);
		Engine.RunFrames(2);
		Assert.Equal(2, soldier.hitPoints);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SoldierThatFallsIntoTheHoleDiesBelow()
	{
		World.Fresh();
		AutonomousEntity soldier = null;
		Hole hole = null;
		Word word = null;
		Engine.Setup(() => {
			Level();
			// EART is the weakness of both the soldier and the hole.
			soldier = Soldier(3, E.EART);
			hole = Entity<Hole>("Hole", WordEntity.Type.AUTONOMOUS_ENTITY, 1, E.EART);
			Set(hole, "_rewardEntityReferences", new List<WordEntity>());
			hole.effector = new[] { Zone(hole.gameObject, "pit", 60) };
			hole.gameObject.AddComponent<HoleAI>();
			word = Summoner("hole", 400, soldier, hole);
			// The hole's spot is moved to x 330, so its 60-wide pit spans 300 to 360, between the
			// soldier at 400 and the hero at 250.
			word.entitiesData[1].entitySpot.position = new Vector3(330, 0, 0);
			GameObject below = new GameObject("Death");
			below.transform.position = new Vector3(0, -600, 0);
			below.AddComponent<BoxCollider2D>().size = new Vector2(5000, 100);
			below.AddComponent<UniversalDeathTrigger>();
		});
		// The hero at 250 draws the soldier left across the pit.
		_hero.transform.position = new Vector3(250, 0, 0);
		word.initialize(_level);
		Engine.RunFrames(1);
		// The hole is IDLE after one frame without any Appear event sent to it.
		Assert.Equal(WordEntityState.IDLE, State(hole));
		ClipEnds(soldier, "Appear");
		Assert.True(Engine.RunUntil(() => State(hole) == WordEntityState.ATTACK, 60));
		Assert.True(Plays(hole, "Attack"));
		// Once caught by the hole, the soldier loses its collider and becomes a dynamic body, but
		// is still live.
		Assert.False(soldier.GetComponent<CircleCollider2D>().enabled);
		Assert.False(soldier.GetComponent<Rigidbody2D>().isKinematic);
		Assert.True(soldier.isLive);

		// Moving it into the 5000 by 100 trigger at y -600 that holds UniversalDeathTrigger must
		// put it into DYING.
		soldier.transform.position = new Vector3(soldier.transform.position.x, -600, 0);
		Engine.RunFrames(2);
		Assert.Equal(WordEntityState.DYING, State(soldier));
		Assert.False(soldier.isLive);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LeverSwingsTheRamAndRestsTwoSecondsBeforeTheNextUse()
	{
		World.Fresh();
		Artifact ram = null;
		Lever lever = null;
		Word word = null;
		Engine.Setup(() => {
			Level();
			ram = Entity<Artifact>("Ram", WordEntity.Type.ARTIFACT, 1);
			// The ram has no using entries; BatteringAI's attack collider is a 40-wide box 60 to
			// the right of it.
			Set(ram, "_usingData", new ArtifactUsingData[0]);
			Child(ram.gameObject, "puff").AddComponent<ParticleSystem>();
			ram.gameObject.AddComponent<BatteringAI>().attackCollider = Zone(ram.gameObject, "head", 40, 60);
			word = Summoner("ram", 400, ram);
			GameObject winch = new GameObject("Lever");
			winch.AddComponent<Animator>();
			winch.AddComponent<AnimationEventsController>();
			winch.AddComponent<AudioSource>();
			winch.AddComponent<ScenaryElementSoundController>();
			winch.AddComponent<BoxCollider2D>().isTrigger = true;
			lever = winch.AddComponent<Lever>();
			// The lever drives the ram through the word that summons it.
			lever.battering = word;
		});
		word.initialize(_level);
		lever.initialize(_level);
		Engine.RunFrames(1);
		ClipEnds(ram, "Appear");
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(ram));

		// The first activation is accepted and puts the lever in Winch_active and the ram in
		// ATTACK; a second call right after it is refused.
		Assert.True(lever.playWinchActivation());
		Engine.RunFrames(1);
		Assert.True(lever.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Winch_active"));
		Assert.Equal(WordEntityState.ATTACK, State(ram));
		Assert.True(Plays(ram, "Attack"));
		Assert.False(lever.playWinchActivation());

		// After 125 more frames the lever accepts an activation again.
		Engine.RunFrames(125);
		Assert.True(lever.playWinchActivation());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SwordUsedOnADangerWordKillsTheEntityItTargets()
	{
		World.Fresh();
		AutonomousEntity guard = null, target = null;
		HandEquipment sword = null;
		Word word = null;
		Engine.Setup(() => {
			Level();
			guard = Soldier(3, E.FIRE);
			target = Soldier(3, E.FIRE);
			word = Summoner("soldiers", 400, guard, target);
			sword = Sword();
		});
		word.initialize(_level);
		sword.initialize();
		// The sword cannot be used on the word until its existing references include the target.
		Assert.False(sword.canActivateUse(word));
		sword.setExistingEntityReferences(new List<WordEntity> { target });
		Engine.RunFrames(1);
		ClipEnds(guard, "Appear");
		ClipEnds(target, "Appear");

		Assert.True(sword.canActivateUse(word));
		// Using the sword on the word kills only the referenced target; the guard keeps its 3
		// points, and the sword hides and cannot be used on the word again.
		sword.activateUse(word);
		sword.deactivateUse();
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(target));
		Assert.Equal(WordEntityState.IDLE, State(guard));
		Assert.Equal(3, guard.hitPoints);
		Assert.False(sword.gameObject.activeSelf);
		Assert.False(sword.canActivateUse(word));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HitWhileAppearingIsRefusedAndDoesNoDamage()
	{
		AutonomousEntity soldier = SummonedSoldier(400, E.FIRE);
		Engine.RunFrames(1);
		// A FIRE hit during APPEAR still returns true, yet the soldier keeps its 3 points and
		// stays in APPEAR playing Appear.
		Assert.True(soldier.hitWithElement(1, E.FIRE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.APPEAR, State(soldier));
		Assert.Equal(3, soldier.hitPoints);
		Assert.True(Plays(soldier, "Appear"));
		Assert.Empty(Engine.Exceptions);
	}
}
