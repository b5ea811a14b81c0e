/*
 * Plays the hero's actions in a words level and checks the player machine state, the animation
 * names, the rigidbody velocities and the absence of recorded exceptions. Ready starts a level and
 * waits until the hero is IDLE with movement active; Take walks onto a provider word and holds
 * Take until an item is in hand. CrossbowItem builds a crossbow asset with 2D and 3D arrows. Armed
 * adds the aiming pivots and the ammo HUD, takes the crossbow and turns sniper mode on, and Tap
 * presses an action for one frame and waits 30. Each test begins with World.Fresh.
 */
using System;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static World;
using static WordsLevelTests;

/// <summary>The hero's actions in a words level, driven by the stand-in input.</summary>
public class HeroTests
{
	/// <summary>
	/// Reads the state of the singleton PlayerMachine.instace.
	/// </summary>
	static PlayerMachine.PlayerMachineState State => PlayerMachine.instace.currentState;

	/// <summary>Plays the stage and waits until the hero has appeared and can move.</summary>
	static PlayerBase Ready(out WordsLevelsManager manager, string text, Action<WordsLevel> fill = null)
	{
		manager = Play(Level(text, fill));
		PlayerBase hero = (PlayerBase)manager.player;
		// Both conditions must hold within 200 frames; IDLE alone is not enough while movement is
		// still locked.
		Assert.True(Engine.RunUntil(() => State == PlayerMachine.PlayerMachineState.IDLE && hero.isActiveMovement, 200), "the hero never got control");
		return hero;
	}

	/// <summary>Walks onto the provider word and crouches until its item is in hand.</summary>
	static HandEquipment Take(PlayerBase hero, Word word)
	{
		// WalkOnto comes from WordsLevelTests.
		WalkOnto(hero, word);
		InputState.Press("Take");
		Assert.True(Engine.RunUntil(() => hero.currentHandItem != null, 120), "nothing came to hand");
		InputState.Release("Take");
		// Waiting for IDLE again means the caller's next input starts from a standing hero.
		Assert.True(Engine.RunUntil(() => State == PlayerMachine.PlayerMachineState.IDLE, 120));
		return hero.currentHandItem;
	}

	[Fact]
	public void JumpLiftsTheHeroAndLandingGivesControlBack()
	{
		World.Fresh();
		PlayerBase hero = Ready(out _, "jump over the gap");
		float ground = hero.transform.position.y;
		InputState.Press("Jump");
		Engine.RunFrames(5);
		Assert.Equal(PlayerMachine.PlayerMachineState.JUMP, State);
		Assert.Equal("JumpStart", hero.animationManager.currentAnimation);
		// After 5 frames the hero must be more than 30 units above his starting height and have no
		// movement control.
		Assert.True(hero.transform.position.y > ground + 30f, "the hero did not leave the ground");
		Assert.False(hero.isActiveMovement);
		InputState.Release("Jump");
		hero.rigibody.velocity = new Vector2(0f, -600f);	// the fall that gravity would give
		Assert.True(Engine.RunUntil(() => !hero.isJumping, 30), "the hero never landed");
		// The velocity is zeroed after landing, so nothing carries over into the grounded checks.
		hero.rigibody.velocity = Vector2.zero;
		Assert.True(hero.isGrounded);
		Assert.True(hero.isActiveMovement);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DashThrustsTheHeroThenGivesControlBack()
	{
		World.Fresh();
		PlayerBase hero = Ready(out _, "dash ahead");
		InputState.Press("DashR");
		Engine.RunFrames(2);
		InputState.Release("DashR");
		Assert.Equal(PlayerMachine.PlayerMachineState.DASH, State);
		Assert.Equal("DashFront", hero.animationManager.currentAnimation);
		// DashR must give exactly 700 to the right and 300 upward.
		Assert.Equal(new Vector2(700f, 300f), hero.rigibody.velocity);
		Assert.True(hero.isDashing);
		// The dash must hand back control within 40 frames.
		Assert.True(Engine.RunUntil(() => hero.isActiveMovement, 40), "the dash never ended");
		Assert.False(hero.isDashing);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DashIsRefusedInTheAir()
	{
		World.Fresh();
		PlayerBase hero = Ready(out _, "no dash up here");
		InputState.Press("Jump");
		Engine.RunFrames(3);
		// DashL is pressed three frames into the jump. The state stays JUMP and the x velocity
		// stays 0.
		InputState.Press("DashL");
		Engine.RunFrames(3);
		Assert.Equal(PlayerMachine.PlayerMachineState.JUMP, State);
		Assert.False(hero.isDashing);
		Assert.Equal(0f, hero.rigibody.velocity.x);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AnAttackPunchesAnEntityInReach()
	{
		World.Fresh();
		PlayerBase hero = Ready(out _, "punch the wolf");
		// A 40 by 40 trigger on the hand collision object serves as the punch's reach.
		BoxCollider2D reach = hero.handCollision.gameObject.AddComponent<BoxCollider2D>();
		reach.size = new Vector2(40f, 40f);
		reach.isTrigger = true;
		// The wolf is a trigger tagged WordEntity, placed on the hero. Its type is
		// AUTONOMOUS_ENTITY and its weakness list holds only NEUTRAL.
		GameObject wolf = new GameObject("Wolf", typeof(BoxCollider2D));
		wolf.tag = "WordEntity";
		wolf.GetComponent<BoxCollider2D>().isTrigger = true;
		wolf.transform.position = hero.transform.position;
		AutonomousEntity entity = wolf.AddComponent<AutonomousEntity>();
		Set(entity, "_type", WordEntity.Type.AUTONOMOUS_ENTITY);
		Set(entity, "_elementalDefenseWeakness", new System.Collections.Generic.List<WordEntity.Element> { WordEntity.Element.NEUTRAL });
		int hits = 0;
		// Only the first handler is given, and it counts hits; the other two are null.
		entity.registerEventHandlers((points, element, by) => hits++, null, null);
		InputState.Press("Attack");
		Engine.RunFrames(2);
		Assert.Equal(PlayerMachine.PlayerMachineState.ATTACK, State);
		Assert.Equal("AttackHand1", hero.animationManager.currentAnimation);
		Assert.True(Engine.RunUntil(() => hits == 1, 20), "the punch never landed");
		InputState.Release("Attack");
		Assert.True(Engine.RunUntil(() => hero.isActiveMovement, 80), "the hero stays in the swing");
		// After the swing the hand collision object is inactive again. Holding Attack across
		// frames must still count exactly one hit.
		Assert.False(hero.handCollision.gameObject.activeSelf);
		Assert.Equal(1, hits);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ThrowLaunchesTheItemInHand()
	{
		World.Fresh();
		HandEquipment sword = Item("Sword");
		sword.GetComponent<BoxCollider2D>().sharedMaterial = new PhysicsMaterial2D();
		// Registers the throwItem event on the Throw animation; without it nothing would empty the
		// hand in this test.
		AnimatorStates.Events["Throw"] = new[] { (0.3f, "throwItem", (object)null) };
		// In "take the sword now", word 2 is "sword", so that word provides the sword.
		PlayerBase hero = Ready(out WordsLevelsManager manager, "take the sword now", l => Provider(l.wordList[2], null, sword));
		HandEquipment held = Take(hero, manager.currentLevel.wordList[2]);
		InputState.Press("Throw");
		Engine.RunFrames(2);
		Assert.Equal("Throw", hero.animationManager.currentAnimation);
		Assert.True(Engine.RunUntil(() => hero.currentHandItem == null, 30), "the sword was never thrown");
		// The thrown sword is re-parented to the level's entitiesContainer.
		Assert.Equal(manager.currentLevel.entitiesContainer, held.transform.parent);
		float x = held.transform.position.x;
		Engine.RunFrames(10);
		// The sword must travel more than 50 units to the right in 10 frames.
		Assert.True(held.transform.position.x > x + 50f, "the sword does not fly");
		Assert.True(Engine.RunUntil(() => hero.isActiveMovement, 60), "the hero stays in the throw");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ThrowWithNothingInHandDoesNothing()
	{
		World.Fresh();
		PlayerBase hero = Ready(out _, "empty hands");
		InputState.Press("Throw");
		Engine.RunFrames(3);
		Assert.Equal(PlayerMachine.PlayerMachineState.IDLE, State);
		// With an empty hand, Throw neither changes the state nor plays the Throw animation.
		Assert.NotEqual("Throw", hero.animationManager.currentAnimation);
		Assert.True(hero.isActiveMovement);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>A crossbow prefab with its arrows, as the inspector sets it up.</summary>
	static Crossbow CrossbowItem(int ammo)
	{
		// Two projectile assets, each with a Tip child carrying a collider and
		// ColliderEventsController; both live 5 seconds.
		Projectile arrow2D = Engine.Asset(() => { GameObject a = new GameObject("Arrow2D", typeof(Rigidbody2D)); Child(a, "Tip", typeof(BoxCollider2D), typeof(ColliderEventsController)); a.AddComponent<Arrow2D>(); return a; }).GetComponent<Projectile>();
		Projectile arrow3D = Engine.Asset(() => { GameObject a = new GameObject("Arrow3D", typeof(Rigidbody)); Child(a, "Tip", typeof(BoxCollider), typeof(ColliderEventsController)); a.AddComponent<Arrow3D>(); return a; }).GetComponent<Projectile>();
		arrow2D.lifeTime = arrow3D.lifeTime = 5f;
		return Engine.Asset(() => {
			GameObject go = new GameObject("Crossbow", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(AudioSource), typeof(WordEntitySounds), typeof(ItemMovement));
			go.GetComponent<BoxCollider2D>().sharedMaterial = new PhysicsMaterial2D();
			Crossbow bow = go.AddComponent<Crossbow>();
			Set(bow, "_type", WordEntity.Type.HAND_EQUIPMENT);
			// Starting ammo comes from the argument, and the cap is 5.
			Set(bow, "_initialAmmunition", ammo);
			Set(bow, "_maxAmmunition", 5);
			Set(bow, "_supplyItems", new System.Collections.Generic.List<Supply>());
			Set(bow, "_projectiles", new[] { arrow2D, arrow3D });
			Set(bow, "_arrowSprites", new Renderer[] { Child(go, "Arrow", typeof(SpriteRenderer)).GetComponent<Renderer>(), Child(go, "AimArrow", typeof(SpriteRenderer)).GetComponent<Renderer>() });
			Set(bow, "_effector", new[] { Child(go, "Spot2D").AddComponent<ColliderEventsController>(), Child(go, "Spot3D").AddComponent<ColliderEventsController>() });
			// Only the sniper-mode idle and attack names are filled in. The tests look for
			// CrossbowIdle while aiming.
			Set(bow, "_playerCustomAnimations", new PlayerCustomAnimationData { idleAnimation = "", runAnimation = "", usingAnimation = "", failAnimation = "", attackAnimation = "", launchAnimation = "",
				sniperModeIdleAnimation = "CrossbowIdle", sniperModeAttackAnimation = "CrossbowAttack", sniperModeDamageAnimation = "", sniperModeIdleUpAnim = "", sniperModeAttackUpAnim = "" });
			return go;
		}).GetComponent<Crossbow>();
	}

	/// <summary>A words level with the crossbow on its third word, the hero's aiming pivots and the ammo HUD; the hero takes the crossbow.</summary>
	static Crossbow Armed(int ammo, out PlayerBase hero, out GameObject hud)
	{
		Crossbow bow = CrossbowItem(ammo);
		// The CrossbowAttack animation sends customAttackTrigger, which the shot in the tests
		// depends on.
		AnimatorStates.Events["CrossbowAttack"] = new[] { (0.2f, "customAttackTrigger", (object)null) };
		// Word 2, "crossbow", provides the bow with empty entity parameters.
		hero = Ready(out WordsLevelsManager manager, "take the crossbow now", l => { Provider(l.wordList[2], null, bow); l.wordList[2].entitiesData[0].entityParameters = ""; });
		GameObject target = Child(Child(hero.gameObject, "TargetViewPivots"), "Target");
		// The aim test expects the camera to end within 1 unit of this Point, 300 units behind
		// Target.
		Child(target, "Point").transform.localPosition = new Vector3(0, 0, -300);
		Child(target, "Sight");
		Camera.main.GetComponent<CameraWordsLevel>().initialize(hero);
		hud = new GameObject("HUDAmmoShoot");
		Child(hud, "Icon");
		GameObject huds = Child(hud, "Huds");
		foreach (string part in new[] { "Down", "Up" })
		{
			GameObject h = Child(huds, part), tip = Child(h, "Tutorial");
			Child(tip, "Back"); Child(tip, "Key", typeof(UnityEngine.UI.Image)); Child(tip, "KeyXbox", typeof(UnityEngine.UI.Image));
			Child(h, "Image", typeof(UnityEngine.UI.Image)); Child(h, "Text", typeof(UnityEngine.UI.Text));
		}
		hud.AddComponent<HUDAmmo>().init(hero);	// as GameController's start-up does with the scene's HUDAmmoShoot
		Crossbow held = (Crossbow)Take(hero, manager.currentLevel.wordList[2]);
		hero.activateSniper(true);	// as the level's event that hands out the crossbow does
		return held;
	}

	/// <summary>
	/// Presses the action for a single frame, then runs 30 frames so its effect has settled before
	/// the asserts.
	/// </summary>
	static void Tap(string action)
	{
		InputState.Press(action);
		Engine.RunFrames(1);
		InputState.Release(action);
		Engine.RunFrames(30);
	}

	[Fact]
	public void AimingTakesTheCameraToTheSightAndAShotSpendsAnArrow()
	{
		World.Fresh();
		Crossbow bow = Armed(1, out PlayerBase hero, out GameObject hud);
		Transform cam = Camera.main.transform, pivot = hero.transform.Find("TargetViewPivots"), sight = pivot.Find("Target/Sight");
		Text ammo = hud.transform.Find("Huds/Down/Text").GetComponent<Text>();
		// The Up HUD is already shown once the crossbow is in hand.
		Assert.True(hud.transform.Find("Huds/Up").gameObject.activeSelf);
		InputState.Press("Aim");
		Engine.RunFrames(30);
		Assert.True(hero.isAiming);
		Assert.Equal("CrossbowIdle", hero.animationManager.currentAnimation);
		Assert.False(hero.isActiveMovement);
		Assert.True(sight.gameObject.activeSelf);
		Assert.True(Vector3.Distance(cam.position, pivot.Find("Target/Point").position) < 1f, "the camera did not go to the sight");
		Assert.True(ammo.gameObject.activeInHierarchy);
		// One arrow was loaded, so the Down HUD text reads "1". After the shot it reads "0" and
		// numAmmunitions is 0.
		Assert.Equal("1", ammo.text);
		// Pushing AimH for 10 frames must turn the pivot's y angle away from 0.
		InputState.SetAxis("AimH", 1f);
		Engine.RunFrames(10);
		InputState.SetAxis("AimH", 0f);
		Assert.NotEqual(0f, pivot.localEulerAngles.y);
		Tap("Attack");
		Assert.Equal(0, bow.numAmmunitions);
		Assert.Equal("0", ammo.text);
		// The shot taken while aiming is an Arrow3D that must already be moving.
		Arrow3D arrow = UnityEngine.Object.FindObjectOfType<Arrow3D>();
		Assert.NotNull(arrow);
		Assert.NotEqual(Vector3.zero, arrow.GetComponent<Rigidbody>().velocity);
		// Releasing Aim hides the sight and gives movement back.
		InputState.Release("Aim");
		Engine.RunFrames(2);
		Assert.False(hero.isAiming);
		Assert.False(sight.gameObject.activeSelf);
		Assert.True(hero.isActiveMovement);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ShootingWithNoAmmoFiresNothing()
	{
		World.Fresh();
		Crossbow bow = Armed(0, out PlayerBase hero, out _);
		int empty = 0;
		// Counts every outOfAmmunition signal raised by the empty bow.
		bow.outOfAmmunition += e => empty++;
		InputState.Press("Aim");
		Engine.RunFrames(3);
		Tap("Attack");
		Assert.True(empty > 0, "no out-of-ammunition signal");
		// The idle aim animation stays on, and no Arrow3D exists.
		Assert.Equal("CrossbowIdle", hero.animationManager.currentAnimation);
		Assert.Null(UnityEngine.Object.FindObjectOfType<Arrow3D>());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AimingIsRefusedInTheAir()
	{
		World.Fresh();
		Armed(1, out PlayerBase hero, out _);
		// Aim is pressed three frames into a jump. Neither the hero nor the camera may enter aim
		// mode.
		InputState.Press("Jump");
		Engine.RunFrames(3);
		InputState.Press("Aim");
		Engine.RunFrames(3);
		Assert.False(hero.isAiming);
		Assert.False(Camera.main.GetComponent<CameraWordsLevel>().onTargetMode);
		Assert.Empty(Engine.Exceptions);
	}
}
