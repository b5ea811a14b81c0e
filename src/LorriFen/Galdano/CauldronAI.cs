/*
 * Runs a cauldron whose completed use copies the held item's Ingredients state onto its
 * PotionFinal state, as the prize. A failed use only proposes USE_FAILED. The held item must carry
 * both Ingredients and PotionFinal components when a use completes.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class CauldronAI : ArtifactAI {

        Ingredients.StatePotion _finalState;

        public override void initialize()
        {
            base.initialize();
        }

        /// <summary>
        /// Only acts in USE_START. The ingredient state is read from the hand item before
        /// _usingEndedHandler runs, and the prize is set afterwards.
        /// </summary>
        public override void startUseFinalized()
        {
            if (currentState != WordEntityState.USE_START)
            {
                return;
            }
            if (_playerCompletedUse)
            {
                proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
                _finalState = _player.currentHandItem.GetComponent<Ingredients>().current;
                _usingEndedHandler(_currentUseIndex);
                // selecionar que tipo de premio se me entrega
                selectPrize();
            }
            else
            {
                proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
            }
            _playerCompletedUse = false;
        }

        /// <summary>
        /// Maps each Ingredients state to the PotionFinal state of the same name. INSUFFICIENT also
        /// discards the hand item, and unmatched states change nothing.
        /// </summary>
        void selectPrize()
        {
            PotionFinal potionFinal = _player.currentHandItem.GetComponent<PotionFinal>();
            switch (_finalState)
            {
                case Ingredients.StatePotion.BADBILIS:
                    potionFinal.currentStatePotion = PotionFinal.statePotion.BADBILIS;
                    break;
                case Ingredients.StatePotion.BADSEED:
                    potionFinal.currentStatePotion = PotionFinal.statePotion.BADSEED;
                    break;
                case Ingredients.StatePotion.EXCESSIVE:
                    potionFinal.currentStatePotion = PotionFinal.statePotion.EXCESSIVE;
                    break;
                case Ingredients.StatePotion.INSUFFICIENT:
                    potionFinal.currentStatePotion = PotionFinal.statePotion.INSUFFICIENT;
                    _player.discardHandItem();
                    break;
                case Ingredients.StatePotion.PERFECT:
                    potionFinal.currentStatePotion = PotionFinal.statePotion.PERFECT;
                    break;
                default:
                    break;
            }
        }
    }
}
