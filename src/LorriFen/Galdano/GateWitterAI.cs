/*
 * Gate that toggles between two idle substates each time it is hit while idle. A hit in IDLE
 * substate 0 plays HURT 0, turns the blockers off and slides coliderStopGuard down to local y -5,
 * ending in IDLE 1. A hit in IDLE 1 plays HURT 1, turns the blockers on and slides the guard up to
 * 0, ending in IDLE 0. Hits in any other state are ignored.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Gate witter ai.
    /// </summary>
    public class GateWitterAI : WallAI
    {
        Vector3 vectorMove;
        public Transform coliderStopGuard;


        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void initialize()
        {
            // Does not call the base initialize. It starts in IDLE 1 with the blockers off and the
            // guard already at -5, the same setup a hit from substate 0 produces.
            _initialized = true;
            proposeNextState(WordEntityState.IDLE, 1);
            _entity.enableBlokers(false);

            // The step is fixed from the frame time at initialization. With a deltaTime of 0.02 it
            // is 0.1 units per frame, so the slide from -5 to 0 takes about 50 frames.
            vectorMove = new Vector3(0, Time.deltaTime * 5, 0);
            coliderStopGuard.transform.localPosition = new Vector3(0, -5, 0);
        }


        /// <summary>
        /// Hits the with element.
        /// </summary>
        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
        {
            if (currentState == WordEntityState.IDLE)
            {
                if (currentSubStateId == 0)
                {
                    proposeNextState(WordEntityState.HURT, 0);
                    _entity.enableBlokers(false);
                    StartCoroutine(moveColider(coliderStopGuard, new Vector3(0, -5, 0)));
                }
                else if (currentSubStateId == 1)
                {
                    proposeNextState(WordEntityState.HURT, 1);
                    _entity.enableBlokers(true);
                    StartCoroutine(moveColider(coliderStopGuard, new Vector3(0, 0, 0)));
                }

            }

        }


        IEnumerator moveColider(Transform moveObejct, Vector3 localPosTo)
        {
            WaitForEndOfFrame frame = new WaitForEndOfFrame();
            if (localPosTo.y > moveObejct.localPosition.y)
            {
                while (localPosTo.y > moveObejct.localPosition.y)
                {
                    moveObejct.localPosition += vectorMove;
                    yield return frame;
                }
            }
            else
            {
                while (localPosTo.y < moveObejct.localPosition.y)
                {
                    moveObejct.localPosition -= vectorMove;
                    yield return frame;
                }
            }
            // The loop can overshoot by up to one step, so the final position is snapped to the
            // target.
            moveObejct.transform.localPosition = localPosTo;
        }


        /// <summary>
        /// Animation completed event.
        /// </summary>
        protected override void animationCompletedEvent(string animationName)
        {
            Debug.Log("<color=green>SE COMPLETO LA ANIMACION: </color>" + animationName);
            switch (animationName)
            {
                case "appear":
                    proposeNextState(WordEntityState.IDLE, 1);
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD);
                    break;
                case "hurt":
                    if (currentSubStateId == 0)
                    {
                        proposeNextState(WordEntityState.IDLE, 1);
                        _entity.enableBlokers(false);
                    }
                    else if (currentSubStateId == 1)
                    {
                        proposeNextState(WordEntityState.IDLE, 0);
                    }
                    break;
            }

        }
    }
}
