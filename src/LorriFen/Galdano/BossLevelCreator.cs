using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Builds a boss stage from two lines of text: each word becomes a platform placed left to
	/// right, then floors and lateral limits are added per line. In a cute scene only firstText is
	/// used and there is a single line.
	/// </summary>
	public class BossLevelCreator : MonoBehaviour
	{
		// ****** Data usada para la creación del Words Level
		public int levelId;
		public int fatherStageId;
		public string levelName;
		public Font font;
		public int fontSize;
		public float characterSize;
		public Color fontColor;
		public GameObject wordPrefab;
		public float sideMargin;
		public float wordSpacing;
		public float lineHeight;
		public float verticalOffset;
		public string layerName;
		public int layerOrder;
		
		public string firstText;
        public string secondText;
		public float floorOffset;
		public float lateralLimitsOffset;
		
		// Variables para el control del level
		public bool wordLevelCreated;
		private GameObject _wordsLevelContainer;
		private WordsLevel _levelController;
		private BossLevelManager _bossManager;
		
		public WordsLevel wordsLevel;
		
		// Variables auxiliares de la creación del words level
		[SerializeField] private List<Wordline> _wordLines;	// Coleccion de todas las lineas de palabras
		[SerializeField] private List<Word> _wordList;		// Coleccion de todas las palabras
		private GameObject _levelCollidersContainer;		// Coleccion con los colliders del level
		private int _lineIndex;
		private Rect _cameraRect;
		
		// Variable para guardar la música para este Level.
		public AudioClip musicClip;

		// Variables para guardar las palabras de la primera linea
		[SerializeField] private List<Word> _line1;
		[SerializeField] private List<Word> _line2;
		[SerializeField] private bool _cuteScene;
		
		/// <summary>
		/// Lines are created second-text first, so in a boss stage _wordLines[0] holds secondText
		/// and _wordLines[1] holds firstText; _line1 therefore refers to the secondText words.
		/// </summary>
		public void createWordsLevel()
		{
			// Validación de que este el texto seteado, sino retorno
			if (firstText.Length == 0 || (!_cuteScene && secondText.Length == 0)) {
				Debug.LogError ("Error, no se puede crear un Words Level sin palabras.");
				return;
			}
			
			// Creo la colección de líneas y la de palabras
			_wordList = new List<Word> ();
			_wordLines = new List<Wordline> ();
			_lineIndex = 0;
			
			// Obtengo la cámara rect
			float cameraHeight = Camera.main.orthographicSize * 2;
			float cameraWidth = cameraHeight * Camera.main.aspect;
			_cameraRect = new Rect (Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.y - cameraHeight / 2, cameraWidth, cameraHeight);

			// Creo el container para guardar al word level y seteo el WordsLevel Controller
			_wordsLevelContainer = new GameObject (levelName);
			_levelController = _wordsLevelContainer.AddComponent<WordsLevel> ();
			// BossLevelManager runs Awake here, when AddComponent is called, so it reads
			// _level.wordlines before any line exists.
			if( !_cuteScene )
				_bossManager = _wordsLevelContainer.AddComponent<BossLevelManager>();

			if (!_cuteScene) {
				string[] lineText2 = createWordTextArrayFromString (secondText);
				createLine (lineText2);		// Creo la primera línea con el texto de LineText
			}

			string[] lineText1 = createWordTextArrayFromString (firstText);			// Obtengo las palabras la linea
			createLine (lineText1);		// Creo la primera línea con el texto de LineText
			
			// This has to run before createLevelColliders, which reads each line's first word y to
			// place the floors and limits.
			adjustWordlinesVertically ();						// Acomodo las líneas verticalmente en pantalla
			createLevelColliders ();							// Creo los colliders del level
			setDataInLevelController ();						// Seteo la info de creación en el Controller

			if( !_cuteScene ) {
				_bossManager.setLines(_wordLines [0].gameObject, _wordLines [1].gameObject);
				_line2 = _wordLines[1].words;
			}
				
			_line1 = _wordLines[0].words;
			wordLevelCreated = true;
		}
		
		/// <summary>
		/// Words are laid out consecutively from the left margin; x ends as the sum of widths plus
		/// one wordSpacing per word, e.g. widths 100 and 60 with spacing 20 give 200.
		/// </summary>
		private void createLine (string[] wordTextArray)
		{
			// Creo y seteo las variables de creación de objetos
			float x = 0;
			float leftMarginX = _cameraRect.x + sideMargin;
			List<Word> words = new List<Word> ();
			
			Word wordObj;
			GameObject newWord;
			for (int i = 0; i < wordTextArray.Length; i++) {
				wordObj = createWord (wordTextArray [i], Word.Type.NONE, i, font, fontSize, characterSize, fontColor, layerName, layerOrder);
				newWord = wordObj.gameObject;
				
				// The word's x is its centre, so half its width is added to the running left edge;
				// y stays 0 because adjustWordlinesVertically later moves the whole line.
				newWord.transform.position = new Vector2 (leftMarginX + x + 0.5f * wordObj.width, 0);
				words.Add (wordObj);
				x += (wordObj.width + wordSpacing);
				
				_wordList.Add (wordObj);
			}
			
			// Creo al wordline con sus palabras colocadas en forma consecutiva
			createWordline (_lineIndex, words, x, leftMarginX, false);
			_lineIndex++;
		}
		
		
		/// <summary>
		/// Splits on single spaces and drops the empty pieces, so runs of spaces or a blank string
		/// give no words; other whitespace between words is not a separator.
		/// </summary>
		public string[] createWordTextArrayFromString (string levelText)
		{
			string[] words = levelText.Split (' ');			// Separo el texto en un array de palabras
			string trimmedWord;
			List<string> finalWords = new List<string> (); 
			for (int i = 0; i < words.Length; i++) {
				trimmedWord = words [i].Trim ();
				if (trimmedWord == string.Empty)
					continue;
				finalWords.Add (trimmedWord);
			}
			
			return finalWords.ToArray ();
		}
		
		private Word createWord (string text, Word.Type type, int id, Font font, int size, float characterSize, Color color, string layerName, int layerOrder)
		{
			// Creo la nueva palabra y seteo sus variables de position y estado
			Word newWord = Object.Instantiate (wordPrefab).AddComponent<Word> ();
			// The characterSize argument is ignored here and 1000 is passed in its place.
			newWord.setData (text, type, id, font, size, 1000, color, layerName, layerOrder);
			return newWord;
		}

		private void createWordline (int lineIndex, List<Word> words, float lineWidth, float leftMarginX, bool justifyText)
		{
			GameObject wordlineObject = new GameObject ("Wordline " + (lineIndex + 1));
			wordlineObject.transform.parent = _wordsLevelContainer.transform;

			Wordline wordline = wordlineObject.AddComponent<Wordline> ();
			wordline.setConstructionData (lineIndex, words, lineWidth, leftMarginX, justifyText);
			_wordLines.Add (wordline);
		}

		/// <summary>
		/// Centres the block of lines on the camera, then shifts it by verticalOffset; with n lines
		/// the block spans (n-1)*lineHeight, e.g. 2 lines at lineHeight 300 and camera height 1080
		/// put line 0 at yMax-390 and line 1 300 below it.
		/// </summary>
		private void adjustWordlinesVertically ()
		{
			float cantLines = (float)_wordLines.Count - 1;							// El numero de lineas del words level
			float totalWordLinesHeight = cantLines * lineHeight;				// Calculo el alto total de la zona que ocupan las wordlines
			
			// Necesito colocar a la primera linea de la zona de wordlines en la posición y max de la cámara menos la zona que no ocupan las wordlines
			float posY = verticalOffset + _cameraRect.yMax - (_cameraRect.height - totalWordLinesHeight) / 2;	// El offset es para independizarse del centrado con la cámara
			for (int i = 0; i < _wordLines.Count; i++) {
				_wordLines [i].transform.position = new Vector2 (0, posY - i * lineHeight);
			}
		}
		
		private void createLevelColliders ()
		{
			// Creo un container para guardar a los colliders del level
			_levelCollidersContainer = new GameObject ("Level Colliders Container");
			
			// Creo los colliders en cada Wordline
			Vector2 floorColliderSize;
			
			// In a cute scene the floor is as wide as the single line plus 5; otherwise each floor
			// spans the full camera width, centred at x 0.
			if( _cuteScene )
				floorColliderSize = new Vector2( Mathf.Abs(_wordLines[0].firstWord.leftSidePosition.x - _wordLines[0].lastWord.rightSidePosition.x) + 5, 1 );
			else
				floorColliderSize = new Vector2( _cameraRect.width, 1 );

			GameObject floorItem;
			BoxCollider2D collider;
			
			// Creo los floors x fila
			for (int i = 0; i < _wordLines.Count; i++) {
				floorItem = new GameObject ("floor line "+(i+1));
				floorItem.tag = "Floor";
				floorItem.layer = LayerMask.NameToLayer ("Ground");
				collider = floorItem.AddComponent<BoxCollider2D> ();
				collider.size = floorColliderSize;
				if( _cuteScene )
					floorItem.transform.position = new Vector2( (_wordLines [0].firstWord.leftSidePosition.x + _wordLines [0].lastWord.rightSidePosition.x) / 2 ,_wordLines[i].firstWord.transform.position.y + floorOffset);
				else
					floorItem.transform.position = new Vector2( 0 ,_wordLines[i].firstWord.transform.position.y + floorOffset);

				floorItem.transform.parent = _levelCollidersContainer.transform;
			}
			
			// Creo los Limits para la primera línea
			Vector2 limitsSize = new Vector2 (1, lineHeight);
			
			// Creo el limit izquierdo				
			Word aux = _wordLines [0].firstWord;
			GameObject limitLeft = new GameObject("left limit1");
			limitLeft.layer = LayerMask.NameToLayer("PlayerLimit");
			collider = limitLeft.AddComponent<BoxCollider2D>();
			collider.size = limitsSize;
			// Limits sit lateralLimitsOffset outside the outer word edges, raised half a line so
			// they stand above the floor, and are parented to the line so they move when it
			// scrolls.
			limitLeft.transform.position = new Vector2(aux.leftSidePosition.x - lateralLimitsOffset, aux.transform.position.y + 0.5f * lineHeight);
			limitLeft.transform.parent = _wordLines[0].transform;
			
			// Creo el limit derecho
			aux = _wordLines [0].lastWord;
			GameObject limitRight = new GameObject ("right limit1");
			limitRight.layer = LayerMask.NameToLayer ("PlayerLimit");
			collider = limitRight.AddComponent<BoxCollider2D> ();
			collider.size = limitsSize;
			limitRight.transform.position = new Vector2 (aux.rightSidePosition.x + lateralLimitsOffset, aux.transform.position.y + 0.5f * lineHeight);
			limitRight.transform.parent = _wordLines [0].transform;
			
			// Si son 2 líneas, creo los limits para la segunda
			if( !_cuteScene ) {
				int lastIndex = _wordLines.Count - 1;

				// Creo el limit izquierdo
				Word aux2 = _wordLines [lastIndex].firstWord;
				GameObject limitLeft2 = new GameObject ("left limit2");
				// Only the second line's limits get the LimitMove tag.
				limitLeft2.tag = "LimitMove";
				limitLeft2.layer = LayerMask.NameToLayer ("PlayerLimit");
				collider = limitLeft2.AddComponent<BoxCollider2D> ();
				collider.size = limitsSize;
				limitLeft2.transform.position = new Vector2 (aux2.leftSidePosition.x - lateralLimitsOffset, aux2.transform.position.y + 0.5f * lineHeight);
				limitLeft2.transform.parent = _wordLines [lastIndex].transform;

				// Creo el limit derecho
				Word aux3 = _wordLines [lastIndex].lastWord;
				GameObject limitRight2 = new GameObject ("right limit2");
				limitRight2.tag = "LimitMove";
				limitRight2.layer = LayerMask.NameToLayer ("PlayerLimit");
				collider = limitRight2.AddComponent<BoxCollider2D> ();
				collider.size = limitsSize;
				limitRight2.transform.position = new Vector2 (aux3.rightSidePosition.x + lateralLimitsOffset, aux3.transform.position.y + 0.5f * lineHeight);
				limitRight2.transform.parent = _wordLines [lastIndex].transform;
			}
			
			// Dejo ordenados a los objetos en el Level (para que sea mas fácil encontrarlos en la jerarquía
			_levelCollidersContainer.transform.parent = _wordsLevelContainer.transform;
		}

		public void deleteWordsLevel ()
		{
			// Also clears a stale created flag when the container was already destroyed elsewhere.
			if (!wordLevelCreated || _wordsLevelContainer == null) {
				wordLevelCreated = false;
				return;
			}

			// Words are destroyed one by one first because they are not parented under the
			// container.
			for (int i = 0; i < _wordList.Count; i ++) {
				if (_wordList [i] != null)
					DestroyImmediate (_wordList [i].gameObject);
			}

			DestroyImmediate (_wordsLevelContainer);
			_wordList.Clear ();
			_wordLines.Clear ();
			wordLevelCreated = false;
		}

		public void deleteLastWordInList1()
		{
			// Throws if the list is empty. The word stays in _wordList and its Wordline, where a
			// destroyed reference remains.
			Word auxWord = _line1[_line1.Count - 1];
			int lineIndex = auxWord.lineIndex;
			
			_line1.Remove (auxWord);
			DestroyImmediate(auxWord.gameObject);
		}
		
		public void deleteLastWordInList2()
		{
			Word auxWord = _line2[_line2.Count - 1];
			int lineIndex = auxWord.lineIndex;
			
			_line2.Remove (auxWord);
			DestroyImmediate(auxWord.gameObject);
		}

		/// <summary>
		/// Reads all settings back from an existing WordsLevel so it can be edited with
		/// updateWordsLevel; the lists are shared with the level rather than rebuilt.
		/// </summary>
		private void getEditorDataFromPrefab() {
			// Seteo las variables necesarias del level
			levelId = wordsLevel.levelId;
			fatherStageId = wordsLevel.fatherStageId;
			levelName = wordsLevel.levelName;
			
			// Información de seteo del Texto y palabras
			font = wordsLevel.textSetup.font;
			fontSize = wordsLevel.textSetup.fontSize;
			characterSize = wordsLevel.textSetup.fontQualityRatio;
			fontColor = wordsLevel.textSetup.fontColor;
			wordSpacing = wordsLevel.textSetup.wordSpacing;
			lineHeight = wordsLevel.textSetup.lineHeight;
			verticalOffset = wordsLevel.textSetup.verticalOffset;
			layerName = wordsLevel.textSetup.layerName;
			layerOrder = wordsLevel.textSetup.layerOrder;

			// Información de seteo de los Colliders
			floorOffset = wordsLevel.collidersSetup.floorOffset;
			lateralLimitsOffset = wordsLevel.collidersSetup.lateralLimitsOffset;
			
			// Obtengo las palabras lineas y words
			_wordList = wordsLevel.wordList;
			_wordLines = wordsLevel.wordlines;
			_levelController = wordsLevel;

			_line1 = _wordLines [0].words;
			if( !_cuteScene )
				_line2 = _wordLines [1].words;
		}

		public void loadLevel() {
			// Seteo las variables de estado inicial
			wordsLevel.name = wordsLevel.levelName;
			_wordsLevelContainer = wordsLevel.gameObject;
			
			getEditorDataFromPrefab ();
			
			// Obtengo la cámara rect
			float cameraHeight = Camera.main.orthographicSize * 2;
			float cameraWidth = cameraHeight * Camera.main.aspect;
			_cameraRect = new Rect (Camera.main.transform.position.x - cameraWidth / 2, Camera.main.transform.position.y - cameraHeight / 2, cameraWidth, cameraHeight);
			
			if( !_cuteScene )
				_bossManager = wordsLevel.gameObject.GetComponent<BossLevelManager>();

			wordLevelCreated = true;
		}

		// Te permite actualizar a los objetos del WordsLevel si no haces modificaciones en la estructura del WordsLevel, ej si cambiaste solo el texto en linetext[] o campos de estilo de textsetup
		public void updateWordsLevel() {
			// Validación de que este el texto seteado, sino retorno
			if (firstText.Length == 0 || (!_cuteScene && secondText.Length == 0)) {
				Debug.LogError ("Error, no se puede dejar el WordsLevel sin palabras.");
				return;
			}

			showParagraphInfo ();
			showWordlistDetails ();
			
			if (_wordList.Count == 0)
				return;
			
			// ********** Comienzo del updateo de WordsLevel - Linea1
			int lineIndex = 0;
			float x = 0;
			float leftMarginX = _cameraRect.x + sideMargin;
			_wordsLevelContainer.name = levelName;
			List<Word> words = new List<Word> ();
			
			Word wordObj;
			GameObject newWord;
			for (int i = 0; i < _line1.Count; i++) {
				wordObj = _line1 [i];
				// characterSize is truncated to int here, so a value like 0.5 becomes 0.
				wordObj.updateFontAttributes (font, fontSize, (int)characterSize, fontColor, layerName, layerOrder, true);
				newWord = wordObj.gameObject;
				
				newWord.transform.position = new Vector2 (leftMarginX + x + 0.5f * wordObj.width, 0);
				words.Add (wordObj);
				x += (wordObj.width + wordSpacing);
			}
			createWordline (lineIndex, words, x, leftMarginX, false);
			
			// ********** Comienzo del updateo de WordsLevel - Linea2
			if( !_cuteScene ) {
				List<Word> words2 = new List<Word> ();
				lineIndex++;
				x = 0;
				
				for (int i = 0; i < _line2.Count; i++) {
					wordObj = _line2 [i];
					wordObj.updateFontAttributes (font, fontSize, (int)characterSize, fontColor, layerName, layerOrder, true);
					newWord = wordObj.gameObject;
					
					newWord.transform.position = new Vector2 (leftMarginX + x + 0.5f * wordObj.width, 0);
					words2.Add (wordObj);
					x += (wordObj.width + wordSpacing);
				}
				createWordline (lineIndex, words2, x, leftMarginX, false);

				// Elimino las wordlines viejas
				DestroyImmediate (_wordLines [1].gameObject);
				_wordLines.RemoveAt (1);
			}

			DestroyImmediate (_wordLines [0].gameObject);
			_wordLines.RemoveAt (0);

			if( !_cuteScene )
				_bossManager.setLines(_wordLines [0].gameObject, _wordLines [1].gameObject);
			
			// Re-acomodo las wordlines nuevas y rehago los limits
			adjustWordlinesVertically ();						// Acomodo las líneas verticalmente en pantalla
			// Each call replaces the previous colliders container with a new one.
			if (_levelCollidersContainer != null)
				DestroyImmediate (_levelCollidersContainer);
			createLevelColliders ();							// Creo los colliders del level
			setDataInLevelController ();						// Seteo la info de creación en el Controller
			
			wordLevelCreated = true;
		}
		
		// ***********
		// Funciones para probar las nuevas funcionalidades de edición de montón de palabras en vez de un bloque dentro del Inspector
		// ***********
		public void createEmptyWord1() {
			// The id is the line's current count, so it matches the position it is appended at.
			Word wordObj = createWord (string.Empty, Word.Type.NONE, _line1.Count, font, fontSize, characterSize, fontColor, layerName, layerOrder);
			_line1.Add (wordObj);
		}
		
		public void createEmptyWord2() {
			Word wordObj = createWord (string.Empty, Word.Type.NONE, _line2.Count, font, fontSize, characterSize, fontColor, layerName, layerOrder);
			_line2.Add (wordObj);
		}

		// Metodos auxiliares
		private void setDataInLevelController() {
			WordsLevel.TextSetup textSetup = new WordsLevel.TextSetup (font, fontSize, (int)characterSize, fontColor, wordSpacing, 0, lineHeight, verticalOffset, false, layerName, layerOrder);
			WordsLevel.CollidersSetup collidersSetup = new WordsLevel.CollidersSetup (floorOffset, lateralLimitsOffset, 0);
			
			_levelController.setCreationData (levelId, fatherStageId, levelName, GameController.LanguageGame.eng, textSetup, collidersSetup, _wordList, _wordLines, WordsLevelCreator.LevelArchitecture.ROWS);
		}
		
		// ***** Funciones auxiliares para mostrar en consola del inspector valores de las variables para debug
		private void showParagraphInfo() {
			Debug.Log ("total words: " + _wordList.Count);
			Debug.Log ("_wordlines.Count: " + _wordLines.Count);
			
			for (int i = 0; i < _wordLines.Count; i++) {
				Debug.Log ("line: " + i + " - num words: " + _wordLines[i].numWords);
			}
		}
		
		private void showWordlistDetails() {
			Debug.Log ("Tamaño de la lista: <b>" + _wordList.Count + "</b>");

			// Mostrando datos de la lista
			for (int i = 0; i < _wordList.Count; i++) {
				Debug.Log("id: <b>" + _wordList[i].id + "</b> - text: <b>" + _wordList[i].text + "</b> - type: <b>" + _wordList[i].type.ToString() + "</b>");
			}
		}
	}
}
