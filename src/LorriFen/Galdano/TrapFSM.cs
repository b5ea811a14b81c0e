/*
 * Defines which states a trap may move between and what runs on entering and leaving each one. The
 * main path is NONE, APPEAR, then IDLE alternating with ATTACK; HURT and TRANSFORM are side paths,
 * DYING leads to DEAD, and DEAD is final. Leaving APPEAR or ATTACK calls back into TrapAI, which
 * keeps the trap attacking a player who stays in range. ATTACK ends when the attack clip completes
 * and IDLE follows; one second later validateAttackConditions proposes ATTACK again.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TrapFSM : WordEntityFSM
    {
        public TrapFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
        {

        }

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    if (newState == WordEntityState.APPEAR)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.APPEAR:
                    // ATTACK straight from APPEAR is accepted only after the appear clip has
                    // completed and while the player is alive. IDLE is accepted at any time.
                    if (newState == WordEntityState.IDLE || (newState == WordEntityState.ATTACK
                        && validateAnimationCompleted("appear") && (_entity.playerIsLive)))
                    {
                        return true;
                    }

                    break;
                case WordEntityState.IDLE:
                    // ATTACK needs a live player; HURT, DYING and TRANSFORM are accepted
                    // unconditionally.
                    if ((newState == WordEntityState.ATTACK && (_entity.playerIsLive)) ||
                        newState == WordEntityState.HURT || newState == WordEntityState.DYING || newState == WordEntityState.TRANSFORM)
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

                case WordEntityState.ATTACK:
                    // An attack cannot chain directly into another ATTACK; it returns through
                    // IDLE.
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.HURT
                        || newState == WordEntityState.DYING)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.TRANSFORM:
                    if (newState == WordEntityState.IDLE)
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
                    // Colliders go on when the trap appears and off on DYING, so sensor and
                    // effector events arrive only in between.
                    _entity.enableAllColliders(true);
                    _animations.showAppear(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.IDLE:
                    _animations.showIdle(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.HURT:
                    _animations.showHurt(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.ATTACK:
                    _animations.showAttack(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.TRANSFORM:
                    _animations.showTransform(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.DYING:
                    _animations.showDying(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    // Dying turns colliders off so no further trigger events arrive. It also
                    // forces hit points to zero, hides the life bar and notifies the entity's
                    // dying handler.
                    _entity.enableAllColliders(false);
                    _entity.setHitPointsToZero();
                    _ai.hideLifeBar();
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    break;
                case WordEntityState.DEAD:
                    _animations.showDead(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    break;
                default:
                    this.showDefaultStateMessage<TrapFSM>();
                    break;
            }
        }

        protected override void exitStateProcessing()
        {
            switch (previousState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.APPEAR:
                    (_ai as TrapAI).validateAttackConditions();
                    break;
                case WordEntityState.IDLE:
                    break;
                case WordEntityState.HURT:
                    break;
                case WordEntityState.ATTACK:
                    (_ai as TrapAI).setAttackRestTime();
                    break;
                case WordEntityState.TRANSFORM:
                    break;
                case WordEntityState.DYING:
                    break;
                case WordEntityState.DEAD:
                    break;
                default:
                    this.showDefaultStateMessage<TrapFSM>();
                    break;
            }
        }
    }
}
