/*
 * State machine for the dogs, built on FireFSM. Transitions: NONE goes to APPEAR; APPEAR goes to
 * IDLE, or to ATTACK once "appear" has completed; IDLE and ATTACK each go to ATTACK, IDLE or
 * DYING, which lets a new substate start within the same state; DYING goes to DEAD; DEAD accepts
 * nothing. Entering a state plays its animation and sound for the current substate, but APPEAR and
 * DYING always use animation 0. Leaving APPEAR asks the AI to check attack conditions, and leaving
 * ATTACK asks it to schedule the next check.
 */
namespace LorriFen.Galdano
{
    public class DogsFSM : FireFSM
    {
        public DogsFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController)
            : base(entity, ai, animations, soundController)
        {

        }

        /// <summary>
        /// No state accepts HURT, so hurt proposals for the dogs are always rejected.
        /// </summary>
        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            Debug.Log("Va a intentar cambiar al estado " + newState + "  con el subtate " + nextSubstateIndex);
            switch (currentState)
            {
                case WordEntityState.NONE:
                    if (newState == WordEntityState.APPEAR)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.APPEAR:
                    if (newState == WordEntityState.IDLE
                        || (newState == WordEntityState.ATTACK && validateAnimationCompleted("appear")))
                    {
                        return true;
                    }
                    break;
                case WordEntityState.IDLE:
                    // IDLE to IDLE lets ICE (substate 1) and LIGHT (substate 0) be applied while
                    // the dogs are already idle.
                    if (newState == WordEntityState.ATTACK ||
                        newState == WordEntityState.DYING ||
                        newState == WordEntityState.IDLE)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.ATTACK:
                    // ATTACK to ATTACK lets the preAttack trigger switch to substate 1 or 2.
                    if (newState == WordEntityState.IDLE ||
                        newState == WordEntityState.DYING ||
                        newState == WordEntityState.ATTACK)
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
                // Leaving APPEAR asks for an immediate attack check through a TrapAI cast.
                case WordEntityState.APPEAR:
                    (_ai as TrapAI).validateAttackConditions();
                    break;
                case WordEntityState.IDLE:
                    break;
                // Leaving ATTACK calls setAttackRestTime through a TrapAI cast.
                case WordEntityState.ATTACK:
                    (_ai as TrapAI).setAttackRestTime();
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

        protected override void  enterStateProcessing()
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.APPEAR:
                    _entity.enableAllColliders(true);
                    _animations.showAppear(0);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.IDLE:
                    _animations.showIdle(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.ATTACK:
                    _animations.showAttack(currentSubStateId);
                    Debug.Log("<color=blue>WordEntityState.ATTACK: </color>" + currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.DYING:
                    _animations.showDying(0);
                    _sounds.play(currentState, currentSubStateId);
                    // Colliders are switched off after the dying animation and sound start, and
                    // before the dying handler runs.
                    _entity.enableAllColliders(false);
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    break;
                case WordEntityState.DEAD:
                    // The dead handler runs before the dead animation is shown.
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    _animations.showDead(currentSubStateId);
                    break;
                default:
                    showDefaultStateMessage<TrapFSM>();
                    break;
            }
        }
    }
}
