using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Componente que contiene los eventos y suscripciones necesarios para tutorizar a los jugadores en los niveles de palabras.
    /// </summary>
    public abstract class WordsLevelTutorial : MonoBehaviour
    {
        // Referencias privadas
        protected WordsLevelsManager _levelManager;     // Gestor de niveles de palabras.
        protected WordsLevel _level;                     // Nivel de palabras que gestiona.
        protected CameraWordsLevel _camera;             // Cámara del nivel de palabras.
        protected Player _player;                       // Referencia al jugador del nivel.

        // Primero, leemos las referencias y nos subscribimos al evento de entidades creadas
        void Awake()
        {
            // Needs a main camera at Awake; a missing one throws here.
            _camera = Camera.main.GetComponent<CameraWordsLevel>();
            _level = GetComponent<WordsLevel>();

            _level.entitiesCreatedEvent += setReferences;
            // The tutorial stays inactive until the level activates it; the event subscription
            // still stands while it is inactive.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// En cuanto se ha creado el player, ya puedo suscribirle a los eventos.
        /// </summary>
        private void setReferences(WordsLevel level)
        {
            // Entity creation is handled once per component.
            _level.entitiesCreatedEvent -= setReferences;

            _levelManager = _level.levelsManager;
            _player = _levelManager.player;
           
            // The level must have created its entities before these subscriptions, because the
            // player reference comes from the manager.
            _level.initializeEvent += initialize;
            _level.levelAchievedEvent += levelAchieved;
        }

        /// <summary>
        /// Una vez que se han inicializado las entidades, suscribo el tutorial a
        /// todos los eventos del jugador / water player y leo los alias de las palabras
        /// que necesite.
        /// </summary>
        protected virtual void initialize(WordsLevel level)
        {
            // Buscamos qué componente de agua tenemos activado y añadimos un jugador u otro
            if (_player.GetComponent<PlayerWater>() != null && _player.GetComponent<PlayerWater>().enabled)
            {
                _player.GetComponent<PlayerWater>().setTutorialWordsHandlers(overDanger, overWord, wordTaken);
            }
            else
            {
                _player.setTutorialWordsHandlers(overDanger, overWord, wordTaken);
            }


            // Runs after the handlers are set, so subclasses may read word lists and other
            // references that exist by this point.
            setWordReferences();
        }

        private void levelAchieved(WordsLevel level)
        {
            // Nos desuscribimos de los eventos
            level.initializeEvent -= initialize;
            // Unsubscribes from the manager while the subscription was made on the level, so the
            // level-side subscription is left in place.
            _levelManager.levelAchievedEvent -= levelAchieved;          
        }


        /// <summary>
        /// Lectura de los alias de la lista de palabras
        /// </summary>
        protected abstract void setWordReferences();

        protected virtual void overDanger(Word word) { }

        protected virtual void overWord(Word word) { }

        protected virtual void wordTaken(Word word) { }

        protected virtual void killedEntities(WordEntity entity) { }

        protected virtual void finalizedEntities(WordEntity entity) { }
    }
}
