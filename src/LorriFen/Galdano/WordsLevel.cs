/*
 * Holds one level's serialized setup, its text and collider layout, and the words grouped into
 * wordlines, and runs that level's lifecycle for its manager. The manager is expected to call
 * setManagerReference and setScenaryReferences before initialize, because initialize reads the
 * player through the manager and assembles the scenary found by setScenaryReferences. Other
 * components subscribe to the five level events, and initialize, setEntities, finalize, achieved
 * and the end-of-level trigger raise them. finalize undoes the per-wordline and scenary-entity
 * setup that initialize performed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano {
	public class WordsLevel : MonoBehaviour {

		//Tipos de level
		public enum WordsLevelType {WORD_GAME, CUTSCENE, BOSS_LEVEL, NO_WORDS, ANIMATIONS};
		
		//Setups del level
		[SerializeField] private WordsLevelType _wordsLevelType;
		/// <summary>
		/// Kept only in the level and exposed through fatherStageId, so no code in this class
		/// interprets it.
		/// </summary>
		[SerializeField] private int _levelId;
		[SerializeField] private int _fatherStageId;
		[SerializeField] private string _levelName;
		[SerializeField] private GameController.LanguageGame _language;
		[SerializeField] private PlayerSetup _playerSetup;
		[SerializeField] private AudioClipData _audioSetup;
		[SerializeField] private CameraSetup _cameraSetup;
		/// <summary>
		/// Entities placed by hand in the level. Each one gets setLevelReferences(this, null) at
		/// the end of initialize, after the wordline setup.
		/// </summary>
		[SerializeField] private WordEntity[] _independentEntity;
		[SerializeField] private ScenaryEntity[] _scenaryEntity;

		//Creacion del level
		[SerializeField] [HideInInspector]
		private WordsLevelCreator.LevelArchitecture _architecture;

		[SerializeField] [HideInInspector]
		private TextSetup _textSetup;

		[SerializeField] [HideInInspector]
		private CollidersSetup _collidersSetup;

		[SerializeField] [HideInInspector]
		private List<Word> _wordList;
		
		[SerializeField] [HideInInspector]
		private List<Wordline> _wordlines;

		//Propiedades del level
		private WordsLevelsManager _levelsManager;
		/// <summary>
		/// Starts empty and is replaced, not merged, by setEntities.
		/// </summary>
		private List<WordEntity> _entities = new List<WordEntity>();
		private EndOfLevel _endOfLevel;
		/// <summary>
		/// Changed only through setCurrentEnvironment, and cleared by finalize.
		/// </summary>
		private Environment _currentEnvironment;
		/// <summary>
		/// Stays null when no LevelScenary child exists, which hasScenaryAssembler reports.
		/// </summary>
		private LevelScenary _scenary;
		
		#region ---------------- Constructor --------------------

		/// <summary>
		/// Font and layout values for rendering the level's words, fixed at construction and
		/// exposed read-only. Unity serializes it inside the level asset.
		/// </summary>
		[Serializable]
		public class TextSetup {

			[SerializeField]
			private Font _font;
			
			[SerializeField]
			private int _fontSize;
			
			/// <summary>
			/// The Range attribute only limits the inspector to 1 through 10. The constructor
			/// stores whatever value it receives.
			/// </summary>
			[SerializeField]
			[Range (1,10)]
			private int _fontQualityRatio = 1;

			[SerializeField]
			private Color _fontColor;

			[SerializeField]
			private float _wordSpacing;

			[SerializeField]
			private float _maxLineWidth;

			[SerializeField]
			private float _lineHeight;

			[SerializeField]
			private float _verticalOffset;

			[SerializeField]
			private bool _justifyText;

			[SerializeField]
			private string _layerName;
			
			[SerializeField]
			private int _layerOrder;

			public TextSetup (Font font, 
			                  int fontSize,
			                  int fontQualityRatio, 
			                  Color fontColor,
			                  float wordSpacing, 
			                  float maxLineWidth, 
			                  float lineHeight, 
			                  float verticalOffset, 
			                  bool justifyText,
			                  string layerName,
			                  int layerOrder) {

				_font = font;
				_fontSize = fontSize;
				_fontQualityRatio = fontQualityRatio;
				_fontColor = fontColor;
				_wordSpacing = wordSpacing;
				_maxLineWidth = maxLineWidth;
				_lineHeight = lineHeight;
				_verticalOffset = verticalOffset;
				_justifyText = justifyText;
				_layerName = layerName;
				_layerOrder = layerOrder;
			}

			public void printInfo () {
				Debug.Log("----- Text Setup -----");
				Debug.Log("font: " + _font);
				Debug.Log("fontSize: " + _fontSize);
				Debug.Log("fontQualityRatio: " + _fontQualityRatio);
				Debug.Log("fontColor: " + _fontColor);
				Debug.Log("wordSpacing: " + _wordSpacing);
				Debug.Log("maxLineWidth: " + _maxLineWidth);
				Debug.Log("lineHeight: " + _lineHeight);
				Debug.Log("verticalOffset: " + _verticalOffset);
				Debug.Log("justifyText: " + _justifyText);
				Debug.Log("layerName: " + _layerName);
				Debug.Log("layerOrder: " + _layerOrder);
			}

			public Font font {
				get {return _font;}
			}

			public int fontSize {
				get {return _fontSize;}
			}

			public int fontQualityRatio {
				get {return _fontQualityRatio;}
			}

			public Color fontColor {
				get {return _fontColor;}
			}

			public float wordSpacing {
				get {return _wordSpacing;}
			}
			
			public float lineHeight {
				get {return _lineHeight;}
			}

			public float maxLineWidth {
				get {return _maxLineWidth;}
			}

			public float verticalOffset {
				get {return _verticalOffset;}
			}

			public bool justifyText {
				get {return _justifyText;}
			}

			public string layerName {
				get {return _layerName;}
			}
			
			public int layerOrder {
				get {return _layerOrder;}
			}

		}

		/// <summary>
		/// Offsets used when building the level's floor, side-limit and teleporter colliders,
		/// read-only after construction.
		/// </summary>
		[Serializable]
		public class CollidersSetup {

			[SerializeField]
			private float _floorOffset;
			
			[SerializeField]
			private float _lateralLimitsOffset;
			
			[SerializeField]
			private float _teleporterOffset;

			public CollidersSetup (float floorOffset, float lateralLimitsOffset, float teleporterOffset) {
				_floorOffset = floorOffset;
				_lateralLimitsOffset = lateralLimitsOffset;
				_teleporterOffset = teleporterOffset;
			}

			public void printInfo () {
				Debug.Log("----- Colliders Setup -----");
				Debug.Log("floorOffset: " + _floorOffset);
				Debug.Log("lateralLimitsOffset: " + _lateralLimitsOffset);
				Debug.Log("teleporterOffset: " + _teleporterOffset);
			}

			public float floorOffset {
				get {return _floorOffset;}
			}

			public float lateralLimitsOffset {
				get {return _lateralLimitsOffset;}
			}

			public float teleporterOffset {
				get {return _teleporterOffset;}
			}

		}

		/// <summary>
		/// Where the player starts: the word id and the Y/Z offsets added to a word's position.
		/// Teleporters also use the offsets when they place an actor on a word.
		/// </summary>
		[Serializable]
		public class PlayerSetup {

			[SerializeField]
			private int _startWordId;
			
			[SerializeField]
			private float _offsetY;
			
			[SerializeField]
			private float _offsetZ;

			[SerializeField]
			private bool _disableMainPlayer;

			/// <summary>
			/// _disableMainPlayer is not a parameter, so it keeps its serialized value, which is
			/// false for a newly constructed instance.
			/// </summary>
			public PlayerSetup (int startWordId, float offsetY, float offsetZ) {
				_startWordId = startWordId;
				_offsetY = offsetY;
				_offsetZ = offsetZ;
			}

			public void printInfo () {
				Debug.Log("----- Player Setup -----");
				Debug.Log("startWordId: " + _startWordId);
				Debug.Log("offsetY: " + _offsetY);
				Debug.Log("offsetZ: " + _offsetZ);
			}

			public int startWordId {
				get {return _startWordId;}
			}
			
			public float offsetY {
				get {return _offsetY;}
			}
			
			public float offsetZ {
				get {return _offsetZ;}
			}
			
			public bool disableMainPlayer {
				get {return _disableMainPlayer;}
			}

		}

		/// <summary>
		/// Camera movement mode and bounds for this level, read-only after construction.
		/// </summary>
		[Serializable]
		public class CameraSetup {

			[SerializeField]
			private CameraWordsLevel.MovementType _movementType;

			[SerializeField]
			private float _initialShift;

			[SerializeField]
			private bool _customSettings;

			[SerializeField]
			private Vector3 _cameraPosition;

			[SerializeField]
			private float _verticalOffset;

			[SerializeField]
			private float _leftBound;

			[SerializeField]
			private float _rightBound;

			public CameraSetup (
				CameraWordsLevel.MovementType movementType,
				float initialShift, 
				bool customSettings, 
				Vector3 cameraPosition, 
				float verticalOffset, 
				float leftBound, 
				float rightBound) {

				_movementType = movementType;
				_initialShift = initialShift;
				_customSettings = customSettings;
				_cameraPosition = cameraPosition;
				_verticalOffset = verticalOffset;
				_leftBound = leftBound;
				_rightBound = rightBound;
			}

			public void printInfo () {
				Debug.Log("----- Camera Setup -----");
				Debug.Log("movementType: " + _movementType);
				Debug.Log("initialShift: " + _initialShift);
				Debug.Log("customSettings: " + _customSettings);
				Debug.Log("cameraPosition: " + _cameraPosition);
				Debug.Log("verticalOffset: " + _verticalOffset);
				Debug.Log("leftBound: " + _leftBound);
				Debug.Log("rightBound: " + _rightBound);
			}

			public CameraWordsLevel.MovementType movementType {
				get {return _movementType;}
			}

			public float initialShift {
				get {return _initialShift;}
			}

			public bool customSettings {
				get {return _customSettings;}
			}

			public Vector3 cameraPosition {
				get {return _cameraPosition;}
			}

			public float verticalOffset {
				get {return _verticalOffset;}
			}

			public float leftBound {
				get {return _leftBound;}
			}
			
			public float rightBound {
				get {return _rightBound;}
			}
 
		}
		#endregion //Constructor

		#region ---------------- Funcionalidad y handlers del Level --------------------

		public bool hasScenaryAssembler {
			get {return _scenary != null;}
		}

		/// <summary>
		/// Reads straight through _scenary, so callers check hasScenaryAssembler first.
		/// </summary>
		public ScenaryObjectSpot[] scenaryObjectSpots {
			get {return _scenary.objectSpots;}
		}

		/// <summary>
		/// Overwrites every creation-time field in one call, replacing the previous lists rather
		/// than copying into them.
		/// </summary>
		public void setCreationData (
			int levelId, 
			int fatherStageId, 
			string levelName,
			GameController.LanguageGame language,
			TextSetup textSetup, 
			CollidersSetup collidersSetup, 
			List<Word> wordList,
			List<Wordline> wordlines,
			WordsLevelCreator.LevelArchitecture architecture) {

			_levelId = levelId;
			_fatherStageId = fatherStageId;
			_levelName = levelName;
			_language = language;
			_textSetup = textSetup;
			_collidersSetup = collidersSetup;
			_wordList = wordList; 
			_wordlines = wordlines;
			_architecture = architecture;
		}

		public void updateWordlines (List<Wordline> newWordlines) {
			_wordlines = newWordlines;
		}

		/// <summary>
		/// Rebuilds _wordList by concatenating each wordline's words in wordline order. For
		/// example, lines holding [a,b] and [c] give [a,b,c]. With null or no wordlines it logs an
		/// error and returns, leaving the old _wordList in place.
		/// </summary>
		public void updateWordListFromWordlines () {

			if (_wordlines == null || _wordlines.Count == 0) {
				Debug.Log("<color=red>Error en WordsLevel.updateWordListFromWordlines: El nivel no tiene Wordlines registradas.</color>");
				return;
			}
				
			Debug.Log("<color=purple>_wordlines: " + _wordlines.Count + "</color>");

			// Seeding the list with the first line and then appending the rest keeps the words in
			// line order.
			_wordList = new List<Word>(_wordlines[0].words);

			for (int i = 1; i < _wordlines.Count; i++) {
				_wordList.AddRange(_wordlines[i].words);
			}
			
			Debug.Log("<color=purple>_wordList: " + _wordList.Count + "</color>");
		}

		public void setManagerReference (WordsLevelsManager levelsManager) {
			_levelsManager = levelsManager;
		}

		/// <summary>
		/// Searches this level's children, including the level object itself, for a LevelScenary
		/// and hands it the scenary manager. When none is found, _scenary becomes null and scenary
		/// assembly is skipped later.
		/// </summary>
		public void setScenaryReferences (ScenaryManager scenaryManager) {

			_scenary = GetComponentInChildren<LevelScenary>();

			if (_scenary != null) {
				_scenary.initialize(scenaryManager);
			}
		}
		
		/// <summary>
		/// Order matters here. Wordlines and scenary entities are initialized first. Then the end
		/// marker is looked up once and wired to endOfLevelReached, the scenary is assembled, and
		/// the player's cutscene flag is set. After that, initializeEvent fires, which teleporters
		/// use to reset their state. Independent entities are bound last.
		/// </summary>
		public void initialize () {

			GlobalValues.set(ConstValues.CAN_RESTART, true);

			for (int i = 0; i < _wordlines.Count; i++) {
				_wordlines[i].initialize(this);
			}

			if (_scenaryEntity != null) {
				for (int i = 0; i < _scenaryEntity.Length; i++) {
					_scenaryEntity[i].initialize(this);
				}
			}
			
			// The EndOfLevel lookup is cached, so a repeated initialize reuses the first one
			// found.
			if (_endOfLevel == null) {
				_endOfLevel = GetComponentInChildren<EndOfLevel>();
			}
			
			if (_endOfLevel != null) {
				_endOfLevel.setHandler(endOfLevelReached);
			}
			else {
				Debug.Log("<color=red>No se encontro EndOfLevel en el nivel: </color>" + name);
			}
			
			if (_scenary != null) {
				_scenary.assembleScenary();
			}

			// Requires setManagerReference to have run beforehand, because levelsManager is read
			// here.
			levelsManager.player.isCutScene = isCutScene;


			if (initializeEvent != null) {
				initializeEvent(this);
			}

			foreach (WordEntity entity in _independentEntity) {
				entity.setLevelReferences (this, null);
			}

		}

		/// <summary>
		/// Replaces the entity list wholesale and then announces it, so subscribers see the new
		/// list.
		/// </summary>
		public void setEntities (List<WordEntity> entitylist) {
			_entities = entitylist;

			if (entitiesCreatedEvent != null) {
				entitiesCreatedEvent(this);
			}
		}

		/// <summary>
		/// Subscribers to endOfLevelEvent run before the manager activates the next level, so they
		/// still see this level as current.
		/// </summary>
		private void endOfLevelReached () {

			if (endOfLevelEvent != null) {
				endOfLevelEvent(this);
			}

			_levelsManager.activeNextLevel();
		}

		/// <summary>
		/// Tears down the wordlines and scenary entities in the same order initialize set them up.
		/// The environment reference is cleared directly here, so endEffect is not called for it.
		/// </summary>
		public void finalize () {

			for (int i = 0; i < _wordlines.Count; i++) {
				_wordlines[i].finalize();
			}

			if (_scenaryEntity != null) {
				for (int i = 0; i < _scenaryEntity.Length; i++) {
					_scenaryEntity[i].finalize();
				}
			}

			_currentEnvironment = null;

			if (finalizeEvent != null) {
				Debug.Log("<color=blue>SE ACTIVA EVENTO DE FINALIZACION</color>");
				finalizeEvent(this);
			}
		}

		public void achieved () {

			if (levelAchievedEvent != null) {
				levelAchievedEvent(this);
			}
		}

		public event wordsLevelEventDelegate initializeEvent;
		public event wordsLevelEventDelegate finalizeEvent;
		public event wordsLevelEventDelegate endOfLevelEvent;
		public event wordsLevelEventDelegate levelAchievedEvent;
		public event wordsLevelEventDelegate entitiesCreatedEvent;

		/// <summary>
		/// Joins the words with single spaces. For example, [Hola, mundo] builds "Hola mundo " and
		/// Trim returns "Hola mundo". An empty list gives an empty string.
		/// </summary>
		public string getLevelText () {

			string concat = string.Empty;

			for (int i = 0; i < _wordList.Count; i++) {

				concat += _wordList[i].text + " ";
			}

			return concat.Trim();
		}

		/// <summary>
		/// Passing the current environment again does nothing. Switching calls endEffect on the old
		/// environment only. The new one is stored but not started here.
		/// </summary>
		public void setCurrentEnvironment (Environment environment) {

			if (_currentEnvironment == environment) {
				return;
			}

			if (_currentEnvironment != null) {
				_currentEnvironment.endEffect();
			}

			_currentEnvironment = environment;
		}

		public void showEventHandlers () {

		}

		#endregion //Funcionalidad y handlers del Level

		#region ---------------- Sets y Gets --------------------

		public int levelId {
			get {return _levelId;}
		}

		public int fatherStageId {
			get {return _fatherStageId;}
		}

		public string levelName {
			get {return _levelName;}
		}

		public GameController.LanguageGame language {
			get {return _language;}
		}

		public TextSetup textSetup {
			get {return _textSetup;}
		}

		public CollidersSetup collidersSetup {
			get {return _collidersSetup;}
		}

		public AudioClipData audioSetup {
			get {return _audioSetup;}
		}

		public PlayerSetup playerSetup {
			get {return _playerSetup;}
		}

		public CameraSetup cameraSetup {
			get {return _cameraSetup;}
		}

		public WordsLevelCreator.LevelArchitecture architecture {
			get {return _architecture;}
		}

		public List<Word> wordList {
			get {return _wordList;}
		}

		public List<Wordline> wordlines {
			get {return _wordlines;}
		}

		public WordsLevelsManager levelsManager {
			get {return _levelsManager;}
		}

		/// <summary>
		/// Resolved through the manager on each access, so it needs setManagerReference first.
		/// </summary>
		public Transform entitiesContainer {
			get {return _levelsManager.parentEntitiesLevels.transform;}
		}

		public List<WordEntity> entities {
			get {return _entities;}
		}

		public EndOfLevel endOfLevel {
			get {return _endOfLevel;}
		}

		public WordsLevelType wordsLevelType {
			get {return _wordsLevelType;}
		}

		public bool isBossLevel {
			get {return _wordsLevelType == WordsLevelType.BOSS_LEVEL;}
		}

		public bool isCutScene {
			get {return _wordsLevelType == WordsLevelType.CUTSCENE;}
		}

		public bool isParagraphLevel {
			get {return _wordsLevelType == WordsLevelType.WORD_GAME;}
		}

		public bool isNoWords {
			get {return _wordsLevelType == WordsLevelType.NO_WORDS;}
		}

		public bool isAnimations {
			get {return _wordsLevelType == WordsLevelType.ANIMATIONS;}
		}

		/// <summary>
		/// Tests the same NO_WORDS type as isNoWords.
		/// </summary>
		public bool isTreadmillLevel {
			get {return _wordsLevelType == WordsLevelType.NO_WORDS;}
		}

		public Environment currentEnvironment {
			get {return _currentEnvironment;}
		}

		public ScenaryEntity[] scenaryEntity {
			get {return _scenaryEntity;}
		}

		public WordEntity[] independentEntity {
			get {return _independentEntity;}
		}

		#endregion //Sets y Gets

	}
}
