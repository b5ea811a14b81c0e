/*
 * Drives an artifact whose uses step through a row of floor-line objects until a bottom is
 * reached. Each time the use_start animation completes, it shows the next floor line, finalizes
 * the use and proposes IDLE with the substate raised by one. When the substate reads 3,
 * bottomReached turns sensors off, arms the bottom detector and calls canBeActivated on the
 * HangingBridgeAI given through setBridgeReference. From then on canUse returns false. The armed
 * detector proposes HURT when a Player or WordEntity enters it, and the hurt animation's
 * completion shows the last floor line and hides the bottom sprite.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    //-----------------------------------------------
    public class LooseEarthAI : ArtifactAI {

        //---------[ INSPECTOR ]-------------------

        [SerializeField] private GameObject[] _floorLines;
        [SerializeField] private ColliderEventsController _bottomDetector;
        [SerializeField] private GameObject _bottomSprite;

        //---------[ FIELDS ]--------------------

        private bool _bottomReached;
        private HangingBridgeAI _bridge;

        //-----------[ INITIALIZE ]------------------

        #region initialize

        protected override void Awake() {
            base.Awake();
            // The trigger callback is registered once, here. initialize keeps the detector object
            // inactive, so the callback only receives events after bottomReached activates it.
            _bottomDetector.triggerEventHandler = (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) => {

                bottomDetectorTriggered(isTrigger, onEnter, hitObject, colliderId);
            };
        }

        #endregion

        #region public methods

        public override void initialize() {
            base.initialize();

            proposeNextState(WordEntityState.IDLE);

            enableFloorLine(0);

             _bottomDetector.gameObject.SetActive (false);
            _bottomSprite.SetActive(true);

            _bottomReached = false;

            _entity.enableSensors(true);
        }

        public void setBridgeReference(HangingBridgeAI bridge) {
            _bridge = bridge;
        }

        public override bool canUse(int useIndex) {

            // Once the bottom is reached, no further use is accepted, whatever the state machine
            // would allow.
            if (_bottomReached)
                return false;

            return _statesMachine.validateStateTransition(WordEntityState.USE_START);
        }

        public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null) {
            Debug.Log("startUse");

            // The player is kept in a field so the delayed enableHandEquipment can reach it a
            // second later.
            _player = user;
            _playerCompletedUse = false;

            bool usageProcessed = false;

            if (_statesMachine.validateStateTransition(WordEntityState.USE_START, currentSubStateId)) {

                _currentUseIndex = useIndex;

                // For STEPS usage, the held item is hidden, one step is taken off the counter, and
                // the player's part is marked done at once. Example: 3 steps left become 2, and
                // the item reappears after 1 s.
                if (_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS) {
                    _player.currentHandItem.gameObject.SetActive(false);
                    // Invoke looks the method up by name at runtime, so renaming
                    // enableHandEquipment breaks the call without a compile error.
                    Invoke("enableHandEquipment", 1f);
                    _usingData[_currentUseIndex].currentUsingSteps--;
                    _playerCompletedUse = true;

                    Debug.Log("ArtifactAI.startUse.currentUsingSteps: " + _usingData[_currentUseIndex].currentUsingSteps);
                }

                // The current substate is passed on, so the use animation variant matches how many
                // floor lines have been passed so far.
                proposeNextState(WordEntityState.USE_START, currentSubStateId);

                Debug.Log("<color=red>AI: _currentUseIndex: </color>" + _currentUseIndex);

                return true;
            }

            return false;
        }

        private void enableHandEquipment() {
            _player.currentHandItem.gameObject.SetActive(true);
        }

        #endregion

        #region Base Implementation

        protected override void animationCompletedEvent(string animationName) {
            switch (animationName) {
                case "appear":
                case "use_failed":
                case "attack":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);
                    break;

                case "use_start":
                    enableFloorLine(currentSubStateId + 1);
                    startUseFinalized();
                    proposeNextState(WordEntityState.IDLE, currentSubStateId + 1);
                    // This check runs after IDLE was proposed, so it reads whatever substate is
                    // current at that moment.
                    if (currentSubStateId == 3) {
                        bottomReached();
                    }
                    break;

                case "hurt":
                       enableFloorLine(4);
                    _bottomSprite.SetActive(false);
                    break;

                 case "dying":
                    proposeNextState(WordEntityState.DEAD, currentSubStateId);
                    break;
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Exactly one line stays active, the one whose index matches. An index outside the array
        /// deactivates every line.
        /// </summary>
        private void enableFloorLine(int index) {
            for (int i = 0; i < _floorLines.Length; i++) {
                _floorLines[i].SetActive(i == index);
            }
        }

        private void bottomReached() {
            // Sensors go off and the bottom detector comes on in the same step, so the entity
            // stops being usable just as the fall zone becomes live.
            _entity.enableSensors(false);
            _bottomDetector.gameObject.SetActive(true);
            _bottomReached = true;

            // setBridgeReference must have been called before the bottom is reached; otherwise
            // _bridge is null and this call throws.
            _bridge.canBeActivated();
        }

        private void bottomDetectorTriggered(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
            // Trigger exits are ignored. Every new entry by a Player- or WordEntity-tagged object
            // proposes HURT again.
            if (!onEnter) return;
            if (hitObject.tag == "Player" || hitObject.tag == "WordEntity")
                proposeNextState(WordEntityState.HURT);
        }

        #endregion
    }
}
