/*
 * Tests that build small level scenes in code, run them frame by frame under simulated input, and
 * assert on what the level controllers do. Each test first calls World.Fresh, registers the
 * animation events its clips need, builds prefabs with Engine.Asset, then passes a sentence and a
 * setup lambda to WordsLevelTests.Level, where words are picked by their index in that sentence.
 * The hero is driven only through InputState axes and buttons, and results are checked with
 * Engine.RunUntil frame limits. Each test ends by asserting that Engine.Exceptions is empty, so an
 * exception thrown in any frame fails the test even when the behaviour checks pass.
 */
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;

/// <summary>Puzzle levels, snake intros, waves and the minecart hero, each from its
/// controller as its scene holds it.</summary>
public class PuzzleLevelTests
{
	// ---- 12. Cooper training: the portals send the hero round their ring; the last one rebounds ----

	[Fact]
	public void CooperTrainingPortalsSendTheHeroRoundTheRing()
	{
		// World.Fresh comes before any clip events are registered, so the events set on the next
		// lines apply only to this test's run.
		World.Fresh();
		// The portal's clips: appear ends; use sends the "use" trigger, then ends; the hero's process button ends.
		AnimatorStates.Events["S_Process"] = new[] { (0.1f, "eventAnimationCompleted", (object)"S_Process") };
		foreach (string clip in new[] { "Appear", "Use_Completed" }) AnimatorStates.Events[clip] = new[] { (0.3f, "eventAnimationCompleted", (object)clip) };
		// The use clip fires its "use" trigger at 0.1 before it completes at 0.3, so the portal
		// acts during the clip rather than after it.
		AnimatorStates.Events["Use_Start"] = new[] { (0.1f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "use" }), (0.3f, "eventAnimationCompleted", (object)"Use_Start") };
		// The portal prefab is one Artifact with a single using entry and a use zone; PortalLvl3AI
		// carries the portal behaviour the test checks.
		Artifact portal = Engine.Asset(() => {
			Artifact a = Entity<Artifact>("Portal", WordEntity.Type.ARTIFACT, 1);
			ArtifactUsingData use = TailorTests.Use(null);
			use.usingTime = 0.1f; // the process button's hold
			Set(a, "_usingData", new[] { use });
			a.sensor = new[] { Zone(a.gameObject, "use", 100) };
			a.gameObject.AddComponent<PortalLvl3AI>();
			return a.gameObject;
		}).GetComponent<Artifact>();
		AutonomousEntity torch = Engine.Asset(() => Soldier(1, WordEntity.Element.NEUTRAL).gameObject).GetComponent<AutonomousEntity>();
		// In this sentence "gate" sits at word indices 4, 8 and 12 and "torch" at 14; the setup
		// lambda picks words by these indices.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("walk into the first gate then the second gate and the third gate by torch and on to the end of the long road home", l => {
			Word[] gates = { l.wordList[4], l.wordList[8], l.wordList[12] };
			foreach (Word w in gates) BossTests.Summoner(w, portal);
			BossTests.Summoner(l.wordList[14], torch);
			// Only the three gate words go to the level controller, in ring order; the torch is
			// given as its own prefab.
			Set(l.gameObject.AddComponent<CooperTrainingLevelController>(), "_teleportWords", gates);
			Set(l.GetComponent<CooperTrainingLevelController>(), "_torchPortalPrefab", torch);
		}));
		Assert.True(manager.currentLevel != null, World.Errors());
		List<Word> words = manager.currentLevel.wordList;
		Player hero = manager.player;
		Activator(hero);
		// At is true when the hero is within one unit of a point ten units above the given word.
		bool At(int word) => (hero.transform.position - words[word].transform.position - new Vector3(0, 10, 0)).magnitude < 1;
		// Use steps the hero briefly, waits until the gate is IDLE with the hero on it, then holds
		// Attack for 12 frames to cover the 0.1 hold set on the using data.
		void Use(int word)
		{
			Artifact gate = words[word].entitiesData[0].entity.ToArtifact();
			InputState.SetAxis("Horizontal", 1f); // a step: the portal leaves the hero in its use until he moves
			Engine.RunFrames(2);
			InputState.SetAxis("Horizontal", 0f);
			// The message carries the gate state and the hero's artifact, so a failure shows which
			// of the two conditions was not met.
			Assert.True(Engine.RunUntil(() => State(gate) == WordEntityState.IDLE && hero.currentArtifact == gate, 120), State(gate) + " " + hero.currentArtifact + World.Errors());
			InputState.Press("Attack"); // held through the process button
			Engine.RunFrames(12);
			InputState.Release("Attack");
		}
		InputState.SetAxis("Horizontal", 1f);
		// The hero walks right until he stands on the first gate, at word 4.
		Assert.True(Engine.RunUntil(() => hero.currentArtifact == words[4].entitiesData[0].entity, 300), "the hero never reached the portal");
		InputState.SetAxis("Horizontal", 0f);
		Use(4);
		// Using the gate at 4 sends the hero to 8, and using 8 sends him to 12.
		Assert.True(Engine.RunUntil(() => At(8), 200), hero.transform.position + World.Errors());
		Use(8);
		Assert.True(Engine.RunUntil(() => At(12), 200), hero.transform.position + World.Errors());
		// With the torch still lit, the gate at 12 sends the hero back to 4 within 40 frames,
		// without being used.
		Assert.True(Engine.RunUntil(() => At(4), 40), "the last portal did not rebound"); // half a second later, on to the first
		AutonomousEntity torchLit = words[14].entitiesData[0].entity.ToAutonomousEntity();
		// A hit of 5 with the neutral element puts out the torch, a one-health soldier, and the
		// Dying clip is then ended by hand.
		torchLit.hitWithElement(5, new List<WordEntity.Element> { WordEntity.Element.NEUTRAL }, null);
		ClipEnds(torchLit, "Dying"); // the torch goes out: the last portal stops rebounding
		Use(4);
		Assert.True(Engine.RunUntil(() => At(8), 200), hero.transform.position + World.Errors());
		Use(8);
		Assert.True(Engine.RunUntil(() => At(12), 200), hero.transform.position + World.Errors());
		// Sixty frames at word 12 with no rebound show that the last portal checks the torch each
		// time.
		Engine.RunFrames(60);
		Assert.True(At(12), "the last portal still rebounds once the torch is out");
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 12. a summoning wave: two, then four soldiers; when all are down the reward appears ----

	[Fact]
	public void SummoningWavesClearedBringTheReward()
	{
		World.Fresh();
		AutonomousEntity soldier = Engine.Asset(() => Soldier(1, WordEntity.Element.NEUTRAL).gameObject).GetComponent<AutonomousEntity>();
		// "archers" is word 1 of this sentence, and that word carries the wave controller.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("the archers wait here on the long road home", l => {
			Word word = l.wordList[1];
			BossTests.Summoner(word, soldier);
			// The word gets four entity slots, all the same soldier prefab, so the largest wave,
			// four, fits in the slots.
			word.entitiesData = System.Array.ConvertAll(new int[4], _ => new WordEntityData { entity = soldier, requiredEntity = new WordEntity[0] });
			// Setting _useWavesController makes the word summon through SummoningWaveController.
			Set(word, "_useWavesController", true);
			word.gameObject.AddComponent<AudioSource>();
			SummoningWaveController waves = word.gameObject.AddComponent<SummoningWaveController>();
			waves.waves = new List<int> { 2, 4 };
			waves.haveReward = true;
			// WaveReward is given the level's "Rocks" child to reveal, and the rocks start hidden
			// so their appearance can be detected.
			word.gameObject.AddComponent<WaveReward>().objectToAppear = Child(l.gameObject, "Rocks");
			l.transform.Find("Rocks").gameObject.SetActive(false);
		}));
		Word archers = manager.currentLevel.wordList[1];
		GameObject rocks = manager.currentLevel.transform.Find("Rocks").gameObject;
		WordEntity[] mobs = System.Array.ConvertAll(archers.entitiesData, d => d.entity);
		InputState.SetAxis("Horizontal", 1f);
		// The first wave is complete once slot 3 is summoned, so the test stops walking then.
		Assert.True(Engine.RunUntil(() => mobs[3].initialized, 300), World.Errors());
		InputState.SetAxis("Horizontal", 0f);
		// Kill(from) checks that each slot from 'from' to 3 is summoned, hits it for 5 and ends
		// its Dying clip.
		void Kill(int from)
		{
			for (int i = from; i < 4; i++)
			{
				Assert.True(mobs[i].initialized, "soldier " + i + " was not summoned");
				mobs[i].ToAutonomousEntity().hitWithElement(5, new List<WordEntity.Element> { WordEntity.Element.NEUTRAL }, null);
				ClipEnds(mobs[i], "Dying");
			}
		}
		// After the first wave of two only slots 2 and 3 are up, so slot 1 is still empty; hence
		// Kill(2) next.
		Assert.False(mobs[1].initialized); // the first wave is two
		Kill(2);
		// The second wave fills all four slots, and Kill(0) then clears them all.
		Assert.True(Engine.RunUntil(() => mobs[0].initialized, 120), World.Errors()); // a second later, four
		Kill(0);
		// Right after the last kill the rocks are still hidden; the reward comes a little later.
		Assert.False(rocks.activeSelf);
		Assert.True(Engine.RunUntil(() => rocks.activeSelf, 120), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 12. snake intro (Jelena), with the minecart hero: climbing out through the trap door starts the next level ----

	[Fact]
	public void SnakeIntroClimbOutStartsTheNextLevel()
	{
		World.Fresh();
		WordEntity thing = Engine.Asset(() => Soldier(1).gameObject).GetComponent<WordEntity>();
		// Play with the PlayerMinecart type gives the hero a DefenseWithCar child before the level
		// runs; the second level is a plain one to switch to.
		WordsLevelsManager manager = WordsLevelTests.Play<PlayerMinecart>(h => h.defenseWithCar = Child(h.gameObject, "DefenseWithCar"),
			WordsLevelTests.Level("a lever and an anvil lie in the dark mine where the ogre sleeps and the barrel waits for a spark to blow the old trap door open above so the hero may climb out of the deep dark mine and run on to the light of day above the hills", l => {
			GameObject go = l.gameObject;
			// Word 1 ("lever") and word 4 ("anvil") summon an entity and are handed to the
			// controller as its two words.
			BossTests.Summoner(l.wordList[1], thing);
			BossTests.Summoner(l.wordList[4], thing);
			ControllerIntroSnakeJelena c = go.AddComponent<ControllerIntroSnakeJelena>();
			c._wordLeveRage = l.wordList[1];
			c._wordAnvil = l.wordList[4];
			c.colliderEvent = new List<ColliderEventsController>();
			// Four collider zones, Event0 to Event3, are built from index 0 and added in that
			// order, so colliderEvent[3] is Event3.
			for (int i = 0; i < 4; i++) c.colliderEvent.Add(Zone(go, "Event" + i, 20, 5000));
			c.wordsToEnable = new List<Word>(); c.wordEffect = new List<Word>();
			c.lightHaimrik = Child(go, "Light", typeof(Light)).GetComponent<Light>();
			c.lightGeneral = Child(go, "LightGeneral", typeof(Light)).GetComponent<Light>();
			c.jelenaAnim = Child(go, "Jelena", typeof(Animator)).GetComponent<Animator>();
			c.ogreAnim = Child(Child(go, "Ogre"), "Anim", typeof(Animator)).GetComponent<Animator>();
			c.explotionAnim = Child(go, "Explosion", typeof(Animator)).GetComponent<Animator>();
			c.barrelExplo = Child(go, "Barrel").transform;
			c.ogreFinal = Child(go, "OgreFinal");
			c.LimitRigth = Child(go, "LimitRight");
			c.LimitRigthNormal = Child(go, "LimitRightNormal");
			c.trapDoorImg = Child(go, "TrapDoor");
		}), WordsLevelTests.Level("the snake waits above"));
		Assert.True(manager.currentLevel != null, World.Errors());
		WordsLevel next = manager.levels[1];
		PlayerMinecart hero = (PlayerMinecart)manager.player;
		// At the start only the first word line is active and the third is hidden.
		Assert.True(manager.currentLevel.wordlines[0].gameObject.activeSelf && !manager.currentLevel.wordlines[2].gameObject.activeSelf, World.Errors());
		// Moving Event3 onto the minecart stands the hero on its zone without driving him there.
		manager.currentLevel.transform.Find("Event3").position = hero.transform.position; // the trap door's ladder
		// Reaching that zone must switch to levels[1] within 300 frames.
		Assert.True(Engine.RunUntil(() => manager.currentLevel == next, 300), hero.transform.position + World.Errors());
		Assert.Empty(Engine.Exceptions);
	}
}
