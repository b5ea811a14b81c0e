/*
 * Drives a werewolf mob that attacks either the player or a BanditWerewolfAI entering its attack
 * sensor, and switches between wolf and human form through a TRANSFORM state. Every change goes
 * through proposeNextState, which WerewolfFSM validates. _subState picks the form variant and is
 * also read directly by the FSM when it enters idle. After a transform, idle substate 0 goes with
 * wolf form and 1 with human form. The target defaults to the player, switches to a bandit on its
 * right, and returns to the player in idle once the bandit has been hit.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WerewolfAI : MobAI
    {
        private Transform _target;
        private bool _inWolfForm = true;
        public int _subState;

        private bool _banditDeath;
        private bool _banditInAttackZone;

        protected override void Awake()
        {
            base.Awake();

            // Awake wires the animation callbacks and builds the FSM once; initialize resets
            // per-spawn state later.
            _animations.setAnimationEventsHandlers(animationCompletedEvent, animationTriggerEvent);
            _lifeBar = GetComponentInChildren<LifeBar>();
            initializeFSM();
        }

        protected override void initializeFSM()
        {
            // The AI is passed twice: once as the generic WordEntityAI and once as WerewolfAI, so
            // the FSM can read _subState.
            _statesMachine = new WerewolfFSM(_entity, this, _animations, _movement, _sounds, this);
        }

        /// <summary>
        /// Starts each spawn in wolf form, aimed at the player, with blockers on. _subState is
        /// cleared in finalize, not here.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            _target = _player.transform;

            _banditDeath = false;
            _banditInAttackZone = false;

            _inWolfForm = true;

            _entity.enableBlokers(true);
        }

        /// <summary>
        /// TRANSFORM with substate 0 is the change to human. _inWolfForm drops at once, so
        /// idleState stops proposing attacks before the animation ends.
        /// </summary>
        public void transformToHuman()
        {
            _subState = 0;
            proposeNextState(WordEntityState.TRANSFORM, _subState);

            _entity.enableBlokers(false);

            _inWolfForm = false;
        }

        /// <summary>
        /// Substate 1 starts the change back. _inWolfForm only becomes true when the transform
        /// animation completes.
        /// </summary>
        public void transformToWolf(CoinsAI coinAI)
        {
            _subState = 1;
            proposeNextState(WordEntityState.TRANSFORM, _subState);

            _entity.enableBlokers(true);
        }

        protected override void initializeCollidersEventHandlers()
        {
            base.initializeCollidersEventHandlers();

            // Sensor index 2 is the one whose trigger events reach attackSensorEvent.
            _entity.sensor[2].triggerEventHandler = attackSensorEvent;
        }

        protected override void attackSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
        {
            base.attackSensorEvent(isTrigger, onEnter, objectDetected, colliderIndex);

            // Only "WordEntity" objects count. On enter, a BanditWerewolfAI to the right of the
            // wolf becomes the target (its parent transform). Any WordEntity entering or leaving
            // sets or clears _banditInAttackZone, so the flag follows the most recent event.
            if(objectDetected.tag == "WordEntity")
            {
                if (onEnter)
                {
                    Debug.Log("<color=purple>Enemy in Zone</color>");
                    if (objectDetected.GetComponentInParent<BanditWerewolfAI>() != null)
                    {
                        if (objectDetected.transform.position.x > gameObject.transform.position.x)
                        {
                            _target = objectDetected.transform.parent;
                            _perception.setTargetTransform(_target);
                            Debug.Log("HACER EL FLIP DEL LOBO: " + objectDetected.name);
                        }
                    }

                    _banditInAttackZone = true;
                }
                else
                {
                    _banditInAttackZone = false;
                }
            }
        }

        /// <summary>
        /// Once a bandit has been hit, the target goes back to the player. The turn check runs in
        /// both forms, but attacks are proposed only in wolf form.
        /// </summary>
        protected override void idleState()
        {
            if (_banditDeath)
            {
                _target = _player.transform;
                _perception.setTargetTransform(_target);
            }
            checkDirectionBanditAI(_target);

            if (!_inWolfForm)
            {
                return;
            }

            // With the player as target, no attack happens while the player is in its dying
            // process. Otherwise the wolf attacks when perception has the player in the attack
            // zone.
            if (_target == _player.transform)
            {
                if (_entity.level.levelsManager.player.inDyingProcess)
                {
                    return;
                }

                if (_perception.playerInAttackZone)
                {
                    proposeNextState(WordEntityState.ATTACK, 0);
                }
            }
            else
            {
                // With a bandit as target, it attacks while a WordEntity is in the sensor and the
                // target's WordEntity is still live.
                if (_banditInAttackZone)
                {
                    if (_target.GetComponentInParent<WordEntity>().isLive)
                    {
                        proposeNextState(WordEntityState.ATTACK, 0);
                    }
                }
                    
            }
        }

        private void checkDirectionBanditAI(Transform targetTemp)
        {
            int playerLine = 0;

            // Saber la linea del target.
            if (targetTemp == _player.transform)
            {
                playerLine = _player.currentLine;
            }
            else
            {
                // Reads _target rather than the parameter; idleState passes _target, so both are
                // the same object here.
                BanditWerewolfAI banditTarget = _target.GetComponentInParent<BanditWerewolfAI>();
                playerLine = banditTarget.currentLine;
            }
            
            
            if (_currentLine > playerLine && _movement.currentDirection > 0)
            {
                // TURN is proposed with the current _subState, so the form variant carries into
                // the turn.
                proposeNextState(WordEntityState.TURN, _subState);
                return;
            }
            else if (_currentLine < playerLine && _movement.currentDirection < 0)
            {
                proposeNextState(WordEntityState.TURN, _subState);
                return;
            }
            else if (_currentLine == playerLine)
            {
                if (this.transform.position.x > targetTemp.transform.position.x && _movement.currentDirection > 0)
                {
                    proposeNextState(WordEntityState.TURN, _subState);
                    return;
                }
                else if(this.transform.position.x < targetTemp.transform.position.x && _movement.currentDirection < 0)
                {
                    proposeNextState(WordEntityState.TURN, _subState);
                    return;
                }
            }
        }

        protected override void animationCompletedEvent(string animationName)
        {
            Debug.Log("<color=blue>" + "Finalizada animacion de: " + "</color>" + animationName);
            _animationCompletedName = animationName;
            
            switch (animationName)
            {
                case "appear":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);

                    if(_lifeBar != null)
                    {
                        _lifeBar.show(true);
                    }

                    break;
                    case "transform":
                    // Flips the substate. A transform played with 1 (back to wolf) yields 0 and
                    // restores _inWolfForm. One played with 0 yields 1, and the wolf stays in
                    // human form.
                    _subState = currentSubStateId == 1 ? 0 : 1;
                        Debug.Log("SubState: " + _subState);

                        if (_subState == 0)
                        {
                            _inWolfForm = true;
                        }

                        proposeNextState(WordEntityState.IDLE, _subState);

                        break;
                // Each of these one-shot animations returns to IDLE with the current form's
                // _subState.
                case "teleport":
                case "hurt":
                case "attack":
                case "turn":
                case "taunt":
                case "defy":
                case "crouch":
                case "falling":
                    proposeNextState(WordEntityState.IDLE, _subState);

                    break;
                case "dying":
                    // The FSM's current substate is passed on to DEAD.
                    proposeNextState(WordEntityState.DEAD, currentSubStateId);
                    break;
            }
        }

        /// <summary>
        /// When the target is the player, each detected player takes the entity's damage, rounded
        /// to an int, with the first elemental strength.
        /// </summary>
        protected override void registerDamageToTargets()
        {
            if(_target == _player.transform)
            {
                for (int i = 0; i < _detectedPlayers.Count; i++)
                {
                    Debug.Log("Damage: " + _entity.ToAutonomousEntity().damage);
                    _detectedPlayers[i].showDamage(_entity.elementalAttackStrength[0],
                                                   Mathf.RoundToInt(_entity.ToAutonomousEntity().damage), true);
                }
            }
            else
            {
                // When the target is a bandit, it is hit with 200 and the full elemental array.
                // The entities at word slots 1 and 2 get scape(true) and scape(false).
                // _banditDeath and a perception reset then make the next idle aim back at the
                // player.
                AutonomousEntity banditTarget = _target.GetComponentInParent<AutonomousEntity>();
                banditTarget.hitWithElement(200, _entity.elementalAttackStrength, _entity);
                _entity.enableBlokers(true);
                banditTarget.word.entitiesData[1].entity.GetComponent<SubBanditMobAI>().scape(true);
                banditTarget.word.entitiesData[2].entity.GetComponent<SubBanditMobAI>().scape(false);
                _banditDeath = true;
                _perception.restartPerception();
            }
        }

        /// <summary>
        /// Clears the substate and turns effectors and sensors back on before the base cleanup.
        /// </summary>
        public override void finalize()
        {
            _subState = 0;
            _entity.enableEffectors(true);
            _entity.enableSensors(true);
            base.finalize();
        }
    }
}
