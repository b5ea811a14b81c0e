/*
 * Builds mob, bandit, rune and viking prefabs with the shared entity builders, summons them onto
 * chosen word indices and follows their FSM states frame by frame. Each test passes Clips the clip
 * names its entities need to finish. initializeWithLevel false keeps an entity unsummoned until
 * the hero walks onto its word. Several tests record each change of State into a list, so a whole
 * sequence such as IDLE,TURN,IDLE,ATTACK can be compared in one assert.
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

/// <summary>Word entities: mobs' life bars, the werewolf level's coins and bandits.</summary>
public class MobAndBanditTests
{
	// A life bar over the entity: a bar sprite at full scale 2.
	static SpriteRenderer Bar(WordEntity e)
	{
		// The bar's x scale is the health gauge: 2 when full, scaled down in proportion to the
		// life left.
		GameObject bar = new GameObject("LifeBar", typeof(LifeBar));
		bar.transform.SetParent(e.transform, false);
		GameObject sprite = new GameObject("Bar", typeof(SpriteRenderer));
		sprite.transform.SetParent(bar.transform, false);
		sprite.transform.localScale = new Vector3(2, 1, 1);
		return sprite.GetComponent<SpriteRenderer>();
	}

	[Fact]
	public void AMobsLifeBarDropsOnAHitHidesOnDeathAndRefillsOnRestart()
	{
		World.Fresh();
		Clips("Appear", "Hurt");
		AutonomousEntity soldier = Prefab<AutonomousEntity>(() => {
			AutonomousEntity s = Soldier(4, E.FIRE);
			Bar(s);
			return s;
		});
		// Word 1, soldier, gets the soldier with 4 life.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("a soldier guards the gate", l => Summons(l, 1, soldier)));
		AutonomousEntity s = Instance<AutonomousEntity>(manager, soldier);
		SpriteRenderer bar = s.GetComponentInChildren<SpriteRenderer>();
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.IDLE, 120), State(s).ToString());
		Assert.True(bar.enabled);
		Assert.Equal(2, bar.transform.localScale.x);

		Assert.True(s.hitWithElement(1, E.FIRE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.HURT, State(s));
		// One fire hit of 1 against 4 life leaves 3/4, so the bar goes from 2 to 1.5.
		Assert.Equal(1.5f, bar.transform.localScale.x, 3);
		Assert.True(bar.enabled);

		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.IDLE, 120));
		Assert.True(s.hitWithElement(3, E.FIRE));
		Engine.RunFrames(1);
		Assert.Equal(WordEntityState.DYING, State(s));
		// The remaining 3 empties the bar: scale 0 and the sprite disabled.
		Assert.Equal(0, bar.transform.localScale.x);
		Assert.False(bar.enabled);

		// restartLevel must refill the bar to 2 and show it again.
		manager.restartLevel();
		Assert.True(Engine.RunUntil(() => State(s) == WordEntityState.IDLE, 120), State(s).ToString());
		Assert.Equal(2, bar.transform.localScale.x);
		Assert.True(bar.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	// A sub-bandit: the mob's sensors plus the coins sensor (2) and the chase limit sensor (3).
	static AutonomousEntity SubBandit()
	{
		AutonomousEntity b = Mob<SubBanditMobAI>(1, E.FIRE);
		// Sensor 0 is widened to 100 by 100. The four-entry array keeps the mob's two sensors in
		// their slots and adds coins at 2 and limit at 3.
		b.sensor[0].GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
		b.sensor = new[] { b.sensor[0], b.sensor[1], Zone(b.gameObject, "coins", 60), Zone(b.gameObject, "limit", 60) };
		return b;
	}

	[Fact]
	public void CoinsThatAppearSendTheSubBanditsAfterThem()
	{
		World.Fresh();
		Clips("Appear");
		AutonomousEntity bandit = Prefab<AutonomousEntity>(SubBandit);
		AutonomousEntity coins = Prefab<AutonomousEntity>(() => {
			AutonomousEntity c = Entity<AutonomousEntity>("Coins", WordEntity.Type.AUTONOMOUS_ENTITY, 1);
			Set(c, "_rewardEntityReferences", new List<WordEntity>());
			c.gameObject.AddComponent<CoinsAI>();
			return c;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("walk to the coins and far far away wait the bandits", l => {
			Summons(l, 3, coins);
			// Word 3, coins, starts unsummoned, so the coins appear only when the hero walks onto
			// it; the two bandits sit on word 10, bandits.
			l.wordList[3].entitiesData[0].initializeWithLevel = false;
			Summons(l, 10, bandit, bandit);
		}));
		List<WordEntity> bandits = manager.getEntityReferencesByPrefab(bandit);
		Assert.True(Engine.RunUntil(() => State(bandits[0]) == WordEntityState.IDLE && State(bandits[1]) == WordEntityState.IDLE, 120));
		Vector3 home = bandits[0].transform.position;
		Engine.RunFrames(30);
		// With no coins yet, both bandits must stay idle.
		Assert.All(bandits, b => Assert.Equal(WordEntityState.IDLE, State(b)));

		// The hero walks onto the coins' word, which summons them.
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => State(bandits[0]) != WordEntityState.IDLE, 300), "the bandits never left");
		InputState.SetAxis("Horizontal", 0f);
		Assert.True(Instance<AutonomousEntity>(manager, coins).initialized);
		Assert.All(bandits, b => Assert.Equal(WordEntityState.CHASE, State(b)));
		// The chase takes the first bandit more than 100 left of home, where it taunts with the
		// Taunt clip playing; the second taunts too.
		Assert.True(Engine.RunUntil(() => State(bandits[0]) == WordEntityState.TAUNT, 300), State(bandits[0]) + " " + bandits[0].transform.position);
		Assert.True(bandits[0].transform.position.x < home.x - 100);
		Assert.True(Plays(bandits[0], "Taunt"));
		Assert.Equal(WordEntityState.TAUNT, State(bandits[1]));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheWerewolfTurnsToTheBanditKillsItAndItsSubBanditsFlee()
	{
		World.Fresh();
		Clips("Appear", "Turn", "Attack", "Crouch");
		// Attack fires its attack trigger at 0.2 and completes at 0.3, so the hit lands before the
		// clip ends.
		AnimatorStates.Events["Attack"] = new[] { (0.2f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "attack" }), (0.3f, "eventAnimationCompleted", (object)"Attack") };
		AutonomousEntity wolf = Prefab<AutonomousEntity>(() => {
			AutonomousEntity w = Mob<WerewolfAI>(3, E.LIGHT);
			w.sensor = new[] { w.sensor[0], w.sensor[1], Zone(w.gameObject, "bandit", 200) };
			return w;
		});
		AutonomousEntity bandit = Prefab<AutonomousEntity>(() => {
			AutonomousEntity b = Entity<AutonomousEntity>("Bandit", WordEntity.Type.AUTONOMOUS_ENTITY, 1, E.NEUTRAL);
			Set(b, "_rewardEntityReferences", new List<WordEntity>());
			b.defense = new[] { Zone(b.gameObject, "defense", 40, 0, "WordEntity") };
			b.gameObject.AddComponent<BanditWerewolfAI>();
			return b;
		});
		AutonomousEntity sub = Prefab<AutonomousEntity>(SubBandit);
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("far far away the wolf met a bandit", l => {
			Summons(l, 4, wolf);
			// Word 4, wolf, gets the wolf; word 6, a, gets the bandit and two sub-bandits.
			Summons(l, 6, bandit, sub, sub);
		}));
		AutonomousEntity w = Instance<AutonomousEntity>(manager, wolf), b = Instance<AutonomousEntity>(manager, bandit);
		List<WordEntity> subs = manager.getEntityReferencesByPrefab(sub);
		var seen = new List<WordEntityState>();
		// The wolf's appear is its animator's entry state (its FSM shows none): the clip ends on its own.
		Assert.True(Engine.RunUntil(() => State(b) == WordEntityState.IDLE, 60));
		ClipEnds(w, "Appear");
		Assert.True(Engine.RunUntil(() => {
			// Only changes are recorded, so the list reads as the wolf's sequence of states until
			// the bandit dies.
			if (seen.Count == 0 || seen[seen.Count - 1] != State(w)) seen.Add(State(w));
			return State(b) == WordEntityState.DYING;
		}, 300), string.Join(",", seen));
		// The wolf must turn toward the bandit, settle and then attack, and the sub-bandits must
		// crouch once it dies.
		Assert.Equal("IDLE,TURN,IDLE,ATTACK", string.Join(",", seen));
		Assert.False(b.isLive);
		Assert.All(subs, s => Assert.Equal(WordEntityState.CROUCH, State(s)));
		// The first sub-bandit's escape zooms the camera in on the fleeing bandits, the hero held meanwhile.
		Transform camera = Camera.main.transform;
		float z = camera.position.z;
		Engine.RunFrames(10);
		// Ten frames later the camera's z has dropped and its y is below 0, while the hero can't
		// be damaged.
		Assert.True(camera.position.z < z && camera.position.y < 0, camera.position.ToString());
		Assert.False(manager.player.canDamage);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFireRuneThatMeetsTheIceRuneMeltsItAndDiesWithIt()
	{
		World.Fresh();
		Clips("Appear", "Dying");
		Artifact ice = Prefab<Artifact>(() => {
			Artifact a = Entity<Artifact>("IceRune", WordEntity.Type.ARTIFACT, 1);
			Set(a, "_usingData", new ArtifactUsingData[0]);
			a.defense = new[] { Zone(a.gameObject, "defense", 40, 0, "WordEntity") };
			GameObject melt = new GameObject("Melt", typeof(ParticleSystem));
			melt.transform.SetParent(a.transform, false);
			Set(a.gameObject.AddComponent<IceRuneAI>(), "_particles", melt.GetComponent<ParticleSystem>());
			return a;
		});
		AutonomousEntity fire = Prefab<AutonomousEntity>(() => {
			AutonomousEntity f = Entity<AutonomousEntity>("FireRune", WordEntity.Type.AUTONOMOUS_ENTITY, 1, E.ICE);
			Set(f, "_rewardEntityReferences", new List<WordEntity>());
			f.sensor = new[] { Zone(f.gameObject, "heat", 400) };
			f.effector = new[] { Zone(f.gameObject, "flame", 40) };
			f.gameObject.AddComponent<FireRuneAI>();
			return f;
		});
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("the ice rune melts by the fire", l => {
			Summons(l, 2, ice);
			Summons(l, 6, fire);
			// Word 6, fire, is summoned only when the hero walks onto it, while the ice sits on
			// word 2.
			l.wordList[6].entitiesData[0].initializeWithLevel = false;
		}));
		Artifact i = Instance<Artifact>(manager, ice);
		AutonomousEntity f = Instance<AutonomousEntity>(manager, fire);
		AchievementsManager achievements = GameController.instance.achievementsManager;
		Assert.True(Engine.RunUntil(() => State(i) == WordEntityState.IDLE, 60));
		// Achievement 17 stays locked until the two runes meet.
		Assert.False(achievements.isAchievementUnlocked(17));

		// The hero walks onto the fire's word, which summons it next to the ice rune.
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => f.initialized, 300), "the fire never came");
		InputState.SetAxis("Horizontal", 0f);
		// The fire must die within 30 frames of arriving, and the ice dies with it, its melt
		// particles playing and achievement 17 unlocked.
		Assert.True(Engine.RunUntil(() => State(f) == WordEntityState.DYING, 30), State(f).ToString());
		Assert.Equal(WordEntityState.DYING, State(i));
		Assert.True(i.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.True(achievements.isAchievementUnlocked(17));
		// Afterwards the fire is uninitialized, while the ice remains in the DEAD state.
		Assert.True(Engine.RunUntil(() => !f.initialized, 120));
		Assert.Equal(WordEntityState.DEAD, State(i));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AVikingHuntsTheHeroFarOutOfSightTurningAfterIt()
	{
		World.Fresh();
		Clips("Appear");
		AutonomousEntity viking = Prefab<AutonomousEntity>(() => {
			AutonomousEntity v = Mob<VikingAI>(3, E.FIRE);
			v.sensor[0].GetComponent<BoxCollider2D>().size = new Vector2(60, 100);
			return v;
		});
		// The viking is on word 6, viking; the asserts below expect it to chase leftward toward
		// the hero.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("run far far away from the viking", l => Summons(l, 6, viking)));
		AutonomousEntity v = Instance<AutonomousEntity>(manager, viking);
		Player hero = manager.player;
		float home = v.transform.position.x;
		Assert.True(Engine.RunUntil(() => State(v) == WordEntityState.CHASE, 60), State(v).ToString());
		Engine.RunFrames(20);
		Assert.True(v.transform.position.x < home - 20);
		Assert.True(hero.transform.position.x < v.transform.position.x - 100);

		// The hero is moved 300 right of the viking's start, behind it, so it must turn and chase
		// back past home.
		hero.transform.position = new Vector3(home + 300, hero.transform.position.y, 0);
		var seen = new List<WordEntityState>();
		Engine.RunUntil(() => {
			if (seen.Count == 0 || seen[seen.Count - 1] != State(v)) seen.Add(State(v));
			return v.transform.position.x > home;
		}, 120);
		// The RunUntil result is left unchecked; the recorded sequence ending in CHASE is the
		// check.
		Assert.Equal("CHASE,TURN,IDLE,CHASE", string.Join(",", seen));
		Assert.Empty(Engine.Exceptions);
	}
}
