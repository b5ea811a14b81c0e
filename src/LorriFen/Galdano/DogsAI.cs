/*
 * Guard dogs that attack a detected living player and can be frozen, thawed or killed by
 * particular elements. Three flags drive them: _isFrozen blocks attacks from ICE until LIGHT,
 * _isAttacking stops overlapping attack proposals, and _isDeath makes every later hit return at
 * once after DARK. A sensor entry or a delayed validateAttackConditions proposes ATTACK; the
 * preAttack trigger then picks substate 1 and kills the player when any players are detected, or
 * substate 2 otherwise. Animation completion returns to IDLE and clears _isAttacking.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class DogsAI : FireAI
    {
        private bool _isFrozen;
        private bool _isDeath;
        private bool _isAttacking;

        protected override void initializeFSM()
        {
            _statesMachine = new DogsFSM(_entity, this, _animations, _sounds);
        }

        public override void initialize()
        {
            base.initialize();
            _attackRestTime = 0.5f;
            // Scale x of 100 is the default facing; only -100 is set elsewhere, so a dog turned
            // toward a player on its right stays turned until the next initialize.
            transform.localScale = new Vector3(100, 100, 100);
            _isFrozen = false;
            _isDeath = false;
            _isAttacking = false;
        }

        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
        {
            Debug.Log(" ---- Entro al hitWith element del perro");
            if (_isDeath == true)
            {
                return;
            }
            switch (element)
            {
                case WordEntity.Element.ICE:
                    Debug.Log("Ataco con ICE a los perros.");
                    _isFrozen = true;
                    _isAttacking = false;
                    // While frozen, blockers and defenses are off.
                    _entity.enableBlokers(false);
                    _entity.enableDefenses(false);
                    proposeNextState(WordEntityState.IDLE, 1);
                    break;
                case WordEntity.Element.DARK:
                    Debug.Log("Ataco con el HUESO a los perros.");
                    // Example: dog x 50 and player x 80 give -30, so the dog is flipped to face
                    // the player.
                    float distanceX = transform.position.x - player.transform.position.x;
                    if (distanceX < 0)
                    {
                        transform.localScale = new Vector3(-100, 100, 100);
                    }
                    // Hit points go to zero before DYING is proposed; _isDeath then blocks every
                    // later hit.
                    _entity.setHitPointsToZero();
                    _isDeath = true;
                    proposeNextState(WordEntityState.DYING);
                    break;
                case WordEntity.Element.LIGHT:
                    Debug.Log("Ataco con LUZ a los perros.");
                    _isFrozen = false;
                    _entity.enableBlokers(true);
                    _entity.enableDefenses(true);
                    // LIGHT restores blockers and defenses but leaves _isAttacking as it was.
                    proposeNextState(WordEntityState.IDLE);
                    break;
                default:
                    Debug.Log("Ataco con un elemento erronea a los perros.");
                    break;
            }
        }
        protected override void sensorTriggerEvent(bool isTrigger, bool onEnter, GameObject triggedObject, int colliderIndex)
        {
            // Any sensor and any entering object can trigger this; the collider index and object
            // are not checked.
            if (onEnter == true && player.isLive == true && _isFrozen == false && _isAttacking == false)
            {
                float distanceX = transform.position.x - player.transform.position.x;
                if (distanceX < 0)
                {
                    transform.localScale = new Vector3(-100, 100, 100);
                }
                Debug.Log("----> Entro a llamar el sensor de triger event a llamar el ataque");
                if (proposeNextState(WordEntityState.ATTACK))
                {
                    _isAttacking = true;
                }
            }
        }

        protected override void animationTriggerEvent(string animationName, int triggerIndex)
        {
            switch (animationName)
            {
                case "preAttack":
                    Debug.Log("Entro a llamar el tipo de ataque "+ _detectedPlayers.Count);
                     // Set before the substate is chosen, so no other attack proposal starts
                     // meanwhile.
                     _isAttacking = true;
                    if (_detectedPlayers.Count > 0)
                    {
                        proposeNextState(WordEntityState.ATTACK, 1);
                        // Substate 1 means a player was detected, and it kills the player.
                        player.killHimself(true);
                    }
                    else
                    {
                        proposeNextState(WordEntityState.ATTACK, 2);
                    }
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
                    { 
                    proposeNextState(WordEntityState.IDLE);
                    // Any of these completions ends the attack lock.
                    if (_isAttacking == true)
                    {
                            _isAttacking = false;
                    }
                } break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD);
                    break;
            }
        }

        public virtual void setAttackRestTime()
        {
            if (!_isAttacking)
            {
                // The check is scheduled by method name after the rest time, and is skipped if an
                // attack is already running.
                Invoke("validateAttackConditions", _attackRestTime);
            }
        }

        public override void validateAttackConditions()
        {
            // Same conditions as a sensor entry, and at least one player must also be detected.
            if (_detectedPlayers.Count > 0 && player.isLive == true && _isFrozen == false && _isAttacking == false)
            {
                if (proposeNextState(WordEntityState.ATTACK))
                {
                    _isAttacking = true;
                }
            }
        }
    }
}
