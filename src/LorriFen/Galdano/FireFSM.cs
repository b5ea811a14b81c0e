/*
 * Defines which state changes a fire trap accepts and what happens on leaving or entering each
 * state. validateNextState gates every proposal. exitStateProcessing then runs for the state just
 * left and enterStateProcessing for the new one, driving animations, sounds, colliders and the
 * AI's attack checks and rest time.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class FireFSM : TrapFSM
    {
        public FireFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
        {
        }


        /// <summary>
        /// Returns true only for these pairs: NONE to APPEAR; APPEAR to IDLE or DYING, or to ATTACK
        /// once the appear animation has completed; IDLE to ATTACK or DYING; ATTACK to IDLE, DYING
        /// or ATTACK; DYING to DEAD. DEAD accepts nothing, and an unknown state logs a message and
        /// is refused.
        /// </summary>
        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    if (newState == WordEntityState.APPEAR)
                        return true;
                    break;
                case WordEntityState.APPEAR:
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.DYING)
                        return true;
                    if (newState == WordEntityState.ATTACK && validateAnimationCompleted("appear"))
                    {
                        return true;
                    }
                    break;
                case WordEntityState.IDLE:
                    if (newState == WordEntityState.ATTACK || newState == WordEntityState.DYING)
                        return true;
                    break;
                case WordEntityState.ATTACK:
                    // Accepting ATTACK from ATTACK lets a new attack start before the previous one
                    // has returned to IDLE.
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.DYING || newState == WordEntityState.ATTACK)
                        return true;
                    break;
                case WordEntityState.DYING:
                    if (newState == WordEntityState.DEAD)
                        return true;
                    break;
                case WordEntityState.DEAD:
                    break;
                default:
                    showDefaultStateMessage<TrapFSM>();
                    break;
            }
            return false;
        }


        protected override void exitStateProcessing()
        {
            switch (previousState)
            {
                case WordEntityState.NONE:
                    break;
                // Leaving APPEAR asks the AI to re-check its attack conditions, and leaving ATTACK
                // starts its rest time.
                case WordEntityState.APPEAR:
                    ((TrapAI)_ai).validateAttackConditions();
                    break;
                case WordEntityState.IDLE:
                    break;
                case WordEntityState.ATTACK:
                    ((TrapAI)_ai).setAttackRestTime();
                    break;
                case WordEntityState.DYING:
                    break;
                case WordEntityState.DEAD:
                    break;
                default:
                    showDefaultStateMessage<TrapFSM>();
                    break;
            }
        }


        protected override void enterStateProcessing()
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.APPEAR:
                    // Colliders are turned on as the trap appears and turned off again on entering
                    // DYING.
                    _entity.enableAllColliders(true);
                    _animations.showAppear();
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.IDLE:
                    _animations.showIdle();
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.ATTACK:
                    _animations.showAttack();
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.DYING:
                    _animations.showDying();
                    _sounds.play(currentState, currentSubStateId);
                    _entity.enableAllColliders(false);
                    // The entity's dying handler runs after its colliders are disabled; DEAD then
                    // calls only the dead handler, with no animation or sound.
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    break;
                case WordEntityState.DEAD:
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    break;
                default:
                    showDefaultStateMessage<TrapFSM>();
                    break;
            }
        }


    }
}
