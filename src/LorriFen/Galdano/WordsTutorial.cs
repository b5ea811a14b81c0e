using UnityEngine;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Componente que contiene los eventos y suscripciones necesarios para tutorizar a los jugadores en los niveles de palabras.
    /// </summary>
    public abstract class WordsTutorial : MonoBehaviour
    {
        // Referencias públicas
        public WordsLevelsManager _levelManager;

        /// <summary>
        /// Lectura de los alias de la lista de palabras
        /// </summary>
        protected abstract void setWordReferences();

        /// <summary>
        /// Derived classes that override Start must call this base version so the manager lookup
        /// and word references still happen.
        /// </summary>
        protected virtual void Start()
        {
            if (_levelManager == null)
            {
                // Falls back to searching the scene when the inspector field is left empty; the
                // result is null if no manager exists.
                _levelManager = FindObjectOfType<WordsLevelsManager>();
            }

            setWordReferences();
        }

        protected virtual void overDanger(Word word) { }

        protected virtual void overWord(Word word) { }

        protected virtual void wordTaken(Word word) { }

        protected virtual void killedEntities(WordEntity entity) { }

        protected virtual void finalizedEntities(WordEntity entity) { }
    }
}
