/*
 * Decides which state changes a goblin-type mob may make and runs the animation, sound, movement
 * and collider effects when a state is entered. validateNextState is the transition table: it
 * answers whether currentState may go to a proposed state. enterStateProcessing reads currentState
 * and starts that state's effects. DYING, then DEAD, hand off to the entity's dying and dead
 * handlers, while APPEAR turns the colliders back on.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class GoblinFSM : MobFSM
    {
        /// <summary>
        /// Kept as its own field so CHASE, TURN and BACK_TO_BASE can call move() and turn()
        /// directly.
        /// </summary>
        protected MobMovement _movement;

        public GoblinFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds sounds) : base(entity, ai, animations, movement, sounds)
        {
            _movement = movement;
        }

        /// <summary>
        /// Returns true only for the pairs listed below. Any pair not listed, including every
        /// request made while already DEAD, is refused.
        /// </summary>
        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            //Transition to Dying could be possible in any state, so, it is checked at this point
            if (newState == WordEntityState.DYING) return true;

            switch (currentState)
            {
                // A freshly created goblin can only leave NONE by appearing.
                case WordEntityState.NONE:
                    if (newState == WordEntityState.APPEAR) return true;
                    break;
                case WordEntityState.APPEAR:
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK) return true;
                    break;
                case WordEntityState.IDLE:
                    // DEAD is reachable directly only from IDLE here, besides the normal DYING to
                    // DEAD path.
                    if (newState == WordEntityState.CHASE || newState == WordEntityState.ATTACK || newState == WordEntityState.TURN || newState == WordEntityState.HURT ||
                        newState == WordEntityState.BACK_TO_BASE || newState == WordEntityState.DEAD) return true;
                    break;
                case WordEntityState.CHASE:
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK || newState == WordEntityState.TURN || newState == WordEntityState.HURT ||
                        newState == WordEntityState.BACK_TO_BASE) return true;
                    break;
                case WordEntityState.TURN:
                    // TURN and HURT each lead back to IDLE only, so the next behaviour is always
                    // chosen again from IDLE.
                    if (newState == WordEntityState.IDLE) return true;
                    break;
                case WordEntityState.HURT:
                    if (newState == WordEntityState.IDLE) return true;
                    break;
                case WordEntityState.ATTACK:
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.HURT) return true;
                    break;
                case WordEntityState.BACK_TO_BASE:
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.TURN || newState == WordEntityState.HURT) return true;
                    break;
                case WordEntityState.DYING:
                    if (newState == WordEntityState.DEAD) return true;
                    break;
                case WordEntityState.DEAD:
                    break;
                default:
                    // Reached only for a currentState this table does not list, which then also
                    // falls through to false.
                    showDefaultStateMessage<MobAI>();
                    break;
            }
            return false;
        }

        /// <summary>
        /// Runs the entry effects for whatever currentState now holds, passing currentSubStateId so
        /// animations and sounds can vary per sub-state.
        /// </summary>
        protected override void enterStateProcessing()
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    break;
                case WordEntityState.APPEAR:
                    // Colliders are re-enabled on APPEAR because DYING turns them all off.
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
                    // TURN only flips movement, with no animation or sound of its own.
                    _movement.turn();
                    break;
                case WordEntityState.HURT:
                    _animations.showHurt(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    // Only the goblin's HURT entry adds a blood splash on top of the hurt
                    // animation.
                    _animations.effects.showBloodSplash();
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
                case WordEntityState.DYING:
                    // DYING shows no animation here, and colliders are disabled before the dying
                    // handler runs so the mob takes no more hits while dying.
                    _sounds.play(currentState, currentSubStateId);
                    _entity.enableAllColliders(false);
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    break;
                case WordEntityState.DEAD:
                    _sounds.play(currentState, currentSubStateId);
                    _animations.showDead(currentSubStateId);
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    break;
                default:
                    showDefaultStateMessage<MobFSM>();
                    break;
            }
        }
    }
}
