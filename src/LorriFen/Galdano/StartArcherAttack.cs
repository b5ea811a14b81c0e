/*
 * Starts the archers' shooting when this word function is activated by calling changeCanShoot on
 * the Stable3DAI of the first entity of each listed word.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class StartArcherAttack : WordFunction 
{
    // The archer reference
    public Word[] entityArchers;

    public override void activateFunction(WordEntity referencedEntity = null)
    {
        Debug.Log("<color=green> entro al setFuctionAnimation </color>");

        for (int i = 0; i < entityArchers.Length; i++)
        {
            // We start their attack
            entityArchers[i].entitiesData[0].entity.GetComponent<Stable3DAI>().changeCanShoot();
        }
    }
}
}
