/*
 * Drives a timed contact explosive through a one-way sequence of states: NONE, then IDLE, then
 * ATTACK, then DEAD. Each state accepts only its successor, and DEAD accepts nothing. The AI
 * proposes states, validateNextState filters them, and enterStateProcessing plays the matching
 * sound or animation. Entering ATTACK freezes the item and has the AI start its explosion shake.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TimerContactExplosiveFSM : WordEntityFSM
    {
        private ItemMovement _movement;

        public TimerContactExplosiveFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntityMovement movement, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
        {
            // The as-cast yields null when movement is not an ItemMovement. Nothing checks for
            // that here, so entering ATTACK would then throw at stopMovement.
            _movement = movement as ItemMovement;
        }

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            // A current state outside the four listed falls to the default branch, which logs a
            // message and rejects the proposal.
            switch (currentState)
            {
                case WordEntityState.NONE:
                    if (newState == WordEntityState.IDLE)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.IDLE:
                    if (newState == WordEntityState.ATTACK)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.ATTACK:
                    if (newState == WordEntityState.DEAD)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.DEAD:
                    break;
                default:
                    this.showDefaultStateMessage<ItemFSM>();
                    break;
            }

            return false;
        }

        protected override void exitStateProcessing()
        {
            // Leaving a state needs no cleanup here; the switch only reports unknown previous
            // states.
            switch (previousState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.IDLE:
                    break;
                case WordEntityState.ATTACK:
                    break;
                case WordEntityState.DEAD:
                    break;
                default:
                    this.showDefaultStateMessage<ItemFSM>();
                    break;
            }
        }

        protected override void enterStateProcessing()
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.IDLE:
                    _sounds.play(currentState, currentSubStateId);
                    break;
                // The attack clip and sound start first, then movement stops. Last, the AI starts
                // its shake, so _ai must be a TimerContactExplosiveAI.
                case WordEntityState.ATTACK:
                    _animations.showAttack(0);
                    _sounds.play(currentState, currentSubStateId);
                    _movement.stopMovement();
                    (_ai as TimerContactExplosiveAI).startExplosionShake();
                    break;
                case WordEntityState.DEAD:
                    _animations.showDead(0);
                    break;
                default:
                    this.showDefaultStateMessage<ItemFSM>();
                    break;
            }
        }
    }
}
