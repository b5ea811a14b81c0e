/*
 * Runs the same highlight chain as the Murdock tutorial for the Dream Level 3 boss, but reads its
 * six words from the first level's word list by fixed index. Initialization needs a Boss on this
 * object, passes it this class's callbacks and lights the iceberg. Taken words then advance the
 * chain, and boss damage lights again while dimming the rod, beam and lighting steps.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Tutorial específico para el combate del Boss de la Dream Level 3.
    /// </summary>
    public class SnowBlizzardTutorial : WordsLevelTutorial
    {
        // Palabras clave para el tutorial del boss
        private Word _iceberg;      // Palabra del glosario
        private Word _rod;          // Concatenación con Torch
        private Word _beam;         // Concatenación vertical
        private Word _again;        // Palabra de daño
        private Word _torch;        // Última palabra a coger del HUD
        private Word _lighting;     // Palabra nueva que Galdano dará al coger una palabra del glosario y activará palabras  

        protected override void initialize(WordsLevel level)
        {
            // base.initialize calls setWordReferences before returning, so the words are already
            // set when the iceberg is lit below.
            base.initialize(level);

            Boss boss;
            // Without a Boss component the method returns early, leaving the boss unhooked and
            // nothing highlighted.
            if ((boss = GetComponent<Boss>()) == null)
            {
                Debug.Log("<color=red>El componente WordsTutorial es solo para el Player.</color>");
                return;
            }

            // Pasamos nuestros métodos a la suscripción de eventos del boss en context to words
            boss.setTutorialWordsHandlers(overDanger, overWord, wordTaken, takeDamage);

            _iceberg.effects.showGlowingEffect(true, 0f);
            _iceberg.effects.showBlinkingEffect(true, 0f);
        }

        protected override void setWordReferences()
        {
            // Reads from _levelManager.levels[0] rather than _level. _levelManager is set in
            // setReferences, which runs on the entities-created event and is what subscribes
            // initialize, so it is always assigned here.
            _iceberg = _levelManager.levels[0].wordList[5];
            _rod = _levelManager.levels[0].wordList[20];
            _beam = _levelManager.levels[0].wordList[23];
            _again = _levelManager.levels[0].wordList[34];
            _torch = _levelManager.levels[0].wordList[41];
            _lighting = _levelManager.levels[0].wordList[56];
        }

        /// <summary>
        /// These three lack override, so they hide the base methods. The boss reaches them through
        /// the handlers passed at initialize, while the player handlers registered by
        /// base.initialize still call the empty base versions.
        /// </summary>
        protected void overDanger(Word word)
        {
            if (word == null) return;
        }

        protected void overWord(Word word)
        {
            if (word == null) return;
        }

        protected void wordTaken(Word word)
        {
            if (word == null) return;

            // Logs every non-null taken word before matching it.
            Debug.Log("<color=red>Si coge la palabra: </color>" + word);
            if (word == _iceberg)
            {
                _torch.effects.showGlowingEffect(true, 0f);
                _torch.effects.showBlinkingEffect(true, 0f);

                _rod.effects.showGlowingEffect(true, 0f);
                _rod.effects.showBlinkingEffect(true, 0f);      
            }
            else if (word == _rod)
            {
                _lighting.effects.showGlowingEffect(true, 0f);
                _lighting.effects.showBlinkingEffect(true, 0f);

                _beam.effects.showGlowingEffect(true, 0f);
                _beam.effects.showBlinkingEffect(true, 0f);

                _torch.effects.showGlowingEffect(false, 0f);
                _torch.effects.showBlinkingEffect(false, 0f);

                _rod.effects.showGlowingEffect(false, 0f);
                _rod.effects.showBlinkingEffect(false, 0f);
            }
            else if (word == _beam)
            {
                _rod.effects.showGlowingEffect(true, 0f);
                _rod.effects.showBlinkingEffect(true, 0f);
         
                _lighting.effects.showGlowingEffect(false, 0f);
                _lighting.effects.showBlinkingEffect(false, 0f);
            }
            else if (word == _again)
            {
                _lighting.effects.showGlowingEffect(false, 0f);
                _lighting.effects.showBlinkingEffect(false, 0f);
            }
        }

        /// <summary>
        /// Boss damage handler: lights again and dims rod, beam and lighting; taking again
        /// afterwards dims lighting.
        /// </summary>
        private void takeDamage()
        {
            _again.effects.showGlowingEffect(true, 0f);
            _again.effects.showBlinkingEffect(true, 0f);
         
            _rod.effects.showGlowingEffect(false, 0f);
            _rod.effects.showBlinkingEffect(false, 0f);

            _beam.effects.showGlowingEffect(false, 0f);
            _beam.effects.showBlinkingEffect(false, 0f);

            _lighting.effects.showGlowingEffect(false, 0f);
            _lighting.effects.showBlinkingEffect(false, 0f);
        }
    }
}
