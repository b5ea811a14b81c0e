/*
 * Fire trap behaviour: each hit subtracts hit points until a hit would reach zero, which zeroes
 * them and proposes DYING. A PlayerMadeleine standing in the effector receives the entity's damage
 * each time damage is registered, and the state machine is a FireFSM.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class FireAI : TrapAI
    {

        PlayerMadeleine _playerMadeleine;


        public override void initialize()
        {
            base.initialize();
            _playerMadeleine = null;
        }


        protected override void initializeFSM()
        {
            _statesMachine = new FireFSM(_entity, this, _animations, _sounds);
        }


        /// <summary>
        /// The element is ignored. With 10 hit points, a 4-point hit leaves 6, while a 10-point hit
        /// is not above zero and goes to DYING substate 0.
        /// </summary>
        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
        {
            if (_entity.hitPoints - points > 0f)
            {
                _entity.modifyHitPoints(-points);
            }
            else
            {
                _entity.setHitPointsToZero();
                proposeNextState(WordEntityState.DYING, 0);
            }
        }


        protected override void effectorTriggerEvent(bool isTrigger, bool onEnter, GameObject triggedObject, int colliderIndex)
        {
            base.effectorTriggerEvent(isTrigger, onEnter, triggedObject, colliderIndex);
            // Si detectó a un Player
            if (triggedObject.tag == "Player")
            {
                // Keeps the PlayerMadeleine on enter and drops it on exit; a Player without that
                // component leaves the field null.
                _playerMadeleine = triggedObject.GetComponentInParent <PlayerMadeleine>();
                if (_playerMadeleine == null)
                {
                    return;
                }
                if (onEnter == false)
                {
                    _playerMadeleine = null;
                }
            }
        }


        protected override void registerDamageToTargets()
        {
            base.registerDamageToTargets();
            if (_playerMadeleine != null)
            {
                // Damage is truncated to an int, so 12.9 registers as 12.
                _playerMadeleine.registerDamage((int)_entity.ToAutonomousEntity().damage, false);
            }
        }
    }
}
