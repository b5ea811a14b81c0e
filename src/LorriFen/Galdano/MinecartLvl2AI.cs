/*
 * Controls a second-level minecart that carries a ruby through three machines in a fixed order.
 * _currentProcessingMachine starts at CRUSHER, and each use method moves it on: crusher to
 * DISOLVER, disolver to POLISHER, polisher to NONE. canBeProcessedBy lets a machine check that it
 * is next. Each step switches off sensors and, through delayed Invoke calls, swaps which ruby
 * object (raw, dirty, clean, small) is shown. The crusher and disolver steps switch sensors back
 * on at the end. The polisher step plays the dying animation, marks the cart dead and, after 2 s,
 * shows a picker whose pick callback hides the ruby and asks MineLvl2Controller to change the
 * bandits. Driving, wheel spin and rolling sound work as in the first-level cart, except that the
 * use substate follows whether the cart is dirty.
 */
using UnityEngine;


namespace LorriFen.Galdano {
    //------------------------------------------
    public class MinecartLvl2AI : ArtifactAI {

        //------------------[ INSPECTOR ]-------------------

        [SerializeField] protected Transform[] _wheels;
        [SerializeField] protected float _wheelSpeed;

        //-------------[ PROCESSING LOGIC ]--------------------
        [SerializeField] protected GameObject _rubyRaw;
        [SerializeField] protected GameObject _rubyDirty;
        [SerializeField] protected GameObject _rubyClean;
        [SerializeField] protected GameObject _rubySmall;
        [SerializeField] protected Animator _damageRuby;
        [SerializeField] protected EntityPicker _rubyPicker;

        /// <summary>
        /// This holds the machine allowed to process the cart next, and it is the only value
        /// canBeProcessedBy compares against.
        /// </summary>
        ArtifactMineLevel2AI.MachineID _currentProcessingMachine;

        //---------[ FIELDS ]--------------------

        protected Vector3 _distanceOffset;

        private bool _isDead;
        private bool _cartIsDirty;
        private bool _isMoving;
        private bool _isPlayingSound;

        private PlayerMovementMinecart _movement;

        //------------------[ INITIALIZE ]-------------------

        #region initialize

        protected override void initializeFSM() {
            _statesMachine = new CartMineryFSM(_entity, this, _animations, _sounds);
        }

        public override void initialize() {
            // The cart starts straight in IDLE substate 0, so it has no appear step and
            // animationCompletedEvent has no "appear" case.
            base.initialize(WordEntityState.IDLE, 0);

            _damageRuby.gameObject.SetActive(false);

            _rubyRaw.gameObject.SetActive(true);
            _rubyDirty.gameObject.SetActive(false);
            _rubyClean.gameObject.SetActive(false);
            _rubySmall.gameObject.SetActive(false);

            _isDead = false;

            // Pending delayed steps from an earlier run are cancelled so they cannot swap ruby
            // objects or re-enable sensors after this reset.
            CancelInvoke();

            _rubyPicker.gameObject.SetActive(false);
            _rubyPicker.setLevelReference(_entity.level);
            _rubyPicker.pickActionDelegate = rubyPicked;

            _cartIsDirty = false;

            _entity.enableSensors(true);

            // Every reset starts the processing chain again at the crusher.
            _currentProcessingMachine = ArtifactMineLevel2AI.MachineID.CRUSHER;
        }
        #endregion

        #region Usage

        public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null) {

            if (_movement == null) {
                _movement = user.toPlayerBase().playerMovement as PlayerMovementMinecart;
            }

            // A dirty cart uses substate 1 for its use animation and sound. Example: after the
            // disolver step, the next startUse proposes USE_START with substate 1.
            int subStateIndex = _cartIsDirty ? 1 : 0;
            // Unlike the first-level cart, this does not call base.startUse; it sets _player and
            // the use index itself before proposing USE_START.
            _player = user;

            if (_statesMachine.validateStateTransition(WordEntityState.USE_START, subStateIndex)) {
                _currentUseIndex = useIndex;
                proposeNextState(WordEntityState.USE_START, subStateIndex);

                return true;
            }

            return false;
        }

        public override void playerProcessingCompleted() {
            _playerCompletedUse = true;
            _entity.ToArtifact().startArtifactManipulation();
        }

        public override void startUseFinalized() {

            Debug.Log("use start completed: " + currentState);

            // This only acts while still in USE_START, so a late use_start event after a state
            // change is ignored.
            if (currentState != WordEntityState.USE_START)
                return;

            if (_playerCompletedUse) {

                _distanceOffset = _player.transform.position - transform.position;

                proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);

                _usingEndedHandler(_currentUseIndex);
            }
            else {
                proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
                _sounds.stopSound();
            }

            // The completion flag is cleared so each use needs its own playerProcessingCompleted
            // call.
            _playerCompletedUse = false;
            proposeIdleAfterUsing();
        }

        void proposeIdleAfterUsing() {
            _sounds.stopSound();
            proposeNextState(WordEntityState.IDLE, currentSubStateId);
        }

        #endregion

        #region Base Implementation

        protected override void animationCompletedEvent(string animationName) {
            Debug.Log("<color=orange>animationCompletedEvent: </color>" + animationName);
            switch (animationName) {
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

        #region FSM Logic

        public override void setInputPosition(Vector3 position, int displacementSign) {
            Debug.Log("dir recibida por el artifact: " + displacementSign + " - _wheels.Lenght: " + _wheels.Length + " - currentState: " + _statesMachine.currentState);

            if (_statesMachine.currentState != WordEntityState.USE_START)
                return;

            for (int i = 0; i < _wheels.Length; i++)
            {
                _wheels[i].Rotate(0f, 0f, -1 * displacementSign * _wheelSpeed * Time.deltaTime);
            }

            if (_movement == null)
                return;

            // Besides a non-zero sign, the player's minecart movement must report that it is
            // moving before the cart counts as moving.
            if (!_movement.isMoving || displacementSign == 0)
                return;

            _isMoving = true;
        }

        public override void artifactStand() {
            Debug.Log("<color=red>Artifact Stand</color>");
            _isMoving = false;

            if (_isPlayingSound) {
                _sounds.stopSound();
                _isPlayingSound = false;
            }
        }

        private void LateUpdate() {

            // Returning to IDLE ends the run. Clearing both flags lets the next run start the
            // sound again.
            if (currentState == WordEntityState.IDLE && _isMoving) {
                _isMoving = false;
                _isPlayingSound = false;

            }

            if (!_isMoving) return;

            if (!_isPlayingSound) {

                // The rolling sound here is USE_START substate 2. The first-level cart uses
                // substate 1.
                _sounds.play(WordEntityState.USE_START, 2);
                _isPlayingSound = true;
                Debug.Log("<color=green>Si reproduce el sonido.</color>");

            }
            else {
                Debug.Log("<color=red>No reproduce el sonido.</color>");
            }
        }

        #endregion

        #region processing logic

        /// <summary>
        /// Crusher timeline: at 0 s sensors go off and the raw ruby shows. At 0.2 s startDamageRuby
        /// shows the damage effect and the moving animation. At 0.7 s the ruby turns dirty, and at
        /// 1.2 s the effect hides and sensors come back on.
        /// </summary>
        public void useWithCrusher() {
            Debug.Log("<color=blue>useWithCrusher</color>");
            _entity.enableSensors(false);
            _rubyRaw.gameObject.SetActive(true);
            _rubyDirty.gameObject.SetActive(false);
            _rubyClean.gameObject.SetActive(false);
            _rubySmall.gameObject.SetActive(false);

            // The next machine is set at once, before the delayed visual steps finish.
            _currentProcessingMachine = ArtifactMineLevel2AI.MachineID.DISOLVER;

            Invoke("startDamageRuby", 0.2f);
        }

        void startDamageRuby() {

            _damageRuby.gameObject.SetActive(true);
            Invoke("changeRubyToCrushed", 0.5f);
            Invoke("stopDamageRuby", 1.0f);
            showCartMoving();
        }
        void changeRubyToCrushed() {
            _rubyRaw.gameObject.SetActive(false);
            _rubyDirty.gameObject.SetActive(true);
        }
        void stopDamageRuby() {

            _damageRuby.gameObject.SetActive(false);
            _entity.enableSensors(true);
        }

        /// <summary>
        /// Disolver timeline: sensors go off now. At 0.5 s the moving animation plays and the clean
        /// ruby shows. At 0.8 s the cart is marked dirty, IDLE substate 1 is proposed and sensors
        /// come back on.
        /// </summary>
        public void useWithDisolver() {
            Debug.Log("<color=blue>useWithDisolver</color>");

            _currentProcessingMachine = ArtifactMineLevel2AI.MachineID.POLISHER;

            _entity.enableSensors(false);
            Invoke("showCartMoving", 0.5f);
            Invoke("changeRubyToClean", 0.5f);
            Invoke("changeToCartDirty", 0.8f);
        }

        void changeRubyToClean() {
            _rubyDirty.gameObject.SetActive(false);
            _rubyClean.gameObject.SetActive(true);
            _rubySmall.gameObject.SetActive(false);
        }

        void changeToCartDirty() {
            _cartIsDirty = true;
            // CartMineryFSM allows IDLE to IDLE, so this switches the idle variant to the dirty
            // one.
            proposeNextState(WordEntityState.IDLE, 1);

            _entity.enableSensors(true);
        }

        public void useWithPolisher() {
            // _isDead makes the polisher step run once; only initialize clears it.
            if (_isDead) return;

            Debug.Log("<color=blue>useWithPolisher</color>");
            Invoke("changeRubyToSmall", 0.5f);
            // The dying animation is played on the animator directly, so the FSM's DYING state and
            // its summon handler are not entered here.
            _animations.animator.Play("Minecart_dying");
            _currentProcessingMachine = ArtifactMineLevel2AI.MachineID.NONE;
            _entity.enableSensors(false);
            // The ruby turns small at 0.5 s, and the picker becomes available at 2 s.
            Invoke("enableRubyPicker", 2.0f);
            _isDead = true;
        }

        void changeRubyToSmall() {
            _rubyDirty.gameObject.SetActive(false);
            _rubyClean.gameObject.SetActive(false);
            _rubySmall.gameObject.SetActive(true);
        }

        void enableRubyPicker() {
            _rubyPicker.gameObject.SetActive(true);
        }

        void showCartMoving() {
            _animations.animator.Play("Minecart_moving");
        }

        /// <summary>
        /// This is an exact match. After the polisher step the value is NONE, so a request for any
        /// actual machine returns false.
        /// </summary>
        public bool canBeProcessedBy(ArtifactMineLevel2AI.MachineID machine) {
            return _currentProcessingMachine == machine;
        }

        void rubyPicked(bool picked) {
            // A false pick changes nothing.
            if (picked) {
                _rubySmall.gameObject.SetActive(false);
                MineLvl2Controller controller = _entity.level.GetComponent<MineLvl2Controller>();
                // The level may not have a MineLvl2Controller; Unity's null check skips the call
                // then.
                if (controller) {
                    controller.changeBanditToStalkers();
                }
            }
        }

        #endregion
    }
}
