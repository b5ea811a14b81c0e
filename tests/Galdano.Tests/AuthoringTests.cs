/*
 * Exercises the authoring tools: the translator screen, the level creators, the inspector fixers,
 * the town initializer and the inventory. Each test builds its scene objects inside Engine.Setup,
 * so they wake only afterwards, then drives them through GUI clicks, typed text, sent messages or
 * direct method calls. Most tests read the result back as joined word lines, positions, colors or
 * files. The translator test also saves its data and then rebuilds the scene with
 * World.Fresh(keepData: true) to check that the saved state loads back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static World;

public class AuthoringTests
{
	/// <summary>
	/// The passage has 15 tokens, and at a line width of 12 it breaks into the five lines that the
	/// creator and translator tests expect.
	/// </summary>
	const string Passage = "the sword and torch lit the barrel of gunpowder for fireworks while a soldier waited";

	// The inspector's tools build scene content in the editor, where no Awake runs: here the built objects wake after it, as when the scene plays.
	static void InEditor(System.Action action) { Engine.Setup(action); }

	/// <summary>
	/// Joins each wordline of the level in the level's own line order, with words in line order and
	/// one space between them.
	/// </summary>
	static string[] Lines(WordsLevel level) { return level.wordlines.Select(l => string.Join(" ", l.words.Select(w => w.text))).ToArray(); }

	/// <summary>
	/// One frame is run after the click so that the GUI acts on it before the next check.
	/// </summary>
	static void Press(string label) { Gui.Click(label); Engine.RunFrames(1); }

	/// <summary>
	/// Throws if no Word with that text exists. For a repeated text such as "the", which match is
	/// returned depends on the find order.
	/// </summary>
	static Word Word(string text) { return Object.FindObjectsOfType<Word>().First(w => w.text == text); }

	/// <summary>
	/// Reads every wordline in the scene ordered by id, for scenes where the test holds no level
	/// reference.
	/// </summary>
	static string[] Lines() { return Object.FindObjectsOfType<Wordline>().OrderBy(l => l.id).Select(l => string.Join(" ", l.words.Select(w => w.text))).ToArray(); }

	static GameObject MainCamera()
	{
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>().orthographic = true;
		return cam;
	}

	// The translator scene: a main camera and the screen with its inspector values; then stage 1, level 2 loaded.
	static void TranslatorScene()
	{
		Engine.Setup(() => {
			MainCamera();
			TranslatorWriterUtility screen = new GameObject("Translator").AddComponent<TranslatorWriterUtility>();
			Set(screen, "_textBackground", new GameObject("Text Background"));
			// The private inspector fields are set before the scene wakes; the max line width of
			// 12 is what justified lines must span.
			Set(screen, "_maxLineWidth", 12f);
			Set(screen, "_font", new Font());
			Set(screen, "_fontSize", 10);
			Set(screen, "_fontQualityRatio", 1);
			Set(screen, "_fontColor", Color.white);
			Set(screen, "_wordSpacing", 1f);
			Set(screen, "_lineHeight", 2f);
			Set(screen, "_directoryDocumentPath", "LevelsLocation.xml");
		});
		Engine.RunFrames(1);
		Press("1. Dream");
		// Selects stage "1. Dream" and level 2 and loads its saved data, which is how the reload
		// step finds what the first pass saved.
		Press("Level 2");
		Press("Load Level Data");
	}

	[Fact]
	public void TypedPassageBecomesJustifiedLinesAndTaggedLevelLoadsBack()
	{
		World.Fresh();
		TranslatorScene();
		Press("French");
		Gui.Type(Passage);
		Press("Create Level Text");
		string[] lines = { "the sword and torch", "lit the barrel of", "gunpowder for", "fireworks while a", "soldier waited" };
		Assert.Equal(lines, Lines());
		Wordline first = Object.FindObjectsOfType<Wordline>().First(l => l.id == 0);
		// A justified first line runs from its first word's left side to its last word's right
		// side across exactly the 12-unit width, to three decimal places.
		Assert.Equal(12f, first.lastWord.rightSidePosition.x - first.firstWord.leftSidePosition.x, 3);

		// A term is tagged by clicking its word, which sends OnMouseDown, and then pressing the
		// button with the term's name.
		foreach (string term in new[] { "sword", "torch", "barrel", "gunpowder", "fireworks", "soldier" })
		{
			Word(term).SendMessage("OnMouseDown");
			Press(term);
		}
		Assert.Equal(Color.red, Word("soldier").GetComponent<TextMesh>().color);
		Press("Save Location Info");
		Assert.True(Gui.Shown("Level localization saved !"));
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "LevelsLocation.xml")));
		Assert.Empty(Engine.Exceptions);

		// keepData keeps the saved file across the reset, so the second scene must rebuild the
		// same lines, the French choice and each word's color, with the untagged "waited" left
		// white.
		World.Fresh(keepData: true);
		TranslatorScene();
		Assert.Equal(lines, Lines());
		Assert.True(Gui.Shown("French"));
		Assert.Equal(Color.green, Word("gunpowder").GetComponent<TextMesh>().color);
		Assert.Equal(Color.red, Word("soldier").GetComponent<TextMesh>().color);
		Assert.Equal(Color.white, Word("waited").GetComponent<TextMesh>().color);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TextNeedsALanguageAndAPassageAndSavingNeedsEveryTermTagged()
	{
		World.Fresh();
		TranslatorScene();
		Press("Create Level Text");
		Assert.True(Gui.Shown("Select a Localization Language."));
		Press("French");
		Press("Create Level Text");
		Assert.True(Gui.Shown("Add localization to the Textbox above."));
		Assert.Empty(Object.FindObjectsOfType<Word>());
		// The missing-passage message is gone after 130 frames.
		Engine.RunFrames(130);
		Assert.False(Gui.Shown("Add localization to the Textbox above."));

		Gui.Type(Passage);
		Press("Create Level Text");
		Word("sword").SendMessage("OnMouseDown");
		Press("sword");
		// With only "sword" tagged, saving is refused with a message and no file is written.
		Press("Save Location Info");
		Assert.True(Gui.Shown("Asign all Interactive words to the Level Text"));
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "LevelsLocation.xml")));
		Assert.Empty(Engine.Exceptions);
	}

	// A creator as the inspector holds it: text 10 high, 12 wide lines, spacing 1.
	static WordsLevelCreator Creator(WordsLevelCreator.LevelArchitecture architecture, string text, params string[] rows)
	{
		WordsLevelCreator creator = null;
		Engine.Setup(() => {
			MainCamera();
			creator = new GameObject("Creator").AddComponent<WordsLevelCreator>();
		});
		// These fields are set after Setup has returned, and so after the creator has woken.
		creator.levelArchitecture = architecture;
		creator.levelName = "Dream 1";
		creator.levelText = text;
		creator.textByLines = rows;
		creator.textSetup = new WordsLevel.TextSetup(new Font(), 10, 1, Color.white, 1f, 12f, 2f, 4f, true, "Default", 0);
		creator.collidersSetup = new WordsLevel.CollidersSetup(0f, 1f, 1f);
		return creator;
	}

	[Fact]
	public void WordsLevelFromATextHasOneWordPerTokenOnItsLines()
	{
		World.Fresh();
		// Leading and trailing spaces create no empty words: the tokens match the passage split on
		// single spaces, with ids 0 to 14.
		WordsLevelCreator creator = Creator(WordsLevelCreator.LevelArchitecture.PARAGRAPH, "  " + Passage + " ");
		InEditor(creator.createWordsLevel);
		WordsLevel level = Get<WordsLevel>(creator, "_levelController");
		Assert.Equal(Passage.Split(' '), level.wordList.Select(w => w.text));
		Assert.Equal(Enumerable.Range(0, 15), level.wordList.Select(w => w.id));
		Assert.Equal(new[] { "the sword and torch", "lit the barrel of", "gunpowder for", "fireworks while a", "soldier waited" }, Lines(level));
		Assert.All(level.wordlines, l => Assert.Equal(l.transform, l.floorLine.transform.parent));
		// Each floor line is parented to its wordline, and the EndOfLevel object sits under the
		// fifth and last line.
		Assert.Equal(level.wordlines[4].transform, level.GetComponentInChildren<EndOfLevel>().transform.parent);
		Engine.RunFrames(1);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LoadedRowsLevelUpdatesItsWordListByLines()
	{
		World.Fresh();
		// The double space in the second row must not yield an empty word.
		WordsLevelCreator creator = Creator(WordsLevelCreator.LevelArchitecture.ROWS, null, "one two", "three  four five");
		InEditor(creator.createWordsLevel);
		WordsLevelCreator editor = Creator(WordsLevelCreator.LevelArchitecture.PARAGRAPH, null);
		editor.wordsLevel = Get<WordsLevel>(creator, "_levelController");
		InEditor(() => {
			editor.loadLevel();
			editor.showLineIndex = 1;
			editor.deleteLastWordInList();
			editor.updateWordListByWordlines();
		});
		Assert.Equal(4, editor.numWords);
		Assert.Equal(new[] { "one two", "three four" }, Lines(editor.wordsLevel));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void WordsLevelIsNotCreatedWithoutWords()
	{
		World.Fresh();
		WordsLevelCreator creator = Creator(WordsLevelCreator.LevelArchitecture.PARAGRAPH, "   ");
		InEditor(creator.createWordsLevel);
		creator.levelArchitecture = WordsLevelCreator.LevelArchitecture.ROWS;
		// A row set with one blank row, and an empty row set, must both leave the creator without
		// a level.
		foreach (string[] lines in new[] { new[] { "one", " " }, new string[0] })
		{
			creator.textByLines = lines;
			InEditor(creator.createWordsLevel);
			Assert.False(creator.wordLevelCreated);
			Assert.Null(Get<WordsLevel>(creator, "_levelController"));
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFirstWordWiderThanTheLineGetsALineOfItsOwn()
	{
		World.Fresh();
		WordsLevelCreator creator = Creator(WordsLevelCreator.LevelArchitecture.PARAGRAPH, "incomprehensibilitiesofthewall and the sword");
		InEditor(creator.createWordsLevel);
		WordsLevel level = Get<WordsLevel>(creator, "_levelController");
		// A first word longer than the 12-unit width is not split: it takes a line of its own, and
		// the rest wraps as usual.
		Assert.Equal(new[] { "incomprehensibilitiesofthewall", "and the sword" }, Lines(level));
		Assert.True(creator.wordLevelCreated);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TranslatedLineReLaysItsWords()
	{
		World.Fresh();
		WordsLevelCreator creator = Creator(WordsLevelCreator.LevelArchitecture.PARAGRAPH, Passage);
		InEditor(creator.createWordsLevel);
		WordsLevel level = Get<WordsLevel>(creator, "_levelController");
		Wordline line = level.wordlines[0];
		WordlineTranslator translator = line.gameObject.AddComponent<WordlineTranslator>();
		translator.wordline = line;
		translator.font = new Font();
		translator.fontSize = 10;
		translator.wordSpacing = 1f;
		translator.loadWordsInLine();
		Assert.Equal(4, translator.wordsInLine.Count);

		Word the = translator.wordsInLine[0], sword = translator.wordsInLine[1], torch = translator.wordsInLine[3];
		// Five translations replace the first line's four words. The, sword and torch are reused
		// for la, espada and antorcha, while the two null references add new words, and "and" has
		// no reference.
		translator.wordReferences = new[] {
			new WordReferences("la", the), new WordReferences("espada", sword), new WordReferences("y", null),
			new WordReferences("la", null), new WordReferences("antorcha", torch) };
		InEditor(translator.changeWordlineText);
		Assert.Equal("la espada y la antorcha", Lines(level)[0]);
		// The rebuilt line numbers its five words 0 to 4. The level list starts with them and is
		// followed by "lit", so the later lines stay in place.
		Assert.Equal(Enumerable.Range(0, 5), line.words.Select(w => w.id));
		Assert.Equal(new[] { "la", "espada", "y", "la", "antorcha", "lit" }, level.wordList.Take(6).Select(w => w.text));
		for (int i = 1; i < 5; i++)
		{
			// Each new word sits one spacing unit after the word before it, at the line's height.
			Assert.Equal(1f, line.words[i].leftSidePosition.x - line.words[i - 1].rightSidePosition.x, 3);
			Assert.Equal(line.transform.position.y, line.words[i].transform.position.y, 3);
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BossLevelPutsTheSecondTextOnTheFirstLine()
	{
		World.Fresh();
		BossLevelCreator creator = null;
		Engine.Setup(() => {
			MainCamera();
			new GameObject("WordsLevelsManager").AddComponent<WordsLevelsManager>();
			creator = new GameObject("Boss Creator").AddComponent<BossLevelCreator>();
		});
		creator.levelName = "Murdock";
		creator.font = new Font();
		creator.fontSize = 10;
		creator.layerName = "Default";
		creator.wordPrefab = Engine.Asset(() => { GameObject word = new GameObject("Word"); word.AddComponent<TextMesh>(); return word; });
		creator.sideMargin = creator.wordSpacing = 1f;
		creator.lineHeight = 3f;
		creator.firstText = "run from the dragon";
		creator.secondText = "the dragon comes";
		InEditor(creator.createWordsLevel);
		WordsLevel level = Get<WordsLevel>(creator, "_levelController");
		Assert.Equal(new[] { "the dragon comes", "run from the dragon" }, Lines(level));
		Assert.Equal(new[] { 1.5f, -1.5f }, level.wordlines.Select(l => l.transform.position.y));
		// With an orthographic half-height of 5, the view's left edge is at -5 × aspect, and the
		// side margin of 1 moves the first word in from it. The level holds 3 + 4 = 7 words.
		Assert.Equal(1f - 5f * Camera.main.aspect, level.wordlines[1].firstWord.leftSidePosition.x, 3);
		Assert.Equal(7, level.wordList.Count);
		Engine.RunFrames(1);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void InspectorFixesMakeWordsAndFloorReferences()
	{
		World.Fresh();
		WordsLevelCreator creator = Creator(WordsLevelCreator.LevelArchitecture.PARAGRAPH, "one two");
		InEditor(creator.createWordsLevel);
		WordsLevel level = Get<WordsLevel>(creator, "_levelController");
		// Passing a default FloorLine clears the line's floor reference, which the fixer's message
		// must set again under the wordline.
		level.wordlines[0].setConstructionData(default(FloorLine));
		FloorLineFixer fixer = new GameObject("Fixer").AddComponent<FloorLineFixer>();
		fixer.wordsLevel = level;
		fixer.SendMessage("fixFloorLineReference");
		Assert.Equal(level.wordlines[0].transform, level.wordlines[0].floorLine.transform.parent);

		TestCreateTextMesh texts = new GameObject("Texts").AddComponent<TestCreateTextMesh>();
		texts.text = " call me maybe ";
		texts.SendMessage("createParagragh");
		// The paragraph's words become objects named after them; "maybe" lands at x 6 and the text
		// size is 20.
		Assert.Equal(new Vector3(6, 0, 0), GameObject.Find("maybe").transform.position);
		Assert.Equal(20, GameObject.Find("call").GetComponent<TextMesh>().fontSize);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TownInitializerDisablesTheSceneAndEnablesItAgain()
	{
		World.Fresh();
		TownInitializer town = null;
		GameObject npc = null, cam = null;
		Engine.Setup(() => {
			cam = MainCamera();
			cam.AddComponent<TrialVersion>();
			npc = new GameObject("Npc");
			npc.AddComponent<TrialVersion>();
			npc.AddComponent<TestItems>();
			town = new GameObject("Town").AddComponent<TownInitializer>();
		});
		town.detectMonobehabiourObjects();
		// Only the object carrying TestItems is collected and deactivated. The camera also carries
		// TrialVersion but is left active.
		Assert.Equal(new[] { npc }, town.sceneObjects);
		Assert.False(npc.activeSelf);
		Assert.True(cam.activeSelf);
		town.enableMonobehabiourObjects();
		Assert.True(npc.activeSelf);
	}

	static GameObject UiChild(GameObject parent, string name, System.Type type)
	{
		GameObject child = new GameObject(name);
		// Passing false keeps the child's local values rather than its world position, as UI
		// children are usually parented.
		child.transform.SetParent(parent.transform, false);
		child.AddComponent(type);
		return child;
	}

	static Item NewItem(string name, Item.Type type)
	{
		Item item = Engine.Asset(() => new GameObject(name)).AddComponent<Item>();
		item.type = type;
		item.xsSprite = new Sprite { name = name + " xs" };
		item.lgSprite = new Sprite { name = name + " lg" };
		item.description = "A " + name;
		return item;
	}

	[Fact]
	public void AddedItemsShowOnTheirTypesPagesAndTheInventoryActionsMoveThroughThem()
	{
		World.Fresh();
		// The inventory loads its canvas from this path: a grid of 8 cells plus the large view,
		// type, name and description fields.
		Engine.RegisterPrefab("Prefabs/Inventory/CanvasInventory", Engine.Asset(() => {
			GameObject canvas = new GameObject("CanvasInventory");
			canvas.AddComponent<Canvas>();
			Grid grid = UiChild(canvas, "Grid", typeof(GridLayoutGroup)).AddComponent<Grid>();
			for (int i = 0; i < 8; i++) UiChild(grid.gameObject, "Cell", typeof(Image)).AddComponent<Cell>();
			grid.itemView = UiChild(canvas, "View", typeof(Image)).GetComponent<Image>();
			grid.typeText = UiChild(canvas, "Type", typeof(Text)).GetComponent<Text>();
			grid.descriptionText = UiChild(canvas, "Description", typeof(Text)).GetComponent<Text>();
			grid.nameText = UiChild(canvas, "Name", typeof(Text)).GetComponent<Text>();
			return canvas;
		}));
		Item sword = NewItem("sword", Item.Type.WEAPON), bow = NewItem("bow", Item.Type.WEAPON), wolf = NewItem("wolf", Item.Type.ENEMIE);
		Engine.Setup(() => {
			new GameObject("Rewired Input Manager").AddComponent<Rewired.InputManager>();
			new GameObject("Inventory").AddComponent<Inventory>();
			new GameObject("TestItems").AddComponent<TestItems>().list = new List<Item> { sword, bow, wolf, NewItem("coin", Item.Type.COLLECTABLE) };
		});
		Engine.RunFrames(1);
		Grid shown = Inventory.instance._grid;
		// The grid stays hidden until open is called.
		Assert.False(shown.gameObject.activeInHierarchy);

		Inventory.instance.open();
		Image[] cells = shown.GetComponentsInChildren<Cell>().Select(c => c.GetComponent<Image>()).ToArray();
		// Opening shows the weapons page first, with bow selected: its name and its large sprite
		// fill the detail fields.
		Assert.Equal(new[] { bow.xsSprite }.Concat(Enumerable.Repeat(sword.xsSprite, 7)), cells.Select(c => c.sprite));
		Assert.Equal("WEAPON", shown.typeText.text);
		Assert.Equal("bow", shown.nameText.text);
		Assert.Equal(bow.lgSprite, shown.itemView.sprite);
		InputPauseTests.press("PageRight");
		// The second page clears the cells it does not fill to null.
		Assert.Equal(new[] { sword.xsSprite, sword.xsSprite, null, null, null, null, null, null }, cells.Select(c => c.sprite));
		InputPauseTests.press("TypeRight");
		Assert.Equal("ENEMIE", shown.typeText.text);
		Assert.Equal(wolf.xsSprite, cells[0].sprite);
		InputPauseTests.press("TypeLeft", 2); // back over the weapons to the last type
		Assert.Equal("COLLECTABLE", shown.typeText.text);
		InputPauseTests.press("MoveRightInventory");
		// The cursor cell turns cyan, and selecting it turns it green; BackToMenu then hides the
		// grid.
		Assert.Equal(Color.cyan, cells[1].color);
		InputPauseTests.press("SelectItem");
		Assert.Equal(Color.green, cells[1].color);
		InputPauseTests.press("BackToMenu");
		Assert.False(shown.gameObject.activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}
}
