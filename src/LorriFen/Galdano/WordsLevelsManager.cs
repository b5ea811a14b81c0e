/*
 * Builds every level of a scene for the chosen language up front, then runs them one at a time.
 * initializeCoroutine clones the level prefabs, hides them and swaps each entity prefab they name
 * for a scene instance. A prefab-to-instances dictionary lets levels share instances while one
 * level never gets the same instance twice. activeNextLevel, activateLevelByIndex and restartLevel
 * then move between the hidden levels, updating music, camera and player and raising events.
 * Stepping past the last level fades into the next scene. initialize must finish before any level
 * call, since the level list starts empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
    [RequireComponent(typeof(ScenaryManager))]
    public class WordsLevelsManager : MonoBehaviour {

        /// <summary>
        /// Replaced in initializeCoroutine by the array for the current language; it keeps holding
        /// prefabs, while the clones go to _levels.
        /// </summary>
        public WordsLevel[] wordsLevelArray;

        [Header("English Levels")]
        public WordsLevel[] wordsLevelsEnglish;

        [Header("Russian Levels")]
        public WordsLevel[] wordsLevelsRussian;

        [Header("Spanish Levels")]
        public WordsLevel[] wordsLevelsSpanish;

        [Header("Italian Levels")]
        public WordsLevel[] wordsLevelsItalian;

        [Header("French Levels")]
        public WordsLevel[] wordsLevelsFrench;

        [Header("German Levels")]
        public WordsLevel[] wordsLevelsGerman;

        [Header("Player Settings")]
        public Player player;
        public HUDAmmoRunner hudAmmo;

        [Header("Next Scene")]
        public String nextSceneName;

        [Header("Camera Setup")]
        public float finalFadeSpeed;
        public Image imageLoading;

        [Header("Scales")]
        public Vector3 entityScale = Vector3.one;

        [Header("Objects references")]
        public GameObject[] objectReferences;

        [Header("Value of Progress")]
        public int progressValue = 3;

        private GameObject _parentEntitiesLevels;

        //Lista de niveles.
        private List<WordsLevel> _levels = new List<WordsLevel>();
        /// <summary>
        /// -1 means no level is active yet; currentLevel returns null for it and activeNextLevel
        /// steps it to 0.
        /// </summary>
        private int _indexLevel = -1;
        /// <summary>
        /// Set at the end of initializeCoroutine or when the quest level is 0; while false, level
        /// activation does not save progress.
        /// </summary>
        private bool _finishLoadData = false;

        //Diccionario Prefab->Instancias
        private Dictionary<WordEntity, List<WordEntity>> _prefabAndInstances = new Dictionary<WordEntity, List<WordEntity>>();

        //Lista de las instancias cargadas en el nivel actual
        private List<WordEntity> _instancesInLevel;

        //CURTAIN
        private Vector3 _curtainStartPos;

        //SCENARY
        private ScenaryManager _scenaryConstructor;

        //AUDIO
        private AudioSource _audioSource;
        private AudioClip _currentAudioclip;

        //CAMERA
        private CameraWordsLevel _cameraMovement;

        //FADERS
        private Fade _fadeController;

        //CONTROLLER STATE EVENTS
        public event wordsLevelEventDelegate nextLevelEvent;
        public event wordsLevelEventDelegate levelRestartEvent;
        public event wordsLevelEventDelegate levelAchievedEvent;

        //INSTANCIA ESTÁTICA - SINGLETON -
        private static WordsLevelsManager _instance;

        //Constructor Singleton- devuelve siempre la misma instancia de la clase.
        public static WordsLevelsManager getInstance() {
            if (_instance == null) {
                // Keeps the first manager found and destroys the GameObjects of any others at
                // once, so later calls return that same cached one.
                WordsLevelsManager[] instancias = FindObjectsOfType<WordsLevelsManager>();
                if (instancias == null) {
                    Debug.LogError("No se encontro un objeto con el componente WordsLevelsManager en la escena.");
                    return null;
                }
                else if (instancias.Length > 1) {
                    for (int i = 1; i < instancias.Length; i++) {
                        DestroyImmediate(instancias[i].gameObject);
                    }
                }
                _instance = instancias[0];
            }
            return _instance;
        }

        void Awake(){
            // These lookups need a main camera that carries the audio source, camera controller
            // and fader; later calls use the cached values without checks.
            _audioSource = Camera.main.GetComponent<AudioSource>();
            _cameraMovement = Camera.main.GetComponent<CameraWordsLevel>();
            _fadeController = Camera.main.GetComponent<Fade>();

            _scenaryConstructor = GetComponent<ScenaryManager>();
        }

        ////////////////////////////////////////////
        ///           INITIALIZE CYCLE           ///
        ////////////////////////////////////////////
        public void initialize() {
            StartCoroutine("initializeCoroutine");
        }

        private IEnumerator initializeCoroutine() {
            // Any language that getWordsLevelsArrayByLanguage does not map gives null, which stops
            // initialization here with an error.
            wordsLevelArray = getWordsLevelsArrayByLanguage(GameController.instance.currentLanguage);

            if(wordsLevelArray == null || wordsLevelArray.Length == 0) {
                Debug.LogError("No existen niveles asignados para el idioma: " + GameController.instance.currentLanguage);
                yield break;
            }

            //Se crea el parent para meter las entidades de los niveles
            _parentEntitiesLevels = new GameObject("Level Entities Container");

            _indexLevel = -1;
            player.initInWorldsLevel(this);
            _cameraMovement.initialize(player);
            // The short waits below hand control back to Unity between steps, so building many
            // levels and entities spreads over several frames.
            if (hudAmmo != null) hudAmmo.gameObject.SetActive(false);

            System.GC.Collect();
            Resources.UnloadUnusedAssets();

            yield return new WaitForSeconds(0.01666f);

            //Creación de instancias de toda la escena
            for (int levelId = 0;levelId < wordsLevelArray.Length;levelId++) {
                WordsLevel level = wordsLevelArray[levelId];
                //Se instancia cada nivel, se pone como hijo de 'this', se posiciona en el zero y se oculta.
                level = Instantiate(level);
                level.transform.parent = this.transform;
                level.transform.localPosition = Vector3.zero;
                level.setManagerReference(this);
                level.gameObject.SetActive(false);

                _levels.Add(level);

                yield return new WaitForSeconds(0.01666f);
            }

            if (_scenaryConstructor != null) {
                // Scenery is built from all cloned levels before any entity is bound, and the loop
                // waits for that coroutine to end.
                yield return StartCoroutine(_scenaryConstructor.initialize(_levels));
            }

            //Se instancian las entidades y se le asignan las referencias correspondientes.
            for (int levelId = 0;levelId < _levels.Count;levelId++) {
                WordsLevel level = _levels[levelId];
                // A fresh list per level means getEntityInstance may reuse an instance that only
                // earlier levels hold. For example, if level 0 names prefab A twice and level 1
                // names it once, level 0 gets two instances and level 1 reuses the first.
                _instancesInLevel = new List<WordEntity>();

                //ENTIDADES INDEPENDIENTES DEL NIVEL
                if (level.independentEntity != null) {
                    for (int ie = 0;ie < level.independentEntity.Length;ie++) {
                        WordEntity entity = getEntityInstance(level.independentEntity[ie]);
                        // The prefab slot in the clone's array is overwritten with the instance,
                        // so later code on the level sees scene objects instead of prefabs.
                        level.independentEntity[ie] = entity;
                        level.independentEntity[ie].setLevelReferences(level, null);
                    }
                }
                //PALABRAS DEL NIVEL
                for (int wordId = 0;wordId < level.wordList.Count;wordId++) {
                    Word word = level.wordList[wordId];
                    switch (word.type) {
                        case Word.Type.NONE:
                            //No contiene entidades que instanciar por esta vía.
                            break;
                        case Word.Type.PROVIDER:
                            // Provider words get both their granted entities and the results of
                            // their requirements turned into instances for this level.
                            if (word.entitiesData != null) {
                                for (int eData = 0;eData < word.entitiesData.Length;eData++) {
                                    WordEntity entity = getEntityInstance(word.entitiesData[eData].entity);
                                    word.entitiesData[eData].entity = entity;
                                }
                            }
                            if (word.requirementEntities != null) {
                                for (int reqId = 0;reqId < word.requirementEntities.Length;reqId++) {
                                    WordEntity entity = getEntityInstance(word.requirementEntities[reqId].result);
                                    word.requirementEntities[reqId].result = entity;
                                }
                            }
                            yield return new WaitForSeconds(0.01666f);
                        break;
                        case Word.Type.SUMMONER:
                            if (word.entitiesData != null) {
                                for (int eData = 0;eData < word.entitiesData.Length;eData++) {
                                    WordEntity entity = getEntityInstance(word.entitiesData[eData].entity);
                                    word.entitiesData[eData].entity = entity;
                                }
                            }
                            yield return new WaitForSeconds(0.01666f);
                            break;
                        case Word.Type.ENTITY_INDICATOR:
                            //no contiene entidades que instanciar por esta vía.
                            break;
                    }
                }
                //SE ASOCIAN LAS LISTAS DE REFERENCIA DE LOS SUMMONERS (Listas separadas para tener las entidades requeridas siempre como referencia)
                for (int wordId = 0; wordId < level.wordList.Count; wordId++) {
                    Word word = level.wordList[wordId];

                    switch(word.type) {
                        case Word.Type.SUMMONER:
                            for (int eData = 0; eData < word.entitiesData.Length; eData++) {
                                if (!word.entitiesData[eData].isRequiredEntity) continue;

                                for (int reqEntity = 0; reqEntity < word.entitiesData[eData].requiredEntity.Length; reqEntity++) {
                                    WordEntity entity = getEntityReference(word.entitiesData[eData].requiredEntity[reqEntity]);
                                    word.entitiesData[eData].requiredEntity[reqEntity] = entity;
                                }
                            }


                            break;
                    }
                }

                //REFERENCIAS NUEVAS
                for (int i = 0; i < _instancesInLevel.Count; i++){
                    setEntityNewReferences(_instancesInLevel[i]);
                }

                //ASIGNACION DE EQUIPAMIENTOS A PLAYER PROVIDERS
                if (level.GetComponent<PlayerEntityProvider>() != null) {
                    PlayerEntityProvider playerProvider = level.GetComponent<PlayerEntityProvider>();
                    for (int e = 0;e < playerProvider.equipment.Length;e++) {
                        WordEntity entity = getEntityInstance(playerProvider.equipment[e]);
                        playerProvider.equipment[e] = entity;
                    }
                }

                
                //Asigna a la lista de Entities del nivel la referencia de la lista de instancias actual.
                level.setEntities(_instancesInLevel);
            }
            
            // Runs only after every level is built, so existing-reference lists cover instances
            // from all levels; summon spells are skipped.
            Dictionary<WordEntity,List<WordEntity>>.ValueCollection valueCollection = _prefabAndInstances.Values;
            
            foreach (List <WordEntity> valueInstancesItem in valueCollection) {
                for (int i = 0; i < valueInstancesItem.Count; i++) {
                    if (valueInstancesItem[i].isSummonSpell()) continue;
                    setEntityExistingReferences(valueInstancesItem[i]);
                }
            }
            yield return new WaitForSeconds(0.01667f);
            // Resumes at the saved quest level. _finishLoadData is set only afterwards, so the
            // save inside activateLevelByIndex happens here only when that index is 0.
            activateLevelByIndex(GameController.numQuestLevel);
            _finishLoadData = true;
        }

        //ASIGNA O INSTANCIA UN PREFAB DE ENTIDAD.
        private WordEntity getEntityInstance(WordEntity prefab) {
            //si la entrada es null restituye null.
            if (prefab == null) return null;

            //Si no contiene una entrada en el diccionario crea la instancia; si no, restituye una instancia aun no usada en el nivel.
            if (!_prefabAndInstances.ContainsKey(prefab)) {
                // The first request for a prefab creates the dictionary entry. Later requests
                // reuse an instance this level does not hold yet, or create and register one more.
                WordEntity newInstance = createInstance(prefab);
                _prefabAndInstances.Add(prefab,new List<WordEntity>(){ newInstance });
                _instancesInLevel.Add(newInstance);
                return newInstance;
            }

            WordEntity referencedInstance = getUnreferencedInstance(prefab);

            if (referencedInstance == null) {
                referencedInstance = createInstance(prefab);
                _prefabAndInstances[prefab].Add(referencedInstance);
                _instancesInLevel.Add(referencedInstance);
                return referencedInstance;
            }
            return referencedInstance;
        }

        private WordEntity createInstance(WordEntity prefab) {
            WordEntity newInstance = Instantiate(prefab);
            // Magic entities keep the prefab's scale; all others take entityScale. Parenting needs
            // the container made in initializeCoroutine.
            if(!newInstance.isMagic())
                newInstance.transform.localScale = entityScale;
            newInstance.transform.parent = _parentEntitiesLevels.transform;
            newInstance.gameObject.SetActive(false);
            return newInstance;
        }


        private WordEntity getUnreferencedInstance(WordEntity prefab) {
            // Linear scan: returns the first instance of the prefab that is absent from the
            // current level's list, or null when all are in use.
            for (int i = 0;i < _prefabAndInstances[prefab].Count;i++) {
                if (!_instancesInLevel.Contains(_prefabAndInstances[prefab][i])) {
                    return _prefabAndInstances[prefab][i];
                }
            }
            return null;
        }

        private List<WordEntity> getEntityReferencesList(WordEntity prefab) {
            if (prefab == null) {
                Debug.LogError("Error: El prefab de la entidad es un valor nulo.");
                return null;
            }
            if (_prefabAndInstances.ContainsKey(prefab)) {
                // Returns the dictionary's own list, not a copy, so changes to it change the
                // registry.
                return _prefabAndInstances[prefab];
            }
            return null;
        }

        private WordEntity getEntityReference(WordEntity prefab) {
            // Gives the first instance made for the prefab, or null when none was made.
            if (_prefabAndInstances.ContainsKey(prefab)) {
                if(_prefabAndInstances[prefab].Count > 0)
                    return _prefabAndInstances[prefab][0];
            }
            return null;
        }

        //Assigna dependencias de tipo existentes.
        private void setEntityExistingReferences(WordEntity entity) {
            // Each referenced prefab expands into all of its instances across levels; prefabs
            // without instances are skipped, and the result is a new list.
            if (entity.existingEntityReferences == null) return;

            List<WordEntity> existingReferences = new List<WordEntity>();

            for (int i = 0;i < entity.existingEntityReferences.Count;i++) {
                if (getEntityReferencesList(entity.existingEntityReferences[i]) == null) continue;
                existingReferences.AddRange(getEntityReferencesList(entity.existingEntityReferences[i]));
                
            }

            entity.setExistingEntityReferences(existingReferences);
        }

        //Assigna dependencias de tipo nuevos
        private void setEntityNewReferences(WordEntity entity) {
            //Referencias invocador
            if (entity.isSummonSpell()) {

                // A summon spell has each summon slot filled by index with an instance for the
                // current level, and it leaves newEntityReferences untouched.
                if (entity.ToSummonSpell().summonEntities == null || entity.ToSummonSpell().summonEntities.Length == 0) return;

                int newEntityNumRef = entity.ToSummonSpell().summonEntities.Length;
                for (int i = 0;i < newEntityNumRef;i++) {
                    WordEntity referenceInstance = getEntityInstance(entity.ToSummonSpell().summonEntities[i].entity);
                    entity.ToSummonSpell().setSummonEntity(referenceInstance,i);
                }
                return;
            }

            // Usable artifacts have each result replaced in place with an instance; their
            // newEntityReferences are not processed.
            if(entity.isArtifact() && entity.ToArtifact().subtype == Artifact.Subtype.USABLE) {
                ArtifactUsingData[] usingData = entity.ToArtifact().usingData;
                for (int i = 0;i < usingData.Length;i++) {
                    usingData[i].result = getEntityInstance(usingData[i].result);
                }
                return;
            }

            if (entity.newEntityReferences == null || entity.newEntityReferences.Count == 0) return;

            //asigna las nuevas referencias de la entidad.
            List<WordEntity> newEntityReferences = new List<WordEntity>();
            // One instance per listed prefab, in order; a null prefab yields a null entry, which
            // keeps positions aligned.
            for (int newRefId = 0;newRefId < entity.newEntityReferences.Count;newRefId++) {
                newEntityReferences.Add(getEntityInstance(entity.newEntityReferences[newRefId]));
                if (newEntityReferences != null) {
                    Debug.Log("entity: " + entity.name + " - new internal reference to: " + entity.newEntityReferences[0]);
                }
                else {
                    Debug.Log("entity: " + entity.name + " - new internal reference to: NULL");
                }
            }

            entity.setNewEntityReferences(newEntityReferences);
        }

        ////////////////////////////////////////////////////
        ///Administración de niveles En inicialización y transición.(Necesario para cargar los primeros niveles en la inicialización)
        ////////////////////////////////////////////////////
        public void activeNextLevel() {
            // The increment comes first because the audio, camera and player updates below read
            // the new index through indexLevel and currentLevel.
            _indexLevel++;

            if (_indexLevel >= _levels.Count) {
                gotoNextScene();
                return;
            }

            // From the second level on, the previous level is finalized, marked achieved and
            // hidden before the next one starts, and all initialized entities and the player are
            // finalized.
            if (_indexLevel > 0) {
                //desequipara a todos los items.

                finalizeActivatedEntities();
                _levels[_indexLevel - 1].finalize();
                _levels[_indexLevel - 1].achieved();
                _levels[_indexLevel - 1].gameObject.SetActive(false);

                launchLevelAchievedEvent(_levels[_indexLevel - 1]);

                player.finalice();

            }
            updateLevelAudio();
            updateCameraSetup();
            setPlayer(_levels[_indexLevel],false);

            _levels[_indexLevel].gameObject.SetActive(true);
            _levels[_indexLevel].initialize();

            // Fades the screen in for the new level; the fader's exact parameters are its own
            // concern.
            _fadeController.startFade(true, 1f, 0f, null,null);

            launchNextLevelEvent(_levels[_indexLevel]);
            Debug.Log("_finishLoadData: " + _finishLoadData);

            // Level 0 always counts as loaded, so starting a fresh run saves at once.
            if (GameController.numQuestLevel == 0) {
                _finishLoadData = true;
            }

            if(_finishLoadData && GameController.instance != null) {
                
                // Records the reached index and the active scene's build index, then saves.
                GameController.numQuestLevel = _indexLevel;
                GlobalValues.set(ConstValues.CURRENT_SCENE, SceneManager.GetActiveScene().buildIndex);
                GameController.instance.saveAdvancePlayerAndTown(GameController.instance.completeSaveGeneric);
            }
        }

        public void activeNextLevelWihtOutFade() {
            // Reports the level that is ending, which is why this runs before the increment; -1
            // means no level has run yet.
            if(_indexLevel != -1) GeneralInformation.instance.sendValueLevel(currentLevel.name);
            _indexLevel++;

            if (_indexLevel >= _levels.Count) {
                gotoNextScene();
                return;
            }

            if (_indexLevel > 0) {
                //desequipara a todos los items.

                finalizeActivatedEntities();
                _levels[_indexLevel - 1].finalize();
                _levels[_indexLevel - 1].achieved();
                _levels[_indexLevel - 1].gameObject.SetActive(false);

                launchLevelAchievedEvent(_levels[_indexLevel - 1]);

                player.finalice();
            }
            updateLevelAudio();
            updateCameraSetup();
            setPlayer(_levels[_indexLevel], false);

            _levels[_indexLevel].gameObject.SetActive(true);
            _levels[_indexLevel].initialize();
           
            // Same transition as activeNextLevel, but with no fade and no save.
            launchNextLevelEvent(_levels[_indexLevel]);
        }


        /// <summary>
        /// Jumps straight to an index without finalizing any level that was active; an index at or
        /// past the end goes to the next scene instead.
        /// </summary>
        private void activateLevelByIndex(int levelIndex) {
            _indexLevel = levelIndex;

            if (_indexLevel >= _levels.Count) {
                gotoNextScene();
                return;
            }

            updateLevelAudio();
            updateCameraSetup();
            setPlayer(_levels[_indexLevel], false);
            _levels[_indexLevel].gameObject.SetActive(true);
            _levels[_indexLevel].initialize();

            _fadeController.startFade(true, 1f, 0f, null, null);

            launchNextLevelEvent(_levels[_indexLevel]);
            Debug.Log("_finishLoadData: " + _finishLoadData);

            if (GameController.numQuestLevel == 0) {
                _finishLoadData = true;
            }

            if (_finishLoadData && GameController.instance != null) {

                GameController.numQuestLevel = _indexLevel;
                GlobalValues.set(ConstValues.CURRENT_SCENE, SceneManager.GetActiveScene().buildIndex);
                GameController.instance.saveAdvancePlayerAndTown(GameController.instance.completeSaveGeneric);
            }
        }



        private void updateLevelAudio() {
            // Music changes only when the clip differs, so consecutive levels with the same clip
            // keep playing uninterrupted. Volume is the level's volume times the global music
            // volume, for example 0.8 × 0.5 = 0.4.
            if (_currentAudioclip != _levels[indexLevel].audioSetup.clip) {
                _currentAudioclip = _levels[indexLevel].audioSetup.clip;
                _audioSource.Stop();
                _audioSource.clip = _currentAudioclip;
                _audioSource.volume = _levels[indexLevel].audioSetup.volume * SoundController.Instance.volMusic;
                _audioSource.loop = _levels[indexLevel].audioSetup.loop;
                StartCoroutine(transitionMusic());
            }
        }

        private IEnumerator transitionMusic() {
            yield return new WaitForEndOfFrame();
            // Mutes the whole AudioListener, then raises it by 0.5 per second, taking about 1.8
            // seconds; it stops once at least 0.9 and does not return to 1.
            AudioListener.volume = 0f;
            _audioSource.PlayDelayed(_levels[indexLevel].audioSetup.delay);
            while (AudioListener.volume < 0.9f) {
                AudioListener.volume += 0.5f * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        private void updateCameraSetup(){
            // Relies on currentLevel being set, so callers run it only after bounds-checking the
            // index.
            _cameraMovement.setupCamera(currentLevel.cameraSetup,currentLevel.wordlines);
        }

        //FINALIZA TODAS LAS ENTIDADES ACTIVADAS.
        public void finalizeActivatedEntities() {
            // Covers instances of every level, not just the current one, and empties the player's
            // hand.
            foreach (KeyValuePair <WordEntity,List<WordEntity>> pair in _prefabAndInstances) {
                pair.Value.ForEach(entity => {
                    if (entity.initialized) {
                        entity.finalize();
                    }
                });
            }
            player.currentHandItem = null;
        }

        private void resetActivatedEntities() {
            foreach (KeyValuePair<WordEntity, List<WordEntity>> pair in _prefabAndInstances) {
                pair.Value.ForEach(entity => {
                    if (entity.initialized) {
                        // Unlike finalizeActivatedEntities, initialized summons are restarted
                        // instead of finalized.
                        if (entity.isSummon()) {
                            entity.ToSummon().restart();
                        }
                        else {
                            entity.finalize();
                        }
                    }
                });
            }
            player.currentHandItem = null;
        }

        private void setPlayer(WordsLevel level,bool isRestart) {
            if (level.playerSetup.disableMainPlayer) {
                player.gameObject.SetActive(false);
            }
            else {
                player.gameObject.SetActive(true);
            }

            // No-words and animation levels only set the player's active state; they skip the
            // start position, which comes from the start word's transform shifted by the y and z
            // offsets.
            if (level.isNoWords || level.isAnimations) return;

            //player startWordId
            Vector3 startPos = level.wordList[level.playerSetup.startWordId].transform.position;
            startPos.y += level.playerSetup.offsetY;
            startPos.z += level.playerSetup.offsetZ;
            player.transform.position = startPos;
            if (isRestart) {
                player.restart();
            }
            else {
                player.startInLevel(0);
            }
        }

        public void restartLevel() {
            //Reinicia valores de los dependientes.
            Debug.Log("<color=magenta>restartLevel</color>");
            // The level is finalized and its entities reset before the player and camera return to
            // the start and the level is initialized again; music is left as it is.
            _levels[_indexLevel].finalize();
            resetActivatedEntities();
            setPlayer(_levels[_indexLevel],true);
            updateCameraSetup();
            _levels[_indexLevel].initialize();

            launchRestartLevelEvent(_levels[_indexLevel]);
        }        

        ////////////////////////////////////////////////////
        ///                 COROUTINES                   ///
        ////////////////////////////////////////////////////
        private IEnumerator transitionMusicDown() {
            yield return new WaitForEndOfFrame();
            AudioListener.volume = 1f;
            // Starts at full volume and drops by 1.5 per second, about 0.6 seconds, then clamps to
            // 0.
            while (AudioListener.volume > 0.1f) {
                AudioListener.volume -= 1.5f * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            AudioListener.volume = 0f;
        }

        ////////////////////////////////////////////////////
        ///                  SCENE CONTROL               ///
        ////////////////////////////////////////////////////
        public void gotoNextScene() {
            Debug.Log("<color=green>gotoNextScene</color>");
            StartCoroutine(transitionMusicDown());
            // loadLevel is handed to the fader as a callback, so it runs once the fade-out is done
            // while the music fades in parallel.
            _fadeController.startFade(false,finalFadeSpeed,0.5f, loadLevel, null);
        }

        private void loadLevel() {
            Debug.Log("<color=yellow>loadLevel</color>");
            //Se lanza el evento de finalizar para evitar errores con la palabra reinit.
            lastLevel.finalize();
            lastLevel.achieved();
            launchLevelAchievedEvent(lastLevel);

            GameObject imageLoadingObject = GameObject.Find("CanvasLoading");
            if (imageLoadingObject != null) {
                imageLoadingObject.transform.GetChild(0).gameObject.SetActive(true);
            }

            // Invoke runs on scaled time, so timeScale is set back to 1 first so the delayed load
            // still fires.
            Time.timeScale = 1f;
            Invoke("loadLevelAfterLoading",0.3f);
        }

        private void loadLevelAfterLoading() {
            GlobalValues.set(ConstValues.CAN_PAUSE, false);
            GameController.instance.gameStatsPlusValueProgress(progressValue);
            // Stops this manager's coroutines, such as music fades, before the async scene load
            // begins.
            StopAllCoroutines();
            SceneManager.LoadSceneAsync(nextSceneName);
        }



        ////////////////////////////////////////////////////
        ///             GAME CONTROL EVENTS              ///
        ////////////////////////////////////////////////////
        public void launchNextLevelEvent(WordsLevel level) {
            // The null check lets these run with no subscribers.
            if (nextLevelEvent != null) {
                nextLevelEvent(level);
            }
        }
        public void launchRestartLevelEvent(WordsLevel level) {
            if (levelRestartEvent != null) {
                levelRestartEvent(level);
            }
        }
        public void launchLevelAchievedEvent(WordsLevel level) {
            if (levelAchievedEvent != null) {
                levelAchievedEvent(level);
            }
        }

        ////////////////////////////////////////////////////
        ///                     GETTER                   ///
        ////////////////////////////////////////////////////
        public GameObject parentEntitiesLevels {
            get { return _parentEntitiesLevels; }
        }

        public List<WordsLevel> levels {
            get { return _levels; }
        }
        public int indexLevel {
            get { return _indexLevel; }
        }
        public WordsLevel currentLevel {
            // Null outside the list range, such as -1 before any level is active.
            get { return (_indexLevel >= 0 && _indexLevel < _levels.Count) ? _levels[_indexLevel] : null; }
        }
        public WordsLevel lastLevel {
            // Always the final entry, whatever the current index.
            get { return _levels[_levels.Count - 1]; }
        }

        public List<WordEntity> getEntityReferencesByPrefab(WordEntity wordEntityPrefab) {
            if (!_prefabAndInstances.ContainsKey(wordEntityPrefab)) {
                Debug.Log("<color=red>Error en WordsLevelsManager.getEntityReferencesByPrefab: No se encontro el prefab de la entidad " + wordEntityPrefab + " en el diccionario de prefabs/instancias.</color>");
                return null;
            }

            // Returns the live list of every instance of the prefab across levels.
            return _prefabAndInstances[wordEntityPrefab];
        }

        public bool instanceIsFromPrefab(WordEntity instance,WordEntity prefab) {
            if (_prefabAndInstances.ContainsKey(prefab)) {
                return (_prefabAndInstances[prefab].Contains(instance));
            }
            return false;
        }

        private WordsLevel[] getWordsLevelsArrayByLanguage(GameController.LanguageGame language) {
            switch (language) {
                case GameController.LanguageGame.eng:
                    return wordsLevelsEnglish;
                case GameController.LanguageGame.spa:
                    return wordsLevelsSpanish;
                case GameController.LanguageGame.rus:
                    return wordsLevelsRussian;
                case GameController.LanguageGame.ita:
                    return wordsLevelsItalian;
                case GameController.LanguageGame.fre:
                    return wordsLevelsFrench;
                case GameController.LanguageGame.ger:
                    return wordsLevelsGerman;
            }
            return null;
        }
    }
}
