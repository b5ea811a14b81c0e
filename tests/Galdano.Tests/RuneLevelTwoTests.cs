/*
 * Runs rune level 2 in code and checks which of the runic gates' four locks open, and when,
 * through WitterRunes2LevelController. The gates prefab is built with four Animator locks named
 * Lock0 to Lock3. The fire and ice summons are plain one-health neutral soldiers, so their death
 * alone is what a lock can react to.
 */
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;
using E = LorriFen.Galdano.WordEntity.Element;

/// <summary>Puzzle levels: rune level 2.</summary>
public class RuneLevelTwoTests
{
	/// <summary>
	/// Kill hits a one-health soldier for 5 with the neutral element, then ends its Dying clip by
	/// hand so that the death finishes.
	/// </summary>
	static void Kill(WordEntity e)
	{
		e.ToAutonomousEntity().hitWithElement(5, new List<E> { E.NEUTRAL }, null);
		ClipEnds(e, "Dying");
	}

	// ---- rune level 2: the fire and ice summons' deaths open locks 0 and 1, rune words 2 and 3 open locks 2 and 3 ----

	[Fact]
	public void RuneLevelTwoOpensLocksByDeathsAndByRuneWords()
	{
		World.Fresh();
		// Clearing AnimatorStates.Events keeps clip events registered by other tests out of this
		// run.
		AnimatorStates.Events.Clear();
		AutonomousEntity gates = Engine.Asset(() => {
			AutonomousEntity e = Entity<AutonomousEntity>("RunicGates", WordEntity.Type.AUTONOMOUS_ENTITY, 10);
			Set(e, "_rewardEntityReferences", new List<WordEntity>());
			GameObject[] locks = new GameObject[4];
			// Lock0 to Lock3 are the children Open(i) finds by name, in the order the controller
			// indexes them.
			for (int i = 0; i < 4; i++) locks[i] = Child(e.gameObject, "Lock" + i, typeof(Animator));
			Set(e.gameObject.AddComponent<RunicGatesAI>(), "_runeLocks", locks);
			return e.gameObject;
		}).GetComponent<AutonomousEntity>();
		AutonomousEntity fire = Engine.Asset(() => Soldier(1, E.NEUTRAL).gameObject).GetComponent<AutonomousEntity>();
		AutonomousEntity ice = Engine.Asset(() => Soldier(1, E.NEUTRAL).gameObject).GetComponent<AutonomousEntity>();
		// In this sentence the runes are words 1, 3, 5 and 7, "gates" is 9, "fire" 11 and "ice"
		// 13.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("a rune and rune on rune of rune by gates to fire at ice now", l => {
			Word[] runes = { l.wordList[1], l.wordList[3], l.wordList[5], l.wordList[7] };
			foreach (Word w in runes)
			{
				// Each rune word is made a function word with no entities or requirements, so
				// taking it does nothing except what the level controller adds.
				w.type = Word.Type.FUNCTION;
				w.gameObject.AddComponent<WordFunction>();
				w.entitiesData = new WordEntityData[0];
				w.requirementEntities = new RequirementData[0];
			}
			BossTests.Summoner(l.wordList[9], gates);
			// The gates word's entity parameter is "4", to match the four locks the prefab holds.
			l.wordList[9].entitiesData[0].entityParameters = "4";
			BossTests.Summoner(l.wordList[11], fire);
			BossTests.Summoner(l.wordList[13], ice);
			// Set returns its target here, so the four calls chain onto the same controller.
			Set(Set(Set(Set(l.gameObject.AddComponent<WitterRunes2LevelController>(), "_runeWords", runes), "_runicGatesPrefab", gates), "_fireRunePrefab", fire), "_iceRunePrefab", ice);
		}));
		WordsLevel level = manager.currentLevel;
		Assert.True(level != null, World.Errors());
		Transform g = level.wordList[9].entitiesData[0].entity.transform;
		// A lock counts as open once its GameObject is inactive.
		bool Open(int i) => !g.Find("Lock" + i).gameObject.activeSelf;
		WordsLevelTests.WalkOnto(manager.player, level.wordList[1]);
		InputState.Press("Take");
		// Take is held for 30 frames on word 1, the first rune word.
		Engine.RunFrames(30);
		InputState.Release("Take");
		Assert.False(Open(0) || Open(1) || Open(2) || Open(3), World.Errors()); // rune word 0 only loses its effects
		WordsLevelTests.WalkOnto(manager.player, level.wordList[5]);
		InputState.Press("Take");
		// Taking word 5, the third rune word, opens lock 2 within 60 frames.
		Assert.True(Engine.RunUntil(() => Open(2), 60), World.Errors());
		Kill(level.wordList[11].entitiesData[0].entity);
		// Killing the fire summon on word 11 opens lock 0, while locks 1 and 3 stay shut.
		Assert.True(Engine.RunUntil(() => Open(0), 30), World.Errors());
		Assert.False(Open(1) || Open(3));
		Assert.Empty(Engine.Exceptions);
	}
}
