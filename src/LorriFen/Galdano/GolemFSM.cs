/*
 * Adds golem-specific transitions and state entry effects on top of the shared mob state machine.
 * validateNextState approves a few extra pairs, among them APPEAR from IDLE, CHASE and ATTACK for
 * the underground reappearance, JUMPING from CHASE, and HURT from HURT. Every other pair is left
 * to the base MobFSM. enterStateProcessing starts the animation and sound for each state,
 * including TELEPORT, TAUNT and JUMPING, which GoblinFSM does not handle.
 */
using UnityEngine;
namespace LorriFen.Galdano

{
    public class GolemFSM : MobFSM
    {
        protected MobMovement _movement;
        /// <summary>
        /// Stored from the constructor alongside the generic AI reference.
        /// </summary>
        private GolemAI _golemAI;
        public GolemFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds soundController, GolemAI golem) : base(entity, ai, animations, movement, soundController)
        {
            _movement = movement;
            _golemAI = golem;
        }

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            // These cases only add approvals. A pair not matched here still goes to base
            // validation instead of being refused.
            switch (currentState)
            {
                case WordEntityState.IDLE:
                    if (newState == WordEntityState.APPEAR) return true;
                    break;
                case WordEntityState.HURT:
                    // Allowing HURT from HURT lets a new hit restart the hurt animation before the
                    // previous one ends.
                    if (newState == WordEntityState.HURT) return true;
                    break;
                case WordEntityState.CHASE:
                    if (newState == WordEntityState.APPEAR || newState == WordEntityState.JUMPING) return true;
                    break;
                case WordEntityState.ATTACK:
                    if (newState == WordEntityState.APPEAR) return true;
                    break;
                case WordEntityState.JUMPING:
                    // A jump ends either by landing in IDLE, proposed when the "jump" animation
                    // completes, or by APPEAR when the golem reaches the level limit mid-jump.
                    if (newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE) return true;
                    break;
                default:
                    break;
            }
            return base.validateNextState(newState, nextSubstateIndex);           
        }

        protected override void enterStateProcessing()
        {

            switch (currentState)
            {
                case WordEntityState.NONE:
                    break;

                case WordEntityState.APPEAR:
                    // Colliders come back on APPEAR because DYING disables them all.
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
                    _movement.move();
                    break;
                case WordEntityState.TURN:
                    _movement.turn();                    
                    break;
                // Unlike the goblin, HURT plays no blood splash.
                case WordEntityState.HURT:
                    _animations.showHurt(currentSubStateId);                    
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.ATTACK:
                    _animations.showAttack(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.BACK_TO_BASE:
                    _animations.showRun(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _movement.move();
                    break;
                case WordEntityState.TELEPORT:                    
                    _animations.showTeleport(currentSubStateId);                    
                    _sounds.play(currentState, currentSubStateId);                    
                    break;
                case WordEntityState.DYING:
                    // DYING plays its own animation before colliders are disabled and the dying
                    // handler runs.
                    _animations.showDying(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _entity.enableAllColliders(false);
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    break;
                case WordEntityState.DEAD:
                    _animations.showDead(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    break;
                case WordEntityState.TAUNT:
                    // TAUNT is proposed both by the phase change and by putting on armor, and the
                    // sub-state picks the variant.
                    _animations.showTaunt(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                case WordEntityState.JUMPING:
                    _animations.showJump(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
                default:
                    showDefaultStateMessage<MobFSM>();
                    break;
            }
        }


    }
}
