/*
 * An in-game editor panel, drawn with Unity's immediate-mode GUI, for writing a translated version
 * of a level's text. It lays that text out as word objects in the scene, lets the user tag words
 * with interactive terms, and stores the result in an XML document. OnGUI redraws the panel on
 * every GUI event and sends button presses to loading, creating, re-laying-out, deleting and
 * saving. The flags _loadedData and _textCreated decide which controls are enabled. Building text
 * creates one Word with a WordSelectorInTranslator per space-separated token in _wordList, groups
 * them into Wordline objects in _wordlines, and positions those lines. The selectors receive this
 * object in initialize, and registerSelectedWord and unregisterSelectedWord keep the set of
 * selected words that an interactive-term button tags.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LorriFen.Galdano;

public class TranslatorWriterUtility : TranslatorUtility
{
    /// <summary>
    /// Parent of every Wordline built here. If it is left unassigned, createLevelTextByString
    /// creates it as "Level Text" before the first line is parented to it.
    /// </summary>
    [SerializeField]private GameObject _textContainer;
    /// <summary>
    /// Its active state follows _textCreated and is set each time showCreationOrDeleteButton runs.
    /// </summary>
    [SerializeField]private GameObject _textBackground;
    /// <summary>
    /// Wrap limit, in the same units as Word.width. A line closes when the next word's right edge
    /// would pass it, and adjustWordlinesPosition shifts every line left by half of it.
    /// </summary>
    [SerializeField]private float _maxLineWidth;
    [SerializeField]private Font _font;
    [SerializeField]private int _fontSize;
    /// <summary>
    /// Passed to Word as its characterAspect argument, both when words are created and when
    /// updateFontAttributes refreshes them.
    /// </summary>
    [SerializeField]private int _fontQualityRatio;
    [SerializeField]private Color _fontColor;
    /// <summary>
    /// Gap added after each word during layout. The slider keeps it between 1 and 3 in steps of
    /// 0.1, and loading a saved level replaces it with the stored value.
    /// </summary>
    [SerializeField]private float _wordSpacing;
    /// <summary>
    /// Y of the first line; each later line sits _lineHeight lower, as adjustWordlinesPosition
    /// shows.
    /// </summary>
    [SerializeField]private float _verticalOffset;
    [SerializeField]private float _lineHeight;
    /// <summary>
    /// File name combined with the persistent data folder in directoryDocumentPath.
    /// </summary>
    [SerializeField]private string _directoryDocumentPath;
    
    /// <summary>
    /// One selector per word, in token order. A word's index here is the id written to the XML, so
    /// this order must match the tokens of _localizationText.
    /// </summary>
    private List<WordSelectorInTranslator> _wordList;
    /// <summary>
    /// Line objects from top to bottom. updateLevelTextByParameters reuses them by index and
    /// destroys any left over.
    /// </summary>
    private List<Wordline> _wordlines;
    /// <summary>
    /// Index into _languageNames, where 0 is the placeholder prompt, so creating text needs 1 or
    /// more. A saved language missing from the list loads as -1, which selects no entry.
    /// </summary>
    private int _languageIndexSelected;
    private int _wordIndexSelected;
    /// <summary>
    /// Entry 0 is a pseudo-term used to clear a word's tag. Saving checks, and loading matches,
    /// only entries 1 onward.
    /// </summary>
    private InteractiveWord[] _interactiveWords;
    private InteractiveWord _selectedInteractiveWord;
    private bool _textCreated;
    private bool _availableToUpdate;
    private bool _justifyText = true;
    private Vector2 _stageScrollPosition;
    private Vector2 _levelScrollPosition;
    private Vector2 _languageScrollPosition;
    private string _localizationText = string.Empty;
    private string _commentaryText = string.Empty;
    private bool _loadedData;
    /// <summary>
    /// Words registered by their selectors as selected; emptied each time an interactive-term
    /// button applies its term.
    /// </summary>
    private List<WordSelectorInTranslator> _selectedWords;
    private bool _showingTextReferences;
    private bool _deleteWordsConfirmationActivated;
    private bool _showUpdateLevelText;
    private float _previousWordSpacing;
    private bool _showingCreateTextMessage;
    private bool _showingSaveActionMessage;
    private bool _showingClearAllReferencesConfirmation;

    /// <summary>
    /// -1 leaves the grid without a selection and keeps Load disabled. The index, not the name, is
    /// what the XML stores.
    /// </summary>
    private int _stageIndexSelected = -1;
    private string[] _stageNames = new string[] { "1. Dream", "2. Murdock First Fight", "3. Murdock Revenge", "4. cosa", "5. cosa", "6. cosa", "7. cosa", "8. cosa", "9. cosa", "10. cosa" };
    private int _levelIndexSelected = -1;
    private string[] _levelNames = new string[] { "Level 1", "Level 2", "Level 3" };
    private string[] _languageNames = new string[] { "--- select language ---", "French", "Italian", "German", "Spanish", "Russian" };
    /// <summary>
    /// 0 to 2 pick the create-text warning to show, and -1 shows none.
    /// </summary>
    private int _createTextMessageIndex = -1;
    /// <summary>
    /// 0 means some terms are unassigned, 1 means the save succeeded.
    /// </summary>
    private int _saveLocationMessageIndex = -1;

    /// <summary>
    /// An interactive term with its rich-text color and the words tagged with it. Because this is a
    /// struct holding a list reference, every copy shares the same list, so references added or
    /// removed through any copy are seen by the entry kept in _interactiveWords. A
    /// default-constructed value has a null list.
    /// </summary>
    public struct InteractiveWord
    {
        public string originalText;
        public string color;
        public List<WordSelectorInTranslator> referencedWords;

        public InteractiveWord(string ot, string c)
        {
            originalText = ot;
            color = c;
            referencedWords = new List<WordSelectorInTranslator>();
        }

        public void addReference(WordSelectorInTranslator word)
        {
            // Repeated adds are ignored, so Count is the number of distinct tagged words.
            if (!referencedWords.Contains(word)) 
            { 
                referencedWords.Add(word); 
            }
        }

        public void removeReference(WordSelectorInTranslator word)
        {
            if (referencedWords.Contains(word))
            {
                referencedWords.Remove(word);
            }
        }

        public bool hasWordsReferenced
        {
            get { return referencedWords.Count > 0; }
        }
    }

    /// <summary>
    /// Builds the selection list and the fixed term table used by the term buttons, saving and
    /// loading. The color strings are placed straight into rich-text color tags.
    /// </summary>
    private void Start()
    {
        _selectedWords = new List<WordSelectorInTranslator>();
        
        _interactiveWords = new InteractiveWord[7];
        _interactiveWords[0] = new InteractiveWord("-- clear reference --", "white");
        _interactiveWords[1] = new InteractiveWord("sword", "green");
        _interactiveWords[2] = new InteractiveWord("torch", "green");
        _interactiveWords[3] = new InteractiveWord("barrel", "green");
        _interactiveWords[4] = new InteractiveWord("gunpowder", "green");
        _interactiveWords[5] = new InteractiveWord("fireworks", "green");
        _interactiveWords[6] = new InteractiveWord("soldier", "red");
    }

    /// <summary>
    /// Every Begin call below needs its matching End in the same pass, and GUI.enabled affects
    /// every control drawn after it until it is set again.
    /// </summary>
    void OnGUI()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Space(10);
        
        GUILayout.BeginVertical();
        GUILayout.Space(10);

        GUILayout.Label("<b>Select Stage and Level:</b>");
        GUILayout.BeginHorizontal();
        // The scroll position must be stored back, or the view returns to the top on each pass.
        _stageScrollPosition = GUILayout.BeginScrollView(_stageScrollPosition, false, true, GUILayout.MaxHeight(80), GUILayout.MinWidth(270));
        _stageIndexSelected = GUILayout.SelectionGrid(_stageIndexSelected, _stageNames, 1);
        GUILayout.EndScrollView();
        _levelScrollPosition = GUILayout.BeginScrollView(_levelScrollPosition, false, false, GUILayout.MaxHeight(80), GUILayout.MinWidth(130));
        _levelIndexSelected = GUILayout.SelectionGrid(_levelIndexSelected, _levelNames, 1);
        GUILayout.EndScrollView();
        GUILayout.EndHorizontal();

        // Load is enabled only once both a stage and a level are picked, and GUI.enabled is reset
        // right after so later controls aren't affected.
        GUI.enabled = false;
        if (_stageIndexSelected != -1 && _levelIndexSelected != -1) { GUI.enabled = true; }
        if (GUILayout.Button("Load Level Data")) { loadWordsLevelData(_stageIndexSelected, _levelIndexSelected); }
        GUI.enabled = true;

        GUILayout.Space(30);
        if (_loadedData)
        {
            // Fixed pixel rectangle drawn behind the left column; it doesn't take part in the
            // layout.
            GUI.Box(new Rect(5, 150, 410, 870), string.Empty);
            showOriginalText();
            GUILayout.Space(10);
            showLocalizationTips();
        }
        GUILayout.EndVertical();
        GUILayout.Space(40);

        GUILayout.BeginVertical();
        
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        GUILayout.Space(10);
        
        // Language and text input can be edited only between loading and creating text. Once words
        // exist, the text stays locked until it is deleted.
        GUI.enabled = false;
        if (_loadedData) { GUI.enabled = true; }
        if (_textCreated) { GUI.enabled = false; }
        showLanguageSelection();
        
        GUILayout.Space(10);
        GUILayout.Label("<b>Localization text input:</b>");
        _localizationText = GUILayout.TextArea(_localizationText, GUILayout.MaxWidth(400), GUILayout.MinHeight(130));
        GUI.enabled = true;
        
        GUILayout.Space(5);
        GUILayout.BeginHorizontal();
        // The create/delete button row is replaced by a Yes/No prompt until that prompt is
        // answered.
        if (!_deleteWordsConfirmationActivated) { showCreationOrDeleteButton(); }
        else { showDeleteWordsConfirmation(); }
        GUI.enabled = true;
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        GUILayout.Space(10);

        GUILayout.BeginVertical();
        GUILayout.Space(20);
        GUI.enabled = false;
        if (_loadedData) { GUI.enabled = true; }

        GUILayout.Label("<b>Text Parameters:</b>");
        GUILayout.BeginHorizontal();
        GUILayout.Label("Words spacing:  ");
        // Clearing GUI.changed first means the check below reacts only to the slider, not to edits
        // drawn earlier in this pass.
        GUI.changed = false;
        _wordSpacing = GUILayout.HorizontalSlider(_wordSpacing, 1, 3, GUILayout.MaxWidth(130));
        if (GUI.changed)
        {
            // Rounds to one decimal, for example 1.27 becomes 13 / 10 = 1.3, and flags that the
            // laid-out text no longer matches the spacing.
            _wordSpacing =Mathf.Round(_wordSpacing * 10) / 10;
            _showUpdateLevelText = true;
        }
        GUILayout.Label(" (" + _wordSpacing + ")");
        GUI.enabled = true;
        GUILayout.EndHorizontal();

        GUILayout.Space(10);
        // Appears only after a spacing change while text exists. It re-lays-out the existing words
        // instead of rebuilding them.
        if (_textCreated && _showUpdateLevelText && GUILayout.Button("Update Level Text")) { updateLevelTextByParameters(); }
        
        GUILayout.Space(70);
        showSaveLocationButton();

        GUILayout.EndVertical();

        GUILayout.Space(40);

        GUILayout.BeginVertical();
        GUILayout.Space(10);
        GUI.enabled = false;
        if (_loadedData) { GUI.enabled = true; }

        // This gate replaces the one set just above, so the comment box is editable only while
        // level text exists.
        GUI.enabled = false;
        if (_textCreated) { GUI.enabled = true; }
        GUILayout.Space(10);
        GUILayout.Label("<b>Localization comments: (Optional, In English)</b>");
        _commentaryText = GUILayout.TextArea(_commentaryText, GUILayout.MaxWidth(300), GUILayout.MinHeight(100));
        GUI.enabled = true;
        
        GUILayout.EndVertical();


        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        
        GUILayout.Space(-15);
        GUILayout.BeginVertical();
        GUILayout.Space(50);
        
        if (_loadedData)
        {

            GUI.Box(new Rect(425, 320, 220, 700), string.Empty);
            showInteractiveWords();
            GUILayout.Space(20);

            if(GUILayout.Button("Hide/Show all references", GUILayout.MaxWidth(200))) { showOrHideTextReferences(); }
            GUILayout.Space(10);
            if (GUILayout.Button("Clear all references", GUILayout.MaxWidth(200))) { _showingClearAllReferencesConfirmation = true; }
            
            // The Yes/No prompt stays under the buttons until one of its answers clears the flag.
            if (_showingClearAllReferencesConfirmation) { showClearAllReferencesConfirmation(); }
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// The parameters aren't read. readFromDirectoryXML uses the selected-index fields, which hold
    /// the same values when the Load button calls this. _loadedData turns on even when nothing is
    /// found in the file.
    /// </summary>
    void loadWordsLevelData(int stageIndex, int levelIndex)
    {
        _commentaryText = string.Empty;
        _localizationText = string.Empty;
        _showingClearAllReferencesConfirmation = false;
        _showingCreateTextMessage = false;
        _showingSaveActionMessage = false;
        _showingTextReferences = false;
        readFromDirectoryXML();
       
       _loadedData = true;

    }

    /// <summary>
    /// Restores the language, spacing, comment and text of the selected stage and level, rebuilds
    /// the words, and then re-tags them. The level is found without regard to language.
    /// </summary>
    void readFromDirectoryXML()
    {
        // Nothing was saved yet: the level starts without location text.
        if (!File.Exists(directoryDocumentPath)) { return; }

        XmlDocument xml = new XmlDocument();
        // A null resolver keeps Load from fetching any external DTD or entity the file refers to.
        xml.XmlResolver = null;
        xml.Load(directoryDocumentPath);

        // The level's last saved entry wins (a save moves its entry to the end).
        XmlNodeList levels = xml.SelectNodes("/levels/level[@stage='" + _stageIndexSelected + "'][@level='" + _levelIndexSelected + "']");
        if (levels.Count == 0) { return; }
        XmlElement level = (XmlElement)levels[levels.Count - 1];

        // Existing words are removed before the rebuild, so the new _wordList starts from the
        // saved tokens and the stored ids line up with it.
        if (_textCreated) { deleteAllWords(); }
        _languageIndexSelected = System.Array.IndexOf(_languageNames, level.GetAttribute("language"));
        // Reads the culture-independent form written by saveLevelLocationInXML. It is set before
        // createLevelTextByString so the words are laid out at the saved spacing.
        _wordSpacing = XmlConvert.ToSingle(level.GetAttribute("wordSpacing"));
        // Both child elements must exist; saveLevelLocationInXML always writes them, even when
        // they are empty.
        _commentaryText = level["comment"].InnerText;
        _localizationText = level["text"].InnerText;
        createLevelTextByString(_localizationText);

        // Each saved word's id indexes the rebuilt _wordList, so it must stay within the token
        // count of the stored text. A reference that matches no term from index 1 on is skipped.
        foreach (XmlElement word in level.GetElementsByTagName("word"))
        {
            for (int i = 1; i < _interactiveWords.Length; i++)
            {
                if (_interactiveWords[i].originalText == word.GetAttribute("reference")) { _wordList[XmlConvert.ToInt32(word.GetAttribute("id"))].setTranslationData(_interactiveWords[i]); }
            }
        }
    }

    /// <summary>
    /// The document of every level's location text, under the persistent data folder unless the
    /// path set in the inspector is absolute.
    /// </summary>
    string directoryDocumentPath
    {
        get { return Path.Combine(Application.persistentDataPath, _directoryDocumentPath); }
    }

    void showOriginalText()
    {
        GUILayout.Label("<b>Original text:</b>");

        // Static source text; its green and red highlights match the colors in the term table.
        GUILayout.Label("Haimrik was inside the book with the <color=green>sword</color> he needed, as well");
        GUILayout.Label("as the tavern’s <color=green>torch</color> and the <color=green>barrel</color> containing <color=green>gunpowder</color> for the");
        GUILayout.Label("<color=green>fireworks</color>. Unfortunately, the enemy <color=red>soldiers</color> were also there.");
    }

    void showLocalizationTips()
    {
        GUILayout.Label("<b>Localization tips:</b>");
       
        GUILayout.Label("<b>-</b> la cosa debe ir en la misma linea de la otra cosa.");
        GUILayout.Label("<b>-</b> la cosa no debe ir al inicio de la linea.");
        GUILayout.Label("<b>-</b> la cosa debe ir a minimo 2 palabras de distancia de la otra cosa.");
    }

    void showInteractiveWords()
    {
        GUILayout.Label("<b>Interactive words:</b>", GUILayout.MaxWidth(200));
        
        GUI.enabled = false;
        if (_textCreated) { GUI.enabled = true; }
        // One button per term, including the clear entry. All of them are disabled until text
        // exists.
        for (int i = 0; i < _interactiveWords.Length; i++)
        {
            if (GUILayout.Button("<color=" + _interactiveWords[i].color + ">" + _interactiveWords[i].originalText + "</color>", GUILayout.MaxWidth(200)))
            {
                selectInteractiveWord(_interactiveWords[i]);
            }
        }
        GUI.enabled = true;

    }

    /// <summary>
    /// Does nothing when no words exist; otherwise it flips the flag and passes the new state to
    /// every selector.
    /// </summary>
    void showOrHideTextReferences()
    {
        if (_wordList == null || _wordList.Count == 0) { return; }

        _showingTextReferences = !_showingTextReferences;
        for (int i = 0; i < _wordList.Count; i++)
        {
            _wordList[i].showReferencedWord(_showingTextReferences, true);
        }
    }

    void showClearAllReferencesConfirmation()
    {
        GUILayout.Label("<b>You want to delete all interactive references in Level Text?</b>", GUILayout.MaxWidth(200));
        GUILayout.BeginHorizontal(GUILayout.MaxWidth(200));
        if (GUILayout.Button("Yes")) { _showingClearAllReferencesConfirmation = false; clearAllReferences(); }
        if (GUILayout.Button("No Way!")) { _showingClearAllReferencesConfirmation = false; }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Only words currently marked interactive receive entry 0, the clear pseudo-term.
    /// </summary>
    void clearAllReferences()
    {
        if (_wordList == null || _wordList.Count == 0) { return; }
        
        for (int i = 0; i < _wordList.Count; i++)
        {
            if (_wordList[i].isInteractiveWord) { _wordList[i].setTranslationData(_interactiveWords[0]); }
        }
    }

    void showLanguageSelection()
    {
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        GUILayout.Label("<b>Localization Language:</b>");
        // Short scroll view; like the stage view, it keeps its scroll offset between passes.
        _languageScrollPosition = GUILayout.BeginScrollView(_languageScrollPosition, false, true, GUILayout.MaxHeight(50), GUILayout.MinWidth(200));
        _languageIndexSelected = GUILayout.SelectionGrid(_languageIndexSelected, _languageNames, 1);
        GUILayout.EndScrollView();
        
        GUILayout.EndVertical();
        GUILayout.BeginVertical();
        // Index 0 is the prompt, so no language name is shown for it.
        if (_languageIndexSelected > 0)
        {
            GUILayout.Space(20);
            GUILayout.Label("<b>Selected Language:</b>");
            GUILayout.Label(_languageNames[_languageIndexSelected]);
        }
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws Create while no words exist and Delete once they do. Create validates its input before
    /// building anything.
    /// </summary>
    void showCreationOrDeleteButton()
    {
        GUI.enabled = false;
        if (_loadedData) { GUI.enabled = true; }

        if (!_textCreated)
        {
            if (GUILayout.Button("Create Level Text"))
            {
                Debug.Log("Boton Create presionado.");
                // The checks run in order and the first failure wins: no language, then empty
                // text, then validateTextInput. Each failure sets a message index that is hidden
                // two seconds later.
                if (_languageIndexSelected < 1) 
                { 
                    _showingCreateTextMessage = true;
                    _createTextMessageIndex = 0;
                    // Invoke finds the method by its name string, which the compiler doesn't
                    // check, so renaming disableCreateTextMessage requires this string to change
                    // as well.
                    Invoke("disableCreateTextMessage", 2);
                }
                else if(_localizationText.Length == 0)
                {
                    _showingCreateTextMessage = true;
                    _createTextMessageIndex = 1;
                    Invoke("disableCreateTextMessage", 2);
                }
                else if(!validateTextInput(_localizationText))
                {
                    _showingCreateTextMessage = true;
                    _createTextMessageIndex = 2;
                    Invoke("disableCreateTextMessage", 2);
                }
                else { createLevelTextByString(_localizationText); }
            }
            
            if (_showingCreateTextMessage)
            {
                switch (_createTextMessageIndex)
                {
                    case 0: GUILayout.Label("<b><color=maroon>Select a Localization Language.</color></b>"); break;
                    case 1: GUILayout.Label("<b><color=maroon>Add localization to the Textbox above.</color></b>"); break;
                    case 2: GUILayout.Label("<b><color=maroon>Localization text has some invalid simbols like ( <, >, = ).</color></b>"); break;
                }
            }
        }
        else if (GUILayout.Button("Delete Level Text")) 
        {
            Debug.Log("Boton Delete presionado.");
            _deleteWordsConfirmationActivated = true;
        }

        GUI.enabled = true;
        // Runs on every pass of this method, so the background follows creation and deletion
        // without separate calls.
        _textBackground.SetActive(_textCreated);

    }

    /// <summary>
    /// Called by Invoke two seconds after a create warning; resetting the index to -1 stops the
    /// switch from drawing any label.
    /// </summary>
    void disableCreateTextMessage()
    {
        _showingCreateTextMessage = false;
        _createTextMessageIndex = -1;
    }

    bool validateTextInput(string levelText)
    {
        return true;
    }

    /// <summary>
    /// Only Yes deletes. Both answers clear the flag so the create/delete row comes back.
    /// </summary>
    void showDeleteWordsConfirmation()
    {
        GUILayout.Label("<b>Are you sure you want to delete the Level Text?</b>");
        if (GUILayout.Button("Yes")) { _deleteWordsConfirmationActivated = false; deleteAllWords(); }
        if (GUILayout.Button("No Way!")) { _deleteWordsConfirmationActivated = false; }
    }

    /// <summary>
    /// Empty text returns early and leaves _textCreated unchanged. Otherwise the text is split into
    /// tokens and laid out at the current _wordSpacing, which is then recorded.
    /// </summary>
    void createLevelTextByString(string levelText)
    {
        if (levelText.Length == 0) { return; }
        
        if (_textContainer == null) { _textContainer = new GameObject("Level Text"); }

        string[] words = createWordTextArrayFromString(levelText);
        createParagraph(words);

        
        _previousWordSpacing = _wordSpacing;
    }

    /// <summary>
    /// Splits only on spaces and drops empty pieces. For example, "a  b " gives "a", "", "b", ""
    /// and returns ["a", "b"]. Other whitespace inside a piece stays in the word, and only its ends
    /// are trimmed.
    /// </summary>
    public string[] createWordTextArrayFromString(string levelText)
    {
        string[] wordArray = levelText.Split(' ');
        List<string> output = new List<string>();
        string newWord;
        for (int i = 0; i < wordArray.Length; i++)
        {
            newWord = wordArray[i].Trim();
            if (newWord == string.Empty) { continue; }
            output.Add(newWord);
        }

        return output.ToArray();
    }

    void createParagraph(string[] wordTextArray)
    {
        int lineIndex = 0;
        float x = 0;

        _wordList = new List<WordSelectorInTranslator>();
        _wordlines = new List<Wordline>();
        List<Word> wordLineList = new List<Word>();

        GameObject wordObject;
        Word newWord;
        Wordline newWordline;
        for (int i = 0; i < wordTextArray.Length; i++)
        {
            // The id is the token index i, which equals the word's _wordList index because the
            // list was just emptied.
            newWord = createWord(wordTextArray[i], Word.Type.NONE, i, _font, _fontSize, _fontQualityRatio, _fontColor);
            
            // A word wider than the remaining space closes the current line first; the word then
            // starts the next line at x = 0. A word wider than _maxLineWidth on an empty line
            // stays there, so no empty Wordline is created.
            if (wordLineList.Count > 0 && x + newWord.width > _maxLineWidth)
            {
                newWordline = createWordline(lineIndex, wordLineList, _maxLineWidth, _wordSpacing, _justifyText);
                wordLineList = new List<Word>();
                lineIndex++;
                x = 0;        
            }
            
            wordObject = newWord.gameObject;
            // This is the word's centre, because createTextObject anchors text in the middle.
            wordObject.transform.position = new Vector2(x + 0.5f * newWord.width, 0);
            wordLineList.Add(newWord);
            x += newWord.width + _wordSpacing;
        }

        if (wordLineList.Count > 0)
        {
            // The last line is given the width actually used, x minus the trailing gap, and is
            // never justified, so it isn't stretched to the wrap width.
            newWordline = createWordline(lineIndex, wordLineList, x - _wordSpacing, _wordSpacing, false);
        }

        adjustWordlinesPosition(_wordlines);
        _textCreated = true;
    }

    /// <summary>
    /// Puts a Word and its selector on a new text object, hands this utility to the selector, and
    /// appends the selector to _wordList. It depends on _wordList already existing.
    /// </summary>
    Word createWord(string text, Word.Type type, int id, Font font, int fontSize, int characterAspect, Color color)
    {
        Word newWord = createTextObject().AddComponent<Word>();
        newWord.setData(text, type, id, font, fontSize, characterAspect, color, "Default", 0);

        WordSelectorInTranslator wordSelector = newWord.gameObject.AddComponent<WordSelectorInTranslator>();
        wordSelector.initialize(this);
        
        _wordList.Add(wordSelector);

        return newWord;
    }

    /// <summary>
    /// The centre anchor makes the transform position the middle of the rendered text, which the
    /// layout relies on.
    /// </summary>
    GameObject createTextObject()
    {
        GameObject newText = new GameObject();
        TextMesh textMesh = newText.AddComponent<TextMesh>();
        textMesh.alignment = TextAlignment.Center;
        textMesh.anchor = TextAnchor.MiddleCenter;
        return newText;

    }

    /// <summary>
    /// Requires _textContainer to be set. The object name uses a line number counted from 1.
    /// </summary>
    Wordline createWordline(int lineIndex, List<Word> words, float lineWidth, float wordSpacing, bool justifyText)
    {
        GameObject newTextLine = new GameObject("Wordline " + (lineIndex + 1));
        // Assigning parent keeps the new object's world position at the origin.
        newTextLine.transform.parent = _textContainer.transform;

        Wordline wordline = newTextLine.AddComponent<Wordline>();
        wordline.setConstructionData(lineIndex, words, lineWidth, wordSpacing, justifyText);
        _wordlines.Add(wordline);

        return wordline;
    }

    void adjustWordlinesPosition(List<Wordline> wordlines)
    {
        float halfWidth = -0.5f * _maxLineWidth;
        for (int i = 0; i < wordlines.Count; i++)
        {
            wordlines[i].transform.localPosition = new Vector2(halfWidth, _verticalOffset - i * _lineHeight);
        }
    }

    /// <summary>
    /// Calls finalize on each selector before destroying its object. Unity's Destroy takes effect
    /// at the end of the frame. Clearing _textCreated returns the panel to its create mode.
    /// </summary>
    void deleteAllWords()
    {
        for (int i = 0; i < _wordList.Count; i++)
        {
            _wordList[i].finalize();
            Destroy(_wordList[i].gameObject);
        }

        _wordList.Clear();
        _textCreated = false;
        _showingClearAllReferencesConfirmation = false;
    }

    /// <summary>
    /// Re-lays-out the existing words at the current spacing with the same wrapping rules as
    /// createParagraph. It reuses line objects by index, creates lines only when more are needed,
    /// and destroys lines left over from the end.
    /// </summary>
    void updateLevelTextByParameters()
    {
        Debug.Log("updateLevelTextByString");
        _showUpdateLevelText = false;
        int lineIndex = 0;
        float x = 0;

        int lastLineIndex = _wordlines.Count - 1;

        for (int i = 0; i < _wordlines.Count; i++)
        {
            // Moves every line back to the world origin, as a newly created line starts, before
            // its words are placed from x = 0.
            _wordlines[i].transform.position = Vector3.zero;
        }
        List<Word> wordLineList = new List<Word>();

        GameObject wordObject;
        Word newWord;
        Wordline newWordline;
        for (int i = 0; i < _wordList.Count; i++)
        {
             newWord = _wordList[i].GetComponent<Word>();
             // Re-applies font settings using each selector's current text color, so tag colors
             // are kept; the width read below is taken after this refresh.
             newWord.updateFontAttributes(_font, _fontSize, _fontQualityRatio, _wordList[i].textMeshColor, "Default", 0, true);

            if (wordLineList.Count > 0 && x + newWord.width > _maxLineWidth)
            {
                // Lines that already exist are rebuilt in place; only indexes past the old count
                // get new objects.
                if (lineIndex <= lastLineIndex)
                {
                    newWordline = _wordlines[lineIndex];
                    newWordline.gameObject.transform.position = Vector2.zero;
                    newWordline.setConstructionData(lineIndex, wordLineList, _maxLineWidth, _wordSpacing, _justifyText);
                }
                else { newWordline = createWordline(lineIndex, wordLineList, _maxLineWidth, _wordSpacing, _justifyText); }

                
                wordLineList = new List<Word>();
                lineIndex++;
                x = 0;
            }

            wordObject = newWord.gameObject;
            wordObject.transform.position = new Vector2(x + 0.5f * newWord.width, 0);
            wordLineList.Add(newWord);
            x += newWord.width + _wordSpacing;
            
        }

        if (wordLineList.Count > 0)
        {
            if (lineIndex <= lastLineIndex)
            {
                newWordline = _wordlines[lineIndex];
                newWordline.gameObject.transform.position = Vector2.zero;
                newWordline.setConstructionData(lineIndex, wordLineList, x - _wordSpacing, _wordSpacing, false);
            }
            else { newWordline = createWordline(lineIndex, wordLineList, x - _wordSpacing, _wordSpacing, false); }
            
        }

        // Removes lines past the last one used. For example, if there were 4 lines before
        // (lastLineIndex 3) and the text now ends at lineIndex 2, only index 3 is destroyed.
        // DestroyImmediate removes it before the positions are recomputed.
        for (int i = lastLineIndex; i > lineIndex; i--)
        {
            DestroyImmediate(_wordlines[i].gameObject);
            _wordlines.RemoveAt(i);
        }

        for (int i = 0; i < _wordlines.Count; i++)
        {
            // Walks backwards because destroying a child shifts the indexes after it. Only
            // children tagged "Word" are kept.
            for (int j = _wordlines[i].transform.childCount - 1; j >= 0; j--)
            {
                if (_wordlines[i].transform.GetChild(j).tag != "Word") { DestroyImmediate(_wordlines[i].transform.GetChild(j).gameObject); }
            }
        }
        adjustWordlinesPosition(_wordlines);

        // Reference display is restored after the rebuild if it was switched on.
        if(_showingTextReferences)
        {
            for (int i = 0; i < _wordList.Count; i++)
            {
                _wordList[i].showReferencedWord(true, true);
            }
        }
    }

    /// <summary>
    /// Saves only when every term from index 1 on has a tagged word, and shows the outcome for two
    /// seconds.
    /// </summary>
    void showSaveLocationButton()
    {
        if (_showingSaveActionMessage)
        {
            // The button stays disabled while a message is shown, so it can't be pressed again
            // during those two seconds.
            GUI.enabled = false;
        }

        if (_textCreated && GUILayout.Button("Save Location Info", GUILayout.MinHeight(100)))
        {
            if (!allReferenceWordsWasAsigned())
            {
                _showingSaveActionMessage = true;
                _saveLocationMessageIndex = 0;
                Invoke("disableSaveActionMessage", 2);
            }
            else
            {
                _showingSaveActionMessage = true;
                _saveLocationMessageIndex = 1;
                saveLevelLocationInXML();
                Invoke("disableSaveActionMessage", 2);
            }
        }

        GUI.enabled = true;

        if (_showingSaveActionMessage)
        {
            if(_saveLocationMessageIndex == 0) { GUILayout.Label("<b><color=maroon>Asign all Interactive words to the Level Text</color></b>"); }
            else if(_saveLocationMessageIndex == 1) { GUILayout.Label("<b>Level localization saved !</b>"); }
        }
    }

    /// <summary>
    /// Stops at the first term from index 1 on with no referenced word. Entry 0, the clear
    /// pseudo-term, is never required.
    /// </summary>
    bool allReferenceWordsWasAsigned()
    {
        for (int i = 1; i < _interactiveWords.Length; i++)
        {
            if (!_interactiveWords[i].hasWordsReferenced)
            {
                Debug.Log("<color=red>Falta asignar la palabra: " + _interactiveWords[i].originalText + "</color>");
                return false;
            }
            Debug.Log("<color=blue>la palabra: " + _interactiveWords[i].originalText + " - " + _interactiveWords[i].referencedWords.Count + "</color>");
        }

        return true;
    }

    void disableSaveActionMessage()
    {
        _showingSaveActionMessage = false;
    }

    /// <summary>
    /// Applies the chosen term to every registered word, then empties the selection so the next
    /// pick starts fresh.
    /// </summary>
    void selectInteractiveWord(InteractiveWord interactiveWord)
    {
        Debug.Log("Se selecciono la palabra interactiva: " + interactiveWord.originalText);
        for (int i = 0; i < _selectedWords.Count; i++)
        {
            _selectedWords[i].setTranslationData(interactiveWord);
        }
        _selectedWords.Clear();
    }

    /// <summary>
    /// Registering a word that is already registered has no effect.
    /// </summary>
    public override void registerSelectedWord(WordSelectorInTranslator wordSelected)
    {
        if (!_selectedWords.Contains(wordSelected)) { _selectedWords.Add(wordSelected); }
    }

    public override void unregisterSelectedWord(WordSelectorInTranslator wordSelected)
    {
        if (_selectedWords.Contains(wordSelected)) { _selectedWords.Remove(wordSelected); }
    }

    /// <summary>
    /// Writes the selected level's location text in the selected language, with its comments,
    /// spacing and the interactive term of each tagged word (by its index in the text), replacing
    /// what was saved before for that level and language.
    /// </summary>
    void saveLevelLocationInXML()
    {
        // Loads the existing document, or starts one with an empty levels root, so entries for
        // other levels are kept.
        XmlDocument xml = new XmlDocument();
        xml.XmlResolver = null;
        if (File.Exists(directoryDocumentPath)) { xml.Load(directoryDocumentPath); }
        else { xml.AppendChild(xml.CreateElement("levels")); }

        string language = _languageNames[_languageIndexSelected];
        // Only an entry with the same stage, level and language is replaced; entries in other
        // languages stay in the file.
        XmlNode previous = xml.SelectSingleNode("/levels/level[@stage='" + _stageIndexSelected + "'][@level='" + _levelIndexSelected + "'][@language='" + language + "']");
        if (previous != null) { xml.DocumentElement.RemoveChild(previous); }

        XmlElement level = xml.CreateElement("level");
        level.SetAttribute("stage", _stageIndexSelected.ToString());
        level.SetAttribute("level", _levelIndexSelected.ToString());
        level.SetAttribute("language", language);
        // XmlConvert writes the float in a culture-independent form so that readFromDirectoryXML
        // can parse it on any locale.
        level.SetAttribute("wordSpacing", XmlConvert.ToString(_wordSpacing));
        level.AppendChild(xml.CreateElement("text")).InnerText = _localizationText;
        level.AppendChild(xml.CreateElement("comment")).InnerText = _commentaryText;
        for (int i = 0; i < _wordList.Count; i++)
        {
            if (!_wordList[i].isInteractiveWord) { continue; }
            XmlElement word = xml.CreateElement("word");
            // The id is the word's index in _wordList, which is also its token index in the stored
            // text.
            word.SetAttribute("id", i.ToString());
            word.SetAttribute("reference", _wordList[i].originalText);
            level.AppendChild(word);
        }
        xml.DocumentElement.AppendChild(level);

        // Rewrites the whole file, including every entry that was loaded.
        xml.Save(directoryDocumentPath);
    }
}
