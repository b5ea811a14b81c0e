/*
 * Tests the wall level of Witter and Madeleine, built on CoopTests' battle level. Wall turns the
 * first word's soldier into a still lever-level soldier and the second's into a gate moved far
 * left with a Blocker child. It then sets the level's private fields through Set: the portcullis,
 * the lever trap, the lever, plants, chain, both goals and a floor per line. Detectors start at
 * different large heights and meet nothing until MoveOnto brings them onto a target. The tests
 * cover the portcullis toggle and its crushing, the lever's failed and completed holds, a pending
 * trap kill cancelled by a restart, and the gate's blocker.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static SpecialLevelTests;
using static WordEntityTests;

/// <summary>Witter and Madeleine's wall: the portcullis, the lever and its trap, the gates' blocker.</summary>
public class WitterMadeleineWallTests
{
	/// <summary>The wall on CoopTests' battle level: a portcullis, the lever trap and its lever, the plants, a chain, both goals
	/// and a floor per line. The first word's soldier is a lever-level soldier standing still, the second's a gate.</summary>
	static LevelWitterMadeleineTheWall Wall(out WordsLevelsManager manager)
	{
		// The callback receives the level object and its words, and its return value becomes the
		// level component.
		return CoopTests.Battle(out manager, (go, words, second) => {
			WordEntity soldier = words[0].entitiesData[0].entity, gate = words[1].entitiesData[0].entity;
			// DestroyImmediate removes SoldierAI at once, before the replacement AI is added.
			Object.DestroyImmediate(soldier.GetComponent<SoldierAI>());
			// A maximum speed of 0 keeps the soldier in place, so the detectors can be aimed at
			// its position.
			soldier.GetComponent<MobMovement>().maxSpeed = 0;
			soldier.gameObject.AddComponent<SoldierMadeleineLvl2LeftAI>();
			Object.DestroyImmediate(gate.GetComponent<SoldierAI>());
			gate.transform.position = new Vector3(-3000, 0, 0);
			Set(gate.gameObject.AddComponent<GatesWitterMadeleineAI>(), "_madeleineBlocker", Child(gate.gameObject, "Blocker").transform);
			LevelWitterMadeleineTheWall c = go.AddComponent<LevelWitterMadeleineTheWall>();
			GameObject portcullis = Child(go, "Portcullis", typeof(Animator));
			// Spikes at y 7000, the trap at 8000, the lever at 9000 and the goals at 5000 and 6000
			// keep the detectors apart from each other.
			Set(portcullis.AddComponent<Portcullis>(), "_attackCollider", Detector(portcullis, "Spikes", new Vector3(0, 7000, 0)));
			Set(c, "_portcullis", new[] { portcullis.GetComponent<Portcullis>() });
			GameObject trap = Child(go, "Trap", typeof(Animator));
			Set(trap.AddComponent<MadeleineLeverTrap>(), "_disolvers", new[] { trap.GetComponent<Animator>() });
			// Set returns its target, so the trap with its detector goes straight into _leverTrap.
			Set(c, "_leverTrap", Set(trap.GetComponent<MadeleineLeverTrap>(), "_entityDetector", Detector(trap, "OnTrap", new Vector3(0, 8000, 0))));
			Body("Lever", null, new Vector3(0, 9000, 0), true, typeof(Animator), typeof(LeverMadeleineTheWall)).transform.SetParent(go.transform);
			Set(c, "_madeleinePlantsAndTrees", Child(go, "Plants", typeof(Animator), typeof(MadeleinePlantsAndTrees)).GetComponent<MadeleinePlantsAndTrees>());
			Set(c, "_witterSoilWord", words[1]);
			GameObject chain = Child(go, "Chain");
			// The chain has no joints of its own, only the separation joint, bridge body and
			// blockers.
			Set(chain.AddComponent<BreakableChain>(), "_joints", new Transform[0]);
			Set(chain.GetComponent<BreakableChain>(), "_separationJoint", Child(chain, "Joint", typeof(HingeJoint2D)).GetComponent<HingeJoint2D>());
			Set(chain.GetComponent<BreakableChain>(), "_bridgeBody", Child(chain, "Bridge", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>());
			Set(c, "_chain", Set(chain.GetComponent<BreakableChain>(), "_blockers", Child(chain, "Blockers")));
			Set(c, "_madeleineFinal", Detector(go, "MadeleineGoal", new Vector3(0, 5000, 0)));
			Set(c, "_witterFinal", Detector(go, "WitterGoal", new Vector3(0, 6000, 0)));
			// One floor entry per word line, each with its own L and R limits, speed 100 and
			// nothing else to move.
			Set(c, "_floorElements", System.Array.ConvertAll(go.GetComponent<WordsLevel>().wordlines.ToArray(), w => new ScrollableLevelController.ScrollingFloorInfo {
				wordline = w, speed = 100, entitiesToMove = new WordEntity[0], objectsToMove = new Transform[0],
				floorLimitLeft = Child(go, "L").transform, floorLimitRight = Child(go, "R").transform }));
			return c;
		});
	}

	static Transform Soldier(LevelWitterMadeleineTheWall wall) { return wall.GetComponent<WordsLevel>().wordList[0].entitiesData[0].entity.transform; }

	static bool Plays(GameObject go, string state) { return go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

	/// <summary>
	/// Parking the detector at y 7777 for a frame and then putting it on the target gives a fresh
	/// overlap even if it already touched the target.
	/// </summary>
	static void MoveOnto(Transform detector, Vector3 at)
	{
		detector.position = new Vector3(0, 7777, 0);
		Engine.RunFrames(1);
		detector.position = at;
		Engine.RunFrames(1);
	}

	[Fact]
	public void PortcullisClosingOnASoldierKillsItAndUnlocksTheLeverTrapAchievement()
	{
		LevelWitterMadeleineTheWall wall = Wall(out WordsLevelsManager manager);
		Engine.RunFrames(150); // the level starts with the portcullis dropping; its crushing window is over
		GameObject portcullis = wall.transform.Find("Portcullis").gameObject;
		// After the opening drop the portcullis is closed.
		Assert.False(wall.portcullisOpen);
		Transform spikes = portcullis.transform.Find("Spikes"), soldier = Soldier(wall);
		MoveOnto(spikes, soldier.position);
		Assert.NotEqual(WordEntityState.DYING, State(soldier.GetComponent<WordEntity>())); // a closed gate no longer hurts
		int closed = 0;
		wall.portcullisWasClosed += () => closed++;
		// The first toggle opens it without counting a close; the second closes it and raises
		// portcullisWasClosed exactly once.
		wall.activateFirstLinePortcullis();
		Engine.RunFrames(1);
		Assert.True(wall.portcullisOpen && Plays(portcullis, "Opening"));
		Assert.Equal(0, closed);
		wall.activateFirstLinePortcullis();
		Engine.RunFrames(1);
		Assert.True(!wall.portcullisOpen && Plays(portcullis, "Closing"));
		Assert.Equal(1, closed);
		// Only a portcullis that is just closing kills the soldier, which unlocks the lever trap
		// achievement.
		MoveOnto(spikes, soldier.position);
		Assert.Equal(WordEntityState.DYING, State(soldier.GetComponent<WordEntity>()));
		Assert.True(GameController.instance.achievementsManager.isAchievementUnlocked(AchievementsId.MADELEINE_LEVER_TRAP));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DroppingPortcullisKillsMadeleine()
	{
		LevelWitterMadeleineTheWall wall = Wall(out WordsLevelsManager manager);
		Engine.RunFrames(5);
		PlayerMadeleine madeleine = wall.GetComponentInChildren<PlayerMadeleine>();
		// The spikes are put onto Madeleine's Defense child; World.Errors supplies the failure
		// message.
		MoveOnto(wall.transform.Find("Portcullis/Spikes"), madeleine.transform.Find("Defense").position);
		Assert.True(madeleine.isDead(), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MadeleinePullingTheLeverDissolvesTheTrapUnderTheSoldier()
	{
		LevelWitterMadeleineTheWall wall = Wall(out WordsLevelsManager manager);
		Engine.RunFrames(5);
		PlayerMadeleine madeleine = wall.GetComponentInChildren<PlayerMadeleine>();
		Transform soldier = Soldier(wall), lever = wall.transform.Find("Lever");
		// A trigger tagged Activator on Madeleine, onto which the lever is moved so her FSM takes
		// it as the current action zone.
		GameObject activator = Child(madeleine.gameObject, "Activator", typeof(BoxCollider2D));
		activator.tag = "Activator";
		MoveOnto(lever, activator.transform.position);
		// Get reads the FSM's private _currentActionZone.
		IActionZone zone = Get<IActionZone>(madeleine.GetComponent<PlayerMadeleineFSM>(), "_currentActionZone");
		Assert.Same(lever.GetComponent<LeverMadeleineTheWall>(), zone);
		MoveOnto(wall.transform.Find("Trap/OnTrap"), soldier.position);
		zone.activateActionZone(false); // she let go too early
		Engine.RunFrames(1);
		Assert.True(Plays(lever.gameObject, "Use_Failed"));
		Assert.True(Plays(wall.transform.Find("Trap").gameObject, "Idle"));
		zone.activateActionZone(true); // as her FSM does when the hold completes
		Engine.RunFrames(1);
		Assert.True(Plays(wall.transform.Find("Trap").gameObject, "Use_Completed_1"));
		// The soldier must still be alive after 50 frames and die within 15 more, so the kill
		// lands between frames 51 and 65 after the completed hold.
		Engine.RunFrames(50);
		Assert.NotEqual(WordEntityState.DYING, State(soldier.GetComponent<WordEntity>()));
		Assert.True(Engine.RunUntil(() => State(soldier.GetComponent<WordEntity>()) == WordEntityState.DYING, 15));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevelRestartCancelsAPendingTrapKill()
	{
		LevelWitterMadeleineTheWall wall = Wall(out WordsLevelsManager manager);
		Engine.RunFrames(5);
		Transform soldier = Soldier(wall);
		MoveOnto(wall.transform.Find("Trap/OnTrap"), soldier.position);
		wall.activateLeverTrap();
		// The restart comes right after the trap is set off, and 90 frames pass without the
		// soldier dying.
		manager.restartLevel();
		Engine.RunFrames(90);
		Assert.NotEqual(WordEntityState.DYING, State(soldier.GetComponent<WordEntity>()));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DeadGateLiftsMadeleinesBlockerUntilTheLevelRestarts()
	{
		LevelWitterMadeleineTheWall wall = Wall(out WordsLevelsManager manager);
		Engine.RunFrames(5);
		WordEntity gate = wall.GetComponent<WordsLevel>().wordList[1].entitiesData[0].entity;
		Transform blocker = gate.transform.Find("Blocker");
		float y = blocker.position.y;
		// The dying clip ending raises the blocker by exactly 300; initialize puts it back.
		ClipEnds(gate, "dying");
		Assert.Equal(y + 300, blocker.position.y);
		gate.initialize(gate.transform.position); // as the gate's restart does
		Assert.Equal(y, blocker.position.y);
		Assert.Empty(Engine.Exceptions);
	}
}
