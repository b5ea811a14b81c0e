/*
 * Drop-off zone where the player hands over the item they are holding. Trigger enter and exit
 * register and clear activateCollector as the player's action for this zone. When run, it can
 * check the held item against instances of chosen prefabs, then reparents the item under this
 * object and tells listeners through collectActionDelegate, which receives null on rejection. The
 * levels manager used by that check comes from the parent WordsLevel's entitiesCreated event or,
 * in WORD_ENTITY mode, from setLevelReference.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class EntityCollector : MonoBehaviour
    {
        /// <summary>
        /// When set, only hand items that are live instances of one of _specificEntityPrefabs are
        /// accepted.
        /// </summary>
        [SerializeField] bool _onlyReceiveSpecificEntity;
        [SerializeField] WordEntity[] _specificEntityPrefabs;
        public enum ParentType { WORD_ENTITY, WORDS_LEVEL }
        [SerializeField] ParentType _parentType;

        WordsLevel _level;
        WordsLevelsManager _levelsManager;
        Player _player;

        List<WordEntity> _entitiesInside;

        public System.Action<WordEntity> collectActionDelegate;



        //
        // -------------------------------------------------- LIFE CYCLE ---------------------------------------------------
        //

        private void Awake()
        {
            if (_parentType == ParentType.WORDS_LEVEL)
            {
                WordsLevel level = GetComponentInParent<WordsLevel>();
                // Without a parent level no events are hooked, and _levelsManager stays null
                // unless setLevelReference assigns it, which it only does in WORD_ENTITY mode.
                if (!level)
                {
                    Debug.LogError("EntityPicker: no se encontro WordsLevel como padre.");
                    return;
                }
                level.entitiesCreatedEvent += entitiesCreated;
                level.initializeEvent += levelInitialized;
                level.levelAchievedEvent += levelAchieved;
            }
        }

        void entitiesCreated(WordsLevel level)
        {
            // The handler unsubscribes itself, so the manager is taken from the first creation
            // event only.
            level.entitiesCreatedEvent -= entitiesCreated;
            _levelsManager = level.levelsManager;
        }



        //
        // -------------------------------------------------- PUBLIC METHODS -----------------------------------------------
        //

        public void setLevelReference(WordsLevel level)
        {
            if (_parentType == ParentType.WORD_ENTITY)
            {
                _levelsManager = level.levelsManager;
            }
        }
        void levelInitialized(WordsLevel level)
        {
        }
        void levelAchieved(WordsLevel level)
        {
            // After the level is achieved, this collector stops listening to that level's
            // initialize and achieved events.
            level.initializeEvent -= levelInitialized;
            level.levelAchievedEvent -= levelAchieved;
        }



        //
        // -------------------------------------------------- COLLIDERS ----------------------------------------------------
        //

        void OnTriggerEnter2D(Collider2D hitObject)
        {
            if (hitObject.tag != "Activator")
            {
                return;
            }
            _player = hitObject.GetComponentInParent<Player>();
            if (_player)
            {
                _player.setActionZone(ActionZones.ENTITY_PICKER_COLLECTOR, activateCollector, null);
            }
        }
        void OnTriggerExit2D(Collider2D hitObject)
        {
            if (hitObject.tag != "Activator")
            {
                return;
            }
            Player player = hitObject.GetComponentInParent<Player>();
            // Only the player who entered clears the zone, so a different Activator leaving does
            // not cancel it.
            if (player && _player == player)
            {
                _player.disableActionZone();
            }
        }



        //
        // -------------------------------------------------- AUX METHODS -------------------------------------------------
        //

        bool activateCollector()
        {
            Debug.Log("<color=blue>activateCollector</color>");
            if (_onlyReceiveSpecificEntity)
            {
                bool validEntity = false;
                List<WordEntity> referenceList = null;
                // The loop stops at the first prefab whose live instances include the held item;
                // prefabs with no instances are skipped.
                for (int i = 0; i < _specificEntityPrefabs.Length; i++)
                {
                    referenceList = _levelsManager.getEntityReferencesByPrefab(_specificEntityPrefabs[i]);
                    if (referenceList != null && referenceList.Count > 0 && referenceList.Contains(_player.currentHandItem))
                    {
                        validEntity = true;
                        break;
                    }
                    
                }
                if (!validEntity)
                {
                    launchCollectDelegate(null);
                    return false;
                }
            }

            HandEquipment itemInHand = _player.currentHandItem;
            // The item is parented to this collector at its origin, and the player then drops it
            // through discardHandItemWithoutFinalize.
            itemInHand.transform.parent = transform;
            itemInHand.transform.localPosition = Vector3.zero;
            _player.discardHandItemWithoutFinalize();

            launchCollectDelegate(itemInHand);
            
            return true;
        }

        void launchCollectDelegate(HandEquipment equipment)
        {
            // The null check lets the collector run with no listener attached.
            if (collectActionDelegate != null)
            {
                collectActionDelegate(equipment);
            }
            
        }
    }
}
