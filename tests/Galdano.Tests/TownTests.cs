/*
 * Builds town scenes for the tests out of the game's own components and checks doors, NPCs,
 * conversations and quests. make, room, door and npc create objects; hero and camera set up the
 * player and the camera as their prefabs hold them; basics, conversationUI and questUI add the
 * shared controllers and HUDs. town registers a builder for Town_Act1_0 that calls all of these
 * and then lets fill add objects, loads that scene, and runs until the game reports scene 23 with
 * pausing allowed. shown and press let tests read the panel and tap a button.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LorriFen.Galdano;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Towns: what a town scene holds, built from the game's classes, and the jobs that run in it.
/// </summary>
public class TownTests
{
	/// <summary>
	/// When parent is given, SetParent with false keeps local values, so positions set afterwards
	/// are relative to the parent.
	/// </summary>
	internal static GameObject make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>The town hero as its prefab holds it.</summary>
	static PlayerTown hero()
	{
		GameObject go = make("Player_diffuse", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource), typeof(WordEntitySounds),
			typeof(SniperMode), typeof(PlayerLaid), typeof(PlayerGrab), typeof(DashMove), typeof(Movement));
		// Tagged Player, which finale and the tailor test look up with FindWithTag.
		go.tag = "Player";
		go.GetComponent<CircleCollider2D>().radius = 50;
		make("Anim", go.transform, typeof(Animator), typeof(AnimationEventsController), typeof(AudioSource), typeof(WordEntitySounds));
		make("Hand", go.transform, typeof(HandCollision));
		make("DetectCollision", go.transform, typeof(DetectCollision));
		GameObject pivots = make("TargetViewPivots", go.transform);
		GameObject pivot = make("Pivot", pivots.transform);
		make("A", pivot.transform); make("B", pivot.transform);
		// ProcessButtons is the hold prompt with its own Animator; the door tests read its
		// activeSelf.
		ProcessButtons buttons = make("ProcessButtons", go.transform, typeof(Animator), typeof(AnimationEventsController)).AddComponent<ProcessButtons>();
		buttons.processButton = make("Button", buttons.transform).AddComponent<SpriteRenderer>();
		GameObject tutorials = make("Tutorials", go.transform);
		PlayerTutorialDetector detector = make("TutorialDetector", tutorials.transform).AddComponent<PlayerTutorialDetector>();
		detector.tutorial = make("Tutorial", detector.transform, typeof(SpriteRenderer));
		// PlayerTown is added after its children exist, then given the tutorial detector and the
		// name life bar with its splash animator.
		PlayerTown player = go.AddComponent<PlayerTown>();
		player.tutorialDetector = detector;
		player.nameLifeBar = make("Name", go.transform, typeof(MeshRenderer), typeof(TextMesh)).AddComponent<TextLifeBar>();
		player.nameLifeBar.gameObject.AddComponent<TextLayer>();
		player.nameLifeBar.splashBlood = make("Splash", player.nameLifeBar.transform, typeof(Animator)).GetComponent<Animator>();
		make("Paper", player.nameLifeBar.transform, typeof(SpriteRenderer));
		return player;
	}

	static Camera camera()
	{
		GameObject go = make("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(MainCamera));
		go.tag = "MainCamera";
		GameObject black = make("BlackFade", go.transform, typeof(MeshRenderer));
		// Fade draws with the BlackFade child's renderer.
		go.AddComponent<Fade>().blackFade = black.GetComponent<MeshRenderer>();
		make("Ambient", go.transform, typeof(AudioSource));
		// A single right camera limit of 2000.
		go.GetComponent<MoveCamereTown>().rightLimit = new float[] { 2000 };
		return go.GetComponent<Camera>();
	}

	internal static Room1 room(string name, Transform world)
	{
		// Each room starts with an empty door list and its own ambient AudioSource.
		Room1 room = make(name, world).AddComponent<Room1>();
		room.listDoor = new List<Door>();
		room.audioSourceAmbient = room.gameObject.AddComponent<AudioSource>();
		return room;
	}

	static Door door(Room1 room, string name, float x)
	{
		// A 100 by 300 trigger added to listDoor in creation order, so listDoor[0] is the first
		// door made in that room.
		Door door = make(name, room.transform, typeof(BoxCollider2D)).AddComponent<Door>();
		door.transform.localPosition = new Vector3(x, 0, 0);
		door.GetComponent<BoxCollider2D>().size = new Vector2(100, 300);
		door.GetComponent<BoxCollider2D>().isTrigger = true;
		room.listDoor.Add(door);
		return door;
	}

	/// <summary>
	/// GameController and the pause HUD of GlobalEvents, the input manager, the hero and the camera.
	/// </summary>
	internal static PlayerTown basics(out Camera cam)
	{
		// The camera comes first so that its MoveCamereTown can be pointed at the hero once the
		// hero exists.
		cam = camera();
		make("Rewired Input Manager", null, typeof(InputManager));
		make("DataController", null, typeof(DataController));
		GameController controller = make("GameController", null).AddComponent<GameController>();
		// The GameController is marked as running a town.
		controller.isTown = true;
		Scenes.globalEvents();
		PlayerTown player = hero();
		cam.GetComponent<MoveCamereTown>().player = player.gameObject;
		return player;
	}

	/// <summary>The shared conversation panel with its two-option menu, as the scene holds it.</summary>
	internal static ConversationInterface conversationUI(Transform parent)
	{
		GameObject go = make("ConversationUI", parent, typeof(AudioSource), typeof(WordEntitySounds), typeof(IndependentSound));
		ConversationInterface ui = go.AddComponent<ConversationInterface>();
		ui.principalText = make("Text", go.transform, typeof(MeshRenderer), typeof(TextMesh));
		ui.imagenText = make("Bubble", go.transform, typeof(SpriteRenderer));
		ui.imagenEnter = make("Enter", go.transform, typeof(SpriteRenderer));
		ui._prefabEmiter = make("Emiter", go.transform, typeof(SpriteRenderer));
		ui._prefabReceptor = make("Receptor", go.transform, typeof(SpriteRenderer));
		ui.posEmiter = make("PosEmiter", go.transform);
		ui.posReceptor = make("PosReceptor", go.transform);
		ui.optionUi = make("Options", go.transform).AddComponent<OptionUi>();
		ui.optionUi.text1 = make("Option1", ui.optionUi.transform, typeof(MeshRenderer), typeof(TextMesh));
		ui.optionUi.text2 = make("Option2", ui.optionUi.transform, typeof(MeshRenderer), typeof(TextMesh));
		// The option menu starts hidden; the conversation test expects it to show on a question.
		ui.optionUi.gameObject.SetActive(false);
		return ui;
	}

	/// <summary>The quest HUD: QuestUI with its list and objectives prefabs and the current-objective sign.</summary>
	internal static void questUI()
	{
		// The sign, objectives and list prefabs are built as assets and chained: QuestUI gets the
		// list, the list gets the objectives prefab, and that holds the sign. Each HUD piece has a
		// 100 by 60 sprite.
		GameObject sign = Engine.Asset(() => {
			GameObject go = make("CurrentObjective", null);
			make("Text", go.transform, typeof(MeshRenderer), typeof(TextMesh));
			foreach (string piece in new[] { "ObjectiveHudLeft", "ObjectiveHudCenter", "ObjectiveHudRight" })
				make(piece, go.transform).AddComponent<SpriteRenderer>().sprite = new Sprite { rect = new Rect(0, 0, 100, 60) };
			return go;
		});
		GameObject objs = Engine.Asset(() => make("QuestObjs", null, typeof(QuestUIObjs)));
		objs.GetComponent<QuestUIObjs>().currentObjective = sign;
		GameObject list = Engine.Asset(() => make("ListQuestUI", null, typeof(QuestUIList)));
		list.GetComponent<QuestUIList>().questObjts = objs;
		make("QuestUI", null).AddComponent<QuestUI>().questList = list;
	}

	internal static Quest quest(int id, params Objective[] objectives)
	{
		// Null reward lists become empty ones; for example, quest(99) gives Quest99 with no
		// objectives and no rewards.
		foreach (Objective o in objectives) o.price ??= new List<Reward>();
		return new Quest { id = id, name = "Quest" + id, listObj = new List<Objective>(objectives), rewards = new List<Reward>() };
	}

	internal static ConversationController npc(Room1 room, string name, float x, params string[] conversations)
	{
		// Each NPC gets a 100 by 300 box at local x, a TownNPC, a ZONE_EVENT conversation
		// controller, and one ConversationInfo per id, each carrying an empty quest 99.
		GameObject go = make(name, room.transform, typeof(BoxCollider2D));
		go.transform.localPosition = new Vector3(x, 0, 0);
		go.GetComponent<BoxCollider2D>().size = new Vector2(100, 300);
		go.AddComponent<TownNPC>();
		ConversationController talk = go.AddComponent<ConversationController>();
		talk._activationType = ConversationController.ActivationType.ZONE_EVENT;
		talk._listConversation = new List<ConversationInfo>();
		foreach (string id in conversations) talk._listConversation.Add(new ConversationInfo { name = id, _optionalQuestOk = quest(99) });
		return talk;
	}

	/// <summary>
	/// Loads a town scene (build index 23) holding the basics, a world with the house and the street
	/// joined by two doors, and what fill adds; runs until the town has started and saved.
	/// </summary>
	internal static WorldController town(Action<Room1, Room1> fill = null)
	{
		// The game keeps the last save's nodes and the quests in statics; a new game starts without them.
		DataController.completeNode = DataController._node = DataController._nodeTown = null;
		QuestController.clearSingleton();
		// Reset to 0 so that the wait below sees the new scene write 23, not a value left over
		// from an earlier test.
		GlobalValues.set(ConstValues.CURRENT_SCENE, 0);
		CategoryControl.Instance.currentCategory = CategoryControl.Category.Default;
		Engine.RegisterScene("Town_Act1_0", () => {
			basics(out Camera cam);
			make("Atlas", null).AddComponent<AtlasController>().spritesKeyBoard = new Sprite[0];
			conversationUI(cam.transform);
			questUI();
			WorldController world = make("World", null).AddComponent<WorldController>();
			world._mainCamera = cam.GetComponent<MainCamera>();
			world.activePlayerMovement = true;
			world.gameObject.AddComponent<StartTown>().functionEvent = new UnityEngine.Events.UnityEvent();
			Room1 house = room("GaldanoHouse", world.transform);
			Room1 street = room("TownStreets", world.transform);
			// DoorOut at 300 in the house leads outside to DoorIn at -200 in the street, and each
			// door names the other, so walking right through DoorOut lands at -200.
			Door inner = door(house, "DoorOut", 300);
			inner.isToOut = true;
			Door outer = door(street, "DoorIn", -200);
			inner.destiny = street; inner.doorDestiny = outer;
			outer.destiny = house; outer.doorDestiny = inner;
			world.currentRoom = house;
			// fill runs after the doors exist, so it can add to listDoor or rewire them.
			fill?.Invoke(house, street);
			make("TownInitializer", null).AddComponent<TownInitializer>().sceneObjects = new List<GameObject>();
		});
		SceneManager.LoadScene("Town_Act1_0");
		// The town counts as started once scene 23 is recorded and pausing is allowed, within 600
		// frames.
		Assert.True(Engine.RunUntil(() => GlobalValues.getInt(ConstValues.CURRENT_SCENE) == 23 && GlobalValues.getBool(ConstValues.CAN_PAUSE), 600), World.Errors());
		return UnityEngine.Object.FindObjectOfType<WorldController>();
	}

	/// <summary>The panel's text as one line (it wraps words at maxWidthMessage).</summary>
	internal static string shown(TextMesh text)
	{
		// Collapses every run of whitespace to one space and trims, so "Will you\nhelp us?" reads
		// "Will you help us?"; null text stays null.
		return text.text == null ? null : System.Text.RegularExpressions.Regex.Replace(text.text, @"\s+", " ").Trim();
	}

	/// <summary>
	/// Pressed for one frame, then released, then frames more frames (2 by default) to react.
	/// </summary>
	internal static void press(string action, int frames = 2)
	{
		InputState.Press(action);
		Engine.RunFrames(1);
		InputState.Release(action);
		Engine.RunFrames(frames);
	}

	[Fact]
	public void HeroWalksThroughDoorIntoNextRoom()
	{
		World.Fresh();
		WorldController world = town();
		// Index 0 is the house and index 1 the street; only the current room is active.
		Room1 house = world.getRooms()[0], street = world.getRooms()[1];
		Assert.True(house.gameObject.activeSelf);
		Assert.False(street.gameObject.activeSelf);

		InputState.SetAxis("Horizontal", 1);
		Assert.True(Engine.RunUntil(() => street.gameObject.activeSelf, 120), World.Errors());
		InputState.SetAxis("Horizontal", 0);
		Assert.False(house.gameObject.activeSelf);
		Assert.Equal(street, world.currentRoom);
		// Arrival is at DoorIn's -200.
		Assert.Equal(-200, GameController.instance.player.transform.position.x, 1);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WalkingNpcWithoutAConversationWalks()
	{
		World.Fresh();
		TownNPC walker = null;
		town((house, street) => {
			walker = make("Walker", house.transform).AddComponent<TownNPC>();
			// A DYNAMIC NPC with speed 60 and no conversation must move right within 30 frames.
			walker._type = TownNPC.TypeNPC.DYNAMIC;
			walker.speedToWalk = 60;
		});
		float x = walker.transform.position.x;
		Engine.RunFrames(30);
		Assert.True(walker.transform.position.x > x);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void NpcDataWritesDecimalsWithADotInAnyCulture()
	{
		World.Fresh();
		TownNPC walker = null;
		town((house, street) => {
			walker = make("Walker", house.transform).AddComponent<TownNPC>();
			walker.speedToWalk = 1.5f;
		});
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Uses a culture whose decimal separator is a comma, checks that data() still writes 1.5
		// with a dot, and puts the culture back even when the assert fails.
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		CultureInfo.CurrentCulture = comma;
		try { Assert.Contains("\"speedToWalk\": 1.5,", walker.data()); }
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void TalkingToNpcShowsLinesAndChoiceLeadsToItsLine()
	{
		World.Fresh();
		ConversationController king = null;
		// The king stands at 0 in the house, so a press of Actions reaches him without walking.
		town((house, street) => king = npc(house, "King", 0, "King_Call"));
		TextMesh text = ConversationInterface.instance.principalText.GetComponent<TextMesh>();
		// The first press shows the question and the two-option menu; pushing right changes the
		// choice and the next press picks it.
		press("Actions");
		Assert.Equal("The town needs you. Will you help us?", shown(text));
		Assert.True(ConversationInterface.instance.optionUi.gameObject.activeSelf);
		InputState.SetAxis("Horizontal", 1);
		Engine.RunFrames(2);
		InputState.SetAxis("Horizontal", 0);
		press("Actions");
		Assert.Equal("Come back when you are ready.", shown(text));
		// A last press closes the talk, leaving the text null and the controller disabled.
		press("Actions");
		Assert.Null(text.text);
		Assert.False(king.enabled);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FinishingConversationsAndDoorsCompletesQuestAndGivesRewards()
	{
		World.Fresh();
		ConversationController mom = null, guard = null;
		TownNPC baldwin = null, doorNpc = null;
		Quest wakeUp = null;
		WorldController world = town((house, street) => {
			mom = npc(house, "Mom", 0, "Mom_WakeUp");
			guard = npc(street, "Guard", -200, "Guard_Hello");
			baldwin = npc(street, "Baldwin", 400, "Baldwin_Key").GetComponent<TownNPC>();
			baldwin.gameObject.SetActive(false);
			// The house's DoorOut gets a TownNPC so the OPEN_DOOR objective can refer to it.
			doorNpc = house.listDoor[0].gameObject.AddComponent<TownNPC>();
			wakeUp = mom._listConversation[0]._optionalQuestOk = quest(0,
				new Objective { id = 0, type = Objective.TypeObj.NPC_SPEAK, townNPC = guard.GetComponent<TownNPC>(),
					price = new List<Reward> { new Reward { type = Reward.TypeReward.ACTIVATE_NPC, npc = baldwin } } },
				new Objective { id = 1, type = Objective.TypeObj.OPEN_DOOR, townNPC = doorNpc });
			wakeUp.rewards.Add(new Reward { type = Reward.TypeReward.ACTIVATE_NPC, npc = mom.GetComponent<TownNPC>(), isActivated = false });
		});
		Assert.Equal("0", wakeUp.infoQuest.state);
		// Four presses go through Mom's conversation and take the quest: its state becomes "4" and
		// a Quest_0 row appears in the HUD.
		for (int i = 0; i < 4; i++) press("Actions");
		Assert.Contains(wakeUp, QuestController.instance().listQuestPlayer);
		Assert.Equal("4", wakeUp.infoQuest.state);
		Assert.NotNull(GameObject.Find("Quest_0"));

		// Going through the door clears objective 1, but Baldwin stays hidden because his
		// activation is objective 0's price.
		InputState.SetAxis("Horizontal", 1);
		Assert.True(Engine.RunUntil(() => world.currentRoom.name == "TownStreets", 120), World.Errors());
		InputState.SetAxis("Horizontal", 0);
		Assert.Equal(Quest.QuestState.CLEARED, wakeUp.listObj[1].state);
		Assert.False(baldwin.gameObject.activeSelf);

		// Talking to the guard clears objective 0 and activates Baldwin; with both cleared the
		// state is "2", Mom's reward deactivates her, and the HUD row is gone.
		Engine.RunFrames(30);
		press("Actions");
		press("Actions");
		Assert.Equal(Quest.QuestState.CLEARED, wakeUp.listObj[0].state);
		Assert.True(baldwin.gameObject.activeSelf);
		Assert.Equal("2", wakeUp.infoQuest.state);
		Assert.False(mom.gameObject.activeSelf);
		Assert.Null(GameObject.Find("Quest_0"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void QuestRowsRemovedFirstToLastLeaveTheListReadyForANewQuest()
	{
		World.Fresh();
		town();
		QuestUIList list = UnityEngine.Object.FindObjectOfType<QuestUIList>();
		Quest row(int id)
		{
			Quest q = quest(id, new Objective { id = 0 });
			q.infoQuest = new QuestJson { state = "4", isInvisible = false };
			return q;
		}
		// Two rows are removed first to last, one frame apart, then a new row is added; the list
		// must end up holding exactly one child.
		list.createQuestUI(row(0));
		list.createQuestUI(row(1));
		list.removeQuestUI(0);
		Engine.RunFrames(1);
		list.removeQuestUI(1);
		Engine.RunFrames(1);
		list.createQuestUI(row(2));
		Engine.RunFrames(1);
		Assert.Equal(1, list.getChilds());
		Assert.Empty(Engine.Exceptions);
	}
}
