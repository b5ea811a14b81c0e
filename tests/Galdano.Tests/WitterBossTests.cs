/*
 * Fight builds Witter's whole boss level in code and plays it through WordsLevelTests. It sets up
 * the bookshelves, catapult and ray prefabs, Witter with his nine words, the gryphowl, four fall
 * detectors and two phase changes, and writes animation events for two of Witter's clips into the
 * shared AnimatorStates table. The first test walks the fight through both phase changes by
 * activating words directly and moving Witter and the hero. Drop is the step that puts Witter on
 * the next floor each time. The other tests reuse the same level to check the catapult's aim and
 * the restart after dying in the second phase.
 */
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;
using E = LorriFen.Galdano.WordEntity.Element;

/// <summary>Witter's boss fight: the fight's scene as it holds LevelWitterBoss, Witter and the gryphowl.</summary>
public class WitterBossTests
{
	/// <summary>
	/// Kid only forwards its arguments to Child.
	/// </summary>
	static GameObject Kid(GameObject parent, string name, params System.Type[] comps) { return Child(parent, name, comps); }

	/// <summary>
	/// The new child is placed at world position (x, y, 0).
	/// </summary>
	static Transform Spot(GameObject parent, string name, float x, float y)
	{
		Transform t = Kid(parent, name).transform;
		t.position = new Vector3(x, y, 0);
		return t;
	}

	/// <summary>
	/// Every box made here is a trigger of the given width and height.
	/// </summary>
	static BoxCollider2D Box(GameObject go, float w, float h)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		box.isTrigger = true;
		return box;
	}

	// A word whose function the given components carry, as the inspector sets them.
	static T Function<T>(Word word) where T : Component
	{
		// The word gets empty entity and requirement arrays. WordFunction is added only when
		// missing, so a second function on the same word does not add a second one.
		word.type = Word.Type.FUNCTION;
		word.entitiesData = new WordEntityData[0];
		word.requirementEntities = new RequirementData[0];
		if (word.GetComponent<WordFunction>() == null) word.gameObject.AddComponent<WordFunction>();
		return word.gameObject.AddComponent<T>();
	}

	// Witter's fall detector: falling (he jumps down) or landing (he stands at `land`).
	static DetectWitterFall Fall(GameObject level, Transform at, float dx, Transform land)
	{
		DetectWitterFall d = Kid(level, land == null ? "WitterFalls" : "WitterLands").AddComponent<DetectWitterFall>();
		d.transform.position = at.position + new Vector3(dx, 40, 0);	// at his body's height, over his feet
		// The box is 40 wide for a falling detector and 400 wide for a landing one, and 10 high in
		// both cases. A null land makes it a falling detector.
		Box(d.gameObject, land == null ? 40 : 400, 10);
		d._isFalling = land == null;
		d.posWitter = land;
		Kid(d.gameObject, "Dust", typeof(AudioSource), typeof(IndependentSound)).SetActive(false);
		return d;
	}

	// A phase change on a word: the platforms and the floor pieces that open under Witter.
	static ChangePhaseWitter Phase(Word word, WordsLevel l, DetectWitterFall falls, float cameraY, int pieces)
	{
		ChangePhaseWitter c = word.gameObject.AddComponent<ChangePhaseWitter>();
		GameObject go = l.gameObject, line = word.transform.parent.gameObject;
		c.platformWitter = Kid(line, "PlatformWitter"); c.platformPlayer = Kid(line, "PlatformPlayer");
		c.platformWitterFall = Kid(go, "PlatformWitterFall"); c.platformPlayerFall = Kid(go, "PlatformPlayerFall");
		// Three floor pieces come with four falling pieces under each fall platform, and any other
		// count with one. The first phase change uses 3 and the second 1.
		for (int i = 0; i < (pieces == 3 ? 4 : 1); i++) { Kid(c.platformWitterFall, "Piece", typeof(Animator)); Kid(c.platformPlayerFall, "Piece", typeof(Animator)); }
		// ConvertAll over a fresh int array of length pieces only counts. Each call makes one
		// Floor with an inactive Crack child.
		c.floor = System.Array.ConvertAll(new int[pieces], _ => {
			GameObject piece = Kid(go, "Floor", typeof(BoxCollider2D));
			Kid(piece, "Crack").SetActive(false);
			return piece.transform;
		});
		c.detectWitterFall = falls;
		c.cameraPosY = cameraY;
		c.timeMoveCamera = pieces == 3 ? 6 : 4;	// the camera waits for the last platform to fall
		c.cloudLevel = Kid(go, "Clouds");
		return c;
	}

	/// <summary>The fight's level: Witter and his words, the gryphowl, the catapult, the bookshelves spell, the six lines,
	/// the bricks, the ray and cage detectors and the phase changes; the next scene after it.</summary>
	static LevelWitterBoss Fight(out WordsLevelsManager manager)
	{
		// The wordActivation clip fires a trigger with "down" at 0.3 and completes "down" at 0.9.
		// The golden clip does the same with "specialDownFast" at 0.2 and 0.9.
		AnimatorStates.Events["Witter_wordActivation"] = new[] { (0.3f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "down" }), (0.9f, "eventAnimationCompleted", (object)"down") };
		AnimatorStates.Events["Witter_goldenactiveshort"] = new[] { (0.2f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "specialDownFast" }), (0.9f, "eventAnimationCompleted", (object)"specialDownFast") };
		AutonomousEntity shelf = Engine.Asset(() => {
			AutonomousEntity e = Entity<AutonomousEntity>("Bookshelf", WordEntity.Type.AUTONOMOUS_ENTITY, 3, E.FIRE);
			// The bookshelf prefab gets an empty reward list and a BookshelveWallAI drawing
			// through its own SpriteRenderer.
			Set(e, "_rewardEntityReferences", new List<WordEntity>());
			e.gameObject.AddComponent<BookshelveWallAI>().spriteRenderer = e.gameObject.AddComponent<SpriteRenderer>();
			return e.gameObject;
		}).GetComponent<AutonomousEntity>();
		BookshelvesSummon spell = Engine.Asset(() => {
			BookshelvesSummon s = Entity<BookshelvesSummon>("Bookshelves", WordEntity.Type.SUMMON_SPELL, 1);
			// The spell summons two shelves, both from the same prefab.
			Set(s, "_summonEntitiesData", new[] { new WordEntityData { entity = shelf }, new WordEntityData { entity = shelf } });
			return s.gameObject;
		}).GetComponent<BookshelvesSummon>();
		Artifact catapult = Engine.Asset(() => {
			GameObject go = BossTests.Mob<CatapultAI>("Catapult", WordEntity.Type.ARTIFACT, 1);
			// The catapult's guts carry a 3D Rigidbody; the catapult test reads its velocity to
			// check the aim.
			go.GetComponent<CatapultAI>().guts = Kid(go, "Guts", typeof(Rigidbody), typeof(GutsCollision));
			return go;
		}).GetComponent<Artifact>();
		GameObject rayPrefab = Engine.Asset(() => {
			GameObject go = new GameObject("WitterRay");
			go.AddComponent<WitterRay>().attack = Zone(go, "attack", 40);
			Kid(go, "Anim", typeof(Animator), typeof(AnimationEventsController));
			return go;
		});
		// The sentence fixes the indices used below: 2 "reorders", 4 "bookshelves", 8 "gryphowl",
		// 10 "smash", 12 "catapult", 17 "steal", 19 "burning", 23 "old", 24 "manuscripts", 25
		// "in", 26 "the" and 27 "cage".
		manager = WordsLevelTests.Play(WordsLevelTests.Level(
			"the witter reorders his bookshelves then calls the gryphowl to smash the catapult "
			+ "and his book will steal the burning words of all old manuscripts in the cage "
			+ "where the hero waits for the end of the long fight with witter now", l => {
			GameObject go = l.gameObject;
			List<Word> w = l.wordList;
			LevelWitterBoss boss = go.AddComponent<LevelWitterBoss>();
			boss.posFirstBookshelves = 1; boss.posSecondBookshelves = 3;
			for (int i = 0; i < 6; i++) Kid(go, "Line" + i, typeof(MoveLineByEntity)).GetComponent<MoveLineByEntity>().spaceRight = 100000;
			WordsLevelTests.Provider(boss.bookshelves = w[4], null, spell);
			ChangeOrderWords order = Function<ChangeOrderWords>(w[2]);
			// The reorders word moves nothing: its word and position arrays are empty.
			order.words = new Word[0]; order.positions = new Transform[0];
			BossTests.Summoner(w[12], catapult);
			Kid(go, "DetectMove").AddComponent<DetectPlayerMove>().hole = Kid(go, "Hole", typeof(BoxCollider2D)).AddComponent<HoleTrap>();
			// Witter: body, the word under his feet, his animator, ink, ray and fire.
			GameObject body = Kid(go, "Witter", typeof(Rigidbody2D), typeof(AudioSource), typeof(WordEntitySounds));
			// The body's box is 60 by 10, raised 40, while the feet box below it is 10 by 40.
			// WordCollision's player is Witter's body, not the hero.
			Box(body, 60, 10).offset = new Vector2(0, 40);
			Witter witter = boss.witter = body.AddComponent<Witter>();
			Kid(body, "Anim", typeof(Animator), typeof(AnimationEventsController));
			GameObject feet = Kid(body, "WordCollision");
			Box(feet, 10, 40);
			feet.AddComponent<WordCollision>().player = body;
			witter.initPos = Spot(go, "WitterStart", w[7].transform.position.x, w[7].transform.position.y);
			// Witter's words in order; index 5 is w[17], "steal", which the restart test expects
			// him to head for.
			witter.words = new[] { w[2], w[4], w[8], w[10], w[15], w[17], w[19], w[24], w[27] };
			witter.speed = 600;
			witter.inkStain = Kid(body, "Ink", typeof(AudioSource), typeof(IndependentSound));
			witter.ray = Kid(body, "Ray"); witter.fire = Kid(body, "Fire");
			// The gryphowl and its word, the smash word and the first phase change.
			Grypholw g = witter.grypholw = Kid(go, "Gryphowl", typeof(AudioSource), typeof(WordEntitySounds)).AddComponent<Grypholw>();
			Kid(g.gameObject, "Anim", typeof(Animator), typeof(AnimationEventsController));
			g.cornerLeft = Kid(go, "CornerLeft").transform; g.cornerRight = Kid(go, "CornerRight").transform;
			g.endDown = Kid(go, "EndDown").transform; g.line = l.wordlines[0].transform;
			g.attackCollider = Zone(g.gameObject, "attack", 60);
			g.witter = witter; g.catapult = w[12];
			g.bloodSplash = Kid(g.gameObject, "Blood", typeof(Animator)).GetComponent<Animator>();
			g.smashPos = Spot(go, "SmashPos", 300, 0);
			(boss.grypholwWF = Function<ActivateGrypholw>(w[8]))._grypholw = g;
			Function<GrypholwSmash>(w[10])._grypholw = g;
			// Witter falls twice: through the opened floor onto the second line, then onto the third, by the cage.
			boss.savePosWitter = Spot(go, "Floor2", w[18].transform.position.x, w[18].transform.position.y);
			boss.savePosWitterF3 = Spot(go, "Floor3", w[27].transform.position.x - 300, w[27].transform.position.y);
			// The two falling detectors sit 200 right of Witter's start and 200 left of the second
			// floor. The two landing detectors sit on the second and third floors.
			DetectWitterFall falls1 = Fall(go, witter.initPos, 200, null), falls2 = Fall(go, boss.savePosWitter, -200, null);
			Fall(go, boss.savePosWitter, 0, boss.savePosWitter); Fall(go, boss.savePosWitterF3, 0, boss.savePosWitterF3);
			// "smash" opens three floor pieces with the camera going to y -1900 and is reached
			// through falls1. "burning" opens one piece for y -3800 through falls2.
			g.changePhaseWitter = Phase(w[10], l, falls1, -1900, 3);
			boss.burning = Function<ActivateBurning>(w[19]);
			Phase(w[19], l, falls2, -3800, 1);
			Function<ActivateManuscripts>(w[24]);
			Function<ActivateCage>(w[27]);
			// The bookshelves' blocks and their trigger, the bricks, the rays, the ray word and the cage detector.
			ActivateBookshelves books = Kid(go, "ActivateBookshelves", typeof(BoxCollider2D)).AddComponent<ActivateBookshelves>();
			books.transform.position = new Vector3(-50000, 0, 0);
			books.witter = witter;
			books.blockPlayerBook = new[] { Kid(go, "Block1", typeof(BoxCollider2D)).AddComponent<BlockPlayerBookshelve>() };
			FallingBricks bricks = Kid(go, "Bricks").AddComponent<FallingBricks>();
			GameObject hole = Kid(bricks.gameObject, "Hole0", typeof(BoxCollider2D));
			Kid(hole, "Brick", typeof(Rigidbody2D), typeof(SpriteRenderer));
			// Only the rigidbody of "old" (index 23) is a brick word, and lastWords is empty.
			bricks.words = new[] { w[23].GetComponent<Rigidbody2D>() }; bricks.lastWords = new Rigidbody2D[0];
			boss.raysLeft = Kid(go, "RaysLeft").transform;
			for (int i = 0; i < 3; i++) Kid(boss.raysLeft.gameObject, "Ray").SetActive(false);
			boss.witterRay = rayPrefab;
			DetectPlayerRayWord rayWord = Kid(go, "RayWord").AddComponent<DetectPlayerRayWord>();
			// The ray detector stands on "in" and points at "old". The cage detector stands on
			// "the" at index 26, right before "cage".
			Box(rayWord.gameObject, 10, 400).transform.position = w[25].transform.position;
			rayWord.word = w[23].transform;
			Box(Kid(go, "CageDetector").AddComponent<DetectPlayerToCage>().gameObject, 10, 400).transform.position = w[26].transform.position;
			boss.cage = Kid(go, "Cage"); boss.cage.SetActive(false);
			boss.oilStain = Kid(go, "Oil", typeof(AudioSource), typeof(IndependentSound)); boss.oilStain.SetActive(false);
			boss.fireOil = Kid(go, "FireOil"); boss.fireOil.SetActive(false);
			boss.initPosPlayer = Spot(go, "PlayerStart", w[1].transform.position.x, w[1].transform.position.y + 10);
			// The hero's restart points take x from one word and y from another: "the" (11) over
			// "burning" (19), and "of" (21) over "old" (22 is "all").
			boss.savePosPlayer = Spot(go, "PlayerFloor2", w[11].transform.position.x, w[19].transform.position.y + 10);
			boss.savePosPlayerF3 = Spot(go, "PlayerFloor3", w[21].transform.position.x, w[22].transform.position.y + 10);
		}));
		return manager.currentLevel.GetComponent<LevelWitterBoss>();
	}

	// Witter's body dropping onto the floor below as gravity would once his jump leaves the ground.
	static void Drop(Witter witter, Transform floor)
	{
		Assert.True(Engine.RunUntil(() => !witter.GetComponent<Rigidbody2D>().isKinematic, 120), "Witter never jumped");
		// Once the body stops being kinematic, it is moved straight to the floor spot. The landing
		// detector there must make it kinematic again within 5 frames.
		witter.transform.position = floor.position;
		Assert.True(Engine.RunUntil(() => witter.GetComponent<Rigidbody2D>().isKinematic, 5), "Witter never landed");
	}

	// Witter takes "gryphowl" (it appears and flies off), then "smash": it dives onto the floor, which opens.
	static void FirstPhaseEnds(LevelWitterBoss boss, List<Word> w)
	{
		Engine.RunFrames(600);	// the fall detectors wait 10 s from the start
		// Words are activated with a null activator and 0; the gryphowl must be active right after
		// the first call.
		w[8].activateWord(null, 0);
		Assert.True(boss.grypholw.gameObject.activeSelf);
		w[10].activateWord(null, 0);
		// phase reaching 1 within 900 frames means the smash opened the floor.
		Assert.True(Engine.RunUntil(() => boss.phase == 1, 900), "the first phase never ended");
	}

	[Fact]
	public void WitterFallsThroughThreeFloorsAndTheCageEndsTheFight()
	{
		World.Fresh();
		LevelWitterBoss boss = Fight(out WordsLevelsManager manager);
		Witter witter = boss.witter;
		List<Word> w = manager.currentLevel.wordList;
		FirstPhaseEnds(boss, w);
		Drop(witter, boss.savePosWitter);
		w[19].activateWord(null, 0);	// "burning": the second floor opens
		Assert.True(Engine.RunUntil(() => boss.phase == 2, 300), "the second phase never ended");
		Drop(witter, boss.savePosWitterF3);
		w[24].activateWord(null, 0);	// "manuscripts": the rays chase the hero from the left
		// The hero is placed on the ray word's detector, given 60 frames, then placed on the cage
		// detector. The cage must appear, and the fight must load WordStage_2_Murdock_First_Fight.
		manager.player.transform.position = boss.GetComponentInChildren<DetectPlayerRayWord>().transform.position;
		Engine.RunFrames(60);
		manager.player.transform.position = boss.GetComponentInChildren<DetectPlayerToCage>().transform.position;
		Assert.True(Engine.RunUntil(() => boss.cage.activeSelf, 600), "the hero was never caged");
		Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "WordStage_2_Murdock_First_Fight", 600), "the next scene never loaded");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheCatapultThrowsTheGutsAtWitterWhereverItStands()
	{
		World.Fresh();
		WordEntityLevelTests.Clips("Appear");
		LevelWitterBoss boss = Fight(out WordsLevelsManager manager);
		CatapultAI catapult = Object.FindObjectOfType<CatapultAI>();
		catapult.transform.position = new Vector3(3000, 500, 0);
		// startUse is retried every frame, for up to 120, until the hero can work the catapult.
		Assert.True(Engine.RunUntil(() => catapult.startUse(manager.player, 0, 0), 120), "the hero could not work the catapult");
		catapult.transform.Find("body").SendMessage("eventAnimationTrigger", new AnimationEvent { stringParameter = "attack" });	// its attack clip's event
		Vector3 aim = (boss.witter.transform.position - new Vector3(2900, 700, 0)).normalized;	// from its arm, 100 back and 200 up
		Vector3 flight = catapult.guts.GetComponent<Rigidbody>().velocity.normalized;
		// Both directions are unit vectors, so a distance under 0.001 means the guts fly almost
		// exactly along the line from the arm's point to Witter.
		Assert.True(Vector3.Distance(aim, flight) < 0.001f, flight + " does not head for Witter");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DyingInTheSecondPhaseRestartsAtItsSavePoint()
	{
		World.Fresh();
		LevelWitterBoss boss = Fight(out WordsLevelsManager manager);
		FirstPhaseEnds(boss, manager.currentLevel.wordList);
		Drop(boss.witter, boss.savePosWitter);
		int restarts = 0;
		// The handler counts level restarts; fire damage of 12 must cause exactly one within 400
		// frames.
		manager.levelRestartEvent += level => restarts++;
		((PlayerBase)manager.player).showDamage(E.FIRE, 12);
		Assert.True(Engine.RunUntil(() => restarts == 1, 400), "the level never restarted");
		// After the restart the phase stays 1 and the hero stands exactly on savePosPlayer. Witter
		// must be non-kinematic and move left to the steal word's x within 60 frames.
		Assert.Equal(1, boss.phase);
		Assert.Equal(boss.savePosPlayer.position, manager.player.transform.position);
		Assert.False(boss.witter.GetComponent<Rigidbody2D>().isKinematic);
		Assert.True(Engine.RunUntil(() => boss.witter.transform.position.x <= boss.witter.words[5].transform.position.x, 60), "Witter did not head for the steal word");
		Assert.Empty(Engine.Exceptions);
	}
}
