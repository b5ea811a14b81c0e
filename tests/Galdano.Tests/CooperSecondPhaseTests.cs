/*
 * Builds Cooper's second-phase fight inside a level and drives it by firing his animation events
 * and his defense trigger directly. Frames are run between these calls so that timed phases can
 * pass. Four hits on the real Cooper must bring out his mount and move play on to the following
 * level. When a clone is struck instead, his life must stay the same and achievement 22 must stay
 * locked.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;

/// <summary>Boss fights: Cooper's second phase.</summary>
public class CooperSecondPhaseTests
{
	static GameObject Kid(GameObject parent, string name, params System.Type[] comps) { return Child(parent, name, comps); }

	// ---- 4. Cooper: the second phase ----

	// Cooper with his animator, defense, life bar, smoke, blood, sparkle and mount; "threefold", "daggers", "masamba"
	// are his words; the level's two moving lines; a level after it.
	static CooperSecondPhaseAI Cooper(out WordsLevelsManager manager)
	{
		// The dagger is built through Engine.Asset before the level, so the AI's dagger field can
		// refer to it.
		Dagger knife = Engine.Asset(() => Kid(null, "Dagger", typeof(AudioSource), typeof(WordEntitySounds), typeof(Dagger))).GetComponent<Dagger>();
		manager = WordsLevelTests.Play(WordsLevelTests.Level("cooper threefold daggers masamba", l => {
			GameObject go = l.gameObject;
			Kid(go, "Line0", typeof(MoveLineByEntity)); Kid(go, "Line1", typeof(MoveLineByEntity));
			GameObject c = Kid(go, "CooperSecond", typeof(AudioSource), typeof(WordEntitySounds));
			Kid(c, "Anim", typeof(Animator), typeof(AnimationEventsController));
			Kid(c, "Defense", typeof(BoxCollider2D), typeof(ColliderEventsController));
			Kid(Kid(c, "LifeBar", typeof(LifeBar)), "Bar", typeof(SpriteRenderer));
			CooperSecondPhaseAI ai = c.AddComponent<CooperSecondPhaseAI>();
			ai.smoke = Kid(c, "Smoke", typeof(ParticleSystem));
			ai.blood = Kid(c, "Blood", typeof(Animator)).GetComponent<Animator>();
			ai.sparkle = Kid(c, "Sparkle", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			ai.masamba = Kid(c, "Masamba", typeof(Animator)).GetComponent<Animator>();
			ai.masamba.gameObject.SetActive(false);
			// Every single-point target is the level's own transform, so those moves have nowhere
			// to go. Only the three teleport points are separate spots.
			ai.masambaRidingPoint = ai.initPos = ai.threefoldPoint = ai.masambaPoint = go.transform;
			ai.teleportPoints = new[] { Kid(go, "T1").transform, Kid(go, "T2").transform, Kid(go, "T3").transform };
			ai.walkPoints = new[] { go.transform };
			ai.dagger = knife; ai.speed = 2000;
			// GetRange(1, 3) skips cooper at index 0 and leaves threefold, daggers and masamba.
			ai.words = l.wordList.GetRange(1, 3).ToArray();
			LevelCooperBoosSecondPhase lc = go.AddComponent<LevelCooperBoosSecondPhase>();
			lc._cooper = ai; lc.initPosPlayer = go.transform;
			lc.puffLevel = Kid(go, "Puff"); lc.clouds = Kid(go, "Clouds");
		}), WordsLevelTests.Level("the chase"));
		return manager.currentLevel.GetComponent<LevelCooperBoosSecondPhase>()._cooper;
	}

	/// <summary>
	/// The completion goes to the first AnimationEventsController found in his children, which is
	/// the one on the Anim child.
	/// </summary>
	static void Clip(CooperSecondPhaseAI c, string clip) { c.GetComponentInChildren<AnimationEventsController>().eventAnimationCompleted(clip); }

	// A crossbow bolt's tip strikes his defense.
	static void Strike(CooperSecondPhaseAI c) { c.GetComponentInChildren<ColliderEventsController>().triggerEventHandler(true, true, Kid(Kid(null, "Bolt"), "Tip"), 0); }

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FourHitsOnTheRealCooperBringHisMountAndTheNextPhase(bool hitAClone)
	{
		World.Fresh();
		CooperSecondPhaseAI ai = Cooper(out WordsLevelsManager manager);
		WordsLevel next = manager.levels[1];
		Engine.RunFrames(2);
		// Life starts at 4, so hit 1 leaves 3 and hit 4 leaves 0. After each hit the damage and
		// portal clips are completed in turn. The last hit waits 190 frames instead of 70.
		for (int hit = 1; hit <= 4; hit++)
		{
			Strike(ai);
			Assert.Equal(4f - hit, Get<float>(ai, "_currentLife"));
			Clip(ai, "damage"); Clip(ai, "portal_in");
			Engine.RunFrames(hit == 4 ? 190 : 70);
			Clip(ai, "portal_out");	// he comes out by his word and plays it
			ai.GetComponentInChildren<AnimationEventsController>().eventAnimationTrigger(new AnimationEvent { stringParameter = "down" });
			if (hit == 4) break;
			// The two clones are read from his private fields. All three then vanish and return
			// together.
			CooperSecondPhaseAI[] clones = { Get<CooperSecondPhaseAI>(ai, "_clone1"), Get<CooperSecondPhaseAI>(ai, "_clone2") };
			Assert.Equal("Clone1", clones[0].name);
			Clip(ai, "down");
			Engine.RunFrames(70);	// all three vanish into portals ...
			foreach (CooperSecondPhaseAI c in new[] { ai, clones[0], clones[1] }) Clip(c, "portal_in");
			Engine.RunFrames(70);
			foreach (CooperSecondPhaseAI c in new[] { ai, clones[0], clones[1] }) Clip(c, "portal_out");	// ... and come out to throw
			// On the second round, striking a clone instead of him must keep his life at 2 and
			// mark that clone as dead.
			if (hitAClone && hit == 2)
			{
				Strike(clones[0]);
				Assert.Equal(2f, Get<float>(ai, "_currentLife"));	// a decoy: the boss is unhurt
				Assert.True(clones[0].cooperDead);
			}
		}
		Assert.True(Engine.RunUntil(() => ai.masamba.gameObject.activeSelf, 2), "no mount");
		Assert.True(Engine.RunUntil(() => manager.currentLevel == next, 300), "the third phase never started");
		// Achievement 22 must be unlocked exactly when no clone was struck.
		Assert.Equal(!hitAClone, GameController.instance.achievementsManager.isAchievementUnlocked(22));
		Assert.Empty(Engine.Exceptions);
	}
}
