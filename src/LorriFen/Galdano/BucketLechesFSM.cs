/*
 * Defines which state changes the bucket entity may make and what happens when it enters each
 * state. The allowed path is NONE to APPEAR or IDLE, APPEAR to IDLE, IDLE to HURT or DYING, HURT
 * back to IDLE or on to DYING, DYING to DEAD, and nothing after DEAD. Entering a state switches
 * colliders, plays the hurt animation or sounds, and hands dying and death to the autonomous
 * entity's handlers. Exiting a state does no work.
 */
namespace LorriFen.Galdano
{
    public class BucketLechesFSM : WordEntityFSM
    {
        public BucketLechesFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
        {

        }

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            // Any pair not listed falls through to return false. For example, IDLE straight to
            // DEAD is refused and must pass through DYING, and DEAD accepts no further state.
            switch (currentState)
            {
                case WordEntityState.NONE:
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
                    showDefaultStateMessage<BucketLechesFSM>();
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
                    // Colliders are on while appearing or idle so the entity can be hit; HURT
                    // leaves them as they were.
                    _entity.enableAllColliders(true);
                    break;
                case WordEntityState.IDLE:
                    _entity.enableAllColliders(true);
                    break;
                case WordEntityState.HURT:
                    // currentSubStateId selects which hurt variant the animation controller shows.
                    _animations.showHurt(currentSubStateId);
                    break;
                case WordEntityState.ATTACK:
                    Debug.Log("<color=green>Lanzo Item</color>");
                    // The cast assumes the owning AI is a BucketLechesAI. Its parent field is
                    // filled in initialize, so the entity is reparented to the transform it had
                    // then.
                    _entity.transform.parent = ((BucketLechesAI)_ai).parent;
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.DYING:
                    _sounds.play(currentState, currentSubStateId);
                    // Colliders go off before the dying handler runs, so the dying entity takes no
                    // further collisions.
                    _entity.enableAllColliders(false);
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    break;
                case WordEntityState.DEAD:
                    // Reached from DYING once the dying animation completes and BucketLechesAI
                    // proposes DEAD.
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    break;
                default:
                    showDefaultStateMessage<BucketLechesFSM>();
                    break;
            }
        }

        protected override void exitStateProcessing()
        {
            // No known state needs cleanup on exit; only an unexpected previous state reaches the
            // default message.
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
                    showDefaultStateMessage<BucketLechesFSM>();
                    break;
            }
        }
    }

}
