/*
 * Drives a bridge-hole artifact that, once used successfully, reveals a floor line on the entity's
 * word line and refuses further use. Animation-completion callbacks move the state machine:
 * use_start resolves into completed or failed, and use_completed parks the artifact in IDLE
 * substate 1, which canUse rejects.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;
    using System.Collections.Generic;

    public class SheryanBridgeHoleAI : ArtifactAI
    {
        [SerializeField]
        private FloorLine _floorLine;

        public override void initialize()
        {
            base.initialize();

            // Starts in IDLE substate 0, the usable idle; substate 1 marks the bridge as already
            // built.
            proposeNextState(WordEntityState.IDLE, 0);

            _entity.enableSensors(true);

            // The floor line is hidden and built while inactive so it is ready to appear when a
            // use completes.
            _floorLine.gameObject.SetActive(false);

            _floorLine.setConstructionData(_entity.word.lineIndex);

            // The Wordline gets an empty word list, zero for both float arguments and false.
            _floorLine.GetComponent<Wordline>().setConstructionData(_entity.word.lineIndex, new List<Word>(), 0f, 0f, false);
        }

        public override bool canUse(int useIndex)
        {
            // IDLE substate 1 is only reached after use_completed, so a completed bridge cannot be
            // used again.
            if( _statesMachine.currentState == WordEntityState.IDLE && _statesMachine.currentSubStateId == 1)
            {
                return false;
            }

            return _statesMachine.validateStateTransition(WordEntityState.USE_START);
        }

        public override void startUseFinalized()
        {
            Debug.Log($"Start Use Finalized: {currentState} - _playerCompletedUse: {_playerCompletedUse}");

            // Ignores the call unless the machine is still in USE_START, which is the state the
            // use_start animation plays in.
            if(currentState != WordEntityState.USE_START)
            {
                return;
            }

            if(_playerCompletedUse)
            {
                proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
                _usingEndedHandler(_currentUseIndex);
                // Showing the floor line here ties its appearance to a completed use only.
                _floorLine.gameObject.SetActive(true);
            }
            else
            {
                proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
            }

            // Cleared so the next attempt has to be completed again by the player.
            _playerCompletedUse = false;
        }

        protected override void animationCompletedEvent(string animationName)
        {
            switch(animationName)
            {
                case "appear":
                case "hurt":
                case "use_failed":
                case "attack":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);
                    break;
                case "use_completed":
                    // Substate 1 here is what makes canUse return false from now on.
                    proposeNextState(WordEntityState.IDLE, 1);
                    break;
                case "use_start":
                    startUseFinalized();
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD, currentSubStateId);
                    break; 
            }
        }
    }
}
