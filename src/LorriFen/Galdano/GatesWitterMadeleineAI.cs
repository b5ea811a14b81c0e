/*
 * Wall whose _madeleineBlocker moves 300 units along its own up axis when the dying animation
 * completes, and is put back on initialize. The appear and hurt animations both return to IDLE
 * substate 0.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Gates witter madeleine ai.
    /// </summary>
    public class GatesWitterMadeleineAI : WallAI
    {
        [SerializeField]
        protected Transform _madeleineBlocker;
        Vector3 _initialPosition;


        protected override void Awake()
        {
            base.Awake();
            // The starting local position is captured once in Awake, so each initialize can undo
            // the move made on death.
            _initialPosition = _madeleineBlocker.localPosition;
        }


        /// <summary>
        /// Animation completed event.
        /// </summary>
        protected override void animationCompletedEvent(string animationName)
        {
            Debug.Log("<color=green>SE COMPLETO LA ANIMACION: </color>" + animationName + " " + this.name);
            switch (animationName)
            {
                case "appear":
                    proposeNextState(WordEntityState.IDLE, 0);
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD, 0);
                    moveMadeleineBlocker();
                    break;
                case "hurt":
                    proposeNextState(WordEntityState.IDLE, 0);
                    break;
            }
        }


        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            _madeleineBlocker.localPosition = _initialPosition;
        }


        /// <summary>
        /// Moves the madeleine blocker.
        /// </summary>
        void moveMadeleineBlocker()
        {
            _madeleineBlocker.Translate(0, 300, 0);
        }
    }
}
