/*
 * Runs a trap that hits every player standing in its effector colliders. Sensor colliders propose
 * an attack when a live player enters. Effector colliders maintain _detectedPlayers through a
 * per-player overlap count, and the attack animation's trigger damages each listed player. After
 * an attack, TrapFSM calls setAttackRestTime, which rechecks one second later and attacks again
 * while anyone is still detected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TrapAI : FSMBasedAI
    {
        protected List<Player> _detectedPlayers;
        protected Player _playerComponent;
        /// <summary>
        /// Counts how many effector colliders currently overlap each player; a player stays in
        /// _detectedPlayers while its count is above zero.
        /// </summary>
        private Dictionary<Player, int> _effectorOverlaps = new Dictionary<Player, int>();

        /// <summary>
        /// Delay in seconds before validateAttackConditions rechecks after an attack.
        /// </summary>
        protected float _attackRestTime = 1.0f;

        protected override void Awake()
        {
            base.Awake();

            _animations.setAnimationEventsHandlers(animationCompletedEvent, animationTriggerEvent);

            _statesMachine = new TrapFSM(_entity, this, _animations, _sounds);
            _detectedPlayers = new List<Player>();

            // initializeFSM builds a fresh TrapFSM in place of the one created above; subclasses
            // override it to install their own machine, as UnderwaterAI does.
            initializeFSM();
            initializeCollidersEventHandlers();
        }

        protected override void initializeFSM()
        {
            _statesMachine = new TrapFSM(_entity, this, _animations, _sounds);
        }

        protected virtual void initializeCollidersEventHandlers()
        {
            for (int i = 0; i < _entity.sensor.Length; i++)
            {
                _entity.sensor[i].triggerEventHandler = sensorTriggerEvent;
            }

            for (int i = 0; i < _entity.effector.Length; i++)
            {
                _entity.effector[i].triggerEventHandler = effectorTriggerEvent;
            }
        }

        public override void finalize()
        {
            base.finalize();

            _detectedPlayers.Clear();
            _effectorOverlaps.Clear();
            _playerComponent = null;
        }

        protected virtual void sensorTriggerEvent(bool isTrigger, bool onEnter, GameObject triggedObject, int colliderIndex)
        {
            // Only entry events matter; leaving a sensor does not cancel an attack.
            if (onEnter && player.isLive)
            {
                proposeNextState(WordEntityState.ATTACK);
            }
        }

        protected virtual void effectorTriggerEvent(bool isTrigger, bool onEnter, GameObject triggedObject, int colliderIndex)
        {
            switch (triggedObject.tag)
            {
                case "Player":
                    // Looks for Player on the collider's object or its parents; colliders without
                    // one are ignored.
                    _playerComponent = triggedObject.GetComponentInParent<Player>();

                    if (_playerComponent == null)
                        return;

                    if (onEnter)
                    {
                        int count;
                        // A missing key leaves count at 0, so the first overlap stores 1.
                        _effectorOverlaps.TryGetValue(_playerComponent, out count);
                        _effectorOverlaps[_playerComponent] = count + 1;

                        if (!_detectedPlayers.Contains(_playerComponent))
                        {
                            _detectedPlayers.Add(_playerComponent);
                        }
                    }
                    else
                    {
                        // The player is removed only when no effector overlaps it any more.
                        int count;
                        // Example: with two effectors overlapping, the count is 2. When one exits
                        // it drops to 1 and the player stays listed; when the other exits, the
                        // entry and the player are removed. An exit with no recorded entry reads 0
                        // and removes nothing.
                        _effectorOverlaps.TryGetValue(_playerComponent, out count);
                        if (count > 1)
                        {
                            _effectorOverlaps[_playerComponent] = count - 1;
                        }
                        else
                        {
                            _effectorOverlaps.Remove(_playerComponent);
                            _detectedPlayers.Remove(_playerComponent);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        protected override void animationCompletedEvent(string animationName)
        {
            _animationCompletedName = animationName;

            switch (animationName)
            {
                case "appear":
                case "hurt":
                case "attack":
                    proposeNextState(WordEntityState.IDLE);
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD);
                    break;
                default:
                    break;
            }
        }

        protected override void animationTriggerEvent(string animationName, int triggerIndex)
        {
            switch (animationName)
            {
                case "attack":
                    registerDamageToTargets();
                    break;

                default:
                    break;
            }
        }

        protected virtual void registerDamageToTargets()
        {
            for (int i = 0; i < _detectedPlayers.Count; i++)
            {
                // Each detected player takes the first elemental strength and the entity's damage
                // rounded by Mathf.RoundToInt, e.g. 12.6 becomes 13.
                _detectedPlayers[i].showDamage(_entity.elementalAttackStrength[0], Mathf.RoundToInt(_entity.ToAutonomousEntity().damage), true);
            }
        }

        public virtual void setAttackRestTime()
        {
            // Invoke looks the method up by name, so renaming validateAttackConditions stops this
            // call from reaching it. CancelInvoke on this behaviour also drops the pending check.
            Invoke("validateAttackConditions", _attackRestTime);
        }

        public virtual void validateAttackConditions()
        {
            // This needs at least one detected player and a live player; otherwise nothing is
            // proposed until a sensor entry does.
            if (_detectedPlayers.Count > 0 && player.isLive)
            {
                proposeNextState(WordEntityState.ATTACK);
            }
        }
    }
}
