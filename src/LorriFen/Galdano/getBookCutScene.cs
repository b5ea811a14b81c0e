/*
 * Holds handlers that, when a words level starts, parent the book to the player's hand at local
 * offset 0.1 on x with unit scale. When the level ends they put the book back under firtsParent.
 * Each handler removes itself from _wordsLevel's event after it runs.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class getBookCutScene : MonoBehaviour
    {
        public GameObject book;
        public Player playerComponet;
        private Transform firtsParent;
        private WordsLevel _wordsLevel;
        
        void Awake()
        {
            
        }

        void initialize(WordsLevel level)
        {
            book.transform.parent = playerComponet.hand.transform;
            book.transform.localPosition = new Vector2(0.1f, 0); 
            book.transform.localScale = new Vector2(1, 1);
            _wordsLevel.initializeEvent -= initialize; 
        }

        void finalice(WordsLevel level)
        {
            book.transform.parent = firtsParent;
            _wordsLevel.finalizeEvent -= finalice; 
        }
    }
}
