/*
 * Checks four town-event components and the German sign texts, each in a fresh town whose fill
 * callback places the component in the house. The walk zone must slow the hero to a quarter of his
 * speed and stop him jumping while he is inside it, play its music clip only on the first entry,
 * and leave the camera's isHorizontal as it was. WalkKingCol must start the king's walk and then
 * hide him past x 14000, and the castle window must lay the hero down so that he moves only to the
 * right. The no-QTE ending copies the public fields of a built InitFinalTown onto
 * InitFinalTownNoQTE, removes the original and the rescue zone, and must drag the hero on without
 * reloading the town.
 */
using System.Collections.Generic;
using System.Reflection;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static TownTests;
using static TownHeroEventsAndEndingTests;

/// <summary>
/// Towns: town events whose rules differ from those of TownHeroEventsAndEndingTests, in the town scene TownTests builds.
/// </summary>
public class TownEventTests
{
	/// <summary>
	/// Looked up on every read, so it always follows the current ConversationInterface.instance.
	/// </summary>
	static TextMesh text { get { return ConversationInterface.instance.principalText.GetComponent<TextMesh>(); } }

	[Fact]
	public void TheWalkZoneSlowsTheHeroInsideAndChangesTheMusicOnlyOnce()
	{
		World.Fresh();
		WalkZone zone = null;
		AudioClip clip = new AudioClip();
		town((house, street) => {
			// The zone is centred 200 left of the house origin and is 200 wide (-300 to -100), so
			// the hero reaches it by walking left.
			zone = trigger<WalkZone>(house.transform, "WalkZone", -200, 200);
			zone.musicEvent = make("Music", null).AddComponent<MusicEventController>();
			// The zone's music event maps the name CutTheHead to the test clip.
			zone.musicEvent.musicTown = new List<musicDataTown> { new musicDataTown { nameEvent = "CutTheHead", clipEvent = clip } };
		});
		AudioSource music = Camera.main.GetComponent<AudioSource>();
		MoveCamereTown cam = Camera.main.GetComponent<MoveCamereTown>();
		bool follow = cam.isHorizontal;
		float speed = hero.speed;
		// Walk left until the speed drops; inside the zone the speed must be a quarter of the
		// start value and jumping must be off.
		walk(-1, () => hero.speed < speed);
		Assert.False(hero.canJump);
		Assert.Equal(speed * 0.25f, hero.speed, 1);
		Assert.Equal(clip, music.clip);
		// Keep walking left, up to 400 frames, until he is out again with full speed and jumping
		// restored.
		walk(-1, () => hero.speed == speed, 400);
		Assert.True(hero.canJump);
		Assert.Equal(speed, hero.speed, 1);
		// With the clip cleared, entering again from the right must not set it back: the music
		// changes only on the first entry.
		music.clip = null;
		walk(1, () => hero.speed < speed, 300);
		Assert.Null(music.clip);
		Assert.Equal(follow, cam.isHorizontal);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheFirstEntryStartsTheKingsWalkAndHeIsHiddenAtTheEnd()
	{
		World.Fresh();
		WalkKing king = null;
		town((house, street) => {
			king = make("King", house.transform).AddComponent<WalkKing>();
			// The king starts inactive at x 13900 with speed 600; the trigger at 150 holds a
			// reference to him.
			king.transform.position = new Vector3(13900, 0, 0);
			king.speed = 600;
			king.gameObject.SetActive(false);
			trigger<WalkKingCol>(house.transform, "WalkKingCol", 150).king = king;
		});
		// Walking right into the trigger must activate the king and set canWalk.
		walk(1, () => king.gameObject.activeSelf);
		Assert.True(king.canWalk);
		// Within 30 frames he must be deactivated, at or past x 14000 (100 beyond his start), with
		// canWalk cleared.
		Assert.True(Engine.RunUntil(() => !king.gameObject.activeSelf, 30));
		Assert.True(king.transform.position.x >= 14000);
		Assert.False(king.canWalk);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheCastleWindowLaysTheHeroDownAndHeCrawlsOnlyRight()
	{
		World.Fresh();
		WindowsCastel window = null;
		town((house, street) => {
			window = trigger<WindowsCastel>(house.transform, "WindowsCastel", 150);
			window.winOrInit = 1;
		});
		// The window turns off the town hero component and turns on PlayerLaid, and it sets the
		// camera's left limit to 0.
		walk(1, () => !hero.enabled);
		PlayerLaid laid = hero.GetComponent<PlayerLaid>();
		Assert.True(laid.enabled);
		Assert.Equal(0, Camera.main.GetComponent<MoveCamereTown>().leftLimit);
		float x = hero.transform.position.x;
		InputState.SetAxis("Horizontal", 1);
		Engine.RunFrames(30);
		// Thirty frames pushed right must move him exactly 125 (250 × 0.5), and thirty frames
		// pushed left must leave him where he was.
		Assert.Equal(x + 250 * 0.5f, hero.transform.position.x, 1);
		x = hero.transform.position.x;
		InputState.SetAxis("Horizontal", -1);
		Engine.RunFrames(30);
		InputState.SetAxis("Horizontal", 0);
		Assert.Equal(x, hero.transform.position.x, 1);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WithoutTheQteTheHeroIsDraggedToTheRescueAndTheTownIsNotReloaded()
	{
		World.Fresh();
		InitFinalTownNoQTE fin = null;
		town((house, street) => {
			InitFinalTown qte = finale(house, false);
			fin = qte.gameObject.AddComponent<InitFinalTownNoQTE>();
			// Copies every public instance field of InitFinalTown onto the new component so that
			// it gets the same cast; FieldInfo.SetValue needs the target to be an InitFinalTown,
			// so InitFinalTownNoQTE must derive from it.
			foreach (FieldInfo f in typeof(InitFinalTown).GetFields(BindingFlags.Public | BindingFlags.Instance)) f.SetValue(fin, f.GetValue(qte));
			// The original and the rescue zone are removed, so that only the no-QTE path can act.
			Object.DestroyImmediate(qte);
			Object.DestroyImmediate(GameObject.Find("SnakeRescue"));
			fin.snake.transform.parent.gameObject.AddComponent<WordEntitySounds>();
			// finale ran with start false, so the copy's InitTown is the only one hooked to
			// StartTown.
			house.transform.parent.GetComponent<StartTown>().functionEvent.AddListener(fin.InitTown);
		});
		// The guard's line must show while the hero is held; after it is dismissed the line must
		// come back with the hero moved 200 to the right.
		Assert.True(Engine.RunUntil(() => shown(text) == "Halt! The market is that way.", 900), World.Errors());
		Assert.False(hero.canMove);
		float x = hero.transform.position.x;
		press("Actions");
		Assert.True(Engine.RunUntil(() => shown(text) == "Halt! The market is that way.", 900), World.Errors());
		Assert.Equal(x + 200, hero.transform.position.x, 0);
		// fin still comparing non-null under Unity's equality shows that no reload destroyed it.
		Assert.True(fin != null);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void InGermanOnlyTheLongerSignsGetASmallerFont()
	{
		World.Fresh(language: SystemLanguage.German);
		Room1 house = town().currentRoom;
		// Signs wake after the game has loaded its location texts, as in a town reached from the menu.
		TextMesh first = make("Sign1", house.transform, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
		TextMesh second = make("Sign2", house.transform, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
		first.fontSize = second.fontSize = 40;
		first.gameObject.AddComponent<LettersTownChange>().typeOfText = 1;
		second.gameObject.AddComponent<LettersTownChange>().typeOfText = 2;
		// One frame lets the signs wake and fill in their texts.
		Engine.RunFrames(1);
		Assert.Equal("Hier stimmt etwas nicht.", first.text);
		// The type-1 sign keeps size 40 while the type-2 sign drops to 35.
		Assert.Equal(40, first.fontSize);
		Assert.Equal("Das ist ein Albtraum!", second.text);
		Assert.Equal(35, second.fontSize);
		Assert.Empty(Engine.Exceptions);
	}
}
