/*
 * Runs a passive wall that never attacks and only reacts to its animations. When the appear or
 * hurt clip completes, it returns to IDLE, and when the dying clip completes, it moves to DEAD.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WallAI : FSMBasedAI
    {
        protected override void Awake()
        {
            base.Awake();
            _animations.setAnimationEventsHandlers(animationCompletedEvent, animationTriggerEvent);
            initializeFSM();
        }

        protected override void initializeFSM()
        {
            _statesMachine = new WallFSM(_entity, this, _animations, _sounds);
        }

        protected override void animationCompletedEvent(string animationName)
        {
            switch (animationName)
            {
                case "appear":
                    proposeNextState(WordEntityState.IDLE);
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD);
                    break;
                case "hurt":
                    proposeNextState(WordEntityState.IDLE);
                    break;
                default:
                    break;
            }
        }

        public override void initialize()
        {
            // Marks the AI ready and goes straight to IDLE, which WallFSM accepts from NONE, so
            // the appear clip is skipped.
            _initialized = true;

            proposeNextState(WordEntityState.IDLE);
        }
    }
}
