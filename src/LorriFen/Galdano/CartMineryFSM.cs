/*
 * Runs the state machine that both minecart AIs create in initializeFSM. validateNextState works
 * as a whitelist keyed on the state being left. It returns true only for the next states listed
 * for that state, and every other pair falls through to false. enterStateProcessing plays the
 * animation and sound for the state just entered, passing the current substate through so callers
 * choose the variant. DYING and DEAD also notify the entity's summon handlers. exitStateProcessing
 * does nothing, so anything a state started, such as a looping sound, must be stopped by the AI.
 */
using UnityEngine;

namespace LorriFen.Galdano{
    //---------------------------------------------
    public class CartMineryFSM : ArtifactFSM {

        protected Player _user;

        //-----------------[ INITIALIZE ]--------------------

        public CartMineryFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds sound) :
            base(entity, ai, animations, sound) {
        }

        //---------------[ FSM PRE/POST PROCESSING ]--------------

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex) {
            // The switch reads the state being left. Any case that reaches break, and any state
            // without a case (HURT, LANDING and others), ends at the final return false. The
            // substate index is never consulted, so a move is accepted or rejected the same way
            // for every variant.
            switch (currentState) {
                case WordEntityState.NONE:
                    if (newState == WordEntityState.APPEAR) return true;
                    break;

                case WordEntityState.APPEAR:
                    if (newState == WordEntityState.IDLE) return true;
                    break;

                case WordEntityState.IDLE:
                    // IDLE may re-enter IDLE, which lets a caller move to IDLE with a different
                    // substate. MinecartLvl2AI does this when it proposes IDLE substate 1 after
                    // the cart gets dirty.
                    if (newState == WordEntityState.USE_START || newState == WordEntityState.ATTACK ||
                      newState == WordEntityState.IDLE || newState == WordEntityState.DYING) return true;
                    break;

                case WordEntityState.CHASE:
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.USE_COMPLETED) return true;
                    break;

                case WordEntityState.USE_START:
                    if (newState == WordEntityState.USE_COMPLETED || newState == WordEntityState.USE_FAILED) return true;
                    break;

                case WordEntityState.USE_COMPLETED:
                    if (newState == WordEntityState.IDLE) return true;
                    break;

                case WordEntityState.USE_FAILED:
                    if (newState == WordEntityState.IDLE) return true;
                    break;

                case WordEntityState.ATTACK:
                    if (newState == WordEntityState.IDLE) return true;
                    break;

                // DYING leads only to DEAD, and DEAD accepts no next state.
                case WordEntityState.DYING:
                    if (newState == WordEntityState.DEAD) return true;
                    break;

                case WordEntityState.DEAD:
                    break;
            }

            return false;
        }

        protected override void enterStateProcessing() {
            switch (currentState) {
                case WordEntityState.NONE:
                    break;

                case WordEntityState.APPEAR:
                    // APPEAR switches all colliders back on as it shows the entrance animation.
                    _animations.showAppear(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _entity.enableAllColliders(true);
                    break;

                case WordEntityState.IDLE:
                    _animations.showIdle(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;

                case WordEntityState.CHASE:
                    _sounds.play(currentState, currentSubStateId);
                    break;

                case WordEntityState.USE_START:
                    _animations.showUseStart(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;

                // Unlike the neighbouring states, USE_COMPLETED plays an animation but no sound.
                case WordEntityState.USE_COMPLETED:
                    _animations.showUseCompleted(currentSubStateId);
                    break;

                case WordEntityState.USE_FAILED:
                    _animations.showUseFailed(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;

                case WordEntityState.ATTACK:
                    _animations.showAttack(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;

                case WordEntityState.DYING:
                    _animations.showDying(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    // The entity is notified as DYING is entered, at the start of the dying
                    // animation rather than after it.
                    _entity.ToSummon().entityDyingHandler();
                    break;

                case WordEntityState.DEAD:
                    _animations.showDead(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _entity.ToSummon().entityDeadHandler();
                    break;
            }
        }

        /// <summary>
        /// Every case, listed or default, just breaks, so leaving a state has no side effects. For
        /// example, MinecartLvl1AI calls _sounds.stopSound itself before proposing IDLE.
        /// </summary>
        protected override void exitStateProcessing() {
            switch (currentState) {
                case WordEntityState.NONE:
                case WordEntityState.APPEAR:
                case WordEntityState.IDLE:
                case WordEntityState.USE_START:
                case WordEntityState.USE_COMPLETED:
                case WordEntityState.HURT:
                case WordEntityState.DYING:
                case WordEntityState.DEAD:
                default:
                    break;
            }
        }
    }
}
