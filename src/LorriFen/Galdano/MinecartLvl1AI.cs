/*
 * Controls the first-level minecart on top of CartMineryFSM. startUse caches the player's
 * PlayerMovementMinecart and defers to the base use logic. While the cart is in USE_START,
 * setInputPosition spins the wheels by the input sign and flags movement. LateUpdate then starts
 * the rolling sound once per run, and artifactStand stops it. When the use_start animation ends,
 * startUseFinalized chooses USE_COMPLETED or USE_FAILED depending on whether
 * playerProcessingCompleted ran, and then proposes IDLE. A mineral vein's stop zone can call
 * stopByMineralVein to halt the player's cart and hide its sensors, which activateSensorByRuby
 * shows again.
 */
using UnityEngine;

namespace LorriFen.Galdano {
    //------------------------------------------
    public class MinecartLvl1AI : ArtifactAI {

        //------------------[ INSPECTOR ]-------------------

        [SerializeField] protected Transform[] _wheels;
        [SerializeField] protected float _wheelSpeed;

        //---------[ FIELDS ]--------------------

        protected Vector3 _distanceOffset;

        private MinecartBottom _minecartBottom;
        private bool _isMoving;
        private bool _isPlayingSound;

        private PlayerMovementMinecart _movement;

        //------------------[ INITIALIZE ]-------------------

        #region initialize
        protected override void Awake() {
            base.Awake();
            // The MinecartBottom child is found once here. finalize calls resetRubyInsideFlag on
            // it, so the cart prefab needs one.
            _minecartBottom = GetComponentInChildren<MinecartBottom>();
        }

        protected override void initializeFSM() {
            _statesMachine = new CartMineryFSM(_entity, this, _animations, _sounds);
        }

        public override void initialize() {
            base.initialize();

            _isMoving = false;
        }

        public override void finalize() {
            base.finalize();
            _minecartBottom.resetRubyInsideFlag();
        }

        #endregion

        #region Usage

        public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null) {

            // The movement component is looked up only on the first use and then cached. If the
            // player's movement is not a PlayerMovementMinecart, the as cast leaves it null and
            // setInputPosition stops after turning the wheels.
            if (_movement == null) {
                _movement = user.toPlayerBase().playerMovement as PlayerMovementMinecart;
            }

            return base.startUse(user, useIndex, activatorID, equipment);
        }

        public override void playerProcessingCompleted() {
            // The player side calls this when its part of the use is done. startUseFinalized reads
            // the flag once and clears it.
            _playerCompletedUse = true;
            _entity.ToArtifact().startArtifactManipulation();
        }

        public override void startUseFinalized() {

            Debug.Log("use start completed: " + currentState);

            // This only acts while still in USE_START, so an animation event arriving after the
            // state has moved on does nothing.
            if (currentState != WordEntityState.USE_START)
                return;

            if (_playerCompletedUse) {
                // This records where the player stood relative to the cart at the moment the use
                // completed.
                _distanceOffset = _player.transform.position - transform.position;
                proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
                _usingEndedHandler(_currentUseIndex);
            } else {
                proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
                _sounds.stopSound();
            }

            // Clearing the flag means the next use must be confirmed by the player again.
            _playerCompletedUse = false;
            // CartMineryFSM allows both USE_COMPLETED and USE_FAILED to go to IDLE, so this
            // follows directly on either outcome.
            proposeIdleAfterUsing();
        }

        protected virtual void proposeIdleAfterUsing() {
            _sounds.stopSound();
            proposeNextState(WordEntityState.IDLE, currentSubStateId);
        }

        #endregion

        #region Base Implementation

        protected override void animationCompletedEvent(string animationName) {
            Debug.Log("<color=orange>animationCompletedEvent: </color>" + animationName);
            switch (animationName) {
                case "appear":
                case "use_completed":
                case "use_failed":
                case "attack":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);
                    break;

                case "use_start":
                    startUseFinalized();
                    break;
            }
        }

        #endregion

        #region Misc

        public override void setInputPosition(Vector3 position, int displacementSign) {

            // The wheels turn only during an active use.
            if (_statesMachine.currentState != WordEntityState.USE_START)
                return;

            for (int i = 0; i < _wheels.Length; i++)
            {
                // Example: displacementSign 1, _wheelSpeed 180 and a 0.02 s frame give -3.6
                // degrees about Z. A sign of -1 turns the other way, and 0 gives no rotation.
                _wheels[i].Rotate(0f, 0f, -1 * displacementSign * _wheelSpeed * Time.deltaTime);
            }

            if (_movement == null)
                return;

            // A zero sign leaves _isMoving unchanged rather than clearing it. Clearing is left to
            // artifactStand.
            if (displacementSign == 0)
                return;

            _isMoving = true;
        }

        public override void artifactStand() {
            Debug.Log("<color=red>Artifact Stand</color>");
            _isMoving = false;

            // The sound is stopped only if this AI started it, as tracked by _isPlayingSound.
            if (_isPlayingSound) {
                _sounds.stopSound();
                _isPlayingSound = false;
            }
        }

        private void LateUpdate() {

            // Falling back to IDLE ends the movement run. Clearing both flags lets the next run
            // start the sound again.
            if (currentState == WordEntityState.IDLE && _isMoving) {
                _isMoving = false;
                _isPlayingSound = false;

            }

            if (!_isMoving) return;

            // The USE_START sound, substate 1, starts once per run; the flag stops it restarting
            // every frame.
            if (!_isPlayingSound) {

                _sounds.play(WordEntityState.USE_START, 1);
                _isPlayingSound = true;
                Debug.Log("<color=green>Si reproduce el sonido.</color>");

            }
        }

        #endregion

        #region mineral vein logic

        public void stopByMineralVein() {

            Debug.Log("<color=red>EL CARRO SE DETIENE: stopByMineralVein</color>");

            // If the player is not a minecart player, this is null, and only the state changes and
            // sound stop below apply.
            PlayerMinecart player = _player.toPlayerMineCart();

            if (player != null) {
                // These are the Artifact component's sensor objects. activateSensorByRuby sets
                // them active again.
                foreach (ColliderEventsController collider in GetComponent<Artifact>().sensor) {
                    collider.gameObject.SetActive(false);
                }

                player.stopPlayerMinecartInPosition(true);
            }

            // CartMineryFSM lets USE_COMPLETED be entered only from USE_START. From IDLE only the
            // second proposal can pass, as IDLE to IDLE.
            proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
            proposeNextState(WordEntityState.IDLE, currentSubStateId);

            _isMoving = false;
            _isPlayingSound = false;
            _sounds.stopSound();
        }

        public void activateSensorByRuby() {
            foreach (ColliderEventsController collider in GetComponent<Artifact>().sensor) {
                collider.gameObject.SetActive(true);
            }
        }

        public void showCartMovingShort() {
            // This plays the animator state directly, outside the state machine, so the cart's FSM
            // state does not change.
            _animations.animator.Play("Minecart_moving_short");
            _sounds.play(WordEntityState.LANDING, 0);
        }

        #endregion
    }
}
