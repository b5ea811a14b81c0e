/*
 * Persistent singleton that drives startup on each scene load: it picks the language, connects
 * platform storage, user events and achievements, and once storage is ready loads saved JSON and
 * sets up the player, HUD and world. Awake keeps the first instance across scenes and hooks
 * OnLevelLoaded to sceneLoaded; later copies hand their scene flags to it and remove themselves.
 * Each handled load runs init only while _isInitialized is false, and startScene waits for that
 * flag before the JSON load, whose callback leads through initWorldCoroutine to
 * continueConfigWorld. Sign-in, sign-out and user-change events clear the flag and can reload
 * PreIntro, rerunning this chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano {
    public class GameController: MonoBehaviour {
        public enum LanguageGame {
            automatic = 0,
            eng,
            spa,
            rus,
            ita,
            fre,
            ger,
        }

        public enum Presences {
            none = 0,
            start,
            dream,
            sinisa,
            murdock,
            petstore,
            blacksmith,
            jelena,
            sinisaUnder,
            algernon,
            sinisaNight,
            tunnels,
            hobgoblin,
            jester,
            tilton,
            algernonRunner,
            shoe,
            jewelry,
            tailor,
            tiltonCastle,
            witterBoss,
            witterFlash,
            escape,
            sherya,
            king,
            final
        }

        private LanguageGame _currentLanguage;
        /// <summary>
        /// Static, so location text parsed once stays available through locationExtraNode and
        /// locationQuestNode after scene changes.
        /// </summary>
        private static JSONNode _locationExtraNode;
        private static JSONNode _locationQuestNode;
        /// <summary>
        /// The one instance kept across scenes, read through instance, which stays null until the
        /// first Awake.
        /// </summary>
        private static volatile GameController _singleton;
        private GameObject _player;
        private Player _playerComponent;
        public int version;
        public Camera mainCamera;
        public StorageBase storage;
        public UserEventBase userEvent;
        /// <summary>
        /// Scene bookkeeping written into data() for saving; it is held in statics so it survives
        /// scene changes and can be cleared by resetSaveValues.
        /// </summary>
        private static bool _skipStartTown;
        static string _beforeScene = "none";
        static  string _currentScene;
        private static int _numQuestLevel;
        public bool isTown;
        public bool axisInverted;
        public bool secondTown;
        static string _worldTown = "none";
        public ConverterJson convertJson;
        private GameObject _hudAmmo;
        private GameObject _hudSave;
        private static bool _canUseB = false;
        private static bool _canShowFPS = false;
        private static bool _canUseConsole = false;

        private GeneralInformation generalInfo;
        private WorldController _worldController;
        public bool skipNextSceneStartTown;
        private Action _completeDeleted;
        /// <summary>
        /// Set by finishedStorageInit once storage and ConverterJson are ready; startScene waits on
        /// it, and user events clear it so the next handled load runs init again.
        /// </summary>
        private bool _isInitialized;
        public List<string> worlds = new List<string>();

        public static FinishedInitialized finishedInitializedDeletage;

        private IndependentSound[] subIndependient;

        private AchievementsManager _achievementsManager;
        private GameStats _gameStats;
        /// <summary>
        /// Set by townLoaded so that OnLevelLoaded proceeds once in a town scene; it is cleared as
        /// soon as it is used.
        /// </summary>
        bool _usingTownInitializer;
        /// <summary>
        /// Gate for OnLevelLoaded: set in Awake, and also on the kept instance by a later copy,
        /// then cleared once a load is handled so the same scene is not processed twice.
        /// </summary>
        private bool _isAwaken;
        private bool _isLostFocus;
        private GlobalEvents _globalEvents;
        /// <summary>
        /// True between SIGN_OUT_START and SIGN_OUT.
        /// </summary>
        private bool _isLogOutStart;
        private PlatformManager _platformStorage;

        public static GameController instance {
            get { return _singleton; }
        }

        private bool _specialConditionTown2_2;

        /// <summary>
        /// Cached save text and parsed nodes, read and written by other code through the properties
        /// below; deleteInternalNodes clears the nodes before a user reload.
        /// </summary>
        private string _internalDataPlayer;
        private string _internalDataTown;
        private string _internalDataJson;
        private JSONNode _internalNodePlayer;
        private JSONNode _internalNodeTown;
        private JSONNode _internalNodeJson;
        private JSONNode _internalNodeSettings;

        public Presences presence;

        private PreIntro _preIntro;

        #region StartSaveFiles
        public bool existDataInStart;
        private Action< string> _cbExist;
        #endregion

        void Awake() {
            if ( _singleton == null ) {
                _singleton = this;
                // Only the kept instance subscribes, so sceneLoaded reaches OnLevelLoaded through
                // a single subscription.
                SceneManager.sceneLoaded += OnLevelLoaded;
                Cursor.visible = false;
                Cursor.visible = true;
                _canUseB = true;
                Control.initEvents();
                chooseLanguage();
                // DontDestroyOnLoad keeps this object, with its storage and services, across scene
                // loads.
                DontDestroyOnLoad( this );
            } else if ( _singleton != this ) {
                _singleton.isTown = isTown;
                _singleton._isAwaken = true;
                _singleton.setRichPresence(presence);
                if ( !isTown ) {
                    // In non-town scenes, the copy's skipNextSceneStartTown becomes the shared
                    // skipStartTown value.
                    _skipStartTown = skipNextSceneStartTown;
                }
                // Destroy(this) removes only this component, not its GameObject.
                Destroy( this );
            }
            // Prefers an object carrying a Player component, then an object named Player_diffuse;
            // _player can still end up null.
            if ( FindObjectOfType<Player>() != null ) {
                _player = FindObjectOfType<Player>().gameObject;
            }
            if ( _player == null ) {
                _player = GameObject.Find( "Player_diffuse" );
            }
            _isAwaken = true;
        }

        /// <summary>
        /// Does nothing until initServices has set userEvent; otherwise it maps each scene value to
        /// its platform Presence, for example witterFlash to WITTER_FLASHBACK, while none only
        /// logs.
        /// </summary>
        void setRichPresence(Presences precenseScene) {
            Debug.Log("setRichPresence: " + precenseScene);
            if ( userEvent == null ) {
                return;
            }
            Debug.Log("userEvent seteado");
            switch ( precenseScene ) {
                case Presences.start:
                    userEvent.showPresence(Presence.START);
                    break;
                case Presences.dream:
                    userEvent.showPresence(Presence.DREAM);
                    break;
                case Presences.sinisa:
                    userEvent.showPresence(Presence.SINISA);
                    break;
                case Presences.murdock:
                    userEvent.showPresence(Presence.MURDOCK);
                    break;
                case Presences.petstore:
                    userEvent.showPresence(Presence.PETSTORE);
                    break;
                case Presences.blacksmith:
                    userEvent.showPresence(Presence.BLACKSMITH);
                    break;
                case Presences.jelena:
                    userEvent.showPresence(Presence.JELENA);
                    break;
                case Presences.sinisaUnder:
                    userEvent.showPresence(Presence.SINISA_UNDER);
                    break;
                case Presences.algernon:
                    userEvent.showPresence(Presence.ALGERNON);
                    break;
                case Presences.sinisaNight:
                    userEvent.showPresence(Presence.SINISA_NIGHT);
                    break;
                case Presences.tunnels:
                    userEvent.showPresence(Presence.TUNNELS);
                    break;
                case Presences.hobgoblin:
                    userEvent.showPresence(Presence.HOBGOBLIN);
                    break;
                case Presences.jester:
                    userEvent.showPresence(Presence.JESTER);
                    break;
                case Presences.tilton:
                    userEvent.showPresence(Presence.TILTON);
                    break;
                case Presences.algernonRunner:
                    userEvent.showPresence(Presence.ALGERNON_RUNNER);
                    break;
                case Presences.shoe:
                    userEvent.showPresence(Presence.SHOE);
                    break;
                case Presences.jewelry:
                    userEvent.showPresence(Presence.JEWELRY);
                    break;
                case Presences.tailor:
                    userEvent.showPresence(Presence.TAILOR);
                    break;
                case Presences.tiltonCastle:
                    userEvent.showPresence(Presence.TILTON_CASTLE);
                    break;
                case Presences.witterBoss:
                    userEvent.showPresence(Presence.WITTER_BOSS);
                    break;
                case Presences.witterFlash:
                    userEvent.showPresence(Presence.WITTER_FLASHBACK);
                    break;
                case Presences.escape:
                    userEvent.showPresence(Presence.ESCAPE);
                    break;
                case Presences.sherya:
                    userEvent.showPresence(Presence.SHERYA);
                    break;
                case Presences.king:
                    userEvent.showPresence(Presence.KING_QUARTER);
                    break;
                case Presences.final:
                    userEvent.showPresence(Presence.FINAL);
                    break;
                case Presences.none:
                    Debug.Log("Rich presence seteado en none");
                    break;
            }
        }

        /// <summary>
        /// Entry point for town scenes, whose sceneLoaded call OnLevelLoaded otherwise skips: it
        /// sets the one-shot flag and replays the load handler for the active scene.
        /// </summary>
        public void townLoaded() {
            Debug.Log("<color=magenta> ### townLoaded ### </color>");
            _usingTownInitializer = true;
            OnLevelLoaded( SceneManager.GetActiveScene(), LoadSceneMode.Single );
        }

        private void Update() {
            // Gives storage a per-frame update once initServices has set it.
            if ( storage != null ) {
                storage.update();
            }
        }

        private void chooseLanguage() {
            Debug.Log("chooseLanguage");
            // _currentLanguage starts as automatic, so the first Awake maps the system language;
            // any language outside the six listed, such as Portuguese, falls back to eng.
            if ( _currentLanguage == LanguageGame.automatic ) {
                switch ( Application.systemLanguage ) {
                    case SystemLanguage.English:
                        _currentLanguage = LanguageGame.eng;
                        break;
                    case SystemLanguage.Spanish:
                        _currentLanguage = LanguageGame.spa;
                        break;
                    case SystemLanguage.Russian:
                        _currentLanguage = LanguageGame.rus;
                        break;
                    case SystemLanguage.Italian:
                        _currentLanguage = LanguageGame.ita;
                        break;
                    case SystemLanguage.French:
                        _currentLanguage = LanguageGame.fre;
                        break;
                    case SystemLanguage.German:
                        _currentLanguage = LanguageGame.ger;
                        break;
                    default:
                        _currentLanguage = LanguageGame.eng;
                        Debug.Log("Idioma no contemplado!, seteando idioama ingles por defecto");
                        break;
                }
            }
        }
        /// <summary>
        /// Builds resource paths from the enum name, so spa loads
        /// JSON/Location/spa/ExtraLocation_spa and QuestLocation_spa, then parses them into the
        /// shared static nodes.
        /// </summary>
        void loadLocationNodes() {
            string currentLanguage = _currentLanguage.ToString();
            TextAsset textExtra = (TextAsset) Resources.Load("JSON/Location/" + currentLanguage + "/ExtraLocation_" + currentLanguage);
            string strExtra = textExtra.text;
            _locationExtraNode = JSON.Parse(strExtra);
            TextAsset textQuest = (TextAsset) Resources.Load("JSON/Location/" + currentLanguage + "/QuestLocation_" + currentLanguage);

            string strQuest = textQuest.text;
            _locationQuestNode = JSON.Parse(strQuest);

        }

        /// <summary>
        /// Polls about once per frame until storage setup has finished, then resolves the camera (a
        /// MainCamera component first, Camera.main otherwise) and starts the saved-data load, whose
        /// callback continues setup.
        /// </summary>
        private IEnumerator startScene() {
            while ( !_isInitialized ) {
                yield return new WaitForSeconds( 0.01667f ); // 60 hz
            }

            if ( mainCamera == null ) {
                if (FindObjectOfType<MainCamera>()) {
                    mainCamera = FindObjectOfType<MainCamera>().GetComponent<Camera>();
                }else {
                    mainCamera = Camera.main;
                }
            }
            Debug.Log("GameController.Start --> start Cargar Json");
            int sceneIndex = SceneManager.GetActiveScene().buildIndex;
            // In the scene at build index 54 no JSON load starts, so completeInitConvertJson and
            // the world setup do not run there.
            if ( sceneIndex != 54 ) {
                convertJson.loadOneFile(completeInitConvertJson);
            }
            Debug.Log("GameController.Start --> finish Cargar Json");
        }

        /// <summary>
        /// Runs from Start: it takes the PlatformManager on the InputManager's object, adding one
        /// if absent, and pulls storage, user events and achievements from it.
        /// </summary>
        private void initServices() {
            Debug.Log("GameController.initServices");

            InputManager inputManager = FindObjectOfType<InputManager>();
            // Requires an InputManager in the scene when Start runs.
            _platformStorage = inputManager.gameObject.GetComponent<PlatformManager>();

            if ( _platformStorage == null) {
                _platformStorage = inputManager.gameObject.AddComponent<PlatformManager>();
            }

            storage = _platformStorage.getStorage();
            userEvent = _platformStorage.getUserEvents();
            // Every sign-in, sign-out and user change is reported to userEventCompleted.
            userEvent.setCallback(userEventCompleted);
            _achievementsManager = _platformStorage.getAchievement();
            Debug.Log("GameController.initServices _achievementsManager: " + _achievementsManager);
            Debug.Log("userEvent: " + userEvent);

        }
        #region Instancia Singleton
        #endregion

        private IEnumerator initStorage() {
            WaitForSeconds w = new WaitForSeconds( 0.01667f ); //60hz
            // Polls about once per frame until userEvent and its user object exist, because
            // storage.init needs that user object.
            while ( userEvent == null ||  userEvent.userObj == null ) {
                yield return w;
            }
            Debug.Log("TestNet.initStorage: " + userEvent.userObj);
            // finishedStorageInit is the callback that completes this step.
            if ( !_isInitialized ) {
                storage.init( userEvent.userObj, finishedStorageInit, true );
                _achievementsManager.initialize(userEvent.currentUser.id);
            }
        }

        private void Start() {
            initServices();
        }

        /// <summary>
        /// Called from OnLevelLoaded while not initialized: it starts the storage wait, loads
        /// location text and prefabs, and creates a fresh GameStats, so death, progress and step
        /// counts restart on each init.
        /// </summary>
        public void init() {
            Debug.Log("<color=lime>GameController.Init</color>");

            Cursor.visible = false;
            StartCoroutine(initStorage());
            loadLocationNodes();
            PrefabsLoader.loadPrefabs();
            _gameStats = new GameStats();
        }

        /// <summary>
        /// Sign-in complete, sign-out start and user change all clear _isInitialized so the next
        /// handled load reruns init. Each clears cached nodes and reloads PreIntro, except that the
        /// last two skip this while build index 53 is active.
        /// </summary>
        private void userEventCompleted(int id, UserEventBase.UserEventType type ) {
            switch ( type ) {
                case UserEventBase.UserEventType.SIGN_IN:
                    Debug.Log("GameController -> UserEventCompleted SignIn: " + userEvent.userObj);
                    Debug.Log("GameController -> UserEventCompleted Storage: " + storage);
                    Debug.Log("GameController -> UserEventCompleted Achievement: " + _achievementsManager);
                    Debug.Log("GameController -> Se ha logueado alguien: " + userEvent.currentUser.nombre);
                    break;
                case UserEventBase.UserEventType.SIGN_OUT:
                    Debug.Log("GameController -> Se ha deslogueado alguien: " + userEvent.currentUser);
                    _isLogOutStart = false;
                    // Releases the PreIntro wait when a sign-out arrives.
                    if ( _preIntro != null ) {
                        _preIntro.stopWait();
                    }
                    break;
                case UserEventBase.UserEventType.SIGN_IN_COMPLETE:
                    Debug.Log("GameController -> Sign In Complete: " + id);
                    // After a completed sign-in, the PreIntro reload reruns init and storage setup
                    // for the new user.
                    _isInitialized = false;
                    deleteInternalNodes();
                    SceneManager.LoadScene("PreIntro");
                    break;
                case UserEventBase.UserEventType.SIGN_OUT_START:
                    Debug.Log("GameController -> Sign Out Start Complete: " + id);
                    _isInitialized = false;
                    _isLogOutStart = true;
                    // Any open pause menu is closed before leaving the scene.
                    closePause();

                    if(SceneManager.GetActiveScene().buildIndex != 53) {
                        deleteInternalNodes();
                        SceneManager.LoadScene("PreIntro");
                    }

                    break;
                case UserEventBase.UserEventType.CHANGE_USER:
                    Debug.Log("GameController -> CHANGE_USER: " + id);
                    _isInitialized = false;

                    if ( SceneManager.GetActiveScene().buildIndex != 53 ) {
                        deleteInternalNodes();
                        SceneManager.LoadScene( "PreIntro" );
                    }
                    break;
            }
            // After any event type, the game is marked as having focus again.
            if ( _globalEvents != null ) {
                _globalEvents.appOnFocus = true;
            }
        }

        public void closePause() {
            MenuActions menu = FindObjectOfType<MenuActions>();
            if ( menu!= null ) {
                menu.closeMainPause();
            }
        }

        public void showRequestLogIn() {
            userEvent.showRequestLogIn();
        }

        /// <summary>
        /// Storage callback: it hands storage to ConverterJson and only then sets _isInitialized,
        /// which releases startScene.
        /// </summary>
        private void finishedStorageInit() {
            Debug.Log("Gamecontroller.finishedStorageInit: " + storage);
            convertJson = ConverterJson.instance();
            convertJson.init( ref storage );
            _isInitialized = true;
        }

        /// <summary>
        /// Drops cached JSON nodes, including DataController.completeNode, so no parsed data
        /// carries over into the reloaded PreIntro.
        /// </summary>
        public void deleteInternalNodes() {
            _internalNodePlayer = null;
            _internalNodeJson = null;
            _internalNodeSettings = null;
            _internalNodeTown = null;
            DataController.completeNode = null;
        }

        /// <summary>
        /// Continuation after the saved data is loaded. Without a Player in the scene it only
        /// initializes DataController and stops; otherwise it wires the HUD, atlas, input manager
        /// and world controller, loads game and player data and starts initWorld.
        /// </summary>
        private void completeInitConvertJson() {
            if ( _preIntro != null ) {
                _preIntro.stopWait();
            }
            _globalEvents = FindObjectOfType<GlobalEvents>();
            // Requires a GlobalEvents object in every scene that reaches this point.
            _globalEvents.init();

            if ( _playerComponent == null  ) {
                _playerComponent = FindObjectOfType<Player>();
            }
            if ( _playerComponent == null  ) {
                DataController.instance.init( ref storage, this );
                return;
            }

            _player = _playerComponent.gameObject;

            // The ammo HUD, if present, is bound to the player object's Player component.
            _hudAmmo = GameObject.Find( "HUDAmmoShoot" );
            if ( _hudAmmo != null ) {
                _hudAmmo.GetComponent<HUDAmmo>().init( player.GetComponent<Player>() );
            }
            _hudSave = GameObject.Find( "SaveAnimHud" );
            if ( _hudSave != null ) {
                // The save animation starts hidden; playAnimationSave shows it.
                _hudSave.transform.GetChild( 0 ).gameObject.SetActive( false );
            }

            // Initializes an AtlasController only when no instance has registered yet.
            if ( AtlasController.instance == null ) {
                AtlasController atlasController = FindObjectOfType<AtlasController>();
                if ( atlasController != null ) {
                    atlasController.init();
                }
            }

            // The Rewired input manager prefab is created only if no object with that name exists,
            // so a second copy is not added.
            if ( GameObject.Find( "Rewired Input Manager" ) == null ) {
                GameObject rewiredControllerInit = (GameObject) Instantiate( Resources.Load( "Prefabs/Control/Rewired Input Manager" ) );
            }

            _worldController = FindObjectOfType<WorldController>();
            Debug.Log("GameController.completeInitConvertJson --> World: " + _worldController);
            // DataController receives the world controller, which may be null, before its init and
            // the combined data load run.
            DataController.instance.setWorldTown( _worldController );
            DataController.instance.init( ref storage, this );
            Debug.Log("GameController.completeInitConvertJson --> currentQuestList: " + ConverterJson.instance().currentQuestList);
            DataController.instance.newLoadGamecontrollerAndPlayerData();
            initWorld();
        }

        private void initWorld() {
            // Started by name, so renaming initWorldCoroutine breaks this call without a compile
            // error.
            StartCoroutine( "initWorldCoroutine" );
        }

        /// <summary>
        /// Waits for the world controller's own init coroutine before clearing the loaded town
        /// info, then always clears the player info, initializes any WordsLevelsManager and
        /// finishes world setup.
        /// </summary>
        IEnumerator initWorldCoroutine() {
            if ( _worldController != null ) {
                // yield return on a started coroutine makes this wait until world init finishes.
                yield return StartCoroutine( _worldController.init( this ) );
                Debug.Log("GameController.initWorld --> currentQuestList: " + ConverterJson.instance().currentQuestList);
                DataController.instance.SetLoadedInfoTown( string.Empty );
            }
            DataController.instance.SetLoadedInfoPlayer( string.Empty );

            WordsLevelsManager levelManager = FindObjectOfType<WordsLevelsManager>();
            if ( levelManager != null ) {
                levelManager.initialize();
            }
            continueConfigWorld();
        }

        /// <summary>
        /// Clearing the flag makes the next handled scene load run init again.
        /// </summary>
        public void finalice() {
            _isInitialized = false;
        }

        /// <summary>
        /// Last setup step: it completes the world, then starts every IndependentSound in the
        /// scene.
        /// </summary>
        void continueConfigWorld() {
            if ( _worldController != null ) {
                _worldController.completeLoadedWorld();
            }
            subIndependient = FindObjectsOfType<IndependentSound>();
            for ( int i = 0 ; i < subIndependient.Length ; i++ ) {
                subIndependient[i].initSound();
            }
        }

        /// <summary>
        /// Builds a key and object fragment keyed by this object's name, to sit inside a larger
        /// JSON object. With name GameController, version 3, scene Town1, skipStartTown false,
        /// numQuestLevel 2, lastTown none and beforeScene Intro, it gives "GameController":
        /// {"version": 3, "currentScene": "Town1","skipStartTown": false, ...}. The bool prints as
        /// False and is lowercased into a JSON literal.
        /// </summary>
        public string data() {
            return string.Format( "\"{0}\": {{\"version\": {1}, \"currentScene\": \"{2}\"," + "\"skipStartTown\": {3}, \"numQuestLevel\": {4}, \"lastTown\": \"{5}\", \"beforeScene\": \"{6}\" }}",
                name, version, SceneManager.GetActiveScene().name, _skipStartTown.ToString().ToLower(), _numQuestLevel, _worldTown, beforeScene );
        }

        /// <summary>
        /// Emits settings key and value pairs without braces; InvariantCulture writes decimals as
        /// 0.75 rather than 0,75 in comma locales, so the JSON stays parseable.
        /// </summary>
        public string dataSettings() {
            return string.Format( System.Globalization.CultureInfo.InvariantCulture, "\"MusicVol\": {0}, \"EffectVol\": {1}, \"MusicLevel\": {2}, \"EffectLevel\": {3}, \"InvertY\": {4}",
                SoundController.Instance.volMusic, SoundController.Instance.volEffect, SoundController.Instance.musicLevel, SoundController.Instance.effectLevel, instance.axisInverted.ToString().ToLower() );
        }

        void OnLevelLoaded( Scene scene, LoadSceneMode mode ) {
            if ( !_isAwaken ) {
                return;
            }

            // Town scenes are handled only when townLoaded has set the one-shot flag; their plain
            // sceneLoaded call is ignored.
            if ( isTown ) {
                if ( _usingTownInitializer) {
                    _usingTownInitializer = false;
                } else {
                    return;
                }
            }
            _isAwaken = false;
            MenuActions.restarList();
            // Shifts the scene history, so loading Town1 after Intro leaves beforeScene as Intro
            // and currentScene as Town1.
            _beforeScene = _currentScene;
            _currentScene = scene.name;
            // Pausing stays off during setup until something sets CAN_PAUSE again, such as
            // completeSaveGeneric.
            GlobalValues.set( ConstValues.CAN_PAUSE, false );

            if ( !_isInitialized ) {
                init();
            }
            // Looked up on every load so sign-out and completeInitConvertJson can release its
            // wait; it is null when the scene has none.
            _preIntro = FindObjectOfType<PreIntro>();
            StartCoroutine( startScene() );
        }

        /// <summary>
        /// Linear, case-sensitive search of worlds; returns false for an empty list.
        /// </summary>
        public bool isWorldLoaded( string world ) {
            foreach ( string w in worlds ) {
                if ( w == world )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the callback and deletes the DataController save file; completeDeletedAll then
        /// clears DataController's nodes and runs the callback.
        /// </summary>
        public void deleteAdvance( Action completeDeleted ) {
            _completeDeleted = completeDeleted;

            storage.delete(DataController.slotName, DataController.fileName, completeDeletedAll);
        }

        /// <summary>
        /// Each of these ignores msg and deletes the next file from the previous delete's callback,
        /// ending in completeDeletedAll.
        /// </summary>
        void completeDeletedTown( string msg ) {
            storage.delete( DataController._slotPlayer, DataController._pathPlayer, completeDeletedPlayer );
        }

        void completeDeletedPlayer( string msg ) {
            storage.delete( ConverterJson.jsonSlot, ConverterJson.jsonFile, completeDeletedAll );
        }

        void completeDeletedAll( string msg ) {
            Debug.Log("<color=yellow>GameController.completeDeletedAll --> msg: " + msg + "</color>");
            DataController.instance.deleteNodes();
            if ( _completeDeleted != null ) {
                _completeDeleted();
            }
        }

        /// <summary>
        /// Shows the save indicator for two seconds; Invoke finds stopAnimSave by name, so that
        /// method must keep its name and stay parameterless.
        /// </summary>
        public void playAnimationSave() {
            if ( _hudSave != null ) {
                _hudSave.transform.GetChild( 0 ).gameObject.SetActive( true );
                Invoke("stopAnimSave", 2);
            }
        }

        public void stopAnimSave() {
            if ( _hudSave != null ) {
                _hudSave.transform.GetChild( 0 ).gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Clears the scene bookkeeping saved by data(). beforeScene becomes null rather than none,
        /// which string.Format writes as an empty string, giving "beforeScene": "".
        /// </summary>
        public static void resetSaveValues() {
            _skipStartTown = false;
            _beforeScene = null;
            _currentScene = null;
            _numQuestLevel = 0;
            _worldTown = "none";
        }

        /// <summary>
        /// Deletes every PlayerPrefs entry each time the application quits, so nothing stored there
        /// outlives a session.
        /// </summary>
        void OnApplicationQuit() {
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Thin pass-throughs to the platform storage; results and errors arrive through the
        /// callbacks.
        /// </summary>
        public void save( string data, string slot, string fileName, Action< string > finishLoaded, Action< string > errorLoaded ) {
            storage.save( data, slot, fileName, finishLoaded, errorLoaded );
        }

        public void load( string slot, string fileName, Action< string > finishLoaded, Action< string > errorLoaded ) {
            storage.load( slot, fileName, finishLoaded, errorLoaded );
        }

        /// <summary>
        /// Blocks pausing and marks a save in progress through GlobalValues, resets the step count,
        /// then hands saving to DataController; completeSaveGeneric undoes both flags.
        /// </summary>
        public void saveAdvancePlayerAndTown(Action completeSave = null) {
            GlobalValues.set(ConstValues.CAN_PAUSE, false);
            GlobalValues.set(ConstValues.IS_SAVING, true);
            _gameStats.numSteps = 0;
            DataController.instance.saveOneFile(completeSave);

            Debug.Log("### Enter saveAdvancePlayerAndTown  GameController###" + GlobalValues.getBool(ConstValues.CAN_PAUSE));
        }

        public void completeSaveGeneric() {
            GlobalValues.set( ConstValues.CAN_PAUSE, true );
            GlobalValues.set( ConstValues.IS_SAVING, false );
        }

        /// <summary>
        /// _gameStats is created in init, so these stats members need init to have run; deaths and
        /// steps count up, while progress is assigned.
        /// </summary>
        public int gameStatsGetValueDeath {
            get {
                return  _gameStats.numberOfDeath;
            }
        }

        public void gameStatsPlusValueDeath() {
            Debug.Log("<<<---XBOX DEATH COUNT--->>>");
            _gameStats.numberOfDeath += 1;
        }

        public int gameStatsGetValueProgress {
            get {
                return  _gameStats.progressGame;
            }
        }

        /// <summary>
        /// Replaces progress with value rather than adding to it, so 40 followed by 55 leaves 55.
        /// </summary>
        public void gameStatsPlusValueProgress( int value ) {
            _gameStats.progressGame = value;
        }

        public void gameStatNumberSteps() {
            _gameStats.numSteps++;
        }

        public void showWaitImage( bool active ) {
            if ( SceneManager.GetActiveScene().buildIndex == 54 ) {
                FindObjectOfType<StartGame>().showWaitImage( active );
            }
        }

        /// <summary>
        /// Looks the Player up lazily and caches it; it stays null while no Player exists, and the
        /// lookup is retried on each access.
        /// </summary>
        public Player playerComponent {
            get {
                if ( _playerComponent == null ) {
                    _playerComponent = FindObjectOfType<Player>();
                }
                return _playerComponent;
            }
        }

        /// <summary>
        /// Set in Awake and in completeInitConvertJson; it can be null.
        /// </summary>
        public GameObject player { get { return _player; } }
        public static string currentScene {
            get { return _currentScene; }
            set {  _currentScene = value; }
        }
        public  static string beforeScene { get { return _beforeScene; }
            set { _beforeScene = value; }
        }
        public static bool skipStartTown {
            get { return _skipStartTown; }
            set {
                Debug.Log("skipStartTown : " + value);
                _skipStartTown = value;
            }
        }
        public static int numQuestLevel {
            get { return _numQuestLevel; }
            set { _numQuestLevel = value; }
        }
        public static string worldTown {
            get { return _worldTown; }
            set { _worldTown = value;}
        }
        public static bool CanUseB {
            get { return _canUseB; }
            set { _canUseB = value; }
        }

        public static bool CanShowFPS {
            get {
                return _canShowFPS;
            }
            set {
                _canShowFPS = value;
            }
        }

        public static bool canUseConsole {
            get {
                return _canUseConsole;
            }
            set {
                _canUseConsole = value;
            }
        }

        public LanguageGame currentLanguage{ get{ return _currentLanguage; } }
        public static JSONNode locationExtraNode {
            get { return _locationExtraNode; }
        }

        public static JSONNode locationQuestNode {
            get { return _locationQuestNode; }
        }

        public AchievementsManager achievementsManager {
            get { return _achievementsManager; }
        }

        public bool isInitialized {
            get {
                return _isInitialized;
            }
            set {
                _isInitialized = value;
            }
        }

        public bool isLostFocus {
            get {
                return _isLostFocus;
            }
            set {
                _isLostFocus = value;
            }
        }

        public bool isLogOutStart {
            get {
                return _isLogOutStart;
            }
            set {
                _isLogOutStart = value;
            }
        }

        public GlobalEvents globalEvents {
            get { return _globalEvents; }
        }

        /*This cause special behaivour: -IN TOWN2_2- */
        public bool specialConditionTown2_2 {
            get { return _specialConditionTown2_2; }
            set { _specialConditionTown2_2 = value; }
        }

        public string internalDataPlayer {
            get {
                return _internalDataPlayer;
            }
            set {
                _internalDataPlayer = value;
            }
        }
        public string internalDataTown {
            get {
                return _internalDataTown;
            }
            set {
                _internalDataTown = value;
            }
        }
        public string internalDataJson {
            get {
                return _internalDataJson;
            }
            set {
                _internalDataJson = value;
            }
        }
        public JSONNode internalNodePlayer {
            get {
                return _internalNodePlayer;
            }
            set {
                _internalNodePlayer = value;
            }
        }
        public JSONNode internalNodeTown {
            get {
                return _internalNodeTown;
            }
            set {
                _internalNodeTown = value;
            }
        }
        public JSONNode internalNodeJson {
            get {
                return _internalNodeJson;
            }
            set {
                _internalNodeJson = value;
            }
        }
        public JSONNode internalNodeSettings {
            get {
                return _internalNodeSettings;
            }
            set {
                _internalNodeSettings = value;
            }
        }
    }

    /// <summary>
    /// Counters for one init cycle, replaced by a new instance on each init call.
    /// </summary>
    public class GameStats {
        public int numberOfDeath;
        public int progressGame;
        public int numSteps;
    }
}
