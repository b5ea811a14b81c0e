/*
 * Turns a dragon level into the second dragon fight and plays it to its end. The first fight's
 * controller is replaced by AlgernonSecondFightLevelController, and the dragon gets the
 * second-fight parts: fire line, lanes, exit, Algernon's animator, the broken-heart sprite, the
 * cannon word and a far dragon. The test then waits for Algernon's entrance and for the dragon to
 * accept hits. It applies one hit and expects Algernon to die, the dragon to leave, the door to
 * close and walking right to start level 1.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;

/// <summary>Boss fights: the dragon's second fight, Algernon on its back.</summary>
public class DragonSecondFightTests
{
	[Fact]
	public void TheDragonShotDeadDropsAlgernonAndTheDoorCloses()
	{
		World.Fresh();
		Dragon dragon = BossTests.DragonLevel(out WordsLevelsManager manager, out _, l => {
			GameObject go = l.gameObject;
			DragonTowersDestruction towers = go.GetComponent<DragonTowersDestruction>();	// the first fight's controller
			Dragon d = towers.dragon;
			// The door is taken from the first fight's controller before that controller is
			// removed.
			d.door = towers.doorAnimator;
			// DestroyImmediate removes the component at once, so it never runs beside the
			// second-fight controller.
			Object.DestroyImmediate(towers);
			go.AddComponent<AlgernonSecondFightLevelController>().dragon = d;
			d.secondTime = true;
			// With initialLife 1, the single showDamage below brings currentLife to 0.
			d.initialLife = 1;
			d.fireLine = Engine.Asset(() => { GameObject f = new GameObject("FireLine"); f.AddComponent<FireLine>(); return f; });
			d.posLines = Child(go, "Lanes");
			d.exitPos = Child(go, "Exit").transform;
			d.nose = Child(d.gameObject, "Nose");
			d.zoomPos = Child(go, "Zoom").transform;
			d.alergon = Child(d.gameObject, "Algernon", typeof(Animator)).GetComponent<Animator>();
			d.audioSourceAlgernon = d.alergon.gameObject.AddComponent<WordEntitySounds>();
			d.hearthBreaked = Child(d.heart.gameObject, "Broken").AddComponent<SpriteRenderer>();
			Child(Child(d.heart.gameObject, "DragonHeartFases"), "Sprite", typeof(SpriteRenderer));
			// Word 3 serves as the dragon's cannon word.
			d.cannon = l.wordList[3];
			d.dragonFar = Child(go, "DragonFar", typeof(Animator), typeof(BoxCollider)).AddComponent<DragonFar>();
			d.dragonFar.dragon = d;
			d.dragonFar.wings = Child(d.dragonFar.gameObject, "Wings");
			Child(d.dragonFar.wings, "Mesh", typeof(SkinnedMeshRenderer));
			// The far dragon uses the same emitter as the flame throw.
			d.dragonFar.emitter = d.flameThrowParts.emitter;
		});
		manager.player.gameObject.AddComponent<DashMove>();	// resetPlayerTuto hands the dash back
		Animator algernon = dragon.alergon;
		Assert.True(Engine.RunUntil(() => algernon.GetCurrentAnimatorStateInfo(0).IsName("Algernon_dragonIn"), 600), "Algernon never showed on the dragon");
		// Get reads the dragon's private _canGetHit flag.
		Assert.True(Engine.RunUntil(() => Get<bool>(dragon, "_canGetHit"), 400), "the fight never began");
		dragon.showDamage();	// the cannon ball's hit
		Assert.Equal(0, dragon.currentLife);
		Assert.True(Engine.RunUntil(() => algernon.GetCurrentAnimatorStateInfo(0).IsName("Algernon_dead"), 300), "Algernon did not die");
		Assert.True(Engine.RunUntil(() => !dragon.gameObject.activeSelf, 600), "the dragon stays");
		Assert.True(dragon.door.GetCurrentAnimatorStateInfo(0).IsName("Closing"));
		// Holding Horizontal at 1 walks the hero right until the manager's indexLevel reaches 1.
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => manager.indexLevel == 1, 600), "the next level never began");
		Assert.Empty(Engine.Exceptions);
	}
}
