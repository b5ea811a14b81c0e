/*
 * Sets the werewolf's state machine rules and the actions on entering and leaving states.
 * validateNextState whitelists moves out of IDLE, CHASE, TRANSFORM and ATTACK, and defers every
 * other current state to MobFSM. enterStateProcessing plays the new state's animation and sound,
 * and exitStateProcessing acts on the state being left.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WerewolfFSM : MobFSM
    {
        WerewolfAI _werewolfAI;
        public WerewolfFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds soundController, WerewolfAI wolf)
                            : base(entity, ai, animations, movement, soundController)
        {
            _movement = movement;
            // The WerewolfAI is kept so idle entry can read its _subState.
            _werewolfAI = wolf;
        }

        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            Debug.Log("Current State: " + currentState);
            Debug.Log("Validate Next State: " + newState.ToString() + " - - SubState: " + nextSubstateIndex);

            // For these four states, anything not listed falls through to false. For example,
            // TRANSFORM may only go to IDLE, so an ATTACK proposed mid-transform is refused. HURT
            // is accepted only from IDLE.
            switch (currentState)
            {
                case WordEntityState.IDLE:
                    if(newState == WordEntityState.TRANSFORM
                        || newState == WordEntityState.CHASE
                        || newState == WordEntityState.ATTACK
                        || newState == WordEntityState.TURN
                        || newState == WordEntityState.HURT
                        || newState == WordEntityState.BACK_TO_BASE)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.CHASE:
                     if(newState == WordEntityState.IDLE
                        || newState == WordEntityState.ATTACK
                        || newState == WordEntityState.BACK_TO_BASE
                        || newState == WordEntityState.TRANSFORM
                        || newState == WordEntityState.TURN)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.TRANSFORM:
                    if(newState == WordEntityState.IDLE)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.ATTACK:
                    if(newState == WordEntityState.IDLE
                        || newState == WordEntityState.TRANSFORM)
                    {
                        return true;
                    }
                    break;
                // TURN, HURT and the remaining states use MobFSM's rules, so whether TURN may
                // return to IDLE is decided there.
                default:
                    Debug.Log("<color=red>" + "No pudo validar el next state del Werewolf estando en " + currentState + "</color>");
                    return base.validateNextState(newState, nextSubstateIndex);
            }
            return false;
        }

        protected override void enterStateProcessing()
        {
            switch (currentState)
            {

                 case WordEntityState.TRANSFORM:
                    _animations.showTransform(currentSubStateId);
                    _sounds.play(WordEntityState.TRANSFORM, currentSubStateId);
                break;
                case WordEntityState.IDLE:
                    Debug.Log("Entro en Idle con subestado: " + currentSubStateId);
                    // The animation uses the AI's _subState, while the sound uses the FSM's
                    // substate. They match when the AI proposed IDLE with _subState.
                    _animations.showIdle(_werewolfAI._subState);
                    _sounds.play(WordEntityState.IDLE, currentSubStateId);
                    break;
                case WordEntityState.ATTACK:
                    // Movement stops first. Animation and sound always use variant 0.
                    _movement.stop();
                    _animations.showAttack(0);
                    _sounds.play(WordEntityState.ATTACK, 0);
                    break;
                case WordEntityState.TURN:
                    // Only flips movement. The AI proposes IDLE when a "turn" animation completes.
                    _movement.turn();
                    break;
                case WordEntityState.TELEPORT:
                    Debug.Log("<color=red>" + "TELEPORT IN" + "</color>");
                    break;
                default:
                    break;
            }
            
        }

        protected override void exitStateProcessing()
        {
            switch (previousState)
            {
                case WordEntityState.TRANSFORM:
                    break;
                case WordEntityState.IDLE:
                    break;
                case WordEntityState.ATTACK:
                    // Leaving ATTACK always shows idle variant 0, whatever the form.
                    _animations.showIdle(0);
                    break;
                case WordEntityState.TELEPORT:
                    Debug.Log("<color=red>" + "TELEPORT OUT" + "</color>");
                    break;
                default:
                    break;
            }
        }
    }
}
