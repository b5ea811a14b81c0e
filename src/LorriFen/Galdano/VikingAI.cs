/*
 * Drives a viking that chases the player across numbered lines. Facing is checked against the
 * player's line first, then against x when both share a line. A TURN is proposed whenever the
 * viking is moving away from the player; otherwise IDLE proposes CHASE. _currentLine starts from
 * the entity's word and changes on teleport.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class VikingAI : MobAI
    {
        public override void initialize()
        {
            base.initialize();

            _currentLine = _entity.word.lineIndex;
        }

        protected override void initializeFSM()
        {
            _statesMachine = new VikingFSM(_entity, this, _animations, _movement, _sounds);
        }

        protected override void idleState()
        {
            if (_entity.level.levelsManager.player.inDyingProcess)
                return;

            if (_perception.playerInAttackZone)
            {
                if (restTimeCompleted())
                {
                    proposeNextState(WordEntityState.ATTACK);
                }
            }
            else
            {
                if (_currentLine > _player.currentLine && _movement.currentDirection > 0f)
                {
                    proposeNextState(WordEntityState.TURN);
                    return;
                }

                if (_currentLine < _player.currentLine && _movement.currentDirection < 0f)
                {
                    proposeNextState(WordEntityState.TURN);
                    return;
                }

                if (_currentLine == _player.currentLine)
                {
                    // On the same line, x decides: a viking at x 5 with the player at x 2 and
                    // direction +1 turns.
                    if (transform.position.x > _player.transform.position.x && _movement.currentDirection > 0f)
                    {
                        proposeNextState(WordEntityState.TURN);
                        return;
                    }

                    if (transform.position.x < _player.transform.position.x && _movement.currentDirection < 0f)
                    {
                        proposeNextState(WordEntityState.TURN);
                        return;
                    }
                }

                proposeNextState(WordEntityState.CHASE);
            }
        }

        protected override void chaseState()
        {
            // Attacking from a chase needs both the attack zone and a completed rest. Otherwise
            // facing is rechecked, and with nothing to change no state is proposed and the chase
            // continues.
            if (_perception.playerInAttackZone && restTimeCompleted())
            {
                proposeNextState(WordEntityState.ATTACK);
                return;
            }

            if (_currentLine > _player.currentLine && _movement.currentDirection > 0f)
            {
                proposeNextState(WordEntityState.TURN);
                return;
            }

            if (_currentLine < _player.currentLine && _movement.currentDirection < 0f)
            {
                proposeNextState(WordEntityState.TURN);
                return;
            }

            if (_currentLine == _player.currentLine)
            {
                if (transform.position.x > _player.transform.position.x && _movement.currentDirection > 0f)
                {
                    proposeNextState(WordEntityState.TURN);
                    return;
                }

                if (transform.position.x < _player.transform.position.x && _movement.currentDirection < 0f)
                {
                    proposeNextState(WordEntityState.TURN);
                    return;
                }
            }
        }
        public override void teleported(int destinationIndex)
        {
            // The line index changes even if the TELEPORT proposal is refused.
            proposeNextState(WordEntityState.TELEPORT);
            _currentLine = destinationIndex;
        }
    }
}
