/*
 * Pairs with VikingAI: the AI proposes states, MobFSM's validation filters them, and this class
 * runs the entry and exit work for each. Movement starts on entering CHASE or BACK_TO_BASE and
 * stops when either is left. ATTACK raises the animator speed on entry; on exit it restores the
 * speed and schedules the attack rest.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Viking state machine. It reuses MobFSM transitions, moves through _movement while chasing or
    /// returning, and speeds up its attack animation.
    /// </summary>
    public class VikingFSM : MobFSM
    {
        /// <summary>
        /// CHASE, TURN and BACK_TO_BASE act through the movement passed here.
        /// </summary>
        public VikingFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds soundController) : base(
            entity, ai, animations, movement, soundController)
        {
        }

        protected override void enterStateProcessing()
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.APPEAR:
                    // APPEAR enables all colliders; DYING is where they are disabled again.
                    _entity.enableAllColliders(true);
                    _animations.showAppear(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.IDLE:
                    _animations.showIdle(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.CHASE:
                    _animations.showRun(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    // Motion starts on entry, and exitStateProcessing for CHASE calls stop, so
                    // leaving CHASE halts the viking.
                    _movement.move();
                    break;
                case WordEntityState.TURN:
                    // TURN plays no clip or sound; it only calls turn on the movement.
                    _movement.turn();
                    break;
                case WordEntityState.HURT:
                    _animations.showHurt(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _animations.effects.showBloodSplash();
                    break;
                case WordEntityState.ATTACK:
                    _animations.showAttack(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    // The whole animator runs at 1.5× until ATTACK is left, so a 1 s attack clip
                    // plays in about 0.67 s.
                    _animations.animator.speed = 1.5f;
                    break;
                case WordEntityState.BACK_TO_BASE:
                    _animations.showRun(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _movement.move();
                    break;
                case WordEntityState.TELEPORT:
                    _sounds.play(currentState, currentSubStateId);
                    _animations.showTeleport(currentSubStateId);
                    break;
                case WordEntityState.DYING:
                    _sounds.play(currentState, currentSubStateId);
                    _animations.showDying(currentSubStateId);
                    // Colliders go off before the dying handler runs. The life bar is hidden
                    // through a cast, so the ai must be a VikingAI.
                    _entity.enableAllColliders(false);
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    (_ai as VikingAI).hideLifeBar();
                    break;
                case WordEntityState.DEAD:
                    _sounds.play(currentState, currentSubStateId);
                    _animations.showDead(currentSubStateId);
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    break;
                case WordEntityState.TAUNT:
                    _animations.showTaunt(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.DEFY:
                    _animations.showDefy(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.CROUCH:
                    _animations.showCrouch(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.FALLING:
                    // TAUNT, DEFY, CROUCH and FALLING only play a clip and sound; no movement or
                    // exit work is tied to them.
                    _animations.showFalling(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                default:
                    this.showDefaultStateMessage<VikingAI>();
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
                    break;
                case WordEntityState.IDLE:
                    break;
                case WordEntityState.CHASE:
                    _movement.stop();
                    break;
                case WordEntityState.TURN:
                    break;
                case WordEntityState.HURT:
                    break;
                case WordEntityState.ATTACK:
                    (_ai as MobAI).setAttackRestTime();
                    _animations.animator.speed = 1f;
                    break;
                case WordEntityState.BACK_TO_BASE:
                    // Like CHASE, leaving BACK_TO_BASE stops the movement started on entry.
                    _movement.stop();
                    break;
                case WordEntityState.TELEPORT:
                    break;
                case WordEntityState.DYING:
                    break;
                case WordEntityState.DEAD:
                    break;
                case WordEntityState.TAUNT:
                    break;
                case WordEntityState.DEFY:
                    break;
                case WordEntityState.CROUCH:
                    break;
                case WordEntityState.FALLING:
                    break;
                default:
                    this.showDefaultStateMessage<VikingAI>();
                    break;
            }
        }
    }
}
