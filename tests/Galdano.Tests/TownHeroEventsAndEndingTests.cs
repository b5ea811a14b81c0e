/*
 * Tests the town hero at doors and stairs, two EventsWordsTown kinds, the tailor's clothes and the
 * ending, on towns built by TownTests.town. TownEventTests imports its shared helpers: hero reads
 * the player from GameController on each use, walk holds the horizontal axis until a condition
 * holds, trigger places a trigger box with a component, and finale turns the house into the final
 * town. Hold-to-act steps follow a fixed order: press Actions, let the prompt show, call
 * promptEnds to finish its clip, then release. The ending tests run InitFinalTown from StartTown's
 * event and check the rescue, the reload and the credits scene.
 */
using System;
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using static TownTests;

/// <summary>
/// Towns: the town hero, town events, the tailor and the ending, in the town scene TownTests builds.
/// </summary>
public class TownHeroEventsAndEndingTests
{
	/// <summary>
	/// Read on every use, so it always follows the player of the currently loaded town.
	/// </summary>
	internal static Player hero { get { return GameController.instance.playerComponent; } }

	/// <summary>
	/// x sets the axis (-1 is left, 1 is right); the run fails with World.Errors() if until does
	/// not hold within frames (120 by default), and only after it holds is the axis returned to 0.
	/// </summary>
	internal static void walk(float x, Func<bool> until, int frames = 120)
	{
		InputState.SetAxis("Horizontal", x);
		Assert.True(Engine.RunUntil(until, frames), World.Errors());
		InputState.SetAxis("Horizontal", 0);
	}

	/// <summary>The hold prompt's clip reaches its end, as the clip's event calls it.</summary>
	static void promptEnds()
	{
		// Sends the completion event that the S_Process clip would send, then allows two frames
		// for the door or the screen to react.
		hero.processButtons.SendMessage("eventAnimationCompleted", "S_Process");
		Engine.RunFrames(2);
	}

	/// <summary>
	/// Builds a box 300 high and width wide at local x under parent and adds T on it; for example,
	/// x 150 with width 100 covers 100 to 200.
	/// </summary>
	internal static T trigger<T>(Transform parent, string name, float x, float width = 100) where T : Component
	{
		GameObject go = make(name, parent, typeof(BoxCollider2D));
		go.transform.localPosition = new Vector3(x, 0, 0);
		go.GetComponent<BoxCollider2D>().size = new Vector2(width, 300);
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		return go.AddComponent<T>();
	}

	/// <summary>The street's inner door leads back to a second, inner door of the house (landing on the outward door would go straight out again).</summary>
	static void backDoor(Room1 house, Room1 street)
	{
		// The back door sits at -300 in the house; pointing the street's first door back at it
		// makes the return trip land at -300, as the door test checks.
		Door back = trigger<Door>(house.transform, "DoorBack", -300);
		house.listDoor.Add(back);
		back.destiny = street;
		back.doorDestiny = street.listDoor[0];
		street.listDoor[0].doorDestiny = back;
	}

	// ---- 2. the town hero ----

	[Fact]
	public void HoldingActionAtAnInnerDoorOpensIt()
	{
		World.Fresh();
		WorldController world = town(backDoor);
		// Go through DoorOut into the street, then wait 30 frames before acting at DoorIn.
		walk(1, () => world.currentRoom.name == "TownStreets");
		Engine.RunFrames(30);
		// Holding Actions at the inner door shows the prompt but does not yet leave the street.
		InputState.Press("Actions");
		Engine.RunFrames(2);
		Assert.True(hero.processButtons.gameObject.activeSelf);
		Assert.Equal("TownStreets", world.currentRoom.name);
		// Only once the prompt's clip has ended does the release carry him into the house at -300,
		// with the prompt hidden.
		promptEnds();
		InputState.Release("Actions");
		Assert.Equal("GaldanoHouse", world.currentRoom.name);
		Assert.Equal(-300, hero.transform.position.x, 1);
		Assert.False(hero.processButtons.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ReleasingActionBeforeThePromptEndsKeepsTheDoorShut()
	{
		World.Fresh();
		WorldController world = town(backDoor);
		walk(1, () => world.currentRoom.name == "TownStreets");
		Engine.RunFrames(30);
		InputState.Press("Actions");
		// Releasing after 10 frames, before the clip ends, hides the prompt, and the hero is still
		// in the street 60 frames later.
		Engine.RunFrames(10);
		InputState.Release("Actions");
		Engine.RunFrames(2);
		Assert.False(hero.processButtons.gameObject.activeSelf);
		Engine.RunFrames(60);
		Assert.Equal("TownStreets", world.currentRoom.name);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OnAStairUpAndDownClimbAndOnlyDownLeavesIt()
	{
		World.Fresh();
		PlayerStairs stair = null;
		town((house, street) => {
			stair = trigger<PlayerStairs>(house.transform, "Stairs", 100);
			stair.typeStair = PlayerStairs.TypeOfStairs.UP;
			// The stair toggles a separate floor collider that the test checks through activeSelf.
			stair.componetStairs = make("StairsFloor", house.transform, typeof(BoxCollider2D)).transform;
		});
		// On entry the floor stays off until up is pushed.
		walk(1, () => stair.isEnter);
		Assert.False(stair.componetStairs.gameObject.activeSelf);
		float x = hero.transform.position.x;
		// Ten frames of pushing up must turn the floor on and carry the hero more than 10 units to
		// the right along the stair.
		InputState.SetAxis("Vertical", 1);
		Engine.RunFrames(10);
		Assert.True(stair.componetStairs.gameObject.activeSelf);
		Assert.True(hero.transform.position.x > x + 10, "pushing up does not climb");
		// Pushing down turns the floor off within 2 frames, and holding down for 10 more frames
		// must not move him sideways.
		InputState.SetAxis("Vertical", -1);
		Engine.RunFrames(2);
		Assert.False(stair.componetStairs.gameObject.activeSelf);
		x = hero.transform.position.x;
		Engine.RunFrames(10);
		InputState.SetAxis("Vertical", 0);
		Assert.Equal(x, hero.transform.position.x, 1);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 5. town events ----

	[Fact]
	public void ASceneChangeEventDarkensTheWallAndLoadsItsScene()
	{
		World.Fresh();
		EventsWordsTown evt = null;
		town((house, street) => {
			evt = trigger<EventsWordsTown>(house.transform, "EventChangeScene", 150);
			evt.typeEvent = EventsWordsTown.eventsWords.CHANGE_SCENE;
			evt.generalObject = make("Wall", house.transform, typeof(SpriteRenderer));
		});
		SpriteRenderer wall = evt.generalObject.GetComponent<SpriteRenderer>();
		// Entering stops the hero and starts the wall from below full alpha; it must pass 0.99
		// within 60 frames.
		walk(1, () => !hero.canMove);
		Assert.True(wall.color.a < 1);
		Assert.True(Engine.RunUntil(() => wall.color.a > 0.99f, 60), World.Errors());
		Assert.Empty(Engine.Exceptions);
		// (the next scene's own objects are not built here)
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "WordStage_IntroSnake_Mom", 3));
	}

	[Fact]
	public void AFlashEventHoldsTheHeroThroughTheFlashAndPlaysOnce()
	{
		World.Fresh();
		EventsWordsTown evt = null;
		town((house, street) => {
			// A narrow trigger, 20 wide at 100, that the hero crosses quickly.
			evt = trigger<EventsWordsTown>(house.transform, "EventFlash", 100, 20);
			evt.gameObject.AddComponent<AudioSource>();
			evt.gameObject.AddComponent<WordEntitySounds>();
			evt.typeEvent = EventsWordsTown.eventsWords.FLASH;
			evt.generalLigth = make("Light", house.transform).AddComponent<Light>();
			evt.lisToHide = new List<GameObject> { make("Lamp", house.transform) };
			evt.lisToShow = new List<GameObject> { make("Shadow", house.transform) };
		});
		GameObject lamp = evt.lisToHide[0], shadow = evt.lisToShow[0];
		walk(1, () => !hero.canMove);
		// During the flash the light drops to 0.2, the lamp hides and the shadow shows; once the
		// hero can move again the light is back to 1 and both objects are restored.
		Assert.True(Engine.RunUntil(() => evt.generalLigth.intensity == 0.2f, 60), World.Errors());
		Assert.False(lamp.activeSelf);
		Assert.True(shadow.activeSelf);
		Assert.True(Engine.RunUntil(() => hero.canMove, 60));
		Assert.Equal(1f, evt.generalLigth.intensity);
		Assert.True(lamp.activeSelf);
		Assert.False(shadow.activeSelf);

		// Leaving to the left and crossing the trigger again must not stop the hero a second time.
		walk(-1, () => hero.transform.position.x < evt.transform.position.x - 100);
		walk(1, () => hero.transform.position.x > evt.transform.position.x + 50);
		Assert.True(hero.canMove);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 6. the tailor ----

	[Fact]
	public void TheTailorsClothesAreHeldThenPutOnBehindTheScreen()
	{
		World.Fresh();
		TownNPC tailor = null;
		ChangeClothes screen = null;
		EventClothes gift = null;
		town((house, street) => {
			GameObject.Find("GameController").GetComponent<GameController>().mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>(); // as the inspector sets it
			// The tailor's reward event calls takeClothes, which must show the screen, hide the
			// tailor and put the clothes in the hand.
			tailor = npc(house, "Tailor", -2000, "Guard_Hello").GetComponent<TownNPC>();
			gift = tailor.gameObject.AddComponent<EventClothes>();
			gift.tailorNpc = tailor.gameObject;
			gift.clothesObject = make("Clothes", house.transform, typeof(SpriteRenderer));
			tailor.eventReward = new UnityEngine.Events.UnityEvent();
			tailor.eventReward.AddListener(gift.takeClothes);
			screen = trigger<ChangeClothes>(house.transform, "ChangeClothes", 200);
			// The screen and the force collider start off; the gift holds the screen as
			// changeClotesEvent.
			screen.gameObject.SetActive(false);
			gift.changeClotesEvent = screen.gameObject;
			screen.clothes = gift.clothesObject;
			screen.colForce = make("ColForce", house.transform);
			screen.colForce.SetActive(false);
			screen.colTuto = make("ColTuto", house.transform);
			Transform player = GameObject.FindWithTag("Player").transform;
			// Player.hand is the Hand child, which the clothes must be parented to.
			player.GetComponent<Player>().hand = player.Find("Hand").gameObject;
			// The screen drives the hero's own prompt and a SkinManager holding the single skin
			// Tailored.
			screen._processButton = player.GetComponentInChildren<ProcessButtons>();
			screen._skin = make("Skin", player.Find("Anim")).AddComponent<SkinManager>();
			screen._skin.listSkins = new List<Skin> { new Skin { name = "Tailored", pathName = "Tailored" } };
		});
		PlayerTown walker = (PlayerTown)hero;
		// A CALL_FUNCTION reward for the tailor starts the sequence without a conversation.
		RewardController.instance().giveReward(new Reward { type = Reward.TypeReward.CALL_FUNCTION, npc = tailor }, null);
		// Within 200 frames the screen is on, the tailor is hidden, the clothes sit in the hand
		// and the normal walking animation is off.
		Assert.True(Engine.RunUntil(() => screen.gameObject.activeSelf, 200), World.Errors());
		Assert.False(tailor.gameObject.activeSelf);
		Assert.Equal(hero.hand.transform, gift.clothesObject.transform.parent);
		Assert.False(walker.showNormalAnim);

		// The screen's box spans local 150 to 250; past 120, the hero's 50-radius collider reaches
		// into it.
		walk(1, () => hero.transform.position.x > 120);
		// Press, finish the prompt, release: the skin changes, the clothes hide, the force
		// collider turns on, and both the normal animation and movement return.
		InputState.Press("Actions");
		Engine.RunFrames(2);
		Assert.False(hero.canMove);
		promptEnds();
		InputState.Release("Actions");
		Assert.True(screen._skin.changed);
		Assert.False(gift.clothesObject.activeSelf);
		Assert.True(screen.colForce.activeSelf);
		Assert.True(walker.showNormalAnim);
		Assert.True(hero.canMove);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 7. the ending ----

	/// <summary>
	/// The final town: its hero crawls (the crawling hero and his skin replace the walking one), the cutscene cast that
	/// InitFinalTown reads, its conversations, the snake's rescue zone ahead of the hero, and StartTown's event calling InitTown.
	/// </summary>
	internal static InitFinalTown finale(Room1 house, bool start = true)
	{
		GameObject go = GameObject.FindWithTag("Player");
		PlayerTown walker = go.GetComponent<PlayerTown>();
		// The crawler takes the walker's tutorial detector, life bar and hand before the walker is
		// destroyed, so afterwards only the crawler drives the hero.
		PlayerTownCrawl crawler = go.AddComponent<PlayerTownCrawl>();
		crawler.tutorialDetector = walker.tutorialDetector;
		crawler.nameLifeBar = walker.nameLifeBar;
		crawler.hand = go.transform.Find("Hand").gameObject;
		UnityEngine.Object.DestroyImmediate(walker);
		make("Skin", go.transform.Find("Anim")).AddComponent<SkinManager>().listSkins = new List<Skin>();

		// The cutscene component sits on an NPC at -2000 that has its own ConversationController.
		InitFinalTown fin = npc(house, "FinalEvent", -2000, "Guard_Hello").gameObject.AddComponent<InitFinalTown>();
		Transform t = fin.transform;
		// Each named Animator lives on a child of an object named name plus Body under t, together
		// with its audio and sounds.
		Animator anim(string name) => make(name, make(name + "Body", t).transform, typeof(Animator), typeof(AudioSource), typeof(WordEntitySounds)).GetComponent<Animator>();
		fin.masamba = make("Masamba", t, typeof(Rigidbody2D)).transform;
		make("MasambaAnim", fin.masamba, typeof(Animator));
		// Four nested bones under the event, with SnakeBone at the bottom, five levels below fin.
		for (int i = 0; i < 4; i++) t = make("Bone" + i, t).transform;
		fin.snakeBone = make("SnakeBone", t).transform;
		// t goes back to the event root so the rest of the cast hangs directly under it.
		t = fin.transform;
		fin.snake = anim("Snake"); fin.witter = anim("Witter"); fin.portal1 = anim("Portal1"); fin.portal2 = anim("Portal2");
		fin.cooper = anim("Cooper"); fin.cooperSecond = anim("CooperSecond"); fin.maskCooper = anim("Mask"); fin.bookCooper = anim("Book");
		fin.dagaCooper = anim("Dagger");
		fin.listAnimWalkFinal = new List<Animator> { anim("Villager"), anim("Jalenna"), anim("MasambaWalk"), anim("WitterWalk") };
		fin.dagaCooperSecond = make("DaggerSecond", t);
		fin.eventFinal = make("EventFinal", t);
		fin.NpcKingsWalk = make("Kings", t);
		fin.kingCrown = make("Crown", t).transform;
		fin.firstConversation = npc(house, "First", -2200, "Guard_Hello");
		fin.secondConversation = npc(house, "Second", -2400, "Guard_Hello");
		fin.thirdConversation = npc(house, "Third", -2600, "Guard_Hello");
		// The event's own controller and the three conversations switch from npc's ZONE_EVENT to
		// EVENT activation.
		foreach (ConversationController c in new[] { fin.GetComponent<ConversationController>(), fin.firstConversation, fin.secondConversation, fin.thirdConversation })
			c._activationType = ConversationController.ActivationType.EVENT;
		// The portal throws the hero 900 ahead and 500 up (no gravity here): the zone stands past where he lands, high enough.
		EventToSavePlayerSnake rescue = trigger<EventToSavePlayerSnake>(house.transform, "SnakeRescue", 1500);
		rescue.finalTown = fin;
		// The rescue box at 1500 is made 1000 tall.
		rescue.GetComponent<BoxCollider2D>().size = new Vector2(100, 1000);
		// With start false the caller hooks its own InitTown, as the no-QTE test does.
		if (start) house.transform.parent.GetComponent<StartTown>().functionEvent.AddListener(fin.InitTown);
		return fin;
	}

	[Fact]
	public void CrawlingToTheSnakeInTimeRescuesTheHero()
	{
		World.Fresh();
		InitFinalTown fin = null;
		town((house, street) => fin = finale(house));
		// The opening of InitTown must run until the hero can move, within 300 frames.
		Assert.True(Engine.RunUntil(() => hero.canMove, 300), World.Errors());
		float x = hero.transform.position.x;
		// Pushing left registers in inputX but must not move the crawler at all.
		walk(-1, () => hero.inputX < 0, 10);
		Engine.RunFrames(10);
		Assert.Equal(x, hero.transform.position.x, 1);
		// Crawling right until the hero is stopped, then 600 frames later the rescue line must be
		// on the panel.
		walk(1, () => !hero.canMove, 120);
		Engine.RunFrames(600);
		Assert.NotNull(fin);
		Assert.Equal("Halt! The market is that way.", shown(ConversationInterface.instance.principalText.GetComponent<TextMesh>()));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TooLateToTheSnakeReloadsTheTown()
	{
		World.Fresh();
		InitFinalTown fin = null;
		town((house, street) => fin = finale(house));
		// Keeps the first event; a reload destroys it, so Unity's null comparison then turns true.
		InitFinalTown first = fin;
		Assert.True(Engine.RunUntil(() => hero.canMove, 300), World.Errors());
		// Standing still lets the time run out, and within 600 frames the first event is gone.
		Assert.True(Engine.RunUntil(() => first == null, 600), World.Errors());
		// The reload runs fill again and assigns fin anew; the new eventFinal being active with
		// the hero free marks the restart.
		Assert.True(Engine.RunUntil(() => fin != null && fin.eventFinal.activeSelf && hero.canMove, 600), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The credits scene: a town with the cliff's cast, its credits texts and StartTown's event starting the cliff.</summary>
	static void credits()
	{
		// Registered as Town_Act3_9 so that the ending's scene load finds it; built like the town
		// scene, but with a Cliff room whose ConversationFinalCliff is started by StartTown.
		Engine.RegisterScene("Town_Act3_9", () => {
			PlayerTown player = basics(out Camera cam);
			make("Atlas", null).AddComponent<AtlasController>().spritesKeyBoard = new Sprite[0];
			conversationUI(cam.transform);
			questUI();
			WorldController world = make("World", null).AddComponent<WorldController>();
			world._mainCamera = cam.GetComponent<MainCamera>();
			world.currentRoom = room("Cliff", world.transform);
			ConversationFinalCliff cliff = npc(world.currentRoom, "CliffEvent", -2000, "Guard_Hello").gameObject.AddComponent<ConversationFinalCliff>();
			cliff.GetComponent<ConversationController>()._activationType = ConversationController.ActivationType.EVENT;
			cliff.player = player;
			cliff.masamba = make("Masamba", cliff.transform, typeof(Animator)).GetComponent<Animator>();
			cliff.jelena = make("Jelena", cliff.transform, typeof(Animator)).GetComponent<Animator>();
			cliff.drunk = make("Drunk", cliff.transform, typeof(Animator)).GetComponent<Animator>();
			// Named Credits so the test can find it and wait for its first text.
			ChangeTextCredits text = make("Credits", cam.transform, typeof(MeshRenderer), typeof(TextMesh)).AddComponent<ChangeTextCredits>();
			text.texts = new[] { "Written by", "Thanks for playing" };
			world.gameObject.AddComponent<StartTown>().functionEvent = new UnityEngine.Events.UnityEvent();
			world.GetComponent<StartTown>().functionEvent.AddListener(cliff.startSecuence);
			make("TownInitializer", null).AddComponent<TownInitializer>().sceneObjects = new List<GameObject>();
		});
	}

	[Fact]
	public void TheKnifeBlowOnCooperEndsInTheCredits()
	{
		World.Fresh();
		// The credits scene must be registered before the ending loads it.
		credits();
		InitFinalTown fin = null;
		EventKillCooper kill = null;
		town((house, street) => {
			fin = finale(house);
			// The kill trigger at -250 in the house points at the final event.
			kill = trigger<EventKillCooper>(house.transform, "KillCooper", -250);
			kill.finalEvent = fin;
		});
		// Taking the dagger (ObjectTown's call) turns the hero to the left, where Cooper lies.
		fin.startSequenceDaga(make("DaggerPlatform", null).transform);
		// Walk left until the kill trigger stops the hero somewhere past -100.
		walk(-1, () => !hero.canMove && hero.transform.position.x < -100, 200);
		TextMesh text = ConversationInterface.instance.principalText.GetComponent<TextMesh>();
		// Two lines, each waited for and dismissed with Actions.
		for (int i = 0; i < 2; i++)
		{
			Assert.True(Engine.RunUntil(() => shown(text) == "Halt! The market is that way.", 400), World.Errors());
			press("Actions");
		}
		// The credits scene must load within 900 frames and show "Written by" within 600 more.
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Town_Act3_9", 900), World.Errors());
		Assert.True(Engine.RunUntil(() => GameObject.Find("Credits")?.GetComponent<TextMesh>().text == "Written by", 600), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}
}
