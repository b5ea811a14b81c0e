/*
 * Runs a trap that, once armed in IDLE substate 1, kills any player or autonomous WordEntity that
 * touches it. Sensor 0 covers the trap bed and sensor 1 covers a jump zone. On enter, each handler
 * records a presence flag and a shared reference. On exit it drops the reference only when the
 * other sensor no longer holds that target. While the trap is armed, a player entering the jump
 * zone is launched toward jumpTrapTarget, and an entity there is shoved and killed. showGetUp
 * raises the trap, kills whoever is already inside and schedules the armed state five seconds
 * later; every kill proposes DYING then DEAD and cancels that timer.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Fakir ai.
    /// </summary>
    public class FakirAI : TrapAI
    {
        /// <summary>
        /// Point the launched player is aimed at; only its direction from the player matters,
        /// because the vector is normalized.
        /// </summary>
        public Transform jumpTrapTarget;
        /// <summary>
        /// Per-axis scale applied to the normalized launch direction. With the target at (10,5),
        /// the player at (7,1) and this set to (20,30), the direction (3,4) normalizes to (0.6,0.8)
        /// and the force passed on is (12,24).
        /// </summary>
        public Vector2 jumpForceMultiplierPlayer;
        public Vector2 jumpForceMultiplierEntityEnemy;
        /// <summary>
        /// Holds proposeNextState as a delegate so the delayed coroutine can call it; it is
        /// assigned in Awake.
        /// </summary>
        Func<WordEntityState, int, bool> _function;
        Coroutine _coroutineShowStateWithDelay;
        /// <summary>
        /// Player currently inside either sensor; both handlers share it, and the kill methods use
        /// it.
        /// </summary>
        Player _playerReference;
        /// <summary>
        /// Player launched by the jump zone, kept apart from _playerReference so the delayed reset
        /// still reaches it after the player has left both sensors.
        /// </summary>
        Player _fallingPlayer;
        WordEntity _entityReference;
        /// <summary>
        /// Marks that the jump zone already handled the target. A launched player is damaged at
        /// once in startKillPlayer, and a pushed entity is not killed a second time by the bed
        /// sensor.
        /// </summary>
        bool _fallPlayer;
        bool _fallEntity;
        /// <summary>
        /// Presence flags per sensor: the jump flags come from sensor 1 and the trap flags from
        /// sensor 0. A reference is cleared only when both flags for that kind of target are false.
        /// </summary>
        bool _isPlayerInJump;
        bool _isPlayerInTrap;
        bool _isEntityInJump;
        bool _isEntityInTrap;


        protected override void Awake()
        {
            base.Awake();
            _function = proposeNextState;
        }


        /// <summary>
        /// Finalize this instance.
        /// </summary>
        public override void finalize()
        {
            base.finalize();
            _fallPlayer = false;
            _fallEntity = false;
            _playerReference = null;
            // Undoes the slowed animator speed and the mirrored scale that moveEntityWhileDie and
            // killEntityEnemy put on the last entity, before the reference is dropped.
            if (_entityReference != null)
            {
                _entityReference.GetComponent<WordEntityAnimations>().animator.speed = 1;
                _entityReference.GetComponent<WordEntityAnimations>().animator.transform.localScale = new Vector3(1, 1, 1);
            }
            _entityReference = null;
            _isPlayerInJump = false;
            _isPlayerInTrap = false;
            _isEntityInJump = false;
            _isEntityInTrap = false;
        }


        protected override void initializeCollidersEventHandlers()
        {
            // Sensor 0 is the trap bed and sensor 1 the jump zone; both handlers share the same
            // references and flags.
            _entity.sensor[0].triggerEventHandler = attackSensorActivated;
            _entity.sensor[1].triggerEventHandler = playerJumpTotramp;
        }


        /// <summary>
        /// Shows the get up.
        /// </summary>
        public void showGetUp()
        {
            // Only from substate 0 of APPEAR or IDLE does it propose IDLE then ATTACK and sweep
            // the bed, because enter events received while the trap was not armed only recorded
            // the target.
            if (currentSubStateId == 0)
            {
                if (currentState == WordEntityState.APPEAR || currentState == WordEntityState.IDLE)
                {
                    proposeNextState(WordEntityState.IDLE);
                    proposeNextState(WordEntityState.ATTACK);
                    checkPlayerOrEntitiesInsideBed();
                }
            }
            // Restarting the timer means repeated calls leave a single pending switch to ATTACK
            // substate 1, five seconds after the latest call.
            if (_coroutineShowStateWithDelay != null)
            {
                StopCoroutine(_coroutineShowStateWithDelay);
            }
            _coroutineShowStateWithDelay = StartCoroutine(showStateWithDelay(5, _function, WordEntityState.ATTACK, 1));
        }


        protected override void animationTriggerEvent(string animationName, int triggerIndex)
        {

        }


        protected override void animationCompletedEvent(string animationName)
        {
            _animationCompletedName = animationName;
            switch (animationName)
            {
                // Finishing the attack animation arms the trap as IDLE substate 1, the state every
                // sensor handler checks before killing; attack_1 leads to IDLE without a substate
                // argument.
                case "attack":
                    proposeNextState(WordEntityState.IDLE, 1);
                    break;
                case "attack_1":
                    proposeNextState(WordEntityState.IDLE);
                    break;
            }
        }


        /// <summary>
        /// Waits the given seconds and then calls the delegate with the state and substate;
        /// stopping the coroutine before then cancels the call.
        /// </summary>
        IEnumerator showStateWithDelay(float time, Func<WordEntityState, int, bool> function, WordEntityState state, int index)
        {
            yield return new WaitForSeconds(time);
            function(state, index);
        }


        /// <summary>
        /// Handles sensor 1, the jump zone. On enter it always records the target and its flag but
        /// acts only while armed. On exit it keeps the reference if the target is still inside the
        /// trap bed.
        /// </summary>
        void playerJumpTotramp(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            if (onEnter)
            {
                if (hitObject.tag == "Player")
                {
                    Player player = hitObject.GetComponentInParent<Player>();
                    if (player)
                    {
                        _playerReference = player;
                        _isPlayerInJump = true;
                        // Until armed the player is only recorded, and the sweep in showGetUp
                        // skips players whose jump flag is set.
                        if (currentState != WordEntityState.IDLE || currentSubStateId != 1)
                        {
                            return;
                        }
                        _fallPlayer = true;
                        if ((_playerReference.transform.position.x < transform.position.x && _playerReference.isLeft) ||
                            (_playerReference.transform.position.x > transform.position.x && !_playerReference.isLeft))
                        {
                            _playerReference.setFlip();
                        }
                        Vector3 direction = jumpTrapTarget.position - _playerReference.transform.position;
                        direction.Normalize();
                        _playerReference.showFallingByObstacle(new Vector3(direction.x * jumpForceMultiplierPlayer.x, direction.y * jumpForceMultiplierPlayer.y));
                        _fallingPlayer = _playerReference;
                        // The fall state is undone one second later through resetPlayerFalling.
                        Invoke("resetPlayerFalling", 1f);
                    }
                }
                else if (hitObject.tag == "WordEntity")
                {
                    WordEntity entity = hitObject.GetComponentInParent<WordEntity>();
                    // Only autonomous entities are handled; any other entity is ignored and leaves
                    // the reference unchanged.
                    if (entity && entity.isAutonomousEntity())
                    {
                        Debug.Log("_entityReference enter: " + _entityReference);
                        _entityReference = entity;
                        Debug.Log("_entityReference enter: " + _entityReference);
                        _isEntityInJump = true;
                        if (currentState != WordEntityState.IDLE || currentSubStateId != 1)
                        {
                            return;
                        }
                        _fallEntity = true;
                        // The coroutine itself calls killEntityEnemy, and _fallEntity keeps the
                        // bed sensor from killing the same entity again.
                        StartCoroutine(moveEntityWhileDie());
                    }
                }
            }
            else
            {
                if (hitObject.tag == "Player")
                {
                    // The bed sensor may still hold this player, so the reference survives until
                    // both flags are false.
                    _isPlayerInJump = false;
                    if (!_isPlayerInTrap)
                    {
                        _playerReference = null;
                    }
                }
                else if (hitObject.tag == "WordEntity")
                {
                    _isEntityInJump = false;
                    if (!_isEntityInTrap)
                    {
                        Debug.Log("_entityReference: " + _entityReference);
                        _entityReference = null;
                        Debug.Log("_entityReference: " + _entityReference);
                    }
                }
            }
        }


        void resetPlayerFalling()
        {
            // Uses the stored launched player rather than _playerReference, which exit events may
            // already have cleared.
            if (_fallingPlayer)
            {
                _fallingPlayer.resetShowFallingByObstacle();
                _fallingPlayer = null;
            }
        }


        /// <summary>
        /// Slows the entity's animator to 0.7 and kills it at once. It then moves the entity 4
        /// units along its negative local x each tick for 35 ticks, 140 units in total, with ticks
        /// at least 0.01 seconds apart. The entity is captured in a local because exit events can
        /// null _entityReference while the coroutine runs.
        /// </summary>
        IEnumerator moveEntityWhileDie()
        {
            float sing = -4;
            int countTicks = 0;
            WordEntity entity = _entityReference;
            _entityReference.GetComponent<WordEntityAnimations>().animator.speed = .7f;
            killEntityEnemy();
            while (countTicks < 35)
            {
                countTicks++;
                entity.transform.Translate(new Vector3(sing, 0));
                yield return new WaitForSeconds(.01f);
            }
        }


        /// <summary>
        /// Handles sensor 0, the trap bed, with the same record-then-act pattern as the jump zone.
        /// An armed trap kills a player at once, and kills an entity unless the jump zone already
        /// did.
        /// </summary>
        void attackSensorActivated(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            Debug.Log("<color=blue>attackSensorActivated - currentState: " + currentState + " - currentSubStateId: " + currentSubStateId + "</color>");
            if (onEnter)
            {
                if (hitObject.tag == "Player")
                {
                    Player player = hitObject.GetComponentInParent<Player>();
                    if (player)
                    {
                        _playerReference = player;
                        _isPlayerInTrap = true;
                        if (currentState != WordEntityState.IDLE || currentSubStateId != 1)
                        {
                            return;
                        }
                        startKillPlayer();
                    }
                }
                else if (hitObject.tag == "WordEntity")
                {
                    WordEntity entity = hitObject.GetComponentInParent<WordEntity>();
                    if (entity && entity.isAutonomousEntity())
                    {
                        Debug.Log("_entityReference enter: " + _entityReference);
                        _entityReference = entity;
                        Debug.Log("_entityReference enter: " + _entityReference);
                        _isEntityInTrap = true;
                        if (currentState != WordEntityState.IDLE || currentSubStateId != 1)
                        {
                            return;
                        }
                        if (_fallEntity)
                        {
                            return;
                        }
                        killEntityEnemy();
                    }
                }
            }
            else
            {
                if (hitObject.tag == "Player")
                {
                    _isPlayerInTrap = false;
                    if (!_isPlayerInJump)
                    {
                        _playerReference = null;
                    }
                }
                else if (hitObject.tag == "WordEntity")
                {
                    _isEntityInTrap = false;
                    if (!_isEntityInJump)
                    {
                        Debug.Log("_entityReference: " + _entityReference);
                        _entityReference = null;
                        Debug.Log("_entityReference: " + _entityReference);
                    }
                }
            }
        }


        void startKillPlayer()
        {
            // A jumping or launched player takes 100 damage at once. A grounded player first plays
            // the dash animation and takes the damage 0.27 seconds later through killPlayer.
            if (_playerReference.isJump || _fallPlayer)
            {
                _playerReference.showDamage(WordEntity.Element.NEUTRAL, 100, true);
            }
            else
            {
                _playerReference.animationManager.play("Haimrik_dashF");
                Invoke("killPlayer", .27f);
            }
            if(_coroutineShowStateWithDelay != null)
            {
                StopCoroutine(_coroutineShowStateWithDelay);
            }
            proposeNextState(WordEntityState.DYING);
            proposeNextState(WordEntityState.DEAD);
        }


        void killPlayer()
        {
            _playerReference.showDamage(WordEntity.Element.NEUTRAL, 100, true);
        }


        void killEntityEnemy()
        {
            Debug.Log("<color=blue>_entityReference.transform.position.x < transform.position.x: </color>" + _entityReference.transform.position.x + " ... " + transform.position.x);
            // An entity left of the trap gets its animator scale mirrored on x; finalize restores
            // it to 1.
            if (_entityReference.transform.position.x < transform.position.x)
            {
                Debug.Log("<color=blue>_entityReference.transform.position.x < transform.position.x: TRUE</color>");
                _entityReference.GetComponent<WordEntityAnimations>().animator.transform.localScale = new Vector3(-1, 1, 1);
            }
            ((Summon)_entityReference.ToAutonomousEntity()).hitWithElement(1000, WordEntity.Element.METAL);
            if (_coroutineShowStateWithDelay != null)
            {
                StopCoroutine(_coroutineShowStateWithDelay);
            }
            proposeNextState(WordEntityState.DYING);
            proposeNextState(WordEntityState.DEAD);
        }


        /// <summary>
        /// Kills a recorded player only if that player is not flagged in the jump zone. A recorded
        /// autonomous entity is killed directly when it is only in the bed, or pushed and killed
        /// through moveEntityWhileDie when it is in the jump zone. Nothing here checks the armed
        /// state.
        /// </summary>
        void checkPlayerOrEntitiesInsideBed()
        {
            Debug.Log("<color=blue>checkPlayerOrEntitiesInsideBed _playerReference: " + _playerReference + "</color>");
            if (_playerReference && !_isPlayerInJump)
            {
                startKillPlayer();
            }
            Debug.Log("_entityReference : " + _entityReference);
            if (_entityReference && _entityReference.isAutonomousEntity())
            {
                Debug.Log("_entityReference _isEntityInJump: " + _isEntityInJump);
                if (!_isEntityInJump)
                {
                    killEntityEnemy();
                }
                else
                {
                    StartCoroutine(moveEntityWhileDie());
                }
            }
        }
    }
}
