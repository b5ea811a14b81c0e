using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using LorriFen;

namespace LorriFen.Galdano
{
    public class WordsLevelCreator : MonoBehaviour
    {

        public enum LevelArchitecture { PARAGRAPH, ROWS }

        //*****Variables publicas*****
        public LevelArchitecture levelArchitecture;

        public int levelId;
        public int fatherStageId;
        public string levelName;
        public WordsLevel.WordsLevelType levelType;
        public GameController.LanguageGame language;

        public int numLinesInVertical;                                              //[OBSOLETO] Número de líneas en el texto.

        public WordsLevel.TextSetup textSetup;

        public string levelText;                                                                        //La transcripción del texto literal en el nivel.
        [TextArea(1, 5)] public string[] textByLines;                                                   //Las lineas del texto, relevante si el nivel es estilo [ROWS].

        //*****Colliders Settings*****
        public WordsLevel.CollidersSetup collidersSetup;


        //*****Variables para herramientas del editor*****
        public bool wordLevelCreated;
        public bool changesInReorderableList;

        //*****Variables de folding*****
        public bool loadLevelFold;
        public bool generalFold;
        public bool othersFold;
        public bool wordListFold;

        public int showLineIndex;

        //*****Minividget Variables*****
        public WordsLevel wordsLevel;

        //*****Variables protegidas [SerializeField]*****
        [SerializeField] private GameObject _wordsLevelContainer;                       //Contenedor del WordsLevel.
        [SerializeField] private WordsLevel _levelController;                           //El componente WordsLevel que contienen la información del nivel.
        [SerializeField] private List<Wordline> _wordlines;                             //Arreglo de estructura Wordline, cada Wordline contiene Words.
        [SerializeField] private List<Word> _wordList;                                 //Lista de todas las palabras ordenadas en el nivel.

        //*****Constantes*****
        const float COLLIDER_THICKNESS = 1f;

        public void createWordsLevel()
        {
            if (!validateWordsLevelCreation())
                return;

            if (levelArchitecture == LevelArchitecture.ROWS && textByLines.Length == 0)
            {
                Debug.Log("<color=red>Error: no se puede crear un Words Level por renglones sin lineas.</color>");
                return;
            }

            _wordsLevelContainer = new GameObject(levelName);
            _levelController = _wordsLevelContainer.AddComponent<WordsLevel>();


            if (levelArchitecture == LevelArchitecture.PARAGRAPH)
            {
                string[] wordTextArray = createWordTextArrayFromString(levelText);
                createParagraph(wordTextArray);
            }
            else
            {
                List<string[]> wordsArrayByLines = new List<string[]>();
                for (int i = 0; i < textByLines.Length; i++)
                {
                    wordsArrayByLines.Add(createWordTextArrayFromString(textByLines[i]));
                }
                createTextRows(wordsArrayByLines);
            }

            createLevelColliders();
            createLineTeleporters();
            setDataInLevelController();

            wordLevelCreated = true;
        }

        bool validateWordsLevelCreation()
        {
            // levelName and levelText must not be null, since Trim is called on them directly.
            if (levelName.Trim() == string.Empty)
            {
                Debug.Log("<color=red>Error: debe asignarle un nombre al nivel en General Settings.</color>");
                return false;
            }

            if (textSetup.font == null)
            {
                Debug.Log("<color=red>Error: debe asignar un tipo de fuente en Text Setup.</color>");
                return false;
            }

            if (levelArchitecture == LevelArchitecture.PARAGRAPH && levelText.Trim().Length == 0)
            {
                Debug.Log("<color=red>Error: no se puede crear un Words Level sin palabras.</color>");
                return false;
            }

            //Validamos que se aya ingresado texto en todas las lineas.
            if (levelArchitecture == LevelArchitecture.ROWS)
            {
                Debug.Log("textByLines: " + textByLines.Length);
                for (int i = 0; i < textByLines.Length; i++)
                {
                    // Every row must have text; a row of only spaces is rejected because it would
                    // give a line with no words.
                    if (textByLines[i].Trim().Length == 0)
                    {
                        Debug.Log("<color=red>Error: no se puede crear un Words Level por renglones si la linea " + i + " no tiene palabras.</color>");
                        return false;
                    }
                }
            }

            return true;
        }

        void createParagraph(string[] wordTextArray)
        {
            int numLines = 0;                                                   //Contador de número de líneas.
            float lineWidth = 0f;                                               //El ancho de las palabras en la linea.
            _wordList = new List<Word>();                                       //La lista de nuestras palabras.
            _wordlines = new List<Wordline>();                                  //La lista de nuestras líneas.

            List<Word> newWordsline = new List<Word>();                         //auxiliar para crear la linea de palabras.
            GameObject wordGameObject;                                          //referencia del gameObject de la palabra.
            Word newWord;                                                       //referencia del Word.


            //--Creamos cada palabra del nivel--
            for (int i = 0; i < wordTextArray.Length; i++)
            {
                //Creamos Palabra.
                newWord = createWord(wordTextArray[i], Word.Type.NONE, i, textSetup.font, textSetup.fontSize, textSetup.fontQualityRatio, textSetup.fontColor);

                //--Si al añadir la palabra me paso del limite creamos un renglon con las palabra hasta ese momento--
                if (newWordsline.Count > 0 && lineWidth + newWord.width > textSetup.maxLineWidth)
                {
                    // A full line is passed maxLineWidth rather than its summed width, so
                    // justification can spread its words across the whole line.
                    Wordline newWordLine = createWordline(numLines, newWordsline, textSetup.maxLineWidth, textSetup.wordSpacing, textSetup.justifyText);
                    _wordlines.Add(newWordLine);

                    newWordsline = new List<Word>();
                    numLines++;
                    lineWidth = 0f;
                }

                //Agregamos la palabra a mundo.
                wordGameObject = newWord.gameObject;
                // The word's x is set relative to its future line, centred on its own width: with
                // lineWidth 3 and width 2, x = 4.
                wordGameObject.transform.position = new Vector2(lineWidth + 0.5f * newWord.width, 0f);
                newWordsline.Add(newWord);

                //Hace falta sumarle el ancho de la nueva palabra.
                lineWidth += (newWord.width + textSetup.wordSpacing);

                //Añadimos el objeto creado a nuestro registro del layout.
                _wordList.Add(newWord);
            }
            //--Al final puede que hayan palabras que no se añadieron porque el render final se segrega en un un metodo aparte.--
            //--y que no se coloquen los colliderLine--
            if (newWordsline.Count > 0)
            {
                // The closing line is never justified and its width drops the trailing spacing, so
                // three words of width 2 with spacing 0.5 give 7.5 - 0.5 = 7.
                Wordline newWordLine = createWordline(numLines, newWordsline, lineWidth - textSetup.wordSpacing, textSetup.wordSpacing, false);
                _wordlines.Add(newWordLine);
            }

            adjustWordlinesPosition();
            printParagraphInfo();
        }

        void createTextRows(List<string[]> wordsArrayByLines)
        {
            int numLines = 0;                                                       //Contador de número de líneas.
            float lineWidth = 0f;                                                   //El ancho de las palabras en la linea.
            _wordList = new List<Word>();                                           //La lista de nuestras palabras.
            _wordlines = new List<Wordline>();                                      //La lista de nuestras líneas.

            List<Word> newWordsline = new List<Word>();                             //Auxiliar para crear la linea de palabras.
            GameObject wordGameObject;                                              //referencia del gameObject de la palabra.
            Word newWord;                                                           //referencia del Word.


            int totalCount = 0;
            //--Creamos cada palabra del nivel--
            for (int i = 0; i < wordsArrayByLines.Count; i++)
            {
                lineWidth = 0f;                                                     //Limpiamos el acumulado de ancho de la línea.
                newWordsline = new List<Word>();                                    //Limpiamos el auxiliar.

                for (int j = 0; j < wordsArrayByLines[i].Length; j++)
                {
                    //Creamos Palabra.
                    newWord = createWord(wordsArrayByLines[i][j], Word.Type.NONE, totalCount, textSetup.font, textSetup.fontSize, textSetup.fontQualityRatio, textSetup.fontColor);

                    //Agregamos la palabra a mundo.
                    wordGameObject = newWord.gameObject;
                    wordGameObject.transform.position = new Vector2(lineWidth + 0.5f * newWord.width, 0f);
                    newWordsline.Add(newWord);

                    //Hace falta sumarle el ancho de la nueva palabra.
                    lineWidth += (newWord.width + textSetup.wordSpacing);

                    //Añadimos el objeto creado a nuestro registro del layout.
                    _wordList.Add(newWord);

                    totalCount++;
                }

                // Unlike the paragraph closing line, the rows width keeps the trailing spacing, so
                // these lines are one wordSpacing wider than their words.
                Wordline newWordLine = createWordline(numLines, newWordsline, lineWidth, textSetup.wordSpacing, false);
                _wordlines.Add(newWordLine);

                numLines++;
            }


            adjustWordlinesPosition();
            printParagraphInfo();
        }

        public string[] createWordTextArrayFromString(string levelText)
        {
            // Only spaces split words, so tabs and line breaks stay inside a word until Trim
            // removes them at its ends; runs of spaces leave empty entries, which are skipped.
            string[] wordTextArray = levelText.Split(' ');
            List<string> cleanWordTextList = new List<string>();

            string cleanWordText;
            for (int i = 0; i < wordTextArray.Length; i++)
            {
                cleanWordText = wordTextArray[i].Trim();
                if (cleanWordText == string.Empty)
                    continue;

                cleanWordTextList.Add(cleanWordText);
            }

            return cleanWordTextList.ToArray();
        }

        Word createWord(string text, Word.Type type, int id, Font font, int fontSize, int characterAspect, Color color)
        {
            Word newWord = createTextObject().AddComponent<Word>();
            newWord.setData(text, type, id, font, fontSize, characterAspect, color, "Default", 0);

            return newWord;
        }

        GameObject createTextObject()
        {
            GameObject textObject = new GameObject("base object");
            TextMesh textMesh = textObject.AddComponent<TextMesh>();
            textMesh.alignment = TextAlignment.Center;
            textMesh.anchor = TextAnchor.MiddleCenter;

            return textObject;
        }

        Wordline createWordline(int lineIndex, List<Word> words, float lineWidth, float wordSpacing, bool justifyText)
        {
            var wordlineObject = new GameObject("Wordline " + (lineIndex + 1));
            wordlineObject.transform.parent = _wordsLevelContainer.transform;

            Wordline wordline = wordlineObject.AddComponent<Wordline>();
            wordline.setConstructionData(lineIndex, words, lineWidth, wordSpacing, justifyText);

            return wordline;
        }

        void adjustWordlinesPosition()
        {
            // Paragraph lines are shifted left by half of maxLineWidth so the paragraph is centred
            // on x = 0; rows start at x = 0.
            float xOffset = (levelArchitecture == LevelArchitecture.PARAGRAPH) ? -0.5f * textSetup.maxLineWidth : 0f;
            float lineCount = _wordlines.Count - 1;
            for (int i = 0; i < _wordlines.Count; i++)
            {
                // Lines stack downward from verticalOffset: with offset 4 and lineHeight 2, line 2
                // sits at y = 0.
                _wordlines[i].transform.position = new Vector2(xOffset, textSetup.verticalOffset - i * textSetup.lineHeight);
            }
        }

        void createLevelColliders()
        {

            //--Se crean los floors line--
            GameObject newFloorLine;
            BoxCollider2D newFloorCollider;
            for (int i = 0; i < _wordlines.Count; i++)
            {
                newFloorLine = new GameObject("floor line");
                newFloorCollider = newFloorLine.AddComponent<BoxCollider2D>();
                newFloorCollider.size = getFloorSize(i);
                newFloorCollider.offset = new Vector2(0f, -0.5f);
                newFloorLine.transform.parent = _wordlines[i].transform;
                newFloorLine.transform.localPosition = getFloorPosition(i);
                newFloorLine.layer = LayerMask.NameToLayer("Ground");
                newFloorLine.tag = "Floor";
                FloorLine floorLine = newFloorLine.AddComponent<FloorLine>();
                floorLine.setConstructionData(i);
                _wordlines[i].setConstructionData(floorLine);
            }

            //--Se crean los límites de la pantalla--
            Vector2 colliderSize = new Vector2(COLLIDER_THICKNESS, textSetup.lineHeight);

            //-Se crea el límite izquierdo-
            Word firstWordLevel = _wordlines[0].firstWord;
            GameObject newLeftLimit = new GameObject("left limit");
            newFloorCollider = newLeftLimit.AddComponent<BoxCollider2D>();
            newFloorCollider.size = colliderSize;
            // The left limit is raised by half a line height so the collider, lineHeight tall,
            // covers the line above its base.
            newLeftLimit.transform.position = new Vector2(firstWordLevel.leftSidePosition.x - collidersSetup.lateralLimitsOffset, _wordlines[0].firstWord.transform.position.y + 0.5f * textSetup.lineHeight);
            newLeftLimit.transform.parent = _wordlines[0].transform;
            newLeftLimit.layer = LayerMask.NameToLayer("PlayerLimit");
            newLeftLimit.tag = "LimitMove";

            //-Se crea el límite derecho-
            int lastWordlineInd = _wordlines.Count - 1;
            Word lastWordLevel = _wordlines[lastWordlineInd].lastWord;
            float lastWordWidth = lastWordLevel.width;
            GameObject newRightLimit = new GameObject("right limit");
            newFloorCollider = newRightLimit.AddComponent<BoxCollider2D>();
            // Only the right limit carries EndOfLevel, so reaching the right edge of the last line
            // ends the level.
            newRightLimit.AddComponent<EndOfLevel>();
            newFloorCollider.size = colliderSize;
            newRightLimit.transform.position = new Vector2(lastWordLevel.rightSidePosition.x + collidersSetup.lateralLimitsOffset, lastWordLevel.transform.position.y + 0.5f * textSetup.lineHeight);
            newRightLimit.transform.parent = _wordlines[lastWordlineInd].transform;
            newRightLimit.layer = LayerMask.NameToLayer("PlayerLimit");
            newRightLimit.tag = "LimitMove";

        }


        Vector2 getFloorSize(int ind)
        {
            // Each floor reaches past its line on both sides by the larger of the teleporter and
            // lateral offsets, so the floor is under the teleporters and the limits.
            return (levelArchitecture == LevelArchitecture.PARAGRAPH) ?
                new Vector2(textSetup.maxLineWidth + 2 * Mathf.Max(collidersSetup.teleporterOffset, collidersSetup.lateralLimitsOffset), COLLIDER_THICKNESS) :
                new Vector2(_wordlines[ind].lineWidth + 2 * Mathf.Max(collidersSetup.teleporterOffset, collidersSetup.lateralLimitsOffset), COLLIDER_THICKNESS);
        }

        Vector2 getFloorPosition(int ind)
        {
            // The floor is centred on its line in the line's local space; the collider offset of
            // -0.5 moves it half its thickness downward.
            return (levelArchitecture == LevelArchitecture.PARAGRAPH) ?
                new Vector2(0.5f * textSetup.maxLineWidth, collidersSetup.floorOffset) :
                new Vector2(0.5f * _wordlines[ind].lineWidth, collidersSetup.floorOffset);
        }

        void createLineTeleporters()
        {
            int numWordlines = _wordlines.Count;
            // A single line has no neighbour, so no teleporters are made.
            if (numWordlines <= 1)
                return;

            Vector2 teleporterSize = new Vector2(1, textSetup.lineHeight);
            for (int i = 0; i < numWordlines; i++)
            {
                float lineYpos = _wordlines[i].firstWord.position.y;
                if (i != 0)
                {
                    //--Se crea el teleporter del renglón anterior--
                    Vector2 targetPosition = _wordlines[i].firstWord.leftSidePosition - Vector2.right * collidersSetup.teleporterOffset;
                    targetPosition.y = lineYpos + 0.5f * textSetup.lineHeight;
                    Transform destination = _wordlines[i - 1].lastWord.transform;

                    GameObject teleporterLine = new GameObject("teleporter line" + (i + 1) + " - line" + i);
                    teleporterLine.transform.position = targetPosition;
                    WordsLevelTeleporter topTeleporter = teleporterLine.AddComponent<WordsLevelTeleporter>();
                    // Teleporters use floorLine, so createLevelColliders must run first to set it
                    // on every line.
                    topTeleporter.setConstructionData(destination, teleporterSize, _wordlines[i].floorLine.transform);
                    teleporterLine.transform.parent = _wordlines[i].transform;

                    teleporterLine.layer = LayerMask.NameToLayer("EntityAttack");
                }
                // Each line except the last gets a teleporter just right of its last word that
                // sends on to the next line's first word.
                if (i != numWordlines - 1)
                {
                    //--Se crea el teleporter del renglón siguiente--
                    Vector2 targetPosition = _wordlines[i].lastWord.rightSidePosition + Vector2.right * collidersSetup.teleporterOffset;
                    targetPosition.y = lineYpos + 0.5f * textSetup.lineHeight;
                    Transform destination = _wordlines[i + 1].firstWord.transform;

                    GameObject teleporterLine = new GameObject("teleporter line" + (i + 1) + " - line" + (i + 2));
                    teleporterLine.transform.position = targetPosition;
                    WordsLevelTeleporter topTeleporter = teleporterLine.AddComponent<WordsLevelTeleporter>();
                    topTeleporter.setConstructionData(destination, teleporterSize, _wordlines[i].floorLine.transform);
                    teleporterLine.transform.parent = _wordlines[i].transform;

                    teleporterLine.layer = LayerMask.NameToLayer("EntityAttack");
                }
            }
        }

        public void deleteWordsLevel()
        {
            // With no level, or a container already destroyed, the method only resets the flag.
            if (!wordLevelCreated || _wordsLevelContainer == null)
            {
                wordLevelCreated = false;
                return;
            }

            //--Destruimos los game objects del las palabras--
            for (int i = 0; i < _wordList.Count; i++)
            {
                if (_wordList[i] != null)
                    if (_wordList[i].gameObject != null)
                        DestroyImmediate(_wordList[i].gameObject);
            }
            // Lines and their children go with the container; words are destroyed first because
            // they may not be parented under it.
            DestroyImmediate(_wordsLevelContainer);

            _wordList.Clear();
            _wordlines.Clear();

            wordLevelCreated = false;
        }

        public void deleteLastWordInList()
        {
            Word palabra;
            if (levelArchitecture == LevelArchitecture.PARAGRAPH)
            {
                // Throws on an empty list; in ROWS the line index comes from showLineIndex.
                palabra = _wordList[_wordList.Count - 1];
                _wordList.Remove(palabra);
            }
            else
            {
                palabra = _wordlines[showLineIndex].lastWord;
                _wordlines[showLineIndex].words.Remove(palabra);
            }

            DestroyImmediate(palabra.gameObject);
        }

        void getEditorDataFromPrefab()
        {
            levelArchitecture = wordsLevel.architecture;

            levelId = wordsLevel.levelId;
            fatherStageId = wordsLevel.fatherStageId;
            levelName = wordsLevel.levelName;

            textSetup = wordsLevel.textSetup;
            levelText = wordsLevel.getLevelText();

            collidersSetup = wordsLevel.collidersSetup;

            _wordList = wordsLevel.wordList;
            _wordlines = wordsLevel.wordlines;
            _levelController = wordsLevel;
        }

        /// <summary>
        /// The level is taken from the wordsLevel field, which must be set; its lists are shared,
        /// not rebuilt, so later edits change the prefab's lists.
        /// </summary>
        public void loadLevel()
        {

            wordsLevel.transform.localScale = Vector3.one;
            wordsLevel.name = wordsLevel.levelName;
            _wordsLevelContainer = wordsLevel.gameObject;

            getEditorDataFromPrefab();

            float heightBack = Camera.main.orthographicSize * 2f;
            float widthBack = heightBack * Camera.main.aspect;

            wordLevelCreated = true;
        }

        public void updateWordsLevel()
        {
            if (!validateWordsLevelCreation())
            {
                Debug.LogError("Error, no se puede dejar el WordsLevel sin palabras.");
                return;
            }

            // Scale is reset so that positions and sizes are laid out at unit scale.
            _levelController.gameObject.transform.localScale = Vector3.one;

            //Primero actualizamos la posición de las palabras [dependiendo de la arquitectura].
            if (levelArchitecture == LevelArchitecture.PARAGRAPH)
            {
                updateParagraph();
            }
            else if (levelArchitecture == LevelArchitecture.ROWS)
            {
                updateTextRows();
            }


            adjustWordlinesPosition();
            // Colliders and teleporters are rebuilt each update; updateParagraph and updateTextRows
            // remove the old non-word children first.
            createLevelColliders();
            createLineTeleporters();

            setDataInLevelController();
            printParagraphInfo();
            printWordlistDetails();

            wordLevelCreated = true;
        }

        void updateParagraph()
        {
            Debug.Log("<color=red>updateParagraph</color>");
            //--Se crean los renglones de palabras--
            int numLines = 0;
            float lineWidth = 0f;

            // Existing line objects are reused by index; only missing lines are created and extra
            // ones destroyed afterwards.
            int lastWordlineInd = _wordlines.Count - 1;
            for (int i = 0; i < _wordlines.Count; i++)
            {
                _wordlines[i].transform.position = Vector3.zero;
            }

            _wordsLevelContainer.name = levelName;//--Actualizamos el nombre del nivel--
            List<Word> newWordsline = new List<Word>();//auxiliar para crear la linea de palabras.
            GameObject wordGameObject;//referencia del gameObject de la palabra.
            Word newWord;//referencia del Word.

            //--Creamos cada palabra del nivel--
            for (int i = 0; i < _wordList.Count; i++)
            {
                //Creamos Palabra.
                newWord = _wordList[i];
                newWord.updateFontAttributes(textSetup.font, textSetup.fontSize, textSetup.fontQualityRatio, textSetup.fontColor, textSetup.layerName, textSetup.layerOrder, true);

                //--Si al añadir la palabra me paso del limite creamos un renglon con las palabra hasta ese momento--
                if (newWordsline.Count > 0 && lineWidth + newWord.width > textSetup.maxLineWidth)
                {
                    Wordline newWordLine;
                    // A line index within the old count reuses that Wordline; beyond it, a new one
                    // is created.
                    if (numLines <= lastWordlineInd)
                    {
                        newWordLine = _wordlines[numLines];
                        newWordLine.gameObject.transform.position = Vector2.zero;
                        newWordLine.setConstructionData(numLines, newWordsline, textSetup.maxLineWidth, textSetup.wordSpacing, textSetup.justifyText);
                    }
                    else
                    {
                        newWordLine = createWordline(numLines, newWordsline, textSetup.maxLineWidth, textSetup.wordSpacing, textSetup.justifyText);
                        _wordlines.Add(newWordLine);
                    }

                    newWordsline = new List<Word>();
                    numLines++;
                    lineWidth = 0f;
                }

                //Agregamos la palabra a mundo.
                wordGameObject = newWord.gameObject;
                wordGameObject.transform.position = new Vector2(lineWidth + 0.5f * newWord.width, 0f);
                newWordsline.Add(newWord);

                //Hace falta sumarle el ancho de la nueva palabra.
                lineWidth += (newWord.width + textSetup.wordSpacing);
            }
            //--Al final puede que hayan palabras que no se añadieron porque el render final se segrega en un un metodo aparte.--
            //--y que no se coloquen los colliderLine--
            if (newWordsline.Count > 0)
            {
                Wordline newWordLine;
                if (numLines <= lastWordlineInd)
                {
                    newWordLine = _wordlines[numLines];
                    newWordLine.gameObject.transform.position = Vector2.zero;
                    newWordLine.setConstructionData(numLines, newWordsline, lineWidth - textSetup.wordSpacing, textSetup.wordSpacing, false);
                }
                else
                {
                    newWordLine = createWordline(numLines, newWordsline, lineWidth - textSetup.wordSpacing, textSetup.wordSpacing, false);
                    _wordlines.Add(newWordLine);
                }

            }

            //--Destruimos el exceso de wordlines--
            for (int i = lastWordlineInd; i > numLines; i--)
            {
                DestroyImmediate(_wordlines[i].gameObject);
                _wordlines.RemoveAt(i);                                 //Removemos el exceso de líneas.
            }

            //--Actualizamos data extra--
            //--Recorremos los wordlines destruyendo los hijos que no son palabras.--
            for (int i = 0; i < _wordlines.Count; i++)
            {
                for (int j = _wordlines[i].transform.childCount - 1; j >= 0; j--)
                {

                    //Si el objeto no es una palabra, lo destruimos.
                    if (_wordlines[i].transform.GetChild(j).tag != "Word")
                    {
                        DestroyImmediate(_wordlines[i].transform.GetChild(j).gameObject);
                    }
                }
            }
        }

        void updateTextRows()
        {
            Debug.Log("Update text rows");
            int numLines = 0;                                                       //Contador de número de líneas.
            float lineWidth = 0f;                                                   //El ancho de las palabras en la linea.
            // The word list is rebuilt from the lines in order, so words added or removed per line
            // in ROWS are picked up.
            _wordList = new List<Word>();                                           //La lista de nuestras palabras.

            List<Word> newWordsline;                                                //Auxiliar para crear la linea de palabras.
            GameObject wordGameObject;                                              //referencia del gameObject de la palabra.
            Wordline wordline;                                                      //referencia del Wordline.
            Word word;                                                              //referencia del Word.

            int totalCount = 0;
            Debug.Log("_wordlines: " + _wordlines);
            Debug.Log("_wordlines.Count: " + _wordlines.Count);
            //--Recorremos las lineas--
            for (int i = 0; i < _wordlines.Count; i++)
            {
                Debug.Log("Linea: " + i);
                lineWidth = 0f;                                                     //Limpiamos el acumulado de ancho de la línea.
                newWordsline = new List<Word>();                                    //Limpiamos el auxiliar.
                wordline = _wordlines[i];
                Debug.Log("wordline.words.Count: " + wordline.words.Count);

                for (int j = 0; j < wordline.words.Count; j++)
                {
                    //Actualizamos los atributos de la palabra.
                    word = wordline.words[j];
                    Debug.Log("linea: " + i + " - palabra: " + word.text);
                    word.updateFontAttributes(textSetup.font, textSetup.fontSize, textSetup.fontQualityRatio, textSetup.fontColor, textSetup.layerName, textSetup.layerOrder, true);

                    //Agregamos la palabra a mundo.
                    wordGameObject = word.gameObject;
                    wordGameObject.transform.position = new Vector2(lineWidth + 0.5f * word.width, 0f);
                    newWordsline.Add(word);

                    //Hace falta sumarle el ancho de la nueva palabra.
                    lineWidth += (word.width + textSetup.wordSpacing);

                    //Añadimos la palabra a nuestro registro del layout.
                    _wordList.Add(word);

                    totalCount++;
                }

                _wordlines[i].transform.position = Vector3.zero;
                // Row widths again keep the trailing spacing, matching createTextRows.
                _wordlines[i].setConstructionData(numLines, newWordsline, lineWidth, textSetup.wordSpacing, false);

                numLines++;
            }

            //--Recorremos los wordlines destruyendo los hijos que no son palabras.--
            for (int i = 0; i < _wordlines.Count; i++)
            {
                for (int j = _wordlines[i].transform.childCount - 1; j >= 0; j--)
                {
                    //Si el objeto no es una palabra, lo destruimos.
                    if (_wordlines[i].transform.GetChild(j).tag != "Word")
                    {
                        DestroyImmediate(_wordlines[i].transform.GetChild(j).gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the flat list from the lines in line order, after per-line edits.
        /// </summary>
        public void updateWordListByWordlines()
        {
            _wordList.Clear();

            _wordList = new List<Word>();

            for (int i = 0; i < _wordlines.Count; i++)
            {

                for (int j = 0; j < _wordlines[i].words.Count; j++)
                {
                    _wordList.Add(_wordlines[i].words[j]);
                }
            }

        }

        public void createEmptyWord()
        {
            // The new word's id is the current word count, so after deletions it can repeat an
            // existing id.
            Word emptyWord = createWord(string.Empty, Word.Type.NONE, _wordList.Count, textSetup.font, textSetup.fontSize, textSetup.fontQualityRatio, textSetup.fontColor);

            if (levelArchitecture == LevelArchitecture.PARAGRAPH)
            {
                _wordList.Add(emptyWord);
            }
            else
            {
                _wordlines[showLineIndex].words.Add(emptyWord);
            }
        }

        void setDataInLevelController()
        {
            // Must run after layout and colliders so the controller receives the final lists.
            _levelController.setCreationData(levelId, fatherStageId, levelName, language, textSetup, collidersSetup, _wordList, _wordlines, levelArchitecture);
        }

        //--Propiedades--
        public int numWords { get { return _wordList.Count; } }


        //--Para testing--
        void printParagraphInfo()
        {
            Debug.Log("---- PARAGRAPH INFO ----");
            Debug.Log("total words: " + _wordList.Count);
            Debug.Log("_wordlines.Count: " + _wordlines.Count);
            for (int i = 0; i < _wordlines.Count; i++)
            {
                Debug.Log("line: " + i + " - num words: " + _wordlines[i].numWords);
            }
            Debug.Log("------------------------");
        }

        void printWordlistDetails()
        {
            Debug.Log("---- WORDLIST DETAIL ----");
            Debug.Log("Tamaño de la lista: <b>" + _wordList.Count + "</b>");
            for (int i = 0; i < _wordList.Count; i++)
            {
                Debug.Log("id: <b>" + _wordList[i].id + "</b> - text: <b>" + _wordList[i].text + "</b> - type: <b>" + _wordList[i].type + "</b>");
            }
            Debug.Log("-------------------------");
        }
    }

}
