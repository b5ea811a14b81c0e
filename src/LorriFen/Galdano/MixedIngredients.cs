/*
 * A word function for one ingredient of a mixing bowl. initialize finds the bowl as the
 * Ingredients on the level's first independent entity and registers this ingredient with it.
 * Activation, if the ingredient is unused and the bowl is not being thrown, marks the bowl in use,
 * puts it in the player's hand and mixes in this ingredient with its mini card. Half a second
 * later the word's activation is disabled, and setEnableWord turns it back on. activateFunction
 * reads wasUsed but never sets it; only the public property changes it.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;
    using UnityEngine.UI;

    public class MixedIngredients : WordFunction
    {
        public enum ingredientMix
        {
            BILE,
            BILE_SHEEP,
            POPPY_SEED,
            FUMARIA_SEED,
            MANDRAKE
        }

        public ingredientMix currentMix;
        public Sprite miniCard;
        private Ingredients _bowMixed;
        private Player _player;
        private bool _wasUsed;

        private void LateUpdate()
        {

        }

        public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
        {
            _word = word;
            _level = level;
            _levelsManager = levelsManager;

            // With no level it returns before registering, so this ingredient is never added to a
            // bowl.
            if (_level == null)
                return;
                                      
            _bowMixed = level.independentEntity[0].GetComponent<Ingredients>();
            _player = level.levelsManager.player;

            _bowMixed.addNewElemt(this);
        }

        public override void activateFunction(WordEntity referencedEntity = null)
        {
            if (_wasUsed == true)
                return;
            
            if (_bowMixed.isThrow == false)
            {
                _bowMixed.isUsing = true;                
                // The word stays activatable for 0.5 seconds before changeEnable disables it.
                Invoke("changeEnable", 0.5f);
                _player.putItemInHand(_bowMixed);
                _bowMixed.mixNeIngredient(this, _level, miniCard);
            }        
        }           

        private void changeEnable()
        {
            _word.enableActivation(false);
        }

        public void setEnableWord()
        {
            _word.enableActivation(true);
        }

        public bool wasUsed
        {
            get { return _wasUsed; }
            set { _wasUsed = value; }
        }        
    }
}
