/*
 * Pickup point that gives the player the live instance of a set prefab. That instance is looked up
 * in the levels manager either when the parent WordsLevel announces its entities (WORDS_LEVEL) or
 * through setLevelReference (WORD_ENTITY). Entering the trigger registers activatePicker as the
 * player's action. activatePicker hands the instance over at most once until the reward is
 * re-armed, and reports success or failure through pickActionDelegate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class EntityPicker : MonoBehaviour
    {
        [SerializeField] WordEntity _entityPrefab;
        /// <summary>
        /// When set, the picker object deactivates after a successful pick.
        /// </summary>
        [SerializeField] bool _disableAfterPicking;
        public enum ParentType { WORD_ENTITY, WORDS_LEVEL }
        [SerializeField] ParentType _parentType;

        WordEntity _entityInstance;
        Player _player;
        /// <summary>
        /// Blocks a second pick until levelInitialized or setLevelReference resets it.
        /// </summary>
        bool _rewardGiven;

        WordsLevel _level;

        public System.Action<bool> pickActionDelegate;




        //
        // -------------------------------------------------- LIFE CYCLE ---------------------------------------------------
        //

        void Awake()
        {
            if (!_entityPrefab)
            {
                Debug.LogError("EntityPicker: no se ha seteado el prefab del WordEntity a dar.");
                // With no prefab set, no events are hooked, so entitiesCreated never runs for this
                // picker.
                return;
            }

            if (_parentType == ParentType.WORDS_LEVEL)
            {
                _level = GetComponentInParent<WordsLevel>();
                if (!_level)
                {
                    Debug.LogError("EntityPicker: no se encontro WordsLevel como padre.");
                    return;
                }
                _level.entitiesCreatedEvent += entitiesCreated;
                _level.initializeEvent += levelInitialized;
                _level.levelAchievedEvent += levelAchieved;
            }
        }

        void entitiesCreated(WordsLevel level)
        {
            _level.entitiesCreatedEvent -= entitiesCreated;
            // The first instance found becomes the one handed out; any others are ignored.
            List<WordEntity> referenceList = level.levelsManager.getEntityReferencesByPrefab(_entityPrefab);
            if (referenceList != null && referenceList.Count > 0)
            {
                _entityInstance = referenceList[0];
            } else
            {
                Debug.LogError("EntityPicker: no se encontraron instancias del prefab.");
            }
        }



        //
        // -------------------------------------------------- PUBLIC METHODS -----------------------------------------------
        //

        public void setLevelReference(WordsLevel level)
        {
            // The reward is re-armed on every call, even when the early return below skips the
            // lookup.
            _rewardGiven = false;
            // Once a level and an instance are known, later calls only re-arm the pick.
            if (_level && _entityInstance)
            {
                return;
            }

            if (_parentType == ParentType.WORD_ENTITY)
            {
                _level = level;
                List<WordEntity> referenceList = level.levelsManager.getEntityReferencesByPrefab(_entityPrefab);
                if (referenceList != null && referenceList.Count > 0)
                {
                    _entityInstance = referenceList[0];
                } else
                {
                    Debug.LogError("EntityPicker: no se encontraron instancias del prefab.");
                }
            }
        }

        void levelInitialized(WordsLevel level)
        {
            _rewardGiven = false;
        }

        void levelAchieved(WordsLevel level)
        {
            // Leaving initializeEvent means that, after the level is achieved, level restarts no
            // longer re-arm the reward.
            _level.initializeEvent -= levelInitialized;
            _level.levelAchievedEvent -= levelAchieved;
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
                _player.setActionZone(ActionZones.ENTITY_PICKER_COLLECTOR, activatePicker, null);
            }
        }
        void OnTriggerExit2D(Collider2D hitObject)
        {
            if (hitObject.tag != "Activator")
            {
                return;
            }
            Player player = hitObject.GetComponentInParent<Player>();
            if (player && _player == player)
            {
                _player.disableActionZone();
            }
        }



        //
        // -------------------------------------------------- AUX METHODS -------------------------------------------------
        //

        bool activatePicker()
        {
            // A pick fails in three ways: no instance, an instance that is already initialized, or
            // a reward already given. Each reports false to listeners before returning.
            if (!_entityInstance || _entityInstance.initialized)
            {
                launchPickDelegate(false);
                return false;
            }

            if (_rewardGiven)
            {
                launchPickDelegate(false);
                return false;
            }

            // Only instances that can be held are handed over; anything else reports false.
            if (_entityInstance.isHandEquipment())
            {
                // The instance gets its level reference and is initialized before it is put into
                // the player's hand.
                _entityInstance.setLevelReferences(_level, null);
                _entityInstance.initialize();
                _player.putItemInHand(_entityInstance.ToHandEquipment());
                // The prefab is matched by name, so renaming the "Leather" prefab drops the
                // activateSniper(false) call.
                if (_entityPrefab.name == "Leather")
                {
                    Debug.Log("--- Cogio el cuero aca va el codigo necesario --- ");
                    _player.activateSniper(false);
                }
                if (_disableAfterPicking)
                {
                    gameObject.SetActive(false);
                }
                _rewardGiven = true;
                launchPickDelegate(true);
                return true;
            }

            launchPickDelegate(false);
            return false;
        }

        void launchPickDelegate(bool returnValue)
        {
            // The null check lets the picker run with no listener attached.
            if (pickActionDelegate != null)
            {
                pickActionDelegate(returnValue);
            }
        }
    }
}
