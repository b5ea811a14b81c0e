/*
 * Crocodile trap that damages its sensed targets on the appear and attack animation triggers, and
 * launches the player toward a target point when they enter its second effector. A thrown item
 * sensed during an attack is finalized 0.2 s later. A wood or metal hit makes it attack with
 * substate 1 or 2. Any hit switches off the launch effector, which comes back when an attack
 * animation completes. A wood hit also unlocks achievement 7 if it is still locked.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class CrocodileAI : TrapAI
    {
        [SerializeField]
        protected Transform _jumpTrapTarget;
        [SerializeField]
        protected Vector2 _jumpForceMultiplier;

        protected WordEntity _hitObject;

        protected override void animationTriggerEvent(string animationName, int triggerIndex)
        {
            switch (animationName)
            {
                case "appear":
                case "attack":
                    registerDamageToTargets();
                    break;
            }
        }

        protected override void initializeCollidersEventHandlers()
        {
            for (int i = 0; i < _entity.sensor.Length; i++)
            {
                _entity.sensor[i].triggerEventHandler = sensorTriggerEvent;
            }
            // Effector 0 uses the normal trigger handler and effector 1 the launch handler, so at
            // least two effectors must exist.
            _entity.effector[0].triggerEventHandler = effectorTriggerEvent;
            _entity.effector[1].triggerEventHandler = playerJumpTrap;
            // The rest time is set here each time the handlers are wired.
            _attackRestTime = 0.2f;
        }

        protected override void sensorTriggerEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex)
        {
            base.sensorTriggerEvent(isTrigger, onEnter, hitObject, colliderIndex);
            if (hitObject.tag == "WordEntity")
            {
                _hitObject = hitObject.GetComponentInParent<WordEntity>();
                // Only thrown equipment sensed during ATTACK is removed.
                if(_hitObject.ToHandEquipment().isThrow == true && currentState == WordEntityState.ATTACK)
                {
                    // Only one _hitObject slot exists, so a second detection within 0.2 s replaces
                    // the object that gets finalized.
                    Invoke("finalizeHitObject", 0.2f);
                }
            }
        }

        protected void finalizeHitObject()
        {
            if (_hitObject != null)
            {
                _hitObject.finalize();
                _hitObject = null;
            }
        }

        protected virtual void playerJumpTrap(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            if (onEnter == true && hitObject.tag == "Player")
            {
                Player player = hitObject.GetComponentInParent<Player>();
                // setFlip is called when the player is moving away from the crocodile's x
                // position, before the launch.
                if (player.transform.position.x < transform.position.x && player.isMovingLeft ||
                    player.transform.position.x > transform.position.x && player.isMovingRight)
                {
                    player.setFlip();
                }
                Debug.Log("<color=red>playerJumpTrap</color>");
                Rigidbody2D playerRididBody = hitObject.GetComponentInParent<Rigidbody2D>();
                // Zeroing velocity keeps the launch from adding to the player's current motion.
                playerRididBody.velocity = Vector2.zero;
                player.isTrapFall = true;
                Vector3 forceDirection = _jumpTrapTarget.position - player.transform.position;
                forceDirection.Normalize();
                // The completion callback is an empty virtual hook in this class.
                player.showFallingByObstacle(new Vector2(forceDirection.x * _jumpForceMultiplier.x, forceDirection.y * _jumpForceMultiplier.y), playerFinalizeFallingByObstacle);
            }
        }

        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
        {
            Debug.Log("hitWithElement: " + element);
            if (element == WordEntity.Element.WOOD)
            {
                // The lock is checked first, so the unlock is requested only while the achievement
                // is still locked.
                if(GameController.instance.achievementsManager.isAchievementUnlocked(7) == false)
                {
                    GameController.instance.achievementsManager.unlockAchievement(7);
                }
                proposeNextState(WordEntityState.ATTACK, 1);
            }
            else if (element == WordEntity.Element.METAL)
            {
                proposeNextState(WordEntityState.ATTACK, 2);
            }
            // This runs for every element, including those that start no attack.
            _entity.effector[1].gameObject.SetActive(false);
        }

        protected override void animationCompletedEvent(string animationName)
        {
            _animationCompletedName = animationName;
            switch (animationName)
            {
                case "appear":
                case "hurt":
                    proposeNextState(WordEntityState.IDLE);
                    break;
                case "attack":
                    proposeNextState(WordEntityState.IDLE);
                    // Re-arms the launch effector that hits switched off.
                    _entity.effector[1].gameObject.SetActive(true);
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD);
                    break;
            }
        }

        protected virtual void playerFinalizeFallingByObstacle(string param)
        {
        }
    }
}
