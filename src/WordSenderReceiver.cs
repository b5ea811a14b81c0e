/*
 * Runs when its word is activated with an entity. If that entity is among the level's references
 * for any configured hand equipment prefab, the player's hand item is discarded and subscribers to
 * entitySendedReceivedEvent, such as the cooperative character, are told which entity was sent.
 */
using System.Collections.Generic;
using UnityEngine;
using LorriFen.Galdano;

public class WordSenderReceiver : WordFunction 
{
    [SerializeField] HandEquipment[] _entitiesToSend;

    // Event delegates.
    //================================================
    #region event delegate.
    public event entityEventDelegate entitySendedReceivedEvent;
    #endregion

    //================================================
    #region public funcions.

    public override void activateFunction( WordEntity referencedEntity = null )
    {
        for (int i = 0; i < _entitiesToSend.Length; i++)
        {
            // References are looked up per prefab through the levels manager.
            List<WordEntity> entityReferences = _levelsManager.getEntityReferencesByPrefab (_entitiesToSend[i]);

            if (entityReferences.Contains (referencedEntity))
            {
                // If the entity matches more than one prefab, the discard and the event repeat
                // once per match.
                _levelsManager.player.discardHandItem ();

                if (entitySendedReceivedEvent != null) entitySendedReceivedEvent (referencedEntity);
            }
        }
    }
    #endregion
}
