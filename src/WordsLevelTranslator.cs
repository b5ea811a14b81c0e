/*
 * Holds Inspector state for translating a WordsLevel: the source level, the translated text and
 * language, font settings for new words, and an array of WordReferences that pairs translated
 * strings with Word objects. It holds no behaviour; flags record how far the work has gone.
 */
using UnityEngine;
using System;
using LorriFen.Galdano;

public class WordsLevelTranslator : MonoBehaviour
{
    public WordsLevel originalLevel;

    public bool levelLoadedFlag;

    public bool languageFoldout;
    public string translatedText;
    public GameController.LanguageGame translatedLanguage;

    public bool textFoldout;
    public GameObject wordPrefab;
    public Font font;
    public int fontSize;
    [Range(1, 1000)]
    public int fontQualityRatio = 2;                                          //Ratio de calidad de la fuente mientras mas grande el ratio mas calidad tendra la fuente.
    public Color fontColor = Color.white;                                     //Color de la fuente.
    public float wordSpacing;

    public bool wordsTableGenerated;
    public WordReferences[] wordReferences;

    public bool levelTranslatedFlag;

    public WordsLevel translatedLevel;


    public ShowLevelOption showLevelOption;
}

[Serializable]
public class WordReferences
{
    public string translatedWord;
    public Word originalWordReference;
    /// <summary>
    /// Because of HideInInspector, marked is still serialized but is not drawn in the Inspector.
    /// </summary>
    [HideInInspector]
    public bool marked;
    /// <summary>
    /// marked defaults to false, so callers pass only the string and the Word unless they need the
    /// flag set.
    /// </summary>
    public WordReferences(string stringWord, Word wordReference, bool isMarked = false)
    {
        translatedWord = stringWord;
        originalWordReference = wordReference;
        marked = isMarked;
    }
}
