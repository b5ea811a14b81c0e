/*
 * Records each level word's start position in Start. When the sibling WordFunction fires, it moves
 * each listed word to the matching positions transform and invokes functionEvent; reset puts all
 * level words back where Start found them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace LorriFen.Galdano
{
    public class ChangeOrderWords : MonoBehaviour
    {
        public Word[] words;
        public Transform[] positions;
        public UnityEvent functionEvent;
        private WordFunction _wordFunction;
        private WordsLevel _level;
        private List<Vector3> _initPosWord = new List<Vector3>();

        void Start()
        {
            _level = GetComponentInParent<WordsLevel>();
            _wordFunction = GetComponent<WordFunction>();
            _wordFunction.setFunction(changeOrderWords);
            foreach (Word word in _level.wordList)
            {
                _initPosWord.Add(word.transform.position);
            }
        }

        public void reset()
        {
            // Matches by index, so wordList must keep the same order and count it had when Start
            // ran.
            for (int i = 0; i < _initPosWord.Count; i++)
            {
                _level.wordList[i].transform.position = _initPosWord[i];
            }
        }

        void changeOrderWords()
        {
            // positions needs at least as many entries as words, since both are read with the same
            // index.
            for (int i = 0; i < words.Length; i++)
            {
                words[i].transform.position = positions[i].position;
            }
            if (functionEvent != null)
                functionEvent.Invoke();
        }
    }
}
