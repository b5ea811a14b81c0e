/*
 * Makes the Awake word glow and blink whenever the player hovers it. The word is read from the
 * level's word list once the base tutorial has initialized.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class DreamLevel6Tutorial : WordsLevelTutorial
    {
        // Entidades referenciadas
        private Word _awake;                // Awake word reference.

        protected override void setWordReferences()
        {
            _awake = _level.wordList[20];
        }

        protected override void overWord(Word word)
        {
            if (word == null) return;

            if (word == _awake)
            {
                _awake.effects.showGlowingEffect(true, 0f);
                _awake.effects.showBlinkingEffect(true, 0f);
            }
        }
    }
}
