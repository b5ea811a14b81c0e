/*
 * Rebuilds a wordline's words from a list of translated-text references. changeWordlineText first
 * destroys each Word child of the wordline that no reference points to. It then walks
 * wordReferences in order, reusing the referenced Word or creating a new TextMesh-backed one. Each
 * word gets a consecutive id starting at startWordIndex and is laid out left to right. The
 * resulting list is handed back to the wordline and its parent WordsLevel so their word lists
 * match the rebuilt line.
 */
using System.Collections.Generic;
using UnityEngine;
using LorriFen.Galdano;

public class WordlineTranslator : MonoBehaviour {
	public Wordline wordline;
	public int startWordIndex;
	public List<Word> wordsInLine;
	private string layerName = "Default";
	public bool textFoldout;
	public Font font;
	public int fontSize;
	public Color fontColor = Color.white;
	private const int FONT_QUALITY_RATIO = 2;
	public float wordSpacing;
	private int layerOrder;
	public bool wordReferencesGenerated = true;
	public WordReferences[] wordReferences;
	public bool wordsLoaded;
	public string translatedText;

	public void loadWordsInLine () {
		wordsInLine = wordline.words;
	}

	public void changeWordlineText () {
		WordsLevel wordsLevel = GetComponentInParent<WordsLevel>();
		if (wordsLevel != null) {
			wordsLevel.transform.localScale = Vector3.one;
		}

		// Deletion runs before the loop and uses wordReferences to decide which existing Word
		// children survive.
		deleteUnreferencedObjects();

		Word newWord;
		List<Word> newWordsInLine = new List<Word>();

		int nextWordId = startWordIndex;
		float nextWordPositionX = 0f;
		// Words are packed left to right: each centre sits half its width past the running offset,
		// which then grows by width plus wordSpacing. With widths 2 and 1 and spacing 0.5, the
		// centres land at wordline x + 1 and x + 3.
		for (int i = 0; i < wordReferences.Length; i++) {

			// A reference with no original Word gets a new word of type NONE, coloured with
			// fontColor.
			if (wordReferences[i].originalWordReference == null) {
				
				newWord = createWord(wordReferences[i].translatedWord, 
				                       Word.Type.NONE, 
				                       nextWordId, 
				                       font, 
				                       fontSize, 
				                       FONT_QUALITY_RATIO, 
				                       fontColor);
			}
			else {
				newWord = wordReferences[i].originalWordReference;
				newWord.updateText(wordReferences[i].translatedWord, false);
				newWord.id = nextWordId;
				// A reused word keeps its current TextMesh colour instead of taking fontColor.
				newWord.updateFontAttributes(font,
				                             fontSize,
				                             FONT_QUALITY_RATIO,
				                             newWord.GetComponent<TextMesh>().color,
				                             layerName,
				                             layerOrder,
				                             false);
			}

			// Only x follows the wordline; y is always set to zero in world space.
			newWord.transform.position = new Vector2(wordline.transform.position.x 
			                                      + nextWordPositionX 
			                                      + (.5f * newWord.width), 
			                                        0f);

			nextWordPositionX += newWord.width + wordSpacing;
			newWordsInLine.Add(newWord);

			nextWordId += 1;
		}

		Debug.Log("<color=purple>newWordsInLine: " + newWordsInLine.Count + "</color>");
		wordline.updateWordList(newWordsInLine);
		wordline.GetComponentInParent<WordsLevel>().updateWordListFromWordlines();
		wordline.updateWordSpacing(wordSpacing);

		if (wordsLevel != null) {
			wordsLevel.updateWordListFromWordlines();
		}
	}

	private void deleteUnreferencedObjects () {
		Word[] wordsChildren = wordline.GetComponentsInChildren<Word>();

		for(int i = 0; i < wordsChildren.Length; i++) {
			if (!isWordReferenced(wordsChildren[i])) {
				DestroyImmediate(wordsChildren[i].gameObject);
			}
		}
	}

	private bool isWordReferenced(Word word) {
		// Matching is by reference to the original Word, so a null entry never matches a real
		// child.
		for (int i = 0; i < wordReferences.Length; i++) {
			if (wordReferences[i].originalWordReference == word) {
				return true;
			}
		}

		return false;
	}

	private Word createWord (string text, Word.Type type, int id, Font font, int fontSize, float characterSize, Color color) {
		Word textObject = createTextObject().AddComponent<Word>();

		textObject.setData(text, type, id, font, fontSize, FONT_QUALITY_RATIO, color, layerName, layerOrder);

		return textObject;
	}

	private GameObject createTextObject () {
		// base naming
		GameObject baseObject = new GameObject("base object");

		// components
		TextMesh renderer = baseObject.AddComponent<TextMesh>();

		// defaults
		renderer.alignment = TextAlignment.Center;
		renderer.anchor = TextAnchor.MiddleCenter;

		return baseObject;
	}
}
