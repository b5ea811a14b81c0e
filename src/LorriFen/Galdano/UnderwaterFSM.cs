/*
 * Narrows TrapFSM to NONE, then APPEAR, then IDLE, or NONE straight to IDLE. Any other current
 * state, IDLE included, hits the default branch, which logs and rejects the proposal.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class UnderwaterFSM : TrapFSM
    {
        public UnderwaterFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
        {

        }

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    // Going straight to IDLE skips the appear clip and the collider enabling done
                    // on APPEAR.
                    if (newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.APPEAR:
                    if (newState == WordEntityState.IDLE)
                    {
                        return true;
                    }

                    break;
                // No exit override exists here, so TrapFSM's exitStateProcessing still runs and
                // leaving APPEAR calls validateAttackConditions.
                default:
                    this.showDefaultStateMessage<TrapFSM>();
                    break;
            }

            return false;
        }

        protected override void enterStateProcessing()
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.APPEAR:
                    _entity.enableAllColliders(true);
                    // Animations use sub-state 0 whatever currentSubStateId is, while sounds still
                    // use it.
                    _animations.showAppear(0);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.IDLE:
                    (_ai as UnderwaterAI).changeState();
                    _animations.showIdle(0);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.DEAD:
                    _sounds.play(currentState, currentSubStateId);
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    break;
                default:
                    this.showDefaultStateMessage<UnderwaterFSM>();
                    break;
            }
        }
    }
}
