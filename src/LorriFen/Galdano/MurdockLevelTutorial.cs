/*
 * Guides the Murdock boss fight by chaining glow-and-blink highlights across six
 * inspector-assigned words. Initialization lights the iceberg and hands the boss this tutorial's
 * callbacks. Each word taken then lights the next step and dims finished ones, while boss damage
 * resets the chain to the again word. Highlights move from the iceberg, to torch and rod, to
 * lighting and beam, with beam relighting the rod.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Tutorial específico para el nivel de Murdock.
    /// </summary>
    public class MurdockLevelTutorial : WordsLevelTutorial
    {
        // Palabras clave para el tutorial de Murdock
        public Word _iceberg;    // Palabra del glosario
        public Word _rod;
        public Word _beam;
        public Word _again;
        public Word _torch;
        public Word _lighting;

        protected override void initialize(WordsLevel level)
        {
            base.initialize(level);

            BossLevelManager bosslevelmanager;
            // Without a BossLevelManager on this object the method stops here, so the boss never
            // calls back and the iceberg stays unlit.
            if ((bosslevelmanager = GetComponent<BossLevelManager>()) == null)
            {
                Debug.Log("<color=red>El componente MurdockLevelTutorial es solo para el nivel de Murdock.</color>");
                return;
            }

            // overDanger and overWord are the base no-ops, so only taken words and the damage
            // callback change highlights.
            bosslevelmanager.boss.setTutorialWordsHandlers(overDanger, overWord, wordTaken, takeDamage);

            _iceberg.effects.showGlowingEffect(true, 0f);
            _iceberg.effects.showBlinkingEffect(true, 0f);
        }

        /// <summary>
        /// Nothing to read here, because all six words are serialized fields set on the component.
        /// </summary>
        protected override void setWordReferences()
        {          
        }

        protected override void wordTaken(Word word)
        {
            if (word == null) return;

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
        /// Passed to the boss as its damage handler: lights again and dims rod, beam and lighting;
        /// taking again afterwards dims lighting once more.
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
