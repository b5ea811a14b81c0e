/*
 * Runs the state machine for MineralVeinAI, casting _ai to that type whenever it handles use
 * states. The allowed moves are few: NONE to IDLE, IDLE to USE_START or ATTACK, USE_START to
 * USE_COMPLETED or USE_FAILED, both of those back to IDLE, and ATTACK to IDLE or ATTACK again.
 * Every other pair, including any move into APPEAR, HURT, DYING or DEAD, returns false. On
 * USE_START the torch use (index 0) plays nothing, while other uses play substate 0, swing the
 * stalactites and sound. USE_COMPLETED always hands off to resolveAfterUsingActions, and
 * USE_FAILED to resolveUseFailed.
 */
using UnityEngine;

namespace LorriFen.Galdano{
    //---------------------------------------------
    public class MineralVeinFSM : ArtifactFSM {

        public MineralVeinFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds sound) :
            base(entity, ai, animations, sound) {
        }

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex) {
            switch (currentState) {
                case WordEntityState.NONE:
                    // NONE leads only to IDLE, matching the IDLE proposal made in
                    // MineralVeinAI.initialize.
                    if (newState == WordEntityState.IDLE) return true;
                    break;

                case WordEntityState.IDLE:
                    if (newState == WordEntityState.USE_START || newState == WordEntityState.ATTACK) return true;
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
                    // ATTACK may re-enter ATTACK, so a new attack can restart while one is
                    // running.
                    if (newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK) return true;
                    break;
            }

            return false;
        }

        protected override void enterStateProcessing() {
            switch (currentState) {
                case WordEntityState.NONE:
                    break;

                case WordEntityState.APPEAR:
                    _animations.showAppear(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    _entity.enableAllColliders(true);
                    break;

                case WordEntityState.IDLE:
                    _animations.showIdle(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;

                case WordEntityState.USE_START:

                    // If the AI is not a MineralVeinAI, the as cast gives null and this line and
                    // the use cases below throw.
                    Debug.Log("<color=red>entity name: </color>" + _entity.name +  " - useIndex: " + (_ai as MineralVeinAI).currentUseIndex);

                    // The torch use (index 0) enters USE_START silently. MineralVeinAI finalizes
                    // it with a timer instead of an animation event.
                    if ((_ai as MineralVeinAI).currentUseIndex != 0) {
                        // Substate 0 is fixed here, whatever substate was requested.
                        _animations.showUseStart(0);
                        (_ai as MineralVeinAI).moveStalactitesInPendulum();
                        _sounds.play(currentState, 0);
                    }
                    break;

                case WordEntityState.USE_COMPLETED:

                    // USE_COMPLETED also skips the animation and sound for the torch use.
                    // Resolution runs for every use index after this check.
                    if ((_ai as MineralVeinAI).currentUseIndex != 0) {
                        _animations.showUseCompleted(currentSubStateId);
                        _sounds.play(currentState, currentSubStateId);
                    }

                    (_ai as MineralVeinAI).resolveAfterUsingActions();

                    break;

                // A failed use is turned straight into an IDLE proposal by the AI, which the table
                // allows from USE_FAILED.
                case WordEntityState.USE_FAILED:
                    (_ai as MineralVeinAI).resolveUseFailed();
                    break;

                case WordEntityState.HURT:
                    _animations.showHurt(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;

                case WordEntityState.DYING:
                    _animations.showDying(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;

                case WordEntityState.DEAD:
                    _animations.showDead(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;

                case WordEntityState.ATTACK:
                    _animations.showAttack(currentSubStateId);
                    _sounds.play(currentState, currentSubStateId);
                    break;
            }
        }

        /// <summary>
        /// Every case breaks, so leaving any state has no side effects.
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
