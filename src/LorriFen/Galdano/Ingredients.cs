/*
 * Bowl the player carries while mixing potion ingredients. Each mixNeIngredient call, up to five,
 * marks the ingredient used, tints the bowl by how many came before, plays an obtained or fusion
 * card on the player and recomputes the outcome exposed by current. resetImg empties the bowl and
 * re-enables every ingredient registered through addNewElemt; finalize runs it only while isUsing
 * is false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class Ingredients : HandEquipment
    {

        /// <summary>
        /// Count of ingredients mixed so far, from 0 to 5.
        /// </summary>
        int numberToMix;
        SpriteRenderer _bowToPotions;
        Color _colorLast = Color.white;
        public Sprite bowCard;
        Sprite _lastCard;

        Color _colorInit;
        public enum StatePotion
        {
            PERFECT,
            EXCESSIVE,
            BADSEED,
            BADBILIS,
            INSUFFICIENT
        }

        StatePotion _current;


        /// <summary>
        /// Every ingredient registered through addNewElemt, kept so resetImg can re-enable them.
        /// </summary>
        List<MixedIngredients> _listElemts = new List<MixedIngredients>();
        bool _useSeed;
        bool _useBilis;

        bool _isUsing;


        public override void initialize(string instanceParameters = "")
        {
            base.initialize(instanceParameters);
            _bowToPotions = GetComponent<SpriteRenderer>();
            _colorInit = _bowToPotions.color;
        }

        public override void finalize()
        {
            base.finalize();
            _isThrow = false;
            if (!_isUsing)
            {
                resetImg();
            }
        }





        public void mixNeIngredient(MixedIngredients elementMix, WordsLevel level, Sprite cardSprite)
        {
            // The sixth and later ingredients are ignored.
            if (numberToMix >= 5)
            {
                return;
            }

            // The bowl is initialized and takes the level when an ingredient arrives before
            // initialization.
            if (!initialized)
            {
                initialize();
                _level = level;
            }

            // The first ingredient shows a plain obtained card. Later ones show a fusion from the
            // previous bowl color to the new one, and _colorLast keeps that color for the next
            // fusion.
            if (numberToMix == 0)
            {
                _player.playItemObtained(cardSprite, setColor(numberToMix), false);
                _lastCard = cardSprite;
            }
            else
            {
                _player.playItemFusion(bowCard, cardSprite, bowCard, _colorLast, Color.white, setColor(numberToMix), false, false, false);
                _lastCard = cardSprite;
                _colorLast = setColor(numberToMix);
            }
            elementMix.wasUsed = true;
            _bowToPotions.color = setColor(numberToMix);
            // Runs before the increment, so it sees the count of ingredients that came before this
            // one.
            selectStatePotion(numberToMix, elementMix);

            numberToMix++;
            _isUsing = false;
        }

        void selectStatePotion(int numberOfCombination, MixedIngredients lastItem)
        {
            
            // The flags follow the latest bile or seed ingredient; other kinds leave them
            // unchanged, and only resetImg clears them.
            if (lastItem.currentMix == MixedIngredients.ingredientMix.BILE_SHEEP)
            {
                _useSeed = false;
                _useBilis = true;
            }
            else if (lastItem.currentMix == MixedIngredients.ingredientMix.FUMARIA_SEED)
            {
                _useSeed = true;
                _useBilis = false;
            }
            
            // Worked through: the first and second ingredients give INSUFFICIENT, the fourth and
            // fifth give EXCESSIVE, and the third gives PERFECT only if no bile or seed has been
            // added since the last reset.
            if (numberToMix < 2)
            {
                _current = StatePotion.INSUFFICIENT;
            }
            else if (numberToMix > 2)
            {
                _current = StatePotion.EXCESSIVE;
            }
            else if (_useSeed)
            {
                _current = StatePotion.BADSEED;
            }
            else if (_useBilis)
            {
                _current = StatePotion.BADBILIS;
            }
            else
            {
                _current = StatePotion.PERFECT;
            }
        }

        public void addNewElemt(MixedIngredients elementMix)
        {
            _listElemts.Add(elementMix);

        }

        /// <summary>
        /// Maps counts 0 to 4 to white, blue, green, yellow and red; any other count falls back to
        /// white.
        /// </summary>
        Color setColor(int numberToMix)
        {
            switch (numberToMix)
            {
                case 0:
                    return Color.white;
                case 1:
                    return Color.blue;
                case 2:
                    return Color.green;
                case 3:
                    return Color.yellow;
                case 4:
                    return Color.red;
            }

            return Color.white;
        }


        public void resetImg()
        {
            numberToMix = 0;
            _bowToPotions.color = _colorInit;
            _useSeed = false;
            _useBilis = false;
            for (int i = 0; i < _listElemts.Count; i++)
            {
                _listElemts[i].wasUsed = false;
                _listElemts[i].setEnableWord();
            }
        }

        public bool isUsing
        {
            get
            {
                return _isUsing;
            }

            set
            {
                _isUsing = value;
            }
        }

        public StatePotion current
        {
            get
            {
                return _current;
            }
        }
    }
}
