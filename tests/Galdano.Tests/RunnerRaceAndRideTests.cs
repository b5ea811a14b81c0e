/*
 * Builds runner, race, ride and puzzle scenes component by component, then plays them frame by
 * frame to check their outcomes. Private fields are wired by reflection through Set, Sets and Get.
 * The Murdock and Dragon builders hand a setup callback to the shared Runner helper along with
 * three animation names. They use Lines to give each runner controller its scrolling word lines.
 * Clip events are scripted through AnimatorStates.Events, so a state the test enters fires the
 * listed call as its clip would. The race and carriage tests build inside TownTests.town, the rune
 * test plays a words level with a summoned gates entity, and every test ends by asserting that no
 * engine exceptions were recorded.
 */
using System;
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static SpecialLevelTests;

/// <summary>Runner, ride and puzzle levels: the Dragon and Murdock runners, the village race,
/// the carriages and the puzzle levels, each from its controller as its scene holds it.</summary>
public class RunnerRaceAndRideTests
{
	/// <summary>
	/// Makes a line with an End child 500 units to its right. GetChild(0) picks that End because it
	/// is the line's only child at this point.
	/// </summary>
	static RunnerLevelController.WordlinesRepeat Line(GameObject parent, string name)
	{
		GameObject line = Child(parent, name);
		Child(line, "End").transform.localPosition = new Vector3(500, 0, 0);
		return new RunnerLevelController.WordlinesRepeat { line = line.transform, endLineIndicator = line.transform.GetChild(0) };
	}

	/// <summary>The word lines a runner controller scrolls (first, two second, `third` third, two final) and the rider's name.</summary>
	static T Lines<T>(T c, int third) where T : RunnerLevelController
	{
		// Looks up PlayerRunner/Name under the controller's object, so that path must already
		// exist when Lines is called.
		GameObject go = c.gameObject;
		go.transform.Find("PlayerRunner/Name").GetComponent<TextMesh>().text = "Warrior";
		Sets(c, "_firstLineIndicator", Child(go, "FirstLineSpot").transform, "_endOfLineMovement", Child(go, "EndOfLines").transform);
		// The end-of-lines marker sits at x = -2000. With a word speed of -300 the lines move
		// toward it, and the beam test checks the first line ends up at negative x.
		Get<Transform>(c, "_endOfLineMovement").position = new Vector3(-2000, 0, 0);
		// third picks one or two third lines: Murdock passes 2 and Dragon passes 1.
		Sets(c, "_firstLine", Line(go, "Line1"), "_secondLines", new[] { Line(go, "Line2a"), Line(go, "Line2b") },
			"_thirdLines", third == 1 ? new[] { Line(go, "Line3") } : new[] { Line(go, "Line3a"), Line(go, "Line3b") },
			"_finalLines", new[] { Line(go, "Line4a"), Line(go, "Line4b") }, "_wordSpeed", -300f);
		return c;
	}

	/// <summary>A clip event calling AnimationEventsController.eventAnimationTrigger, as the clip would.</summary>
	static (float, string, object)[] Trigger(string name, int id = 0)
	{
		// Each entry is (time, method, argument). Here there is one event at 0.1 calling
		// eventAnimationTrigger with an AnimationEvent. For example, Trigger(null, 1) gives an
		// event with a null string and id 1.
		return new[] { (0.1f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = name, intParameter = id }) };
	}

	static T Comp<T>(GameObject parent, string name) where T : Component
	{
		// Makes a child carrying T and returns that component.
		return Child(parent, name, typeof(T)).GetComponent<T>();
	}

	static void Sets(object o, params object[] fieldsAndValues)
	{
		// Reads alternating field names and values, so the array must have an even length.
		for (int i = 0; i < fieldsAndValues.Length; i += 2) Set(o, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
	}

	/// <summary>
	/// A point high above the play area. Detectors placed here see what a test puts at their
	/// position, as the beam test does with Murdock's word detector.
	/// </summary>
	static readonly Vector3 Far = new Vector3(0, 5000, 0);

	static T Anim<T>(GameObject parent, string name) where T : Component
	{
		// The child always gets both an Animator and an AnimationEventsController. T chooses which
		// of them is returned.
		return Child(parent, name, typeof(Animator), typeof(AnimationEventsController)).GetComponent<T>();
	}

	// ---- 2. Murdock ice-bear runner ----

	static MurdockRunnerLevelController Murdock(out WordsLevelsManager manager)
	{
		// Clears the scripted clip events, so events set by an earlier test cannot fire here.
		World.Fresh();
		AnimatorStates.Events.Clear();
		// The callback adds the Murdock controller with two third lines and fills the bear,
		// Murdock and both beams.
		return Runner(out manager, go => {
			MurdockRunnerLevelController c = Lines(go.AddComponent<MurdockRunnerLevelController>(), 2);
			Set(go.GetComponent<WordsLevel>(), "_textSetup", new WordsLevel.TextSetup(new Font(), 200, 1, Color.white, 10f, 600f, 60f, 0f, false, "Default", 0));
			// The player, enemy and entity word detectors all sit at Far.
			foreach (string f in new[] { "_playerWordDetector", "_enemyWordDetector", "_entityDetector" })
				Set(c, f, Detector(go, f, Far));

			GameObject bear = Child(go, "IceBear", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(AudioSource), typeof(IndependentSound));
			// The bear starts 400 units to the left of the origin.
			bear.transform.position = new Vector3(-400, 0, 0);
			Anim<Animator>(bear, "Anim");
			GameObject murdock = Child(go, "Murdock", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(WordEntitySounds));
			AnimationEventsController murdockAnim = Anim<AnimationEventsController>(murdock, "Anim");
			MurdockRunner m = murdock.AddComponent<MurdockRunner>();
			IceBearRunner b = bear.AddComponent<IceBearRunner>();
			// The bear starts with health 10. Its defense detector sits on the bear itself, and
			// the kill test drops a rock there.
			Sets(b, "_murdock", m, "_health", 10, "_defenseCollider", Detector(bear, "Defense", bear.transform.position),
				"_icebergDetector", Detector(bear, "IcebergDetector", Far));
			b.transform.Find("IcebergDetector").gameObject.AddComponent<AudioSource>();
			Sets(b, "_spriteRenderer", Child(bear, "Sprite").AddComponent<SpriteRenderer>(),
				"_bearParticles", Engine.Asset(() => new GameObject("BearParticles", typeof(IceBearParticlesRunner))).GetComponent<IceBearParticlesRunner>());
			ChangeColorWord name = Child(bear, "Name", typeof(TextMesh), typeof(MeshRenderer)).AddComponent<ChangeColorWord>();
			Child(name.gameObject, "Paper");
			name.splashBlood = Child(bear, "Splash", typeof(Animator), typeof(SpriteRenderer)).GetComponent<Animator>();
			Sets(b, "_nameLifeBar", name, "_audioSourceHurt", Child(bear, "Hurt", typeof(AudioSource)).AddComponent<IndependentSound>().GetComponent<AudioSource>());
			// Both sound lists share one list holding a single clip.
			b.soundRun = b.soundHurtPhase1_2 = new List<AudioClip> { new AudioClip() };

			MurdockHorizontalBeam h = Child(go, "HorizontalBeam").AddComponent<MurdockHorizontalBeam>();
			Sets(h, "_animator", Anim<Animator>(h.gameObject, "Anim"), "_targetPoint", Child(go, "BeamTarget").transform);
			MurdockVerticalBeam v = Child(go, "VerticalBeam").AddComponent<MurdockVerticalBeam>();
			// The vertical beam gets two animators, Down and Up, plus an iceberg prefab built as
			// an asset.
			Sets(v, "_animator", new[] { Anim<Animator>(v.gameObject, "Down"), Anim<Animator>(v.gameObject, "Up") },
				"_icebergPrefab", Engine.Asset(() => new GameObject("Iceberg", typeof(AutonomousEntity), typeof(IcebergRunner))).GetComponent<AutonomousEntity>());
			// The stalactite prefab has an Explosion animator, a Smoke particle child, and one
			// defense, one sensor and one effector detector, each at its origin.
			Set(v, "_stalactitePrefab", Engine.Asset(() => {
				GameObject s = new GameObject("Stalactite", typeof(Rigidbody2D));
				Anim<Animator>(s, "Explosion");
				Child(s, "Smoke", typeof(ParticleSystem));
				FallingStalactiteRunner r = s.AddComponent<FallingStalactiteRunner>();
				r.defense = new[] { Detector(s, "Defense", Vector3.zero) };
				r.sensor = new[] { Detector(s, "Sensor", Vector3.zero) };
				r.effector = new[] { Detector(s, "Effector", Vector3.zero) };
				return s;
			}).GetComponent<AutonomousEntity>());

			// Murdock's word detector sits at Far, so it sees only words a test places on it.
			Sets(m, "_bear", b, "_bearBone", Child(bear, "Bone").transform, "_horizontalBeam", h, "_verticalBeam", v,
				"_wordDetector", Detector(murdock, "WordDetector", Far));
			// All three attack word lists start empty, so Murdock has no words until a test sets
			// them, as the beam test does.
			foreach (string f in new[] { "_beamWords", "_icePillarWords", "_stalactiteWords" }) Set(m, f, new Word[0]);
			Sets(m, "_attackBone", Child(murdock, "AttackBone").transform,
				"_audioSourceBeam", Child(murdock, "Beam", typeof(AudioSource), typeof(IndependentSound)).GetComponent<AudioSource>());
			m.soundBear = murdockAnim;
			return c;
		}, "Run", "Haimrik_upMasambaRide", "Idle");
	}

	[Fact]
	public void MurdockRunnerKillingTheBearAchievesTheLevel()
	{
		MurdockRunnerLevelController level = Murdock(out WordsLevelsManager manager);
		// Waits up to 600 frames for the runner to start moving, and reports the world's errors on
		// failure.
		Assert.True(Engine.RunUntil(() => level.movementStarted, 600), World.Errors());
		GameObject bear = level.transform.Find("IceBear").gameObject;
		Assert.True(bear.transform.Find("Anim").gameObject.activeSelf);
		// A large floor body at Murdock's position, 1000 by 1000.
		Body("Floor", "Floor", level.transform.Find("Murdock").position, false).GetComponent<BoxCollider2D>().size = new Vector2(1000, 1000);
		// Entering MurdockBear_dying fires a "dying" trigger at 0.1.
		AnimatorStates.Events["MurdockBear_dying"] = Trigger("dying");
		// A rock tagged Obstacle at the bear's position. The bear must turn inactive within 60
		// frames.
		Body("Rock", "Obstacle", bear.transform.position, true);
		Assert.True(Engine.RunUntil(() => !bear.activeSelf, 60), World.Errors());
		// Achievement 6 must be unlocked and 5 must not be. The manager then has to reach level
		// index 1 within 200 frames.
		Assert.True(GameController.instance.achievementsManager.isAchievementUnlocked(6));
		Assert.False(GameController.instance.achievementsManager.isAchievementUnlocked(5));
		Assert.True(Engine.RunUntil(() => manager.indexLevel == 1, 200), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MurdockBeamWordsKillMasambaAndTheRestartPutsTheLinesBack()
	{
		MurdockRunnerLevelController level = Murdock(out WordsLevelsManager manager);
		// Scripts the beam chain. HorizontalAttack fires its named trigger. MurdockBeam fires a
		// trigger with a null name and id 1. Masamba_damage completes the "damage" clip at 0.3.
		AnimatorStates.Events["HorizontalAttack"] = Trigger("HorizontalAttack");
		AnimatorStates.Events["MurdockBeam"] = Trigger(null, 1);
		AnimatorStates.Events["Masamba_damage"] = new[] { (0.3f, "eventAnimationCompleted", (object)"damage") };
		level.masamba.gameObject.layer = 9;
		// The horizontal beam aims at Masamba itself.
		Set(level.transform.Find("HorizontalBeam").GetComponent<MurdockHorizontalBeam>(), "_targetPoint", level.masamba.transform);
		Assert.True(Engine.RunUntil(() => level.movementStarted, 600), World.Errors());
		Transform line = Get<RunnerLevelController.WordlinesRepeat>(level, "_firstLine").line;
		int restarts = 0;
		// Counts restarts through the manager's event, so the test can wait for exactly one.
		manager.levelRestartEvent += l => restarts++;
		Transform detector = level.transform.Find("Murdock/WordDetector");
		// Two beam words are sent, each placed on Murdock's word detector and set as the sole beam
		// word, with 60 frames between them. After both, the rider must be DYING.
		for (int i = 0; i < 2; i++)
		{
			GameObject word = Body("Beam" + i, "Word", detector.position, true, typeof(Rigidbody2D), typeof(Word));
			Set(level.GetComponentInChildren<MurdockRunner>(), "_beamWords", new[] { word.GetComponent<Word>() });
			Engine.RunFrames(60);
		}
		Assert.Equal(PlayerRunner.PlayerState.DYING, level.playerRunner.state);
		// By then the first line has scrolled to negative x.
		Assert.True(line.position.x < 0);
		// The restart must put the first line back at the origin and stop the movement.
		Assert.True(Engine.RunUntil(() => restarts == 1, 300), World.Errors());
		Assert.Equal(Vector3.zero, line.position);
		Assert.False(level.movementStarted);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 1. Dragon runner: two dragon phases over scrolling word lines ----

	static Word Word(GameObject parent, string name, Vector3 at)
	{
		// A word object with text mesh, 2D body and box, tagged Word and placed at the given
		// position.
		GameObject w = Child(parent, name, typeof(TextMesh), typeof(MeshRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D));
		w.tag = "Word";
		w.transform.position = at;
		return w.AddComponent<Word>();
	}

	static AlgernonRunnerLevelController Dragon(out WordsLevelsManager manager)
	{
		// Clears the scripted events and then makes DragonL_attack1 fire an "attack" trigger.
		World.Fresh();
		AnimatorStates.Events.Clear();
		AnimatorStates.Events["DragonL_attack1"] = Trigger("attack");
		return Runner(out manager, go => {
			WordsLevel level = go.GetComponent<WordsLevel>();
			// The ammo HUD comes from the manager above the level. It gets an Image, a Count text
			// and a point over the player.
			HUDAmmoRunner hud = go.GetComponentInParent<WordsLevelsManager>().hudAmmo;
			hud._image = Child(hud.gameObject, "Image", typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>();
			Child(hud.gameObject, "Count", typeof(RectTransform)).AddComponent<UnityEngine.UI.Text>();
			hud.pointOverPlayerInCanvas = Comp<RectTransform>(hud.gameObject, "OverPlayer");
			// The Dragon controller gets a single third line.
			AlgernonRunnerLevelController c = Lines(go.AddComponent<AlgernonRunnerLevelController>(), 1);
			GameObject target = Child(Child(go, "Pivots"), "Target");
			Child(target, "Point"); Child(target, "Sight");
			// The target pivots hold Target, with Point and Sight. The player word detector sits
			// at Far.
			Sets(c, "_targetViewPivots", target.transform.parent, "_playerWordDetector", Detector(go, "PlayerWords", Far));

			// the crossbow word: a provider on a line of its own, its entity a crossbow in the scene
			Wordline wordline = Child(go, "CrossbowLine").AddComponent<Wordline>();
			// The crossbow word sits at y 3000. It is added both to its wordline's words and to
			// the level's wordlines.
			Word crossbow = Word(wordline.gameObject, "crossbow", new Vector3(0, 3000, 0));
			Get<List<Word>>(wordline, "_words").Add(crossbow);
			Get<List<Wordline>>(level, "_wordlines").Add(wordline);
			GameObject bow = Child(go, "Crossbow", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(AudioSource), typeof(WordEntitySounds), typeof(ItemMovement));
			CrossbowRunner cb = bow.AddComponent<CrossbowRunner>();
			// The crossbow starts with 5 ammunition, no projectiles and two arrow renderers.
			Sets(cb, "_type", WordEntity.Type.HAND_EQUIPMENT, "_initialAmmunition", 5, "_projectiles", new Projectile[0],
				"_arrowSprites", new Renderer[] { Child(bow, "Arrow", typeof(SpriteRenderer)).GetComponent<Renderer>(), Child(bow, "ArrowDepth", typeof(SpriteRenderer)).GetComponent<Renderer>() });
			// The crossbow object starts inactive. The tests expect the rider's hand equipment to
			// be this CrossbowRunner once phase one ends.
			bow.SetActive(false);
			crossbow.type = LorriFen.Galdano.Word.Type.PROVIDER;
			// A provider whose single entity is the crossbow, with no required entity and empty
			// parameters.
			crossbow.entitiesData = new[] { new WordEntityData { entity = cb, requiredEntity = new WordEntity[0], entityParameters = "" } };
			crossbow.requirementEntities = new RequirementData[0];
			Set(c, "_crossbowWord", crossbow);

			// phase one: the dragon flying alongside, throwing fireballs, its heart opened by a head hit
			GameObject d1 = Child(go, "DragonPhase1", typeof(WordEntitySounds), typeof(AudioSource));
			DragonRunnerFirstPhaseAnimations a1 = d1.AddComponent<DragonRunnerFirstPhaseAnimations>();
			Sets(a1, "_animator", Anim<Animator>(d1, "Body"), "_heartAnimator", Comp<Animator>(d1, "HeartAnim"), "_heart", Comp<SpriteRenderer>(d1, "Heart"));
			// Each wing gets a skinned mesh child and its own events controller. The first wing's
			// controller becomes the phase's wing event.
			Animator[] wings = { Anim<Animator>(d1, "WingL"), Anim<Animator>(d1, "WingR") };
			foreach (Animator w in wings) Child(w.gameObject, "Mesh", typeof(SkinnedMeshRenderer));
			Set(a1, "_wings", wings);
			GameObject ball = Child(d1, "Fireball", typeof(AudioSource), typeof(GenericAudioController));
			DragonRunnerFireball2D fb = ball.AddComponent<DragonRunnerFireball2D>();
			// The fireball gets three animators named after its fields, and an effector detector
			// at its origin.
			foreach (string f in new[] { "_flyingFireball", "_playerExplosion", "_floorExplosion" }) Set(fb, f, Child(ball, f, typeof(Animator)).GetComponent<Animator>());
			Set(fb, "_fyingAttackEffector", Detector(ball, "Effector", Vector3.zero));
			// Sizes the first 2D box found under the fireball to 40 by 40. The flying speed is
			// 600.
			ball.GetComponentInChildren<BoxCollider2D>().size = new Vector2(40, 40);
			Set(fb, "_flyingSpeed", 600f);
			DragonRunnerFirstPhase p1 = d1.AddComponent<DragonRunnerFirstPhase>();
			// Health 1, so one heart hit ends phase one. The head detector is at (300, 200), the
			// heart at (300, 100), and the word detector and claws at Far.
			Sets(p1, "_health", 1, "_wordDetector", Detector(d1, "WordDetector", Far), "_headCollision", Detector(d1, "Head", new Vector3(300, 200, 0)),
				"_heartCollision", Detector(d1, "HeartHit", new Vector3(300, 100, 0)), "_claws", Detector(d1, "Claws", Far), "_fireball2D", fb,
				"_fireballSpot", Child(d1, "FireballSpot").transform, "_fireballTarget", Child(go, "FireballTarget").transform);
			// The fireball spot is 100 units left of the origin, and the fireball target is a
			// level child.
			p1.transform.Find("FireballSpot").position = new Vector3(-100, 0, 0);
			// Fireball and claw word lists start empty, so WordReaches can fill them.
			Sets(p1, "_shadow", Child(d1, "Shadow").transform, "_arrowShield", Child(d1, "ArrowShield"), "_fireballWords", new List<Word>(),
				"_clawWords", new List<Word>());
			p1.wingEvent = wings[0].GetComponent<AnimationEventsController>();
			p1.wingsAudio = Child(d1, "WingsAudio", typeof(AudioSource), typeof(WordEntitySounds)).GetComponent<AudioSource>();

			// phase two: the dragon ahead, its heart opened by a weak-point word
			GameObject d2 = Child(go, "DragonPhase2", typeof(WordEntitySounds), typeof(AudioSource));
			DragonRunnerSecondPhaseAnimations a2 = d2.AddComponent<DragonRunnerSecondPhaseAnimations>();
			Sets(a2, "_animator", Anim<Animator>(d2, "Body"), "_swoopAnimator", Comp<Animator>(d2, "SwoopAnim"));
			DragonRunnerSecondPhase p2 = d2.AddComponent<DragonRunnerSecondPhase>();
			// The heart is a 3D trigger box at x 500 with shield and phase animators. ArrowAtHeart
			// places a 3D arrow tip there.
			ColliderEventsController heart = Child(d2, "Heart", typeof(BoxCollider)).AddComponent<ColliderEventsController>();
			heart.GetComponent<BoxCollider>().isTrigger = true;
			heart.transform.position = new Vector3(500, 0, 0);
			DragonHeartAnimations shield = heart.gameObject.AddComponent<DragonHeartAnimations>();
			Sets(shield, "_heartShield", Comp<Animator>(heart.gameObject, "Shield"), "_heartPhases", Comp<Animator>(heart.gameObject, "Phases"));
			// Phase two starts with health 1 and no fire floors. Its word, swoop and firebeam
			// detectors sit at Far.
			Sets(p2, "_health", 1, "_heart", heart, "_wordDetector", Detector(d2, "WordDetector", Far), "_dragonSwoopAttack", Child(d2, "Swoop").transform,
				"_swoopAttackEffector", Detector(d2, "SwoopEffector", Far), "_fireball", Child(d2, "Fireball3D").AddComponent<DragonRunnerFireball3D>(),
				"_firebeam", Child(d2, "Firebeam").transform, "_firebeamEffector", Detector(d2, "FirebeamEffector", Far),
				"_dragonPresentation", Child(d2, "Presentation").transform, "_fireFloors", new FireFloorActivator[0], "_arrowShield", Child(d2, "ArrowShield"));
			// All five word lists start empty, so WordReaches can add to them.
			foreach (string f in new[] { "_fireWords", "_fireballsWords", "_firePillarsWords", "_swoopWords", "_weakPointWords" }) Set(p2, f, new List<Word>());
			foreach (string f in new[] { "_startPassPoint", "_endPassPoint", "_fireballSpot", "_fireballTarget", "_firePillarTarget1", "_firePillarTarget2" }) Set(p2, f, Child(d2, f).transform);
			// The end pass point is set to x 300. The other pass and target points stay where
			// Child left them.
			Get<Transform>(p2, "_endPassPoint").position = new Vector3(300, 0, 0);
			// Wing and hurt events share the body animator's events controller.
			p2.wingEvent = p2.hurtEvent = Get<Animator>(a2, "_animator").GetComponent<AnimationEventsController>();
			p2.wingsAudio = Child(d2, "WingsAudio", typeof(AudioSource), typeof(WordEntitySounds)).GetComponent<AudioSource>();
			return c;
		}, "Run", "Haimrik_upMasambaRide", "Idle");
	}

	/// <summary>A word of the given list reaching a dragon phase's word detector.</summary>
	static void WordReaches(Component level, Component phase, string list, string name)
	{
		// Adds a new word to the named list on the phase and places it at the phase's
		// WordDetector. For example, "_weakPointWords" gets "heart".
		Get<List<Word>>(phase, list).Add(Word(level.gameObject, name, phase.transform.Find("WordDetector").position));
	}

	/// <summary>An arrow at the head opens the first phase's heart; one in the heart ends the phase.</summary>
	static void EndPhaseOne(DragonRunnerFirstPhase first, DragonRunnerSecondPhase second)
	{
		// A body tagged Activator at the head must make _canBeDamaged true within 120 frames. A
		// Projectile at HeartHit must then bring phase two up within 400 frames.
		Body("Bolt", "Activator", first.transform.Find("Head").position, true, typeof(Rigidbody2D));
		Assert.True(Engine.RunUntil(() => Get<bool>(first, "_canBeDamaged"), 120), World.Errors());
		Body("Arrow", "Projectile", first.transform.Find("HeartHit").position, true, typeof(Rigidbody2D));
		Assert.True(Engine.RunUntil(() => second.gameObject.activeSelf, 400), World.Errors());
	}

	/// <summary>A crossbow arrow at the second phase's heart.</summary>
	static void ArrowAtHeart(DragonRunnerSecondPhase second)
	{
		// An Arrow3D parent with a Tip child carrying the 3D body and box. Only the tip is tagged
		// Projectile and placed on the heart.
		GameObject arrow = Child(Child(null, "Arrow3D"), "Tip", typeof(Rigidbody), typeof(BoxCollider));
		arrow.tag = "Projectile";
		arrow.transform.position = second.transform.Find("Heart").position;
	}

	[Fact]
	public void DragonRunnerBothPhasesAndTheDragonDies()
	{
		AlgernonRunnerLevelController level = Dragon(out WordsLevelsManager manager);
		DragonRunnerFirstPhase first = level.GetComponentInChildren<DragonRunnerFirstPhase>();
		Assert.True(Engine.RunUntil(() => level.movementStarted, 120), World.Errors());
		// a fireball word reaching the dragon: it throws a fireball that burns Masamba
		WordReaches(level, first, "_fireballWords", "fire");
		// The fireball must bring Masamba's private health down to 1.
		Assert.True(Engine.RunUntil(() => Get<int>(level.masamba, "_health") == 1, 120), World.Errors());
		DragonRunnerSecondPhase second = level.GetComponentInChildren<DragonRunnerSecondPhase>(true);
		EndPhaseOne(first, second);
		// Phase one must be inactive and the crossbow in the rider's hand before phase two is
		// fought.
		Assert.False(first.gameObject.activeSelf);
		Assert.True(level.playerRunner.handEquipment is CrossbowRunner, World.Errors());
		// phase two: a weak-point word opens the heart, an arrow there kills the dragon
		WordReaches(level, second, "_weakPointWords", "heart");
		Assert.True(Engine.RunUntil(() => Get<bool>(second, "_canBeDamaged"), 120), World.Errors());
		ArrowAtHeart(second);
		// The kill must unlock achievement 9 within 10 frames, and the manager must then move to
		// level index 1.
		Assert.True(Engine.RunUntil(() => GameController.instance.achievementsManager.isAchievementUnlocked(9), 10), World.Errors());
		Assert.True(Engine.RunUntil(() => manager.indexLevel == 1, 240), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DragonRunnerHeartHitDuringASwoopStillLetsTheNextWeakPointKillTheDragon()
	{
		AlgernonRunnerLevelController level = Dragon(out WordsLevelsManager manager);
		DragonRunnerFirstPhase first = level.GetComponentInChildren<DragonRunnerFirstPhase>();
		DragonRunnerSecondPhase second = level.GetComponentInChildren<DragonRunnerSecondPhase>(true);
		// Initial health 2 means two heart hits are needed. The hit during the swoop takes it to
		// 1, and the later hit kills.
		Set(second, "_initialHealth", 2);
		Assert.True(Engine.RunUntil(() => level.movementStarted, 120), World.Errors());
		EndPhaseOne(first, second);
		Assert.True(Engine.RunUntil(() => level.playerRunner.handEquipment is CrossbowRunner, 400), World.Errors());
		// the heart opens, a swoop word starts the swoop, and an arrow hits the heart during it
		WordReaches(level, second, "_weakPointWords", "heart");
		Assert.True(Engine.RunUntil(() => Get<bool>(second, "_canBeDamaged"), 120), World.Errors());
		WordReaches(level, second, "_swoopWords", "swoop");
		// The swoop must have started within 10 frames before the arrow is placed, so the hit
		// lands during it.
		Assert.True(Engine.RunUntil(() => Get<bool>(second, "_inSwoopAttack"), 10), World.Errors());
		ArrowAtHeart(second);
		Assert.True(Engine.RunUntil(() => Get<int>(second, "_health") == 1, 10), World.Errors());
		// the next weak-point word opens the heart again and a second arrow kills the dragon
		Engine.RunFrames(180);
		WordReaches(level, second, "_weakPointWords", "heart2");
		Assert.True(Engine.RunUntil(() => Get<bool>(second, "_canBeDamaged"), 120), World.Errors());
		ArrowAtHeart(second);
		Assert.True(Engine.RunUntil(() => GameController.instance.achievementsManager.isAchievementUnlocked(9), 10), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void APooledFireArrowThatStuckInTheGroundSpinsAgainWhenShotAgain()
	{
		World.Fresh();
		// One animator asset is used for both the normal and upward collision particles.
		Animator blast = Engine.Asset(() => new GameObject("Blast", typeof(Animator))).GetComponent<Animator>();
		ArrowFire2D arrow = null;
		Engine.Setup(() => {	// the runner crossbow's pooled fire arrow, as the inspector sets it up
			GameObject a = Child(null, "ArrowFire2D", typeof(Rigidbody2D), typeof(BoxCollider2D));
			Child(a, "Tip", typeof(BoxCollider2D), typeof(ColliderEventsController));
			arrow = a.AddComponent<ArrowFire2D>();
			// The arrow is marked as pooled, with a lifetime of 1.
			Sets(arrow, "_collisionParticles", blast, "_collisionParticlesUp", blast, "_particleSpot", a.transform, "isInPool", true, "lifeTime", 1f);
		});
		// A 500 by 20 ground box at the origin, where the arrow starts.
		Child(null, "Ground", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(500, 20);
		arrow.init(CrossbowRunner.Direction2D.FRONT);
		Engine.RunFrames(2);
		// Within two frames the first shot must stick in the ground, becoming kinematic, and
		// within 120 frames it must deactivate.
		Assert.True(arrow.rigidbody2D.isKinematic, "the arrow did not stick in the ground");
		Assert.True(Engine.RunUntil(() => !arrow.gameObject.activeSelf, 120), "the arrow never went back to the pool");
		arrow.transform.position = Far;	// shot again, away from the ground
		arrow.gameObject.SetActive(true);
		arrow.init(CrossbowRunner.Direction2D.FRONT);
		Engine.RunFrames(2);
		// The reused arrow must no longer be kinematic and must be spinning again, with a non-zero
		// angular velocity.
		Assert.False(arrow.rigidbody2D.isKinematic);
		Assert.NotEqual(0f, arrow.rigidbody2D.angularVelocity);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 5. village race: a countdown, then the hero races the villager leftward to the line ----

	static RaceController Race(out Player hero)
	{
		World.Fresh();
		// Only AnimationController is registered as an animator behaviour for this race.
		AnimatorStates.Behaviours.Clear();
		AnimatorStates.Behaviours.Add(typeof(AnimationController));
		RaceController race = null;
		TownTests.town((house, street) => {
			GameObject root = TownTests.make("Race", house.transform, typeof(WordEntitySounds), typeof(AudioSource));
			// The root stays inactive while its fields are filled, and is activated at the end of
			// Race.
			root.SetActive(false);
			race = root.AddComponent<RaceController>();
			race.player = UnityEngine.Object.FindObjectOfType<Player>();
			race.player.transform.Find("DetectCollision").gameObject.AddComponent<BoxCollider2D>().size = new Vector2(150, 100);
			// The race conversation is an NPC placed at 5000.
			race._conversationRace = TownTests.npc(house, "RaceTalk", 5000, "Guard_Hello");
			race.couting = Child(root, "Count", typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
			race.musicEvent = Child(root, "Music").AddComponent<MusicEventController>();
			race.musicEvent.musicTown = new List<musicDataTown>();
			race._achievementsController = Child(root, "AchievementPopup").AddComponent<AchievementsController>();
			race._achievementsController.achivementObject = Child(root, "Popup", typeof(Animator));
			race.spriteDirection = Child(root, "Arrow", typeof(Animator));
			race.doorPet = Child(root, "DoorPet"); race.doorBlack = Child(root, "DoorBlack"); race.doorGaldano = Child(root, "DoorGaldano");
			// Each name must match a public RaceController field. GetField returns null for a name
			// it cannot find, and the SetValue call on that null would throw.
			foreach (string f in new[] { "pigHead", "banana", "shield", "birdCage", "pumpkin" })
			{
				// The obstacles start kinematic, at (-100, 2000) and parented to the race root.
				GameObject o = Body(f, null, new Vector3(-100, 2000, 0), true, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(ColorChanger), typeof(RaceObstacle));
				o.transform.SetParent(root.transform);
				o.GetComponent<Rigidbody2D>().isKinematic = true;
				typeof(RaceController).GetField(f).SetValue(race, o.GetComponent<Rigidbody2D>());
			}
			// All five obstacle delays are 0.5.
			race.pigHeadDeltaTime = race.bananaDeltaTime = race.shieldDeltaTime = race.cageDeltaTime = race.pumpkinDeltaTime = 0.5f;
			GameObject npc = Child(root, "Villager", typeof(Rigidbody2D));
			// The villager starts at x 1800 and moves at -150, leftward toward the finish at x
			// -300.
			npc.transform.position = new Vector3(1800, 0, 0);
			Anim<Animator>(npc, "Anim");
			Detector(npc, "Sensor", npc.transform.position);
			race.raceNpc = npc.AddComponent<RaceNpc>();
			race.raceNpc.speedNpc = -150;
			race.raceNpc.componentFinishRace = Body("Finish", null, new Vector3(-300, 0, 0), true, typeof(FinishRace)).GetComponent<FinishRace>();
			race.raceNpc.componentFinishRace.transform.SetParent(root.transform);
		});
		hero = race.player;
		race.gameObject.SetActive(true); // as the event starting the race does
		return race;
	}

	[Fact]
	public void RaceCountsDownAndTheHeroFirstOverTheLineCelebrates()
	{
		RaceController race = Race(out Player hero);
		Engine.RunFrames(2);
		// After two frames the countdown shows "3" and the hero cannot move.
		Assert.Equal("3", race.couting.text);
		Assert.False(hero.canMove);
		// "Go!" must appear within 200 frames, and the hero can then move.
		Assert.True(Engine.RunUntil(() => race.couting.text == "Go!", 200), World.Errors());
		Assert.True(hero.canMove);
		Assert.True(Engine.RunUntil(() => !race.doorPet.activeSelf, 150), World.Errors());
		// Holds left until the finish reports the race finished, then releases.
		InputState.SetAxis("Horizontal", -1);
		Assert.True(Engine.RunUntil(() => race.raceNpc.componentFinishRace.finishRace, 120), World.Errors());
		InputState.SetAxis("Horizontal", 0);
		// After the finish the hero is frozen, the pet door reopens, the celebration plays and a
		// conversation line appears.
		Assert.False(hero.canMove);
		Assert.True(Engine.RunUntil(() => race.doorPet.activeSelf, 300), World.Errors());
		Assert.True(Engine.RunUntil(() => hero.animationManager.currentAnimation == "Celebration", 5));
		Assert.True(Engine.RunUntil(() => ConversationInterface.instance.principalText.GetComponent<TextMesh>().text != null, 200), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 6. carriages: the ride into the castle, a talk on the way, then the banquet ----

	[Fact]
	public void CarriageRideTalksOnTheWayAndFadesIntoTheBanquet()
	{
		World.Fresh();
		CarriageEnterCastel carriage = null;
		TownTests.town((house, street) => {
			// The carriage root has no parent, and its animator child carries the sound
			// components.
			GameObject go = TownTests.make("Carriage", null);
			Child(go, "Anim", typeof(Animator), typeof(AudioSource), typeof(WordEntitySounds));
			carriage = go.AddComponent<CarriageEnterCastel>();
			carriage.newParentPlayer = Child(go, "Seat").transform;
			carriage.conversation = TownTests.npc(house, "Coachman", 50000, "Guard_Hello");
			// The coachman's talk is set to start on an event.
			carriage.conversation._activationType = ConversationController.ActivationType.EVENT;
			carriage._doorAnim = Comp<Animator>(go, "Gate");
			carriage.castleLight = Child(go, "Light").AddComponent<Light>();
		});
		Player hero = GameController.instance.playerComponent;
		carriage.conversation.transform.SetParent(null); // the talk goes along with the ride, out of the house
		// Runs game time four times faster per frame, so the ride fits within the frame limits
		// below.
		Time.timeScale = 4;
		carriage.initCarriage(); // as the scene's event calls it
		Engine.RunFrames(2);
		Assert.False(hero.canMove);
		// The hero is parented to the seat and frozen for the ride.
		Assert.Equal(carriage.newParentPlayer, hero.transform.parent);
		// On failure the message reports the carriage position, the time scale and whether the
		// carriage is active.
		Assert.True(Engine.RunUntil(() => carriage.transform.position.x >= 5971, 300), carriage.transform.position + " " + Time.timeScale + " " + carriage.isActiveAndEnabled + World.Errors());
		TextMesh talk = ConversationInterface.instance.principalText.GetComponent<TextMesh>();
		Assert.True(Engine.RunUntil(() => TownTests.shown(talk) == "Halt! The market is that way.", 200), talk.text);
		Assert.False(hero.canMove);
		// Presses Actions up to six times, stopping as soon as the hero can move.
		for (int i = 0; i < 6 && !hero.canMove; i++) TownTests.press("Actions");
		// The carriage must deactivate within 400 frames. The hero is then free, unparented, at a
		// fixed position, and the castle light intensity is 0.5.
		Assert.True(Engine.RunUntil(() => !carriage.gameObject.activeSelf, 400), World.Errors());
		Assert.True(hero.canMove);
		Assert.Null(hero.transform.parent);
		Assert.Equal(new Vector3(22464, -380, 900), hero.transform.position);
		Assert.Equal(0.5f, carriage.castleLight.intensity);
		Assert.Empty(Engine.Exceptions);
	}

	// ---- 12. puzzle levels: a rune word breaks its lock on the runic gates ----

	[Fact]
	public void RuneWordBreaksItsLockAndTheGatesFall()
	{
		World.Fresh();
		AnimatorStates.Events.Clear();
		AutonomousEntity gates = Engine.Asset(() => {
			// The gates entity is built as an asset with a single Lock child, the one the rune
			// breaks.
			AutonomousEntity e = WordEntityTests.Entity<AutonomousEntity>("RunicGates", WordEntity.Type.AUTONOMOUS_ENTITY, 10);
			Set(e, "_rewardEntityReferences", new List<WordEntity>());
			Set(e.gameObject.AddComponent<RunicGatesAI>(), "_runeLocks", new[] { Child(e.gameObject, "Lock", typeof(Animator)) });
			return e.gameObject;
		}).GetComponent<AutonomousEntity>();
		// The words are "a", "rune", "and", "rune", "on", "gates", so indices 1 and 3 are the
		// runes and 5 is the gates.
		WordsLevelsManager manager = WordsLevelTests.Play(WordsLevelTests.Level("a rune and rune on gates", l => {
			foreach (int i in new[] { 1, 3 })
			{
				// Both rune words become function words with no entities or requirements.
				l.wordList[i].type = LorriFen.Galdano.Word.Type.FUNCTION;
				l.wordList[i].gameObject.AddComponent<WordFunction>();
				l.wordList[i].entitiesData = new WordEntityData[0];
				l.wordList[i].requirementEntities = new RequirementData[0];
			}
			BossTests.Summoner(l.wordList[5], gates);
			l.wordList[5].entitiesData[0].entityParameters = "1"; // one lock
			// The rune controller gets both rune words and the gates prefab.
			WitterRunes1LevelController c = l.gameObject.AddComponent<WitterRunes1LevelController>();
			Sets(c, "_runeWords", new[] { l.wordList[1], l.wordList[3] }, "_runicGatesPrefab", gates);
		}));
		WordsLevel level = manager.currentLevel;
		// The lock is found under the summoner's gates entity and must start active.
		GameObject lockObject = level.wordList[5].entitiesData[0].entity.transform.Find("Lock").gameObject;
		Assert.True(lockObject.activeSelf, World.Errors());
		// The hero walks onto the first rune and presses Take. The lock must deactivate within 120
		// frames.
		WordsLevelTests.WalkOnto(manager.player, level.wordList[1]);
		InputState.Press("Take");
		Assert.True(Engine.RunUntil(() => !lockObject.activeSelf, 120), World.Errors());
		Assert.Empty(Engine.Exceptions);
	}
}
