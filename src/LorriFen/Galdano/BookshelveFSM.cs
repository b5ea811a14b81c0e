/*
 * State machine for a bookshelf wall that falls, takes hits and breaks. validateNextState allows
 * NONE to APPEAR or IDLE, APPEAR to IDLE, IDLE to HURT or DYING, HURT to IDLE or DYING, and DYING
 * to DEAD; DEAD accepts nothing. enterStateProcessing toggles colliders and calls back into
 * BookshelveWallAI: entering IDLE starts its fall, while HURT and DYING change its sprite and play
 * a sound. exitStateProcessing has no effect for any listed state.
 */
namespace LorriFen.Galdano
{
    public class BookshelveFSM : WordEntityFSM
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public BookshelveFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations)
                              : base(entity, ai, animations, null)
        {

        }

        /// <summary>
        /// Returns true only for the listed pairs; every other request, including one from an
        /// unlisted state after its message is logged, returns false.
        /// </summary>
        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
        {
            switch (currentState)
            {
                case WordEntityState.NONE:
                    // NONE may go straight to IDLE and skip APPEAR.
                    if (newState == WordEntityState.APPEAR ||
                        newState == WordEntityState.IDLE)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.APPEAR:
                    if (newState == WordEntityState.IDLE)
                    {
                        return true;
                    }
                    break;
                // Death from IDLE must pass through DYING; DEAD cannot be reached directly.
                case WordEntityState.IDLE:
                    if (newState == WordEntityState.HURT ||
                        newState == WordEntityState.DYING)
                    {
                        return true;
                    }
                    break;
                case WordEntityState.HURT:
                    if (newState == WordEntityState.IDLE ||
                        newState == WordEntityState.DYING)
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
                // Terminal state with no way out.
                case WordEntityState.DEAD:
                    break;
                default:
                    showDefaultStateMessage<WallFSM>();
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
                    _entity.enableAllColliders(true);
                    break;
                case WordEntityState.IDLE:
                    // IDLE is entered again after every hurt, so fallMovement is called each time;
                    // once the wall has reached the ground, BookshelveWallAI's Update ignores the
                    // flag.
                    _entity.enableAllColliders(true);
                    (_ai as BookshelveWallAI).fallMovement();
                    break;
                case WordEntityState.HURT:
                    // When the "hurt" animation completes, BookshelveWallAI proposes IDLE, which
                    // closes the HURT cycle.
                    _animations.showHurt(0);
                    (_ai as BookshelveWallAI).hurt();
                    break;
                case WordEntityState.DYING:
                    // Colliders are switched off before the dying handlers run.
                    _entity.enableAllColliders(false);
                    _entity.ToAutonomousEntity().entityDyingHandler();
                    (_ai as BookshelveWallAI).death();
                    break;
                case WordEntityState.DEAD:
                    _entity.enableAllColliders(false);
                    _entity.ToAutonomousEntity().entityDeadHandler();
                    break;
                default:
                    showDefaultStateMessage<WallFSM>();
                    break;
            }
        }

        /// <summary>
        /// Nothing happens on leaving any state.
        /// </summary>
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
                case WordEntityState.HURT:
                    break;
                case WordEntityState.DYING:
                    break;
                case WordEntityState.DEAD:
                    break;
                default:
                    showDefaultStateMessage<WallFSM>();
                    break;
            }
        }
    }
}
