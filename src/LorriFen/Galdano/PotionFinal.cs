/*
 * Hand item that only carries a potion outcome, with INITPOTION ahead of the outcomes Ingredients
 * uses.
 */
using UnityEngine;
namespace LorriFen.Galdano
{
    public class PotionFinal : HandEquipment
    {
        public enum statePotion
        {
            INITPOTION,
            PERFECT,
            EXCESSIVE,
            BADSEED,
            BADBILIS,
            INSUFFICIENT
        }
        public statePotion currentStatePotion;
    }
}
