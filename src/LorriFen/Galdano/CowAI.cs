/*
 * Runs a cow ridden like the level-1 minecart. Input during use switches it to running,
 * artifactStand switches it back to idle, and the flags keep each switch from replaying every
 * frame. showDeathCow plays a one-time death with a camera shake, stops a riding player and
 * disables interaction. callDeath finalizes the cow 2.5 s later. While the death flag is set, use
 * requests are refused and use callbacks are ignored.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class CowAI : MinecartLvl1AI
    {

        /// <summary>
        /// True from showDeathCow until callDeath; every use path checks it first.
        /// </summary>
        bool _isDeathCow;
        bool _isWalk;
        bool _isStand = true;
        protected override void Awake()
        {
            base.Awake();
            // The player is looked up in the scene at startup, so showDeathCow can reach _player
            // before any use has set it.
            _player = FindObjectOfType<Player>();
        }

        public override void initialize()
        {
            base.initialize();
            _isDeathCow = false;
            _isWalk = false;
            _isStand = true;
            _entity.enableSensors(true);
        }

        public void showDeathCow() {
            Debug.Log("<color=blue> va a matar a la vaca </color>");
            // Runs only once per life: it needs an initialized cow and no death already in
            // progress.
            if (initialized && !_isDeathCow)
            {

                Camera.main.GetComponent<CameraWordsLevel>().startEartquakeEffect(2.5f, 2.5f, 0.2f, 0.1f);
                _animations.showDying(0);
                // A player riding the cow in USE_START is stopped in place, but only if their
                // minecart component holds an artifact.
                if (currentState == WordEntityState.USE_START)
                {
                    Debug.Log("PLAYER: " + _player);
                    PlayerMinecart playerMinecart = _player.GetComponent<PlayerMinecart>();
                    if (playerMinecart.artifactMinecart != null)
                    {
                        playerMinecart.stopPlayerMinecartInPosition(true);
                    }
                }
                _player.disableActionZone();
                _entity.enableSensors(false);
                GetComponent<WordEntitySounds>().play(WordEntityState.DYING);
                _isDeathCow = true;
                // callDeath clears the death flag and the initialized flag after finalizing, so
                // the cow can be initialized again.
                Invoke("callDeath",2.5f);
            }
        }

        public override void playerProcessingCompleted()
        {
            _playerCompletedUse = true;
            if (!_isDeathCow)
            {
                _entity.ToArtifact().startArtifactManipulation();
            }
        }

        /// <summary>
        /// A dying cow can't be used; otherwise usability depends only on whether the state machine
        /// accepts USE_START on sub-state 0.
        /// </summary>
        public override bool canUse(int useIndex)
        {
            if (_isDeathCow)
            {
                return false;
            }
            return _statesMachine.validateStateTransition(WordEntityState.USE_START, 0);
        }

        public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null)
        {
            if (_isDeathCow)
            {
                return false;
            }
            // Resets to standing on each start so the first input of this use plays the run
            // animation.
            _player = user;
            if (_statesMachine.validateStateTransition(WordEntityState.USE_START, 0))
            {
                _isWalk = false;
                _isStand = true;
                _currentUseIndex = useIndex;
                proposeNextState(WordEntityState.USE_START, 0);
                Debug.Log("<color=red>AI: _currentUseIndex: </color>" + _currentUseIndex);
                return true;
            }
            return false;
        }

        public override void startUseFinalized()
        {
            if (_isDeathCow)
            {
                return;
            }
            base.startUseFinalized();
        }

        protected virtual void proposeIdleAfterUsing()
        {
            if (!_isDeathCow)
            {
                proposeNextState(WordEntityState.IDLE, currentSubStateId);
            }
        }

        public override void setInputPosition(Vector3 position, int displacementSign)
        {
            if (_statesMachine.currentState != WordEntityState.USE_START || _isDeathCow)
            {
                return;
            }

            // Only the first input after standing starts the run animation and chase sound; later
            // calls while walking do nothing.
            if (_isStand)
            {
                Debug.Log("<color=yellow> ---Entro a llamas el walk </color>");
                _isWalk = true;
                _isStand = false;
                _animations.showRun(0);
                _sounds.play(WordEntityState.CHASE);
            }
        }

        /// <summary>
        /// Undoes the run switch: only a walking cow returns to idle, so repeated stand calls don't
        /// restart the idle animation.
        /// </summary>
        public override void artifactStand() {
            if (_statesMachine.currentState != WordEntityState.USE_START || _isDeathCow)
            {
                return;
            }

            if (_isWalk) {
                Debug.Log("<color=blue> ---Entro a llamar if (_isWalk) </color>");
                _isWalk = false;
                _isStand = true;
                _animations.showIdle(0);
                _sounds.play(WordEntityState.IDLE);
            }
        }

        void callDeath()
        {
            Debug.Log("---callDeath---");
            GetComponent<WordEntity>().finalize();
            _isDeathCow = false;
            _initialized = false;
        }

        void LateUpdate() {
        }

    }
}
