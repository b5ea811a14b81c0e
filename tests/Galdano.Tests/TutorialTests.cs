/*
 * Small word levels are built in code, each with one tutorial component, and the hero is driven by
 * simulated input or placed directly. Each test then checks what can be seen: whether a word's
 * "glow" sprite is enabled, whether a "Tutorial(Clone)" hint hangs under the hero, or what the
 * slide bar and ammo HUD show. The helpers Creature and Danger turn a word into a proximity
 * summoner of a creature. Take holds the take input on a word until that word's item is in hand.
 * Every test starts from World.Fresh and ends by requiring Engine.Exceptions to be empty.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static World;
using static WordsLevelTests;

/// <summary>Tutorial hints: the dream levels' word highlights, hint spots; and the slide bar and ammo HUD.</summary>
public class TutorialTests
{
	/// <summary>A creature prefab with hit points, for a danger word.</summary>
	static AutonomousEntity Creature(string name)
	{
		// The creature prefab is built through Engine.Asset and gets the autonomous-entity type
		// and a single hit point through Set.
		AutonomousEntity e = Engine.Asset(() => new GameObject(name, typeof(AutonomousEntity))).GetComponent<AutonomousEntity>();
		Set(e, "_type", WordEntity.Type.AUTONOMOUS_ENTITY);
		Set(e, "_hitPoints", 1f);
		return e;
	}

	/// <summary>Makes a word a danger: a proximity summoner whose creature is there from the level start.</summary>
	static void Danger(Word word, WordEntity creature)
	{
		// The word becomes a proximity summoner with exactly one entity entry, flagged
		// initializeWithLevel. Its requiredEntity and requirementEntities are given empty arrays
		// rather than left null.
		word.type = Word.Type.SUMMONER;
		Set(word, "_activationType", Word.ActivationType.PROXIMITY);
		word.entitiesData = new[] { new WordEntityData { entity = creature, initializeWithLevel = true, requiredEntity = new WordEntity[0] } };
		word.requirementEntities = new RequirementData[0];
	}

	/// <summary>
	/// Transform.Find returns null when the word has no child named "glow", so a word built without
	/// one makes this throw instead of returning false.
	/// </summary>
	static bool Glows(Word word) { return word.transform.Find("glow").GetComponent<SpriteRenderer>().enabled; }

	// ---- the dream levels ----

	[Fact]
	public void ALivingDangerLightsItsRemedyUntilItDies()
	{
		World.Fresh();
		AutonomousEntity fire = Creature("Fire");
		HandEquipment rain = Item("Rain");
		// Word indices follow the sentence: in "rain falls on the fire", index 0 is "rain" and
		// index 4 is "fire", the tutorial's remedy and danger.
		WordsLevelsManager manager = Play(Level("rain falls on the fire", l => {
			Provider(l.wordList[0], null, rain);
			Danger(l.wordList[4], fire);
			DreamLevel2Tutorial tuto = l.gameObject.AddComponent<DreamLevel2Tutorial>();
			tuto._rain = l.wordList[0]; tuto._fire = l.wordList[4];
		}));
		Word remedy = manager.currentLevel.wordList[0], danger = manager.currentLevel.wordList[4];
		Assert.False(Glows(remedy));
		// Holding Horizontal at 1 walks the hero right toward the fire. The remedy must light
		// within 300 frames, and by then the player's overDanger must be the fire word.
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => Glows(remedy), 300), "the rain was not lit");
		Assert.Equal(danger, manager.player.overDanger);
		// The creature's death handler is called directly. The remedy's glow must be off at once,
		// with no frame run in between.
		danger.entitiesData[0].entity.ToAutonomousEntity().entityDeadHandler();
		Assert.False(Glows(remedy));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheDoorShowsTheKeyWithAZoomThenLetsTheHeroDash()
	{
		World.Fresh();
		AutonomousEntity door = Creature("Door");
		HandEquipment key = Item("Key");
		// The hero's DashMove starts with canForceDash off, so the final check that it is on can
		// only pass if the tutorial set it. In "a key for the door", index 1 is the key and index
		// 4 the door.
		WordsLevelsManager manager = Play<PlayerBase>(h => h.gameObject.AddComponent<DashMove>().canForceDash = false, Level("a key for the door", l => {
			Provider(l.wordList[1], null, key);
			Danger(l.wordList[4], door);
			DreamLevel1Tutorial tuto = l.gameObject.AddComponent<DreamLevel1Tutorial>();
			tuto._key = l.wordList[1]; tuto._door = l.wordList[4];
			tuto.activateTutorial = Child(l.gameObject, "Hint");
		}));
		PlayerBase hero = (PlayerBase)manager.player;
		Word keyWord = manager.currentLevel.wordList[1];
		GameObject hint = manager.currentLevel.transform.Find("Hint").gameObject;
		Assert.False(hint.activeSelf);
		// canDash is cleared before the walk, so the later wait on canDash passes only once
		// something sets it back after the zoom.
		hero.canDash = false;
		InputState.SetAxis("Horizontal", 1f);
		Assert.True(Engine.RunUntil(() => hint.activeSelf, 300), "no hint at the door");
		Assert.True(Glows(keyWord));
		// The zoom counts as reached when the main camera's x is within 1 unit of the key word's
		// x.
		Assert.True(Engine.RunUntil(() => Mathf.Abs(Camera.main.transform.position.x - keyWord.transform.position.x) < 1f, 300), "no zoom to the key");
		Assert.True(Engine.RunUntil(() => hero.canDash, 600), "the zoom never ended");
		Assert.True(hero.GetComponent<DashMove>().canForceDash);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HoveringTheAwakeWordMakesItGlow()
	{
		World.Fresh();
		HandEquipment eyes = Item("Eyes");
		// Twenty filler words put "awake" at index 20. Unlike the other dream tutorials, no word
		// is assigned to this component.
		WordsLevelsManager manager = Play(Level("one two three four five six seven eight nine ten eleven twelve thirteen fourteen fifteen sixteen seventeen eighteen nineteen twenty awake", l => {
			Provider(l.wordList[20], null, eyes);
			l.gameObject.AddComponent<DreamLevel6Tutorial>();
		}));
		Word awake = manager.currentLevel.wordList[20];
		Assert.False(Glows(awake));
		// The hero is placed 10 units straight above the word instead of walking there, and the
		// glow must appear within 10 frames.
		manager.player.transform.position = awake.transform.position + new Vector3(0, 10f, 0);
		Assert.True(Engine.RunUntil(() => Glows(awake), 10), "the awake word did not glow");
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Crouches on the word and waits until its item is in hand.</summary>
	static void Take(Player hero, Word word)
	{
		WalkOnto(hero, word);
		InputState.Press("Take");
		// Success needs the hand item to come from this word, so an item already held from another
		// word does not count.
		Assert.True(Engine.RunUntil(() => hero.currentHandItem != null && hero.currentHandItem.word == word, 120), "nothing taken from " + word.text);
		InputState.Release("Take");
		// The 30 frames after releasing run before any caller checks glows, which they do straight
		// after Take returns.
		Engine.RunFrames(30);
	}

	[Fact]
	public void TheBucketLeadsToTheMudUntilTheBucketIsFilled()
	{
		World.Fresh();
		AutonomousEntity flames = Creature("Flames");
		HandEquipment bucket = Item("Bucket"), full = Item("BucketWithMud");
		// In "a bucket of mud for the flames", 1 is the bucket, 3 the mud and 6 the flames. The
		// mud word carries no item of its own; its one requirement turns a held bucket into
		// BucketWithMud.
		WordsLevelsManager manager = Play(Level("a bucket of mud for the flames", l => {
			Provider(l.wordList[1], null, bucket);
			Provider(l.wordList[3], new[] { new RequirementData { required = bucket, result = full } });
			Danger(l.wordList[6], flames);
			DreamLevel4Tutorial tuto = l.gameObject.AddComponent<DreamLevel4Tutorial>();
			tuto._bucket = l.wordList[1]; tuto._mud = l.wordList[3]; tuto._flames = l.wordList[6];
		}));
		Word bucketWord = manager.currentLevel.wordList[1], mud = manager.currentLevel.wordList[3];
		Take(manager.player, bucketWord);
		// The light moves from the bucket to the mud once the bucket is taken, and the mud goes
		// dark once the bucket is filled.
		Assert.True(Glows(mud), "the mud was not lit");
		Assert.False(Glows(bucketWord));
		Take(manager.player, mud);
		Assert.False(Glows(mud));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheDragonTutorialLeadsFromTheBallToTheCannonToTheTorch()
	{
		World.Fresh();
		HandEquipment ball = Item("CannonBall"), fire = Item("Torch");
		DragonBossLevelTutorial tuto;
		WordsLevelsManager manager = Play(Level("the cannonball and firebrand by the cannon", l => {
			Provider(l.wordList[1], null, ball);
			Provider(l.wordList[6], null);
			Provider(l.wordList[3], null, fire);
			// This tutorial's word fields are written by name through Set, while the other dream
			// tests assign public fields.
			tuto = l.gameObject.AddComponent<DragonBossLevelTutorial>();
			Set(tuto, "_cannonBall", l.wordList[1]); Set(tuto, "_cannon", l.wordList[6]); Set(tuto, "_torch", l.wordList[3]);
		}));
		// C# does not treat the assignment inside the lambda as definite, so tuto is read back
		// from the level's component before use.
		tuto = manager.currentLevel.GetComponent<DragonBossLevelTutorial>();
		Word ballWord = manager.currentLevel.wordList[1], cannon = manager.currentLevel.wordList[6], torch = manager.currentLevel.wordList[3];
		Take(manager.player, ballWord);
		Assert.True(Glows(cannon), "the cannon was not lit");
		// After this call the cannon must go dark and the torch, index 3 "firebrand", must light.
		tuto.startCannonTutorial();	// as the loaded cannon does
		Assert.False(Glows(cannon));
		Assert.True(Glows(torch));
		Take(manager.player, torch);
		Assert.False(Glows(torch));
		Assert.Empty(Engine.Exceptions);
	}

	// ---- hint spots ----

	[Fact]
	public void AnActionSpotShowsItsSpriteAtTheDisplayPosition()
	{
		World.Fresh();
		Sprite jump = new Sprite();
		PlayerActionsTutorial actions = null;
		Engine.Setup(() => {	// the hero's action detector and a spot in the scene
			GameObject detector = Child(null, "ActionsDetector", typeof(BoxCollider2D), typeof(Rigidbody2D));
			actions = detector.AddComponent<PlayerActionsTutorial>();
			Set(actions, "displayPosition", new[] { Child(detector, "Above").transform });
			// The spot is a trigger tagged TutorialSpot with a custom sprite. Neither it nor the
			// detector is moved after creation, and two frames are then enough for the detector's
			// renderer to show that sprite.
			GameObject spot = Child(null, "JumpSpot", typeof(BoxCollider2D), typeof(ScenePositionIndicator));
			spot.tag = "TutorialSpot";
			spot.GetComponent<BoxCollider2D>().isTrigger = true;
			TutorialSpot tutorial = spot.AddComponent<TutorialSpot>();
			tutorial.type = TutorialSpot.Type.CUSTOM_SPRITE;
			tutorial.customSprite = jump;
		});
		Engine.RunFrames(2);
		// The first SpriteRenderer under the detector must be enabled and must hold the very
		// Sprite instance given to the spot.
		SpriteRenderer display = actions.GetComponentInChildren<SpriteRenderer>();
		Assert.True(display.enabled);
		Assert.Same(jump, display.sprite);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AStaySpotShowsItsHintOnlyWhileTheHeroIsInside()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("dash across this gap now"));
		GameObject hero = manager.player.gameObject;
		// The hero's box is 10 wide against the spot's 40, placed on index 1, "across".
		// configureProperties is called by hand after the private fields are written.
		hero.AddComponent<BoxCollider2D>().size = new Vector2(10f, 40f);
		hero.AddComponent<SpriteDisplayController>();
		GameObject spot = Child(manager.currentLevel.gameObject, "Spot", typeof(BoxCollider2D), typeof(ScenePositionIndicator));
		spot.GetComponent<BoxCollider2D>().size = new Vector2(40f, 100f);
		spot.transform.position = manager.currentLevel.wordList[1].transform.position;
		SpriteDisplaySpot display = spot.AddComponent<SpriteDisplaySpot>();
		Set(display, "_sprite", "Dash"); Set(display, "_text", "Dash"); Set(display, "_activationType", SpriteDisplaySpot.ActivationType.STAY);
		display.configureProperties();	// as the scene's set-up does
		Transform hints = hero.GetComponentInChildren<TutorialCreator>().transform;
		InputState.SetAxis("Horizontal", 1f);
		// The hint is an object named "Tutorial(Clone)" under the hero's TutorialCreator. Its
		// right-hand text puts " = " before the configured text "Dash".
		Assert.True(Engine.RunUntil(() => hints.Find("Tutorial(Clone)") != null, 300), "no hint shown");
		Assert.Equal(" = Dash", hints.Find("Tutorial(Clone)/RightBackGround/Text").GetComponent<TextMesh>().text);
		Assert.True(Engine.RunUntil(() => hints.Find("Tutorial(Clone)") == null, 300), "the hint stayed");
		// With a 40-wide spot, its right edge lies at spot.x + 20. The hint may vanish only once
		// the hero's centre is past that edge, so a hint removed while the hero was still inside
		// fails here.
		Assert.True(hero.transform.position.x > spot.transform.position.x + 20f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void OverlappingStaySpotsKeepTheLastHintUntilTheHeroLeavesIt()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("dash across this gap now"));
		GameObject hero = manager.player.gameObject;
		hero.AddComponent<BoxCollider2D>().size = new Vector2(10f, 40f);
		hero.AddComponent<SpriteDisplayController>();
		GameObject[] spots = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			spots[i] = Child(manager.currentLevel.gameObject, "Spot" + i, typeof(BoxCollider2D), typeof(ScenePositionIndicator));
			spots[i].GetComponent<BoxCollider2D>().size = new Vector2(40f, 100f);
			// The spots are 40 wide and 20 apart: spot 0 spans x-20 to x+20 and spot 1 spans x to
			// x+40, so they overlap from x to x+20.
			spots[i].transform.position = manager.currentLevel.wordList[1].transform.position + Vector3.right * 20f * i;
			SpriteDisplaySpot display = spots[i].AddComponent<SpriteDisplaySpot>();
			Set(display, "_sprite", "Dash"); Set(display, "_text", "Dash"); Set(display, "_activationType", SpriteDisplaySpot.ActivationType.STAY);
			display.configureProperties();
		}
		Transform hints = hero.GetComponentInChildren<TutorialCreator>().transform;
		InputState.SetAxis("Horizontal", 1f);
		// out of the first spot, still inside the second: its hint stays
		Assert.True(Engine.RunUntil(() => hero.transform.position.x > spots[0].transform.position.x + 30f, 300), World.Errors());
		Assert.NotNull(hints.Find("Tutorial(Clone)"));
		Assert.True(Engine.RunUntil(() => hints.Find("Tutorial(Clone)") == null, 300), "the hint stayed");
		// The hint may only go once the hero's centre is past spot 1's right edge at spot1.x + 20,
		// which is x+40.
		Assert.True(hero.transform.position.x > spots[1].transform.position.x + 20f);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- HUD ----

	[Fact]
	public void TheSlideBarFollowsTheValueAndIgnoresValuesOutOfRange()
	{
		World.Fresh();
		GenericSlideBar slide = null;
		SpriteRenderer bar = null, frame = null;
		Engine.Setup(() => {
			GameObject go = new GameObject("LifeBar");
			bar = Child(go, "Bar", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			frame = Child(go, "Frame", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			bar.transform.localScale = new Vector3(2f, 1f, 1f);
			slide = go.AddComponent<GenericSlideBar>();
			Set(slide, "_bar", bar); Set(slide, "_frame", frame);
		});
		// This update comes before initialize and must leave the bar's starting x scale of 2
		// untouched.
		slide.updateValue(10f);
		Assert.Equal(2f, bar.transform.localScale.x);
		slide.initialize(120f);
		// Right after initialize(120), the bar's material alpha reads 0.
		Assert.Equal(0f, bar.material.color.a);
		// 30 is a quarter of the maximum 120, and a quarter of the starting scale 2 gives the
		// expected 0.5. The frame's alpha is then 1.
		slide.updateValue(30f);
		Assert.Equal(0.5f, bar.transform.localScale.x, 3);
		Assert.Equal(1f, frame.material.color.a);
		// 130 lies above the maximum and -1 below zero. Neither moves the scale from 0.5, and
		// finalize then takes the frame's alpha to 0.
		slide.updateValue(130f);
		slide.updateValue(-1f);
		Assert.Equal(0.5f, bar.transform.localScale.x, 3);
		slide.finalize();
		Assert.Equal(0f, frame.material.color.a);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>The ammo HUD's canvas object, its count text, shoot hint, counter and the point over the hero.</summary>
	static HUDAmmoRunner AmmoHud(out Text count)
	{
		GameObject go = new GameObject("HUDAmmoShoot", typeof(RectTransform));
		count = Child(go, "Count", typeof(RectTransform)).AddComponent<Text>();
		HUDAmmoRunner hud = go.AddComponent<HUDAmmoRunner>();
		// targetSpot is the HUD's own transform. The tutorial image, counter collider and point
		// over the player are all children of the same object.
		hud.targetSpot = go.transform;
		hud._tutorialImage = Child(go, "Tutorial", typeof(RectTransform)).AddComponent<Image>();
		hud.arrowCounterCollider = Child(go, "Counter").AddComponent<ColliderEventsController>();
		hud.pointOverPlayerInCanvas = Child(go, "OverPlayer").AddComponent<RectTransform>();
		return hud;
	}

	[Fact]
	public void TheAmmoHudShowsItsCountAndAShootHintForThreeSeconds()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("shoot the arrows"));
		HUDAmmoRunner hud = AmmoHud(out Text count);
		hud.init(manager.player.transform);
		// init alone leaves the HUD object inactive; only enabledHud(true) shows it.
		Assert.False(hud.gameObject.activeSelf);
		hud.enabledHud(true);
		hud.setAmmo(5);
		Assert.Equal("5", count.text);
		Assert.True(hud._tutorialImage.gameObject.activeSelf);
		// Three seconds falls between frame 170 and frame 190: the shoot hint must still be up
		// after 170 frames and gone 20 frames later.
		Engine.RunFrames(170);
		Assert.True(hud._tutorialImage.gameObject.activeSelf);
		Engine.RunFrames(20);
		Assert.False(hud._tutorialImage.gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheAmmoHudFliesEveryGainedArrowWhenALaterPickupGainsMore()
	{
		World.Fresh();
		WordsLevelsManager manager = Play(Level("shoot the arrows"));
		HUDAmmoRunner hud = AmmoHud(out _);
		GameObject go = hud.gameObject;
		hud.originWordInCanvas = Child(go, "OriginWord").AddComponent<RectTransform>();
		hud.targetInHUD = Child(go, "Target").AddComponent<RectTransform>();
		hud.parentArrowPool = Child(go, "Pool");
		hud.arrowImage = Engine.Asset(() => new GameObject("Arrow", typeof(RectTransform)));
		hud.init(manager.player.transform);
		hud.enabledHud(true);
		hud.setAmmo(5);
		// From 5 arrows, a pickup up to 7 gains 2; the call at 10 gains 3 more.
		hud.startArrowIncrementEffect(manager.player.transform, 7); // the first pickup gains 2 arrows
		Engine.RunFrames(30);
		hud.startArrowIncrementEffect(manager.player.transform, 10); // a later one gains 3
		// The pool is counted right after the second call, with no frame run, and must hold
		// exactly the 3 arrows gained from 7 to 10.
		Assert.Equal(3, hud.parentArrowPool.transform.childCount);
		Assert.Empty(Engine.Exceptions);
	}
}
