/*
 * Limits a wall to a few states: NONE goes to APPEAR or IDLE, IDLE alternates with HURT, and DYING
 * leads to DEAD. There are no attack or movement states. Entry handlers drive animation, sound and
 * colliders, and exit handling does nothing beyond reporting unknown states.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WallFSM : WordEntityFSM
    {
        public WallFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations,
            WordEntitySounds soundController) : base(entity, ai, animations, soundController)
        {
        }

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    // IDLE straight from NONE is the path WallAI.initialize uses.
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
                case WordEntityState.IDLE:
                    // DYING can start from IDLE or HURT, and there is no path back from it.
                    if (newState == WordEntityState.HURT || newState == WordEntityState.DYING)
                    {
                        return true;
                    }

                    break;
                case WordEntityState.HURT:
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.DYING)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.DYING:
                    if (newState == WordEntityState.DEAD)
                    {
                        return true;
                    }
                    break;

                case WordEntityState.DEAD:
                    break;

                default:
                    // A current state outside this set is logged, and every proposal from it is
                    // refused.
                    this.showDefaultStateMessage<WallFSM>();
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
                    // No sound plays on APPEAR, unlike the other entered states.
                    _animations.showAppear(currentSubStateId);
                    break;
                case WordEntityState.IDLE:
                    _animations.showIdle(currentSubStateId);
                    // Colliders are enabled again on IDLE because a wall that enters IDLE straight
                    // from NONE never passes through APPEAR.
                    _entity.enableAllColliders(true);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.HURT:
                    _animations.showHurt(currentSubStateId);
                    // HURT plays the hurt sound without a sub-state index.
                    _sounds.play(WordEntityState.HURT);
                    break;
                case WordEntityState.DYING:
                    _animations.showDying(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    // Colliders go off on DYING, so no collider events reach the wall while the
                    // dying clip plays.
                    _entity.enableAllColliders(false);
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    break;
                case WordEntityState.DEAD:
                    _animations.showDead(currentSubStateId);
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    _sounds.play(currentState, currentSubStateId);
                    break;
                default:
                    this.showDefaultStateMessage<WallFSM>();
                    break;
            }
        }

        protected override void exitStateProcessing()
        {
            // Nothing needs undoing when a state ends.
            switch (previousState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.APPEAR:
                    break;
                case WordEntityState.IDLE:
                    break;
                case WordEntityState.HURT:
                    break;
                case WordEntityState.DYING:
                    break;
                case WordEntityState.DEAD:
                    break;
                default:
                    this.showDefaultStateMessage<WallFSM>();
                    break;
            }
        }
    }
}
