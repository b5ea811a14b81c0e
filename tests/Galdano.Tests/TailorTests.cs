/*
 * Drives a words level that holds the tailor artifact and checks the colour of the hero's clothes.
 * Tailor builds the artifact as an engine asset with two uses, a sensor zone and a TailorAI, whose
 * screen and behind-screen point are children of the artifact; the level then spawns it through a
 * SUMMONER word. The first test walks the hero to it and waits for the screen's sorting layer to
 * become TownFont. It checks that the hero stands near posPlayer, then waits for the clothes to
 * turn red and for the screen to go back to Default. The second test dyes the clothes red and
 * checks that dying by fire and the restart that follows put white back on both the colour and the
 * shared material.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static World;
using static WordEntityTests;

/// <summary>The tailor in a words level: the hero uses the tailor and the clothes change colour behind the screen.</summary>
public class TailorTests
{
	/// <summary>
	/// Each use entry requires the given entity (null requires nothing) and names Winch_Start as
	/// the using clip and Failed as the fail clip.
	/// </summary>
	internal static ArtifactUsingData Use(WordEntity required) { return new ArtifactUsingData { required = required, playerAnimations = new PlayerCustomAnimationData { usingAnimation = "Winch_Start", failAnimation = "Failed" } }; }

	/// <summary>A tailor whose first use needs a held white cloth and whose second needs nothing (use index 1: red).</summary>
	static Artifact Tailor(WordEntity cloth)
	{
		return Engine.Asset(() => {
			Artifact a = Entity<Artifact>("Tailor", WordEntity.Type.ARTIFACT, 1);
			// Index 0 requires the cloth and index 1 requires nothing, in that order.
			Set(a, "_usingData", new[] { Use(cloth), Use(null) });
			a.sensor = new[] { Zone(a.gameObject, "use", 100) };
			TailorAI ai = a.gameObject.AddComponent<TailorAI>();
			ai.biombo = new GameObject("Screen").AddComponent<SpriteRenderer>();
			ai.biombo.transform.SetParent(a.transform, false);
			ai.posPlayer = new GameObject("BehindScreen").transform;
			ai.posPlayer.SetParent(a.transform, false);
			// The behind-screen point sits 40 to the right of the artifact in its local space; the
			// first test expects the hero within 5 units of its world position.
			ai.posPlayer.localPosition = new Vector3(40f, 0f, 0f);
			return a.gameObject;
		}).GetComponent<Artifact>();
	}

	// The inspector's clothes material (a shared asset) and dye colours.
	static void Dress(PlayerTailor hero, Material clothes) { hero.clothesMaterial = clothes; hero.red = Color.red; }

	[Fact]
	public void TheTailorsColourChangesTheClothes()
	{
		World.Fresh();
		// The tailor's clips: appear ends, use_start sends the "use" trigger then ends.
		AnimatorStates.Events["Appear"] = new[] { (0.3f, "eventAnimationCompleted", (object)"Appear") };
		AnimatorStates.Events["Use_Start"] = new[] { (0.1f, "eventAnimationTrigger", (object)new AnimationEvent { stringParameter = "use" }), (0.3f, "eventAnimationCompleted", (object)"Use_Start") };
		Artifact tailor = Tailor(Engine.Asset(() => new GameObject("WhiteCloth", typeof(HandEquipment))).GetComponent<HandEquipment>());
		Material clothes = new Material { color = Color.white };
		// In "see the tailor now" the words are see=0, the=1 and tailor=2, so the word at index 2
		// becomes a SUMMONER that creates the tailor with the level, with no required entities and
		// no requirements.
		WordsLevelsManager manager = WordsLevelTests.Play<PlayerTailor>(h => Dress(h, clothes), WordsLevelTests.Level("see the tailor now", l => {
			Word word = l.wordList[2];
			word.type = Word.Type.SUMMONER;
			word.entitiesData = new[] { new WordEntityData { entity = tailor, initializeWithLevel = true, requiredEntity = new WordEntity[0] } };
			word.requirementEntities = new RequirementData[0];
		}));
		// The spawned instance is found through its prefab; the first reference is the tailor the
		// hero uses.
		Artifact used = manager.getEntityReferencesByPrefab(tailor)[0].ToArtifact();
		TailorAI ai = used.GetComponent<TailorAI>();
		PlayerTailor hero = (PlayerTailor)manager.player;
		WalkAndUse(hero, used);
		// The screen moving to the TownFont layer within 400 frames marks it coming up; at that
		// point the hero must still be white and within ±5 of posPlayer.
		Assert.True(Engine.RunUntil(() => ai.biombo.sortingLayerName == "TownFont", 400), "the screen never came up");
		Assert.Equal(ColorsClothes.WHITE, hero.getCurrentColor());
		Assert.InRange(hero.transform.position.x, ai.posPlayer.position.x - 5f, ai.posPlayer.position.x + 5f);
		// The switch must come within 90 more frames, and it must be to red and also recolour the
		// shared material that Dress handed to the hero.
		Assert.True(Engine.RunUntil(() => hero.getCurrentColor() != ColorsClothes.WHITE, 90), "the clothes never changed");
		Assert.Equal(ColorsClothes.RED, hero.getCurrentColor());
		Assert.Equal(Color.red, clothes.color);
		// Afterwards the screen drops back to Default within 150 frames and the tailor is IDLE
		// again.
		Assert.True(Engine.RunUntil(() => ai.biombo.sortingLayerName == "Default", 150));
		Assert.Equal(WordEntityState.IDLE, State(used));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DyingPutsTheWhiteClothesBackOn()
	{
		World.Fresh();
		Material clothes = new Material { color = Color.white };
		WordsLevelsManager manager = WordsLevelTests.Play<PlayerTailor>(h => Dress(h, clothes), WordsLevelTests.Level("a red coat burns"));
		PlayerTailor hero = (PlayerTailor)manager.player;
		// changeColorClothes writes the dye colour into the shared material at once, as the next
		// assert checks.
		hero.changeColorClothes(ColorsClothes.RED);
		Assert.Equal(Color.red, clothes.color);
		int restarts = 0;
		manager.levelRestartEvent += level => restarts++;
		// The fire damage must lead to exactly one level restart within 400 frames, after which
		// both the colour and the material are white.
		hero.showDamage(WordEntity.Element.FIRE, 12);
		Assert.True(Engine.RunUntil(() => restarts == 1, 400), "the level never restarted");
		Assert.Equal(ColorsClothes.WHITE, hero.getCurrentColor());
		Assert.Equal(Color.white, clothes.color);
		Assert.Empty(Engine.Exceptions);
	}
}
