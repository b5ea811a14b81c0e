/*
 * Builds intro set pieces inside the town and word-level scaffolds from TownTests and
 * WordsLevelTests, wiring each controller's fields to bare child objects. Each test then drives
 * the piece with a raised time scale and frame loops. The carriage tests follow the hero as he is
 * seated, the carriage's speed or route, and his release at the end. The Baldwin test moves a zone
 * onto a minecart hero. Failure messages carry positions and World.Errors, so a wait that times
 * out shows where things stood.
 */
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;

/// <summary>The carriage rides, the snake intros and the archers and waves.</summary>
public class IntroTests
{
	/// <summary>
	/// Adds a trigger of type T on a new child at world x, scaled by 100 on both axes. The carriage
	/// test drops one ahead of the carriage to fire the party event.
	/// </summary>
	static T At<T>(GameObject parent, string name, float x) where T : Collider2D
	{
		GameObject go = Child(parent, name);
		go.transform.position = new Vector3(x, 0, 0);
		T c = go.AddComponent<T>();
		c.isTrigger = true;
		go.transform.localScale = new Vector3(100, 100, 1);
		return c;
	}

	// ---- 6. the player-driven carriage: it rolls in with the hero seated, speeds up on Actions and slows back ----

	[Fact]
	public void CarriageSpeedsUpOnActionSlowsBackAndEntersTheParty()
	{
		World.Fresh();
		CarriageStart c = null;
		GameObject world = null;
		TownTests.town((house, street) => {
			world = house.transform.parent.gameObject;
			GameObject go = TownTests.make("Carriage", null, typeof(BoxCollider2D), typeof(Rigidbody2D));
			// Kinematic, so physics forces and gravity don't move it and only the controller's
			// code does.
			go.GetComponent<Rigidbody2D>().isKinematic = true;
			go.GetComponent<BoxCollider2D>().size = new Vector2(400, 200);
			c = go.AddComponent<CarriageStart>();
			c.carriageAnim = Child(go, "Anim", typeof(Animator)).GetComponent<Animator>();
			c.newParent = Child(go, "Seat").transform;
			c.entranceAnim = Child(go, "Bridge", typeof(Animator)).GetComponent<Animator>();
			c.cageEnter = Child(go, "Cage", typeof(Animator)).GetComponent<Animator>();
			c.spriteF = Child(go, "PressHint");
			// The hint and the block start hidden, so their later activeSelf checks show what the
			// controller turned on.
			c.spriteF.SetActive(false);
			c.colBlock = Child(go, "Block");
			c.colBlock.SetActive(false);
			c.ditrectionalLight = Child(go, "Light").AddComponent<Light>();
			c.filter = new[] { Child(go, "Day"), Child(go, "Night") };
			c._conversation = TownTests.npc(house, "Soldier", 50000, "Guard_Hello");
			c._conversation._activationType = ConversationController.ActivationType.EVENT;
			// The player's skin manager gets an empty listSkins through World.Set, giving it a
			// list to read while the hero is seated.
			Set(Child(GameObject.FindWithTag("Player"), "Skin").AddComponent<SkinManager>(), "listSkins", new List<Skin>());
		});
		Player hero = GameController.instance.playerComponent;
		// Time scale 4 makes game time run four times faster per frame, so 15 frames cover one
		// second of carriage motion and the waits fit their frame limits.
		Time.timeScale = 4;
		Transform cart = c.transform;
		c.functionInit(); // as the scene's event calls it
		// The hint appears once the carriage has rolled in and seated the hero; if it never does,
		// the message shows where the carriage stopped.
		Assert.True(Engine.RunUntil(() => c.spriteF.activeSelf, 300), cart.position + World.Errors());
		Assert.Equal(c.newParent, hero.transform.parent);
		Assert.False(hero.canMove);
		float Speed() { float x = cart.position.x; Engine.RunFrames(15); return cart.position.x - x; } // a second
		// With no press the carriage makes 120 a second. Each Actions press steps it up, to 270
		// and then 570, and it drops one step after three seconds without a press.
		Assert.Equal(120, Speed(), 0);
		TownTests.press("Actions", 0);
		Assert.False(c.spriteF.activeSelf); // the first press takes the hint down
		Assert.Equal(270, Speed(), 0);
		TownTests.press("Actions", 0);
		Assert.Equal(570, Speed(), 0);
		Engine.RunFrames(45); // three seconds without a press: one step down
		Assert.Equal(270, Speed(), 0);
		// The party event's trigger is placed 100 ahead of the carriage, so the carriage reaches
		// it within the wait.
		At<BoxCollider2D>(world, "EventEnterParty", cart.position.x + 100);
		Assert.True(Engine.RunUntil(() => hero.canMove, 300), cart.position + World.Errors());
		Assert.Null(hero.transform.parent);
		// Only x and y are compared, because the cast through Vector2 drops z. The hero ends at a
		// fixed spot, not one relative to the carriage.
		Assert.Equal(new Vector3(23793, -410), (Vector3)(Vector2)hero.transform.position);
		// Arriving raises the block, turns the night filter on and the day filter off, and sets
		// the light to 0.9.
		Assert.True(c.colBlock.activeSelf && c.filter[1].activeSelf && !c.filter[0].activeSelf);
		Assert.Equal(0.9f, c.ditrectionalLight.intensity);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 6. the carriage leaving town: a walk with the hero seated, a talk, then a run out of view ----

	[Fact]
	public void TownCarriageWalksTalksThenRunsAway()
	{
		World.Fresh();
		CarrigeTownTilton c = null;
		TownTests.town((house, street) => {
			GameObject go = TownTests.make("Carriage", null);
			// The coachman NPC carries the controller; its talk is set to start on an event.
			c = TownTests.npc(house, "Coachman", 50000, "Guard_Hello").gameObject.AddComponent<CarrigeTownTilton>();
			c.GetComponent<ConversationController>()._activationType = ConversationController.ActivationType.EVENT;
			c.carriageAnim = Child(go, "Anim", typeof(Animator), typeof(AudioSource), typeof(WordEntitySounds)).GetComponent<Animator>();
			c.entranceAnim = Child(go, "Bridge", typeof(Animator), typeof(AudioSource), typeof(WordEntitySounds)).GetComponent<Animator>();
			c.newParentPlayer = Child(go, "Seat").transform;
			c.musicEvent = go.AddComponent<MusicEventController>();
			c.musicEvent.musicTown = new List<musicDataTown>();
			c.smokeEffect = Child(go, "Smoke");
			Child(c.smokeEffect, "Puff").SetActive(false);
			// With playerSit set, the ride is expected to parent the hero to the seat.
			c.playerSit = true;
		});
		Player hero = GameController.instance.playerComponent;
		Transform cart = c.carriageAnim.transform.parent;
		Transform cam = Camera.main.transform;
		Time.timeScale = 4;
		c.startFinalCoroutine(); // as the shove scene's end calls it
		// The hero is placed at a fixed start at once, before any frame runs.
		Assert.Equal(new Vector3(125, -409, 900), hero.transform.position);
		// The camera is checked after the cart passes 2400, beyond the 1500 at which it rides
		// along.
		Assert.True(Engine.RunUntil(() => cart.position.x > 2400, 300), cart.position + World.Errors());
		Assert.Equal(cart, cam.parent); // the camera rides along past 1500
		Assert.Equal(c.newParentPlayer, hero.transform.parent);
		Assert.True(c.smokeEffect.transform.GetChild(0).gameObject.activeSelf);
		TextMesh talk = ConversationInterface.instance.principalText.GetComponent<TextMesh>();
		// When this line is shown, the hero and the camera must both have been let go.
		Assert.True(Engine.RunUntil(() => TownTests.shown(talk) == "Halt! The market is that way.", 200), cart.position + talk.text + World.Errors());
		Assert.Null(hero.transform.parent);
		Assert.Null(cam.parent);
		float x = cart.position.x;
		Engine.RunFrames(30);
		// The cart holds still while the talk is open.
		Assert.Equal(x, cart.position.x); // it waits for the talk to end
		// Actions is pressed up to six times to page through the talk until the hero can move
		// again; only then does the cart run off.
		for (int i = 0; i < 6 && !hero.canMove; i++) TownTests.press("Actions");
		Assert.True(Engine.RunUntil(() => cart.position.x > x + 5000, 200), cart.position + World.Errors());
		c.gameObject.SetActive(false); // hidden mid-run: it stops, and shown again it stands at the run's end
		c.gameObject.SetActive(true);
		Assert.Equal(11417, cart.position.x);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 12. snake intro (Baldwin): walking into Baldwin's reach kills the hero; the level is not passed ----

	[Fact]
	public void BaldwinsReachKillsTheHero()
	{
		World.Fresh();
		// The hero is a PlayerMinecart with its with-cart defense child, and the intro controller
		// is wired onto the first of two levels.
		WordsLevelsManager manager = WordsLevelTests.Play<PlayerMinecart>(h => h.defenseWithCar = Child(h.gameObject, "DefenseWithCar"),
			WordsLevelTests.Level("the dead knight eats in the dark and waits for the hero", l => {
			GameObject go = l.gameObject;
			ConversationControllerWorldWord talk = Child(go, "Talk").AddComponent<ConversationControllerWorldWord>();
			talk._activationType = ConversationController.ActivationType.EVENT;
			talk._listConversation = new List<ConversationInfo> { new ConversationInfo { name = "Guard_Hello" } };
			TownTests.conversationUI(go.transform);
			ControllerIntroSnakeBaldwin c = go.AddComponent<ControllerIntroSnakeBaldwin>();
			c.listWordSpecial = new List<Word>();
			// The reach list holds a single zone; moving it onto the hero later is what must kill
			// him.
			c.eventCollHitHaimrik = new List<ColliderEventsController> { WordEntityTests.Zone(go, "Reach", 20, 5000) };
			c.collFinal = WordEntityTests.Zone(go, "Final", 20, 6000);
			c.baldwinAnim = Child(Child(go, "Baldwin"), "Anim", typeof(Animator)).GetComponent<Animator>();
			c.arrowGo = Child(go, "ArrowGo", typeof(Animator)).GetComponent<Animator>();
			c.lightHaimrik = Child(Child(go, "Lights"), "Light", typeof(Light)).GetComponent<Light>();
			c.conversationBaldwin = talk;
		}), WordsLevelTests.Level("the snake waits above"));
		// currentLevel must be set before anything below reads it.
		Assert.True(manager.currentLevel != null, World.Errors());
		PlayerMinecart hero = (PlayerMinecart)manager.player;
		ControllerIntroSnakeBaldwin c = manager.currentLevel.GetComponent<ControllerIntroSnakeBaldwin>();
		// Ten frames let the intro's start move the light under the hero.
		Engine.RunFrames(10);
		Assert.True(hero.transform == c.lightHaimrik.transform.parent, World.Errors()); // the hero carries his light
		manager.currentLevel.transform.Find("Reach").position = hero.transform.position;
		Assert.True(Engine.RunUntil(() => hero.isDying, 60), World.Errors());
		// The level's end stays inactive, so the death does not count as passing the level.
		Assert.False(manager.currentLevel.endOfLevel.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}
}
