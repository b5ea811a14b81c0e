/*
 * Defines an autonomous world entity (wall, trap, mob or partner) that can hand reward entities to
 * the player when it dies. Awake caches an optional WordEntityAI component; initialize and
 * finalize run the base logic, then the AI's matching call, and initialize also tags the entity as
 * AUTONOMOUS_ENTITY. On death, each reward prefab in _rewardEntityReferences is matched to a live
 * instance found through the level's manager among the inherited _newEntityReferences, optionally
 * tinted, and passed to giveRewardToPlayer. The reward prefabs must be copied into
 * _newEntityReferences (copyRewardEntitiesToNewEntityReferences) before death, or no instance can
 * be matched.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;
    using Rewired;

    public class AutonomousEntity : Summon
    {
        /// <summary>
        /// Set in the inspector and exposed read-only through subtype; nothing in this class
        /// branches on it.
        /// </summary>
        [SerializeField]
        protected Subtype _subtype;

        [SerializeField]
        protected float _damage;

        /// <summary>
        /// Gates both the reward loop in entityDeadHandler and giveRewardAfterDeath, so with it off
        /// no reward is given by either path.
        /// </summary>
        [SerializeField]
        protected bool _giveRewardAfterDeath;

        /// <summary>
        /// Prefab references, not live instances; entries may be null, and the copy and clear
        /// methods skip nulls.
        /// </summary>
        [SerializeField]
        protected List<WordEntity> _rewardEntityReferences;

        /// <summary>
        /// Private and only ever set to true here, so once changeColorReward is called every later
        /// death reward of this object is tinted.
        /// </summary>
        bool _changeColorReward;

        Color _newColorReward;

        public enum Subtype
        {
            WALL = 0,
            TRAP = 1,
            MOB = 2,
            PARTNER = 3
        }

        public Subtype subtype
        {
            get
            {
                return _subtype;
            }
        }

        public float damage
        {
            get
            {
                return _damage;
            }
        }


        protected override void Awake()
        {
            base.Awake();

            // GetComponent yields null when no WordEntityAI is attached, which is why every later
            // use of _ai is null-checked.
            _ai = GetComponent<WordEntityAI>();
        }

        public override void setLevelReferences(WordsLevel level, Word word)
        {
            base.setLevelReferences(level, word);
        }

        /// <summary>
        /// ContextMenu makes this callable from the component's menu in the Unity inspector.
        /// </summary>
        [ContextMenu("Clear newEntityReferences")]
        void clearNewEntityReferences()
        {
            Debug.Log("se ejecuta clearNewEntityReferences");

            _newEntityReferences.Clear();
        }

        /// <summary>
        /// Asks the level manager for every instance of the prefab and returns the first entry of
        /// _newEntityReferences, in that list's order, that is one of them. Example: with
        /// _newEntityReferences [A, B] and instances [B, C], A logs an error and B is returned.
        /// Returns null when the list is empty or nothing matches.
        /// </summary>
        WordEntity getRewardInstanceFromPrefab(WordEntity rewardEntityPrefab)
        {
            List<WordEntity> coincidences = _level.levelsManager.getEntityReferencesByPrefab(rewardEntityPrefab);

            WordEntity chosenCoincidence = null;

            for(int i = 0; i < _newEntityReferences.Count; i++)
            {
                if(coincidences.Contains(_newEntityReferences[i]))
                {
                    int index = coincidences.IndexOf(_newEntityReferences[i]);
                    
                    chosenCoincidence = coincidences[index];

                    // Binds the chosen instance to this entity's level, with no word, before it is
                    // tinted or given as a reward.
                    chosenCoincidence.setLevelReferences(_level, null);
                    
                    break;
                }
                else
                {
                    Debug.LogError("Error en AutonomousEntity.setNewEntityReferences(): No se encontro una instancia de la entidad de recompensa: "+rewardEntityPrefab);
                }
            }

            return chosenCoincidence;
        }

        public override void initialize(Vector3 position, string instanceParameters = "")
        {
            // The AI is initialized and the type set before launchInitializeEvent, so listeners of
            // that event see a fully initialized entity.
            base.initialize(position, instanceParameters);

            if(_ai != null)
            {
                _ai.initialize();
            }

            _type = Type.AUTONOMOUS_ENTITY;

            launchInitializeEvent();
        }

        public override void finalize()
        {
            base.finalize();

            if(_ai != null)
            {
                _ai.finalize();
            }
        }

        /// <summary>
        /// Only stores the colour; it is applied to reward instances inside entityDeadHandler.
        /// </summary>
        public void changeColorReward(Color color)
        {
            _changeColorReward = true;

            _newColorReward = color;
        }

        /// <summary>
        /// Returns silently when rewards are disabled or no instance was found, so a null from
        /// getRewardInstanceFromPrefab is harmless here.
        /// </summary>
        public void giveRewardAfterDeath(WordEntity rewardEntity)
        {
            if(!_giveRewardAfterDeath || rewardEntity == null)
            {
                return;
            }

            giveRewardToPlayer(rewardEntity);
        }

        /// <summary>
        /// Skips nulls and entries already present, so repeated calls add nothing twice.
        /// </summary>
        public void copyRewardEntitiesToNewEntityReferences()
        {
            for(int i = 0; i < _rewardEntityReferences.Count; i++)
            {
                if(_rewardEntityReferences[i] != null && !_newEntityReferences.Contains(_rewardEntityReferences[i]))
                {
                    _newEntityReferences.Add(_rewardEntityReferences[i]);
                }
            }
        }

        /// <summary>
        /// Removes only the reward references present in _newEntityReferences, then empties the
        /// reward list, so a later death gives no rewards.
        /// </summary>
        public void clearRewardEntityReferences()
        {
            for(int i = 0; i < _rewardEntityReferences.Count; i++)
            {
                if(_rewardEntityReferences[i] != null && _newEntityReferences.Contains(_rewardEntityReferences[i]))
                {
                    _newEntityReferences.Remove(_rewardEntityReferences[i]); 
                }
            }

            _rewardEntityReferences.Clear();
        }

        /// <summary>
        /// Forwards to the AI only; base.teleported is not called.
        /// </summary>
        public override void teleported(int destinationIndex)
        {
            if(_ai != null)
            {
                _ai.teleported(destinationIndex);
            }
        }

        public override void entityDeadHandler()
        {
            if(_giveRewardAfterDeath)
            {
                for(int i = 0; i < _rewardEntityReferences.Count; i++)
                {
                    WordEntity rewardEntity = getRewardInstanceFromPrefab(_rewardEntityReferences[i]);

                    // rewardEntity can be null when no instance is found.
                    if(_changeColorReward && rewardEntity != null)
                    {
                        // Assumes the reward instance has a SpriteRenderer; GetComponent returns
                        // null otherwise and the assignment throws.
                        rewardEntity.GetComponent<SpriteRenderer>().color = _newColorReward;
                    }

                    giveRewardAfterDeath(rewardEntity);
                }
            }

            // Runs after the reward loop and whether or not any reward was given.
            launchDeadEvent();
        }
    }
}
