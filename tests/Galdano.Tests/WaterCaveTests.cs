using System;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;

/// <summary>Water and cave: the leech and mask heroes, drowning, the cave restarts.</summary>
public class WaterCaveTests
{
	/// <summary>
	/// Reads layer 0 of the first Animator among the component's children, so it only finds a state
	/// on that layer of that animator.
	/// </summary>
	static bool Plays(Component c, string state) { return c.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

	/// <summary>A words level stage with a hero of type T; counts the level restarts.</summary>
	static T Stage<T>(out Func<int> restarts, Action<T> dress = null) where T : PlayerBase
	{
		// The dress callback is passed to WordsLevelTests.Play together with a level built from a
		// fixed four-word sentence.
		WordsLevelsManager manager = WordsLevelTests.Play(dress, WordsLevelTests.Level("the dark cave water"));
		int n = 0;
		// The handler increments the local n, and the returned lambda reads n on each call, so
		// restarts() gives the current count rather than a snapshot.
		manager.levelRestartEvent += level => n++;
		restarts = () => n;
		Engine.RunFrames(5);
		// The cast throws if the manager's player is not a T.
		return (T)manager.player;
	}

	/// <summary>A zone of the scene where the hero stands: a trigger box with the given component.</summary>
	static T Zone<T>(Component hero, bool trigger = true, float dy = 0) where T : Component
	{
		T zone = null;
		// zone is only assigned inside this callback, so the returned value depends on Setup
		// having run the callback before it returns.
		Engine.Setup(() => {
			GameObject go = new GameObject(typeof(T).Name, typeof(BoxCollider2D), typeof(AudioSource), typeof(WordEntitySounds));
			// dy shifts the box vertically; the piranha test passes -70 to put a solid RestarLevel
			// under the hero.
			go.transform.position = hero.transform.position + new Vector3(0, dy, 0);
			go.GetComponent<BoxCollider2D>().size = new Vector2(10, 10);
			// With trigger false the box is a solid collider, which the FallPlatform and the cave
			// bottom use.
			go.GetComponent<BoxCollider2D>().isTrigger = trigger;
			// The object is deactivated before AddComponent, so the component's Unity startup
			// waits until the test calls SetActive(true) after setting its fields.
			go.SetActive(false);
			zone = go.AddComponent<T>();
		});
		return zone;
	}

	/// <summary>
	/// Anim("Splash") takes the Animator from the object Splash under SplashParent.
	/// </summary>
	static Animator Anim(string name) { return Child(Child(null, name + "Parent"), name, typeof(Animator)).GetComponent<Animator>(); }

	[Fact]
	public void LeechBiteKillsWithTheLeechDeathAndRestartsTheLevel()
	{
		World.Fresh();
		PlayerLeeches hero = Stage<PlayerLeeches>(out Func<int> restarts);
		// Bite damage of 12 must lead to the leech death animation within 30 frames and one
		// restart within 400.
		hero.showDamage(WordEntity.Element.BITE, 12);
		Assert.True(Engine.RunUntil(() => Plays(hero, "Haimrik_LeechesDeath"), 30), "no leech death");
		Assert.True(Engine.RunUntil(() => restarts() == 1, 400), "the level never restarted");
		// The game's death statistic must read exactly one for this single death.
		Assert.Equal(1, GameController.instance.gameStatsGetValueDeath);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LeechSkinHeroBurntDiesTheNormalWay()
	{
		World.Fresh();
		PlayerLeechesSkin hero = Stage<PlayerLeechesSkin>(out Func<int> restarts);
		hero.showDamage(WordEntity.Element.FIRE, 12);
		Assert.True(Engine.RunUntil(() => Plays(hero, "Dying"), 30), "no death");
		// The damage component records the element, so fire takes the ordinary death while the
		// bite test below takes the leech death.
		Assert.Equal(WordEntity.Element.FIRE, hero.GetComponent<PlayerDamageLeechesSkin>().lastDamageType);
		Assert.True(Engine.RunUntil(() => restarts() == 1, 400), "the level never restarted");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LeechSkinHeroBittenDiesTheLeechWay()
	{
		World.Fresh();
		PlayerLeechesSkin hero = Stage<PlayerLeechesSkin>(out Func<int> restarts);
		hero.showDamage(WordEntity.Element.BITE, 12);
		Assert.True(Engine.RunUntil(() => Plays(hero, "Haimrik_LeechesDeath"), 30), "no leech death");
		Assert.True(Engine.RunUntil(() => restarts() == 1, 400), "the level never restarted");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MaskedHeroAppearsWithTheMask()
	{
		World.Fresh();
		PlayerWithMask hero = Stage<PlayerWithMask>(out _);
		// The masked hero must reach its masked appear state within 10 frames.
		hero.showAppear(false);
		Assert.True(Engine.RunUntil(() => Plays(hero, "Haimrik_appearMasks"), 10), "no masked appear");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WaterSplashDrownsTheHeroAndRestartsTheLevel()
	{
		World.Fresh();
		PlayerBase hero = Stage<PlayerBase>(out Func<int> restarts);
		WaterSplash water = Zone<WaterSplash>(hero);
		// The splash animator is set before activation because enabling the zone starts its logic.
		water.anim = Anim("Splash");
		water.gameObject.SetActive(true);
		Assert.True(Engine.RunUntil(() => Plays(water.anim, "watersplash"), 10), "no splash");
		// The splash is moved to the hero's x, compared to one decimal place.
		Assert.Equal(hero.transform.position.x, water.anim.transform.position.x, 1);
		// The hero is frozen as soon as the splash plays, before the restart.
		Assert.False(hero.canMove);
		Assert.True(Engine.RunUntil(() => restarts() == 1, 300), "the level never restarted");
		Assert.Equal(1, GameController.instance.gameStatsGetValueDeath);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The cave scene: the town hero (with its grab) and camera.</summary>
	static PlayerTown Town()
	{
		PlayerTown hero = null;
		// TownTests.basics builds the hero; a DownCollider object is also created in the scene.
		Engine.Setup(() => { hero = TownTests.basics(out _); Child(null, "DownCollider"); });
		Engine.RunFrames(5);
		return hero;
	}

	static RestarLevelCave Cave(PlayerTown hero, bool water, int bones = 8)
	{
		RestarLevelCave cave = Zone<RestarLevelCave>(hero);
		cave.isInWater = water;
		cave.restarPoint = Child(null, "RestartPoint");
		// The restart point sits at x -500, far from the hero, so the tests detect a respawn by
		// the hero's x becoming exactly -500.
		cave.restarPoint.transform.position = new Vector3(-500, 0, 0);
		cave.headSkeleton = Child(null, "Head", typeof(BoxCollider2D), typeof(DistanceJoint2D));
		// Head collider and joint start disabled; the fall test expects the joint enabled after
		// the respawn.
		cave.headSkeleton.GetComponent<BoxCollider2D>().enabled = cave.headSkeleton.GetComponent<DistanceJoint2D>().enabled = false;
		cave.parentSkeleton = Child(null, "Skeleton");
		// Bone i gets local x = i, so bone 3 starts at (3, 0, 0), the position the fall test
		// expects it to return to.
		for (int i = 0; i < bones; i++) Child(cave.parentSkeleton, "Bone" + i, typeof(Rigidbody2D)).transform.localPosition = new Vector3(i, 0, 0);
		cave.waterSplash = Anim("Splash");
		cave.waterCave = Anim("Water");
		cave.piranha = Anim("Piranha");
		return cave;
	}

	[Fact]
	public void CaveFallFadesAndRespawnsHeroAndSkeleton()
	{
		World.Fresh();
		PlayerTown hero = Town();
		RestarLevelCave cave = Cave(hero, false);
		cave.gameObject.SetActive(true);
		Engine.RunFrames(1);
		Transform bone = cave.parentSkeleton.transform.GetChild(3);
		// One frame after the fall begins, bone 3 is pushed to (50, 50, 0) so the test can see the
		// respawn put it back.
		bone.localPosition = new Vector3(50, 50, 0);
		Assert.True(Engine.RunUntil(() => hero.transform.position.x == -500, 300), "the hero was not respawned");
		Assert.Equal(new Vector3(3, 0, 0), bone.localPosition);
		Assert.True(cave.headSkeleton.GetComponent<DistanceJoint2D>().enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CaveFallWithASmallerSkeletonStillFadesBackIn()
	{
		World.Fresh();
		PlayerTown hero = Town();
		// Five bones instead of eight.
		RestarLevelCave cave = Cave(hero, false, 5);
		cave.gameObject.SetActive(true);
		Fade fade = Camera.main.GetComponent<Fade>();
		Assert.True(Engine.RunUntil(() => hero.transform.position.x == -500, 300), "the hero was not respawned");
		// After the respawn the fade must end with the black overlay fully transparent, alpha 0.
		Assert.True(Engine.RunUntil(() => !fade.isInFade && fade.blackFade.material.color.a == 0, 300), "the screen stays black");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void CaveWaterDrownsWithThePiranhaAndRestarLevelRespawns()
	{
		World.Fresh();
		PlayerTown hero = Town();
		RestarLevelCave cave = Cave(hero, true);
		// A solid RestarLevel 70 units below the hero, sharing the cave's restart point.
		RestarLevel bottom = Zone<RestarLevel>(hero, false, -70);
		bottom.restarPoint = cave.restarPoint;
		bottom.fallRocks = new FallPlatform[0];
		cave.restartLevelComp = bottom;
		bottom.gameObject.SetActive(true);
		// Two frames let the bottom start up before the cave zone is enabled.
		Engine.RunFrames(2);
		cave.gameObject.SetActive(true);
		Assert.True(Engine.RunUntil(() => Plays(cave.piranha, "piranhaattack"), 60), "the piranha never attacked");
		Assert.False(hero.canMove);
		Assert.True(Engine.RunUntil(() => hero.transform.position.x == -500, 300), "the hero was not respawned");
		// After the respawn the piranha must be back in its idle state and the hero free to move.
		Assert.True(Engine.RunUntil(() => Plays(cave.piranha, "piranha"), 30), "the piranha was not reset");
		Assert.True(hero.canMove);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFallPlatformOfThreeRocksShakesDropsThemAndFreezesThem()
	{
		World.Fresh();
		PlayerTown hero = Town();
		FallPlatform platform = Zone<FallPlatform>(hero, false);
		Engine.Setup(() => {
			// worldPositionStays true keeps the platform at the hero's position under Ledge.
			platform.transform.SetParent(Child(null, "Ledge").transform, true);
			for (int i = 0; i < 3; i++) Child(platform.gameObject, "Rock" + i, typeof(Rigidbody2D));
		});
		// Short durations keep the shake, drop and freeze within the frame limits below.
		platform.durationTime = 0.5f;
		platform.frecuencyQuake = 0.1f;
		platform.gameObject.SetActive(true);
		// Child 2 is the last of the three rocks.
		Rigidbody2D rock = platform.transform.GetChild(2).GetComponent<Rigidbody2D>();
		// A gravity scale of 60 marks the drop; turning kinematic later marks the freeze.
		Assert.True(Engine.RunUntil(() => rock.gravityScale == 60, 120), "the rocks never fell");
		Assert.True(Engine.RunUntil(() => rock.isKinematic, 240), "the rocks never stopped");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WorldWordCaveShowsTheMessageAndHidesTheGoblins()
	{
		World.Fresh();
		PlayerTown hero = Town();
		WorldWordCave cave = Zone<WorldWordCave>(hero);
		cave.msgTemp = Child(null, "Message");
		cave.msgTemp.SetActive(false);
		cave.goblins = Child(null, "Goblins");
		cave.masamba = Child(null, "Masamba");
		cave.gameObject.SetActive(true);
		Assert.True(Engine.RunUntil(() => cave.msgTemp.activeSelf, 200), "no message");
		Assert.False(hero.canMove);
		Assert.True(Engine.RunUntil(() => !cave.msgTemp.activeSelf, 200), "the message stayed");
		// After the message closes, both the goblins and Masamba are inactive.
		Assert.False(cave.goblins.activeSelf || cave.masamba.activeSelf);
		Assert.True(Engine.RunUntil(() => hero.canMove, 300), "the hero stayed frozen");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RopeBucketCarriesTheHeroDownToTheBucketBelow()
	{
		World.Fresh();
		PlayerTown hero = Town();
		hero.GetComponent<PlayerGrab>().enabled = true; // as the cave levels turn the grab on
		// A trigger tagged Grab under the hero's first child, for the rope to detect.
		GameObject grab = Child(hero.transform.GetChild(0).gameObject, "Grab", typeof(BoxCollider2D));
		grab.tag = "Grab";
		grab.GetComponent<BoxCollider2D>().isTrigger = true;
		SlideRope rope = Zone<SlideRope>(hero);
		// Unity sends trigger events only when one of the bodies has a Rigidbody2D; making it
		// kinematic keeps the rope from falling.
		rope.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
		// The rope starts on layer 9 and must be on layer 0 after the ride.
		rope.gameObject.layer = 9;
		// A high speed lets the ride finish within the 60-frame limit.
		rope.vel = 6000;
		rope.bucketUpComponent = Child(null, "BucketUp").AddComponent<BucketUp>();
		rope.gameObject.SetActive(true);
		// The ride ends with the hero parented to the lower bucket, at y -400 or below, unable to
		// jump, and the town camera no longer vertical.
		Assert.True(Engine.RunUntil(() => hero.transform.parent == rope.bucketUpComponent.transform, 60), "the hero never reached the bucket ");
		Assert.True(hero.transform.position.y <= -400);
		Assert.False(hero.canJump);
		Assert.Equal(0, rope.gameObject.layer);
		Assert.False(Camera.main.GetComponent<MoveCamereTown>().isVertical);
		Assert.Empty(Engine.Exceptions);
	}
}
