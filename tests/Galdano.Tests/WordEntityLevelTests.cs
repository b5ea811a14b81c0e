/*
 * Runs word entities inside a complete words level. Each test builds entity prefabs with the
 * WordEntityTests helpers and hangs them on words of a level made by WordsLevelTests.Level. It
 * starts the stage with WordsLevelTests.Play, then advances frames while asserting on each
 * instance's AI state and animator clip. The level refers to the prefab, while
 * WordsLevelsManager.getEntityReferencesByPrefab hands back the instances placed in the scene,
 * which is what Instance reads. Each test calls World.Fresh first and, through Clips, registers
 * the clip end events for the states it waits on before the level is played, and every test
 * finishes by requiring that Engine recorded no exception.
 */
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;
using E = LorriFen.Galdano.WordEntity.Element;

/// <summary>Word entities in a words level started through GameController's own start-up.</summary>
public class WordEntityLevelTests
{
	// The clips' end events, as the entities' animation assets send them.
	internal static void Clips(params string[] states)
	{
		// Each listed state gets exactly one event that calls eventAnimationCompleted with the
		// state name as its argument, the same message ClipEnds in WordEntityTests sends by hand;
		// the assignment replaces whatever events the state had before.
		foreach (string s in states) AnimatorStates.Events[s] = new[] { (0.3f, "eventAnimationCompleted", (object)s) };
	}

	/// <summary>
	/// build runs inside Engine.Asset, so the entity it returns becomes the asset the level refers
	/// to; the component T is read from the root object that build returns.
	/// </summary>
	internal static T Prefab<T>(System.Func<WordEntity> build) where T : Component { return Engine.Asset(() => build().gameObject).GetComponent<T>(); }

	// The word at `index` summons the given prefabs when the level starts.
	internal static void Summons(WordsLevel level, int index, params WordEntity[] prefabs)
	{
		// The index counts the level text's words from zero, so in "pull the lever and far far
		// away two soldiers fall" index 2 is "lever" and index 8 is "soldiers". Each prefab
		// becomes one WordEntityData with initializeWithLevel set and no required entity, and the
		// empty requirementEntities array leaves the word with no requirement.
		Word word = level.wordList[index];
		word.type = Word.Type.SUMMONER;
		word.entitiesData = System.Array.ConvertAll(prefabs, e => new WordEntityData { entity = e, initializeWithLevel = true, requiredEntity = new WordEntity[0] });
		word.requirementEntities = new RequirementData[0];
	}

	/// <summary>
	/// A single using entry whose player animations are Winch_Start for a use and Failed for a
	/// refused one; artifacts receive it in _usingData so they have an entry to use.
	/// </summary>
	static ArtifactUsingData Use() { return new ArtifactUsingData { playerAnimations = new PlayerCustomAnimationData { usingAnimation = "Winch_Start", failAnimation = "Failed" } }; }

	/// <summary>
	/// Returns the first instance made from the prefab; an empty list makes the indexer throw, and
	/// tests with two instances of one prefab read the list themselves.
	/// </summary>
	internal static T Instance<T>(WordsLevelsManager manager, WordEntity prefab) where T : Component { return manager.getEntityReferencesByPrefab(prefab)[0].GetComponent<T>(); }

	[Fact]
	public void PullingTheTrainingLeverKillsEverySoldierOfItsPrefab()
	{
		World.Fresh();
		// Use_Start and Use_Completed must end by event for the lever to reach USE_COMPLETED.
		Clips("Appear", "Use_Start", "Use_Completed");
		AutonomousEntity soldier = Prefab<AutonomousEntity>(() => Soldier(3, E.FIRE));
		Artifact lever = Prefab<Artifact>(() => {
			Artifact a = Entity<Artifact>("Lever", WordEntity.Type.ARTIFACT, 1);
			Set(a, "_usingData", new[] { Use() });
			a.sensor = new[] { Zone(a.gameObject, "use", 100) };
			// The lever's kill list holds the soldier prefab, not an instance; the asserts below
			// expect both instances made from that prefab to die.
			Set(a.gameObject.AddComponent<LeverCooperTrainingLvl3AI>(), "_entitiesToKill", new WordEntity[] { soldier });
			return a;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("pull the lever and far far away two soldiers fall", l => {
			Summons(l, 2, lever);
			Summons(l, 8, soldier, soldier);
		}));
		List<WordEntity> soldiers = manager.getEntityReferencesByPrefab(soldier);
		Artifact used = Instance<Artifact>(manager, lever);
		Player hero = manager.player;
		// The hero starts walking only once the second soldier has reached IDLE.
		Assert.True(Engine.RunUntil(() => State(soldiers[1]) == WordEntityState.IDLE, 120));
		WalkAndUse(hero, used);
		Assert.True(Engine.RunUntil(() => State(used) == WordEntityState.USE_COMPLETED, 60), State(used).ToString());
		// One more frame passes after the lever completes before the soldiers' states are read.
		Engine.RunFrames(1);
		// Dying_2 is the dying clip a soldier plays, as in the single-soldier death in
		// WordEntityTests.
		Assert.All(soldiers, s => Assert.Equal(WordEntityState.DYING, State(s)));
		Assert.All(soldiers, s => Assert.True(Plays(s, "Dying_2")));
		Assert.True(Engine.RunUntil(() => State(used) == WordEntityState.IDLE, 60));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AChainBaseRestartedMidUseAppearsAgain()
	{
		World.Fresh();
		// Only Appear ends by event here, so Use_Start keeps playing and the use is still in
		// progress when the level restarts.
		Clips("Appear");
		Artifact chainBase = Prefab<Artifact>(() => {
			Artifact a = Entity<Artifact>("ChainBase", WordEntity.Type.ARTIFACT, 1);
			Set(a, "_usingData", new[] { Use() });
			// The stake carries a Rigidbody2D and a HingeJoint2D, and the chain holds one Link
			// rigidbody; both are parented under the artifact before ChainBaseAI receives them
			// through its private fields.
			GameObject stake = new GameObject("Stake", typeof(Rigidbody2D), typeof(HingeJoint2D));
			GameObject chain = new GameObject("Chain");
			new GameObject("Link", typeof(Rigidbody2D)).transform.SetParent(chain.transform, false);
			stake.transform.SetParent(a.transform, false);
			chain.transform.SetParent(a.transform, false);
			ChainBaseAI ai = a.gameObject.AddComponent<ChainBaseAI>();
			Set(ai, "_stakeObject", stake.GetComponent<Rigidbody2D>());
			Set(ai, "_chainObject", chain.AddComponent<SheryanChainController>());
			return a;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("drive the stake in", l => Summons(l, 2, chainBase)));
		Artifact used = Instance<Artifact>(manager, chainBase);
		Assert.True(Engine.RunUntil(() => State(used) == WordEntityState.IDLE, 60));
		Engine.RunFrames(1);
		// use is called directly with no hand item, instead of walking the hero to the artifact.
		Assert.NotNull(used.use(manager.player, null));
		Engine.RunFrames(1);
		Assert.True(Plays(used, "Use_Start"));

		// Restarting mid-use must take the artifact back to APPEAR and, after Appear ends, to IDLE
		// with canUse(null) true again.
		manager.restartLevel();
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.APPEAR, State(used));
		Assert.True(Plays(used, "Appear"));
		Assert.True(Engine.RunUntil(() => State(used) == WordEntityState.IDLE, 60));
		Assert.True(used.canUse(null));
		Assert.Empty(Engine.Exceptions);
	}

	// A mob with the soldier's body (sensors, effector, defense, movement) and the given AI.
	internal static AutonomousEntity Mob<T>(float hitPoints, params E[] weakness) where T : MobAI
	{
		// Destroy would leave SoldierAI on the object until the end of the frame, so
		// DestroyImmediate removes it at once and only the AI of type T remains.
		AutonomousEntity e = Soldier(hitPoints, weakness);
		Object.DestroyImmediate(e.GetComponent<SoldierAI>());
		e.gameObject.AddComponent<T>();
		return e;
	}

	[Fact]
	public void ATrollShrugsOffAHitThatDoesNotKillIt()
	{
		World.Fresh();
		Clips("Appear", "Dying");
		AutonomousEntity troll = Prefab<AutonomousEntity>(() => Mob<TrollAI>(3, E.METAL));
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("the troll waits under the bridge", l => Summons(l, 1, troll)));
		AutonomousEntity t = Instance<AutonomousEntity>(manager, troll);
		// Waits up to 120 frames for CHASE; on failure the message is the state reached instead.
		Assert.True(Engine.RunUntil(() => State(t) == WordEntityState.CHASE, 120), State(t).ToString());
		// FIRE is not among the troll's weaknesses, so that hit returns false; METAL is, so 2 of
		// its 3 points go and 1 is left.
		Assert.False(t.hitWithElement(5, E.FIRE));
		Assert.True(t.hitWithElement(2, E.METAL));
		Engine.RunFrames(1);
		Assert.Equal(1, t.hitPoints);
		// A hit that leaves points does not put the troll in HURT or start the Hurt clip.
		Assert.NotEqual(WordEntityState.HURT, State(t));
		Assert.False(Plays(t, "Hurt"));

		// The next 2-point METAL hit takes the remaining 1 point below zero, so the troll goes to
		// DYING and, after the Dying clip event, to DEAD.
		Assert.True(t.hitWithElement(2, E.METAL));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(t));
		Assert.True(Engine.RunUntil(() => State(t) == WordEntityState.DEAD, 60));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnEelSummonedByAWordChasesAndAttacksAsAMob()
	{
		World.Fresh();
		Clips("Appear");
		AutonomousEntity eel = Prefab<AutonomousEntity>(() => Mob<EelAI>(1));
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("an eel lurks in the pond", l => Summons(l, 1, eel)));
		AutonomousEntity e = Instance<AutonomousEntity>(manager, eel);
		// Only Appear ends by event; the eel must reach ATTACK within 120 frames, and the state
		// reached is the failure message.
		Assert.True(Engine.RunUntil(() => State(e) == WordEntityState.ATTACK, 120), State(e).ToString());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ABoulderBreaksOnlyUnderFireOrMetal()
	{
		World.Fresh();
		Clips("Hurt");
		AutonomousEntity boulder = Prefab<AutonomousEntity>(() => {
			// The boulder has three points, with ICE, METAL and FIRE all listed as weaknesses.
			AutonomousEntity b = Entity<AutonomousEntity>("Boulder", WordEntity.Type.AUTONOMOUS_ENTITY, 3, E.ICE, E.METAL, E.FIRE);
			Set(b, "_rewardEntityReferences", new List<WordEntity>());
			b.gameObject.AddComponent<BoulderAI>();
			return b;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("a boulder blocks the road", l => Summons(l, 1, boulder)));
		AutonomousEntity b = Instance<AutonomousEntity>(manager, boulder);
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(b));
		// A 1-point ICE hit takes 3 to 2 and shows HURT, which the Hurt clip event ends back in
		// IDLE.
		Assert.True(b.hitWithElement(1, E.ICE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.HURT, State(b));
		Assert.True(Engine.RunUntil(() => State(b) == WordEntityState.IDLE, 60));
		Assert.Equal(2, b.hitPoints);

		// A second ICE hit, 5 points this time, is still reported as accepted but leaves IDLE and
		// the 2 points unchanged, whereas 5 METAL points put the boulder into DYING with Dying_1.
		Assert.True(b.hitWithElement(5, E.ICE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.IDLE, State(b));
		Assert.Equal(2, b.hitPoints);
		Assert.True(b.hitWithElement(5, E.METAL));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(b));
		Assert.True(Plays(b, "Dying_1"));
		Assert.Empty(Engine.Exceptions);
	}

	static GameObject[] Parts(Component parent, string name, int n)
	{
		// Makes n empty children named name0 up to name(n-1) in order, so Parts(a, "floor", 5)
		// gives floor0 to floor4, and transform.Find(name + i) finds each one again.
		GameObject[] parts = new GameObject[n];
		for (int i = 0; i < n; i++) (parts[i] = new GameObject(name + i)).transform.SetParent(parent.transform, false);
		return parts;
	}

	[Fact]
	public void DiggingTheLooseEarthToTheBottomLetsTheHangingBridgeBeLaid()
	{
		World.Fresh();
		Clips("Appear", "Use_Start", "Use_Completed");
		// The digging clips of the deeper floors end with the same event as the first.
		foreach (string deeper in new[] { "Use_Start_1", "Use_Start_2" }) AnimatorStates.Events[deeper] = AnimatorStates.Events["Use_Start"];
		Artifact earth = Prefab<Artifact>(() => {
			Artifact a = Entity<Artifact>("LooseEarth", WordEntity.Type.ARTIFACT, 1);
			ArtifactUsingData dig = Use();
			// STEPS with usageSteps 3 means the earth takes three uses, and the loop below checks
			// one floor line per use.
			dig.usageType = ArtifactUsingData.UsageType.STEPS;
			dig.usageSteps = 3;
			Set(a, "_usingData", new[] { dig });
			a.sensor = new[] { Zone(a.gameObject, "use", 100) };
			LooseEarthAI ai = a.gameObject.AddComponent<LooseEarthAI>();
			Set(ai, "_floorLines", Parts(a, "floor", 5));
			Set(ai, "_bottomDetector", Zone(a.gameObject, "bottom", 40));
			Set(ai, "_bottomSprite", Parts(a, "bottomSprite", 1)[0]);
			return a;
		});
		Artifact bridge = Prefab<Artifact>(() => {
			Artifact a = Entity<Artifact>("Bridge", WordEntity.Type.ARTIFACT, 1);
			// The bridge gets two using entries, against one for the other artifacts.
			Set(a, "_usingData", new[] { Use(), Use() });
			a.sensor = new[] { Zone(a.gameObject, "use", 100) };
			HangingBridgeAI ai = a.gameObject.AddComponent<HangingBridgeAI>();
			Set(ai, "_floorCollider", Parts(a, "floor", 1)[0]);
			Set(ai, "_fires", Parts(a, "fire", 3));
			// The bridge refers to the earth prefab, not to its scene instance.
			Set(ai, "_looseEarthPrefab", earth);
			return a;
		});
		HandEquipment shovel = WordsLevelTests.Item("Shovel");
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("dig here and cross the bridge", l => {
			Summons(l, 1, earth);
			Summons(l, 5, bridge);
			// In "dig here and cross the bridge", word 1 "here" summons the earth, word 5 "bridge"
			// summons the bridge, and word 0 "dig" provides the shovel with no fusions.
			WordsLevelTests.Provider(l.wordList[0], null, shovel);
		}));
		Artifact e = Instance<Artifact>(manager, earth), b = Instance<Artifact>(manager, bridge);
		LooseEarthAI dug = e.GetComponent<LooseEarthAI>();
		Player hero = manager.player;
		// The shovel instance is put straight into the hero's hand instead of being taken from its
		// word.
		hero.currentHandItem = Instance<HandEquipment>(manager, shovel);
		Assert.True(Engine.RunUntil(() => State(e) == WordEntityState.IDLE && State(b) == WordEntityState.IDLE, 60));
		// The bridge's use sensor stays off until the digging reaches the bottom.
		Assert.False(b.sensor[0].gameObject.activeSelf);

		// Each step needs the shovel to be accepted, then waits for IDLE with currentSubStateId
		// equal to the step number, and checks floor1, floor2 and floor3 in turn.
		for (int step = 1; step <= 3; step++)
		{
			Engine.RunFrames(1);
			Assert.True(e.canUse(hero.currentHandItem));
			Assert.NotNull(e.use(hero, hero.currentHandItem));
			Assert.True(Engine.RunUntil(() => State(e) == WordEntityState.IDLE && dug.currentSubStateId == step, 60), step + " " + State(e));
			Assert.True(e.transform.Find("floor" + step).gameObject.activeSelf);
		}
		// After the third step the earth refuses the shovel, the bottom zone is active and the
		// bridge's sensor is switched on.
		Assert.False(e.canUse(hero.currentHandItem));
		Assert.True(e.transform.Find("bottom").gameObject.activeSelf);
		Assert.True(b.sensor[0].gameObject.activeSelf);
		// 61 frames later the shovel object must be active in the hand again.
		Engine.RunFrames(61);
		Assert.True(hero.currentHandItem.gameObject.activeSelf, "the shovel never came back");

		// finalizedPlayerProcess is called directly in place of the hero's own end of the use; the
		// bridge then lays floor0, takes the hand item and settles in IDLE at sub state 1.
		Assert.NotNull(b.use(hero, hero.currentHandItem));
		b.finalizedPlayerProcess();
		Assert.True(Engine.RunUntil(() => State(b) == WordEntityState.USE_COMPLETED, 60));
		Assert.True(b.transform.Find("floor0").gameObject.activeSelf);
		Assert.Null(hero.currentHandItem);
		Assert.True(Engine.RunUntil(() => State(b) == WordEntityState.IDLE, 60));
		Assert.Equal(1, b.GetComponent<HangingBridgeAI>().currentSubStateId);
		Assert.Empty(Engine.Exceptions);
	}
}
