/*
 * Runs the player character on top of the shared Player base, owning one component per ability
 * (movement, jump, dash, attack, throw, down, damage, dying, rebirth, appear, sniper, flip). Awake
 * adds or looks up these components once. Later code mostly turns their enabled flags on and off
 * to decide which input the player may act on at any moment. Level entry goes through
 * initInWorldsLevel, then init, then startInLevel, and ends in showAppear, which locks movement
 * until finishedAppear runs. Damage, death, rebirth, zoom, trap falls and celebrations each lock a
 * set of abilities and a matching callback unlocks them. Several checks ask the PlayerMachine
 * singleton whether a state change is allowed before acting.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class PlayerBase : Player
    {

        public GameObject[] effects;
        /// <summary>
        /// Flip and the Player* fields below are created by Awake with AddComponent, so they exist
        /// only at run time on this object. Their enabled flags are what the active* methods
        /// switch.
        /// </summary>
        protected Flip _flip;
        protected PlayerDown _playerDown;
        protected PlayerAttack _playerAttack;
        protected PlayerMovement _playerMovement;
        protected PlayerJump _playerJump;
        /// <summary>
        /// Assigned only in init from SoundController.Instance. The attacker overload of showDamage
        /// reads its volEffect, so that overload depends on init having run.
        /// </summary>
        protected SoundController _soundController;
        protected PlayerDamage _playerDamage;
        protected PlayerRebirth _playerRebirth;
        protected PlayerAppear _playerAppear;
        protected PlayerThrow _playerThrow;
        protected PlayerDying _playerDying;
        protected PlayerDash _playerDash;
        /// <summary>
        /// Unlike the abilities above, this is looked up among the children rather than added, so
        /// it must already exist in the hierarchy for restart and changeLine to work.
        /// </summary>
        protected AnimationTakeItem _animationItem;

        /// <summary>
        /// Set only by showDrowned and cleared by restart, and read through isDrowned.
        /// </summary>
        protected bool _isDrowned = false;
        /// <summary>
        /// While true, canStartSniperMode refuses and playItemObtained does nothing. init and
        /// showRebirth reset it to false.
        /// </summary>
        protected bool _isWaiting = false;

        #region Initialization
        /// <summary>
        /// init and startInLevel call this method directly when the flag is still false, so the
        /// guard makes a second run return at once. Without it the components would be added twice.
        /// </summary>
        protected virtual void Awake()
        {
            if (_isLoadedAwake)
            {
                return;
            }

            base.Awake();

            // init replaces this Control with a new one, so this instance only matters before init
            // runs.
            _control = new Control();

            _rigi = GetComponent<Rigidbody2D>();
            _flip = gameObject.AddComponent<Flip>();

            oi = GetComponentInChildren<Animator>();
            _playerDash = gameObject.AddComponent<PlayerDash>();
            _playerAppear = gameObject.AddComponent<PlayerAppear>();
            _playerThrow = gameObject.AddComponent<PlayerThrow>();
            _playerRebirth = gameObject.AddComponent<PlayerRebirth>();
            _playerDamage = gameObject.AddComponent<PlayerDamage>();
            _playerDown = gameObject.AddComponent<PlayerDown>();
            _playerAttack = gameObject.AddComponent<PlayerAttack>();
            _processButtons = GetComponentInChildren<ProcessButtons>();

            _playerMovement = gameObject.AddComponent<PlayerMovement>();
            _playerJump = gameObject.AddComponent<PlayerJump>();
            _playerDying = gameObject.AddComponent<PlayerDying>();
            _sniperMode = gameObject.AddComponent<PlayerSniperMode>();

            _detectCollision = GetComponentInChildren<DetectCollision>();

            // The StateManager sits on the child Animator's object, so every
            // _animationManager.play call drives that child's animations, not this root object.
            _animationManager = oi.gameObject.AddComponent<StateManager>();
            _handCollision = GetComponentInChildren<HandCollision>();
            _physicCollider = GetComponent<CircleCollider2D>();
            _soundControllerEntity = GetComponent<WordEntitySounds>();
            _animationItem = GetComponentInChildren<AnimationTakeItem>();

            // Set here, before the last setup steps. A call from init or startInLevel that comes
            // after this point skips the whole method.
            _isLoadedAwake = true;

            _playerMovement.onlyRun = true;

            //Esto hace posible el evento animado que suenan pasos
            oi.GetComponent<AnimationEventsController>().initializeSoundEvents(this.enterToPlaySoundWalk);

            // Added to the Animator's object, beside the animation event controller that was given
            // the step sound callback just above.
            oi.gameObject.AddComponent<PlayerCountSteps>();

            if (_soundControllerEntity == null)
            {
                _soundControllerEntity = GetComponent<WordEntitySounds>();
            }
            // Entity sounds start muted. Only startInLevel unmutes them, so the player is silent
            // until it is placed in a level.
            _soundControllerEntity.mute(true);
        }

        /// <summary>
        /// Unity runs Start after Awake. The life bar is sized for 12 points, the same value
        /// restart writes into _health.
        /// </summary>
        private void Start()
        {
            _processButtons.initialize();
            nameLifeBar.init(12);
        }

        #endregion

        #region Initialization in Level
        /// <summary>
        /// Stores the levels manager that afterShowDying, completedDying and completedDeath later
        /// use to restart the level. Those callbacks therefore need this method to have run first.
        /// Sounds are muted again before init.
        /// </summary>
        public override void initInWorldsLevel(WordsLevelsManager levelsManager)
        {
            Debug.Log("<color=blue>initInWorldsLevel</color>");
            if (_soundControllerEntity == null)
            {
                _soundControllerEntity = GetComponent<WordEntitySounds>();
            }
            _soundControllerEntity.mute(true);
            _levelsManager = levelsManager;
            _inWordsLevel = true;

            init();
        }
        #endregion

        protected void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Al colisionar con el piso puede saltar.
        /// </summary>
        public override void OnCollisionEnter2D(Collision2D col)
        {
            // Looked up on every collision, not just floors, so touching any child of a Wordline
            // records that line's id in _currentLine.
            Wordline line = col.gameObject.GetComponentInParent<Wordline>();
            if (line != null)
            {
                _currentLine = line.id;
            }

            // Landing logic runs only when the player was jumping or dashing. Touching the floor
            // while walking leaves every flag as it was.
            if (col.gameObject.tag == "Floor" || col.gameObject.tag == "Platform")
            {
                if (_playerJump.isJump || _isDashing)
                {
                    // This class only ever sets _isPlatform to true, and only here.
                    if (col.gameObject.tag == "Platform") _isPlatform = true;

                    if (_playerJump.isJump)
                    {
                        // The landing sound plays only after a jump, not after a dash.
                        // currentTypeOfStep is cast to int to choose the variant.
                        _soundControllerEntity.play(WordEntityState.LANDING, (int)currentTypeOfStep);
                    }

                    _isGrounded = true;

                    _playerJump.deactiveJump();

                    // A dash (or a fall from showFallingByObstacle, which also sets _isDashing)
                    // lands here without re-enabling movement. Control stays locked until that
                    // behaviour releases it.
                    if (_isDashing)
                    {
                        return;
                    }

                    // Movement comes back only if no zoom, appear, dying or damage behaviour is
                    // active, because each of those turned movement off and will turn it back on
                    // itself.
                    if (!_inZoomMode && !_playerAppear.enabled && !_playerDying.enabled && !_playerDamage.enabled)
                    {
                        activeMovement(true);
                    }
                }

            }
        }

        protected virtual void OnCollisionExit2D(Collision2D col)
        {
            // While the rebirth behaviour is active, leaving a collider never clears _isGrounded.
            if (playerRebirth.enabled) return;

            // Probes ahead of the player before declaring it airborne. The ray starts 10 units in
            // the facing direction (the sign of localScale.x, so x − 10 when facing left) and is
            // cast 5 units down against the given layer mask.
            RaycastHit2D wallCheck = Physics2D.Raycast(transform.position + Vector3.right * 10 * Mathf.Sign(transform.localScale.x), Vector2.down, 5, 16384);

            // Only when the probe finds nothing is the player treated as off the ground. Leaving
            // one collider while another still lies ahead keeps _isGrounded true.
            if (wallCheck.collider == null)
            {
                _isGrounded = false;
            }
        }

        #region Functions public in Player
        public override void pauseActivated(bool value)
        {

            _isPaused = value;

            // Aiming is ended for both values of the flag, before the value check below.
            if (_sniperMode.enabled && _sniperMode.isAiming)
            {
                _sniperMode.endSniperMode();
            }

            // Everything below runs only when value is true and the player is outside town mode.
            // It restores abilities that an interrupted action may have left off.
            if (value && !_modeTown)
            {
                _isDown = false;
                // Jump is not restored during a cutscene or zoom, since those keep it locked on
                // purpose.
                if (!_isCutScene && !_inZoomMode)
                {
                    activeJump(true);
                }

                // An attack in progress is cancelled only when a mine cart with an artifact is
                // present.
                if (toPlayerMineCart() != null && toPlayerMineCart().artifactMinecart != null)
                {
                    _playerAttack.cancelUseOrAttack();
                }

                if (!_inZoomMode && !_playerAppear.enabled && !_playerDying.enabled)
                {
                    activeDash(true);
                    activeFlip(true);
                }

                // Movement that a process-button display turned off is restored here, and the flag
                // is cleared so it is restored only once.
                if (_showingProcessButton)
                {
                    activeMovement(true);
                    _showingProcessButton = false;
                }

                _processButtons.cancelAnimations();
            }
        }

        public override int getFlip()
        {
            // Gives 1 when facing right and −1 when facing left. Mathf.Sign returns 1 for zero, so
            // a zero x scale also counts as right.
            return (int)Mathf.Sign(gameObject.transform.localScale.x);
        }

        #region SetsEntities
        /// <summary>
        /// The stored delegate is invoked later by endEntityPickerProcessing or
        /// endChainsProcessing. Only the entity picker zone shows the tutorial prompt.
        /// </summary>
        public override void setActionZone(ActionZones action, Func<bool> actionDelegate, ScenaryEntity entityReference)
        {
            Debug.Log("<color=purple>setActionZone: " + action + "</color>");
            _currentActionZone = action;
            _inActionZone = true;
            _actionDelegate = actionDelegate;
            _currentScenaryEntity = entityReference;

            if (_currentActionZone == ActionZones.ENTITY_PICKER_COLLECTOR)
            {
                tutorialDetector.tutorialF(true);
            }
        }

        public override void disableActionZone()
        {
            Debug.Log("<color=purple>PlayerBase.disableActionZone</color>");
            _inActionZone = false;
            _actionDelegate = null;
            _currentScenaryEntity = null;
            if (_currentActionZone == ActionZones.ENTITY_PICKER_COLLECTOR)
            {
                tutorialDetector.tutorialF(false);
            }
            _currentActionZone = ActionZones.NONE;
        }

        public override void startEntityPickerProcessing()
        {
            // Runs the square process display for 0.3 seconds, then calls
            // endEntityPickerProcessing.
            _processButtons.playSquareProcessTime(0.3f, endEntityPickerProcessing);
        }

        /// <summary>
        /// Needs setActionZone to have stored a delegate. Flip and movement come back first, then
        /// the delegate runs and its bool result is ignored. Only then is the zone cleared, since
        /// disableActionZone sets the delegate to null.
        /// </summary>
        private void endEntityPickerProcessing()
        {
            activeFlip(true);
            activeMovement(true);
            _actionDelegate();
            disableActionZone();
        }

        public void startChainsProcessing()
        {
            _processButtons.playSquareProcessTime(0.3f, endChainsProcessing);
        }

        /// <summary>
        /// Unlike the entity picker, this leaves the action zone, the delegate and the player's
        /// controls untouched, so the same delegate can run again.
        /// </summary>
        private void endChainsProcessing()
        {
            _actionDelegate();
        }

        public override void setArtifact(Artifact artifact, ActionZones actionZone = ActionZones.NONE)
        {
            // The tutorial prompt is shown for every artifact, whatever zone is passed. The zone
            // defaults to NONE.
            _currentArtifact = artifact;
            _inActionZone = true;
            _currentActionZone = actionZone;
            tutorialDetector.tutorialF(true);
        }

        public override void disableArtifact()
        {
            _currentArtifact = null;
            _inActionZone = false;
            _currentActionZone = ActionZones.NONE;
            tutorialDetector.tutorialF(false);
        }
        #endregion

        #region Initialization base

        /// <summary>
        /// Inicializar galdano en el nivel.
        /// </summary>
        public void init()
        {
            // Ensures the cached components exist even when init is reached before Unity has
            // called Awake.
            if (!_isLoadedAwake) Awake();

            if (_handCollision != null) _handCollision.gameObject.SetActive(false);

            // Outside town mode the player starts unable to move. Later steps such as the appear
            // sequence are expected to release it.
            if (!_modeTown)
            {
                setCanMove(false);
            }

            // Registers this instance as the global player in DataController, so other systems can
            // reach it after init.
            DataController.player = this;

            _control = new Control();

            Debug.Log("<<<---setCategory Player--->>>");

            // The default control category is set only when the pause HUD is hidden, so an open
            // pause menu keeps its own category.
            if (!GameController.instance.globalEvents.hudPause.activeSelf)
            {
                _control.setCategory(CategoryControl.Category.Default);
            }

            tutorialDetector.initialize(this);

            _isWaiting = false;

            // Cached for the attacker overload of showDamage, which reads its effect volume.
            _soundController = SoundController.Instance;
        }

        public override void finalice()
        {
            _detectCollision.restartCollisionFlags();
        }

        #endregion

        #region restart Player
        /// <summary>
        /// Reiniciar la posición de inicio del nivel.
        /// </summary>
        public override void restart()
        {
            // Puts the physics back as a trap fall or a death may have left it: non-kinematic,
            // gravity scale 200, no velocity. Then the rebirth sequence starts, which disables
            // input until completedRebirth.
            _isGrounded = true;
            _rigi.isKinematic = false;
            _rigi.gravityScale = 200;
            _rigi.velocity = Vector2.zero;
            showRebirth();
            _currentLine = 0;
            // 12 matches the size given to the life bar in Start, so the bar and _health agree
            // after a restart.
            _health = 12;
            nameLifeBar.reset();
            _inZoomMode = false;
            _isDead = false;
            _playerDown.isDown(false);
            _playerAttack.enabled = true;
            _playerDown.enabled = true;
            _isDrowned = false;
            _isDashing = false;
            _playerDash.canDashTrue();
            _detectCollision.restartCollisionFlags();
            _animationItem.cancelAnimations();
            tutorialDetector.resetTutoFlags();
        }

        /// <summary>
        /// Switches from appear to the rebirth behaviour. Movement, down, attack and sniper are
        /// locked before the rebirth animation starts.
        /// </summary>
        public override void showRebirth()
        {
            _playerAppear.enabled = false;
            _inZoomMode = false;


            _playerRebirth.enabled = true;
            _isWaiting = false;
            activeMovement(false);
            activeDown(false);
            activeAttack(false);
            // Any aiming is ended before sniper mode is disabled, so the player does not stay in
            // the aiming state with the behaviour off.
            if (_sniperMode.isAiming)
            {
                _sniperMode.endSniperMode();
            }
            activeSniperMode(false);
            _playerRebirth.showRebirth();

            // Clears the hold set by forceStopMovementAfterCompleteSquareProcess, so a restart
            // does not keep movement stopped.
            _stopMovementSquareProcess = false;
        }
        /// <summary>
        /// The string parameter is unused. It fits the Action&lt;string&gt; form used by the
        /// animation callbacks in this class. Every ability except sniper mode is turned back on.
        /// </summary>
        public override void completedRebirth(string name)
        {
            _inActionZone = isRebirth = isThrow = false;
            activeMovement(true);
            activeDown(true);
            activeFlip(true);
            activeAttack(true);
            activeJump(true);
            activeThrow(true);
            activeDash(true);

        }
        #endregion

        #region ZoomCameraEffects
        public override void initZoomCameraEffect()
        {
            // Ignored while dying, dead or reviving, so a zoom cannot override those sequences or
            // their later restore.
            if (_isDying || _isDead || _isRebirth)
            {
                return;
            }

            Debug.Log("<color=purple>initZoomCameraEffect: _isDying: " + _isDying + "</color>");

            // Every ability is locked, the appear behaviour included. finishedZoomCameraEffect
            // brings back all of them except appear.
            _inZoomMode = true;
            Debug.Log("PlayerBase.initZoomCameraEffect");
            _playerDash.cancelDash();
            activeMovement(false);
            activeAttack(false);
            activeDash(false);
            activeJump(false);
            activeFlip(false);
            activeThrow(false);
            activeDown(false);
            activeAppear(false);

            // The idle animation is forced only when the state machine is not in APPEAR, so an
            // appear animation in progress is left to finish.
            if (PlayerMachine.instace.currentState != PlayerMachine.PlayerMachineState.APPEAR)
            {
                _playerMovement.showAnimIdle(string.Empty);
            }
        }

        public override void cancelDash()
        {
            _playerDash.cancelDash();
        }

        public override void cancelProccessDown()
        {
            _playerDown.forceCancelDown();
        }

        public override void finishedZoomCameraEffect()
        {
            Debug.Log("PlayerBase.finishedZoomCameraEffect");
            // While dying, the zoom's locks stay in place and _inZoomMode stays true.
            if (_isDying) return;

            _inZoomMode = false;

            activeDash(true);
            activeMovement(true);
            activeDash(true);
            activeAttack(true);
            activeJump(true);
            activeFlip(true);
            activeThrow(true);
            activeDown(true);
            // The player is marked grounded even though no ground check runs here.
            _isGrounded = true;
        }
        #endregion

        #region Start Player
        public override void startInLevel(int startLine = 0)
        {
            // Same lazy Awake as init, for when startInLevel is reached first.
            if (!_isLoadedAwake) Awake();

            if (_soundControllerEntity == null)
            {
                _soundControllerEntity = GetComponent<WordEntitySounds>();
            }
            // This is where entity sounds are unmuted after Awake and initInWorldsLevel muted
            // them.
            _soundControllerEntity.mute(false);
            _canStartTargetMode = false;
            // The hand item reference is only dropped here, without calling finalize on it.
            _currentHandItem = null;
            _overWord = null;
            _rigi.velocity = Vector2.zero;
            // When _isLeft is set the player is flipped, so every level begins from the same
            // facing.
            if (_isLeft)
            {
                _flip.flipWithoutRestrict();
            }
            sniperMode.enabled = false;
            nameLifeBar.reset();
            _currentLine = startLine;
            _currentArtifact = null;
            _currentActionZone = ActionZones.NONE;
            _inActionZone = false;
            _inZoomMode = false;
            if (_sniperMode.isAiming)
            {
                _sniperMode.endSniperMode();
            }
            activeSniperMode(false);
            // The result of the IDLE check is ignored. The appear sequence below starts either
            // way.
            PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.IDLE);
            _playerAttack.canAttack = true;
            // Called last with false (not a teleporter). It locks movement and flip until
            // finishedAppear.
            showAppear(false);
        }

        /// <summary>
        /// Runs the appear sequence in teleporter mode. Items are hidden and item animations and
        /// the name bar are cleared first, so nothing from the old line stays visible.
        /// </summary>
        public override void changeLine(int newLineIndex, bool isLeftTeleporter, bool flip)
        {
            if (flip)
            {
                _flip.flipWithoutRestrict();
            }

            hideItemsHands();

            _currentLine = newLineIndex;

            _animationItem.cancelAnimations();

            nameLifeBar.hide();
            showAppear(true);
        }

        public override void activateActionZone()
        {
            _playerAttack.activateActionZone();
        }

        public void showAppear(bool isTeleporter)
        {
            // The appear behaviour is turned on and movement and flip are locked. finishedAppear
            // is the method that turns those two back on.
            _playerAppear.enabled = true;
            activeMovement(false);
            activeFlip(false);
            _playerAppear.showAppear(isTeleporter);
        }
        #endregion

        public void showThrow(string message)
        {
            // The message parameter is unused. Movement stays locked after the throw animation
            // until another call restores it.
            _soundControllerEntity.play(WordEntityState.THROW, 0);
            _isThrow = true;
            _animationManager.play("Throw");
            activeMovement(false);
        }

        public override void throwItem()
        {
            _playerThrow.throwItem();
            // The item is thrown first, then the reference is cleared, so throwItem still sees the
            // current hand item.
            _currentHandItem = null;
        }

        public override void setInitialEntity(WordEntity entity)
        {
            // Only entities that are hand equipment get equipped. Other entities are ignored.
            if (entity.isHandEquipment()) putItemInHand(entity.ToHandEquipment());
        }

        public override void activateWord()
        {
            _playerDown.activateWord();
        }

        public override void setFlip()
        {
            Debug.Log("setFlip: _isDead: " + _isDead + " - _canFlip: " + _canFlip + " - _doingAction: " + _doingAction);
            // Refuses to flip while dead, while flipping is disabled, or during an action.
            // moveToPoint relies on this, so it may not turn the player in those cases.
            if (_isDead || !_canFlip || _doingAction) return;

            flip.flipWithoutRestrict();
        }
        #endregion

        #region Damage-Death-PlayerDying Player
        public override void showDamage(WordEntity.Element damageType, int hitpoint = 1, bool showAnim = true)
        {
            // With showAnim true, the hit is dropped entirely if the state machine refuses DAMAGE.
            // With showAnim false there is no state check, and the damage always applies.
            if (showAnim && !PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.DAMAGE)) return;

            _playerDamage.enabled = true;
            activeMovement(false);
            activeFlip(false);
            activeAttack(false);
            playerDown.isDown(false);

            // While appearing, the damage is applied without its animation, so the appear
            // animation is not replaced.
            if (_playerAppear.enabled)
            {
                _playerDamage.showDamage(damageType, hitpoint, false);
            }
            else
            {
                _playerDamage.showDamage(damageType, hitpoint, showAnim);
            }
        }

        /// <summary>
        /// Despite the hitpoint parameter, this overload either does nothing or kills outright.
        /// Only attackers that report isSpecializedHandEquipment cause a kill plus the effect.
        /// </summary>
        public override void showDamage(WordEntity.Element damageType, WordEntity attacker, int hitpoint = 1, bool showAnim = true)
        {
            if (!attacker.isSpecializedHandEquipment())
            {
                return;
            }
            killHimself();
            SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);
        }

        public override void killHimself(bool showAnim = true)
        {

            Debug.Log("<color=purple>PlayerBase.killHimself</color>");


            // Returns at once if already in DYING, so repeated lethal hits do not restart the
            // death sequence.
            if (PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.DYING)
            {
                Debug.Log("Player no puede morir porque ya esta muriendo. currentState = DYING");
                return;
            }
            // The attack is cancelled before the damage behaviour runs its kill, so no attack
            // finishes during death. showAnim reaches only the damage behaviour, not
            // base.killHimself.
            _playerAttack.cancelUseOrAttack();
            _playerDamage.killHimself(showAnim);
            activeFlip(false);
            base.killHimself();
        }

        public void customDying()
        {
            _playerDying.enabled = true;
            _playerDying.customDying();
        }

        public override void showDying(bool showAnim = true)
        {
            _playerDying.enabled = true;
            _playerDying.showDying(showAnim);

            // Undoes what startTrapFall changed: rotation frozen again, upright angles, no
            // velocity or spin, and the circle collider back on.
            if (_isTrapFall)
            {
                rigibody.constraints = RigidbodyConstraints2D.FreezeRotation;
                transform.eulerAngles = Vector3.zero;
                rigibody.velocity = Vector3.zero;
                rigibody.angularVelocity = 0;
                _physicCollider.enabled = true;
                _isTrapFall = false;
            }
        }

        public override void resetAttack()
        {
            _playerAttack.resetAttack();
        }

        private void afterShowDying()
        {//usado por la animacion de daño
            // stopMovement is cleared before restarting, so the restarted level does not begin
            // with movement blocked.
            _detectCollision.stopMovement = false;
            _levelsManager.restartLevel();
        }

        private void completedDying(string name)
        {//usado por la animación de muerte
            // Abilities are locked, the level restarts, and vibration stops. Entities in use are
            // finalized last.
            _detectCollision.stopMovement = false;
            activeMovement(false);
            activeFlip(false);
            activeDown(false);
            activeAttack(false);
            _levelsManager.restartLevel();
            _control.stopVibration();
            finalizeCurrentEntities();
        }

        #endregion

        #region Sniper
        public override void activateSniper(bool isActivate)
        {
            // Only toggles the behaviour. Any aiming in progress is not ended here.
            _sniperMode.enabled = isActivate;
        }

        public override void showCannonIdle()
        {
            _animationManager.play("Haimrik_torchIdle");
        }

        public override bool canStartSniperMode()
        {
            // Sniper mode cannot start in the air, while the damage behaviour is active, or while
            // waiting. Otherwise the answer is the state machine's check for SNIPER.
            if (!_isGrounded || _playerDamage.enabled || _isWaiting)
            {
                return false;
            }
            return PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.SNIPER);
        }
        #endregion

        #region Fall

        public override void startTrapFall()
        {
            Debug.Log("<color=red>PlayerBase.startTrapFall</color>");
            // Set before initZoomCameraEffect so it is true even if the zoom returns early because
            // the player is dying, dead or reviving.
            _isTrapFall = true;
            initZoomCameraEffect();


            // The JumpStart animation plays only if the state machine accepts JUMP.
            if (PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.JUMP))
            {
                _animationManager.play("JumpStart");
            }

            // Without its collider and rotation constraints the player falls through and spins.
            // showDying and resetShowFallingByObstacle later clear this state.
            GetComponent<CircleCollider2D>().enabled = false;

            _rigi.velocity = Vector3.zero;
            _rigi.constraints = RigidbodyConstraints2D.None;
            // Spins against the facing direction: −100 when localScale.x is positive, +100 when it
            // is negative.
            _rigi.angularVelocity = -Mathf.Sign(transform.localScale.x) * 100f;
        }
        #endregion


        #region Item
        public override void playItemObtained(Sprite miniImage, Color imgColor, bool isHorizontal)
        {
            // Item obtained animations are skipped while waiting, for example during a teleporter
            // fade.
            if (_isWaiting)
            {
                return;
            }

            _animationItem.itemObtained(miniImage, imgColor, isHorizontal);
        }

        public override void playItemFusion(Sprite newImage, Sprite oldImage, Sprite resultImage, Color colorNewImg, Color colorOldImg, Color colorResultImg, bool newIsHori, bool oldIsHori, bool resulIsHori)
        {
            _animationItem.itemFusion(newImage, oldImage, resultImage, colorNewImg, colorOldImg, colorResultImg, newIsHori, oldIsHori, resulIsHori);
        }

        public override void playItemReplace(Sprite newImage, Sprite oldImage, Color imgNewColor, Color imgOldColor, bool newIsHori, bool oldIsHori)
        {
            _animationItem.itemReplace(newImage, oldImage, imgNewColor, imgOldColor, newIsHori, oldIsHori);
        }

        public void playItemFail()
        {
            _animationItem.itemFail();
        }
        #endregion

        #region Death

        private void completedDeath(string name)
        {
            // The death is reported to GeneralInformation only when that instance exists, and
            // always counted in the game stats. _isDead is cleared before the level restarts, so
            // the restarted player is alive.
            Debug.Log("Murio El Player");
            if (GeneralInformation.instance != null)
            {
                GeneralInformation.instance.diePlayer();
            }
            GameController.instance.gameStatsPlusValueDeath();
            _isDead = false;
            finalizeCurrentEntities();
            _levelsManager.restartLevel();
        }
        #endregion

        #region Appear
        /// <summary>
        /// Only movement and flip come back. The appear behaviour itself is not disabled here.
        /// </summary>
        private void finishedAppear(string name)
        {
            Debug.Log("<color=yellow>Finished</color>: " + name);
            activeMovement(true);
            activeFlip(true);
        }
        #endregion

        #region Celebration
        public override void showCelebration()
        {
            // The abilities are switched off directly rather than through the active* methods, so
            // no idle animation is forced. Sniper mode is left as it was.
            _playerMovement.enabled = false;
            _playerAttack.enabled = false;
            _playerDash.enabled = false;
            _playerDown.enabled = false;
            _playerJump.enabled = false;
            _playerThrow.enabled = false;
            _flip.enabled = false;
            _animationManager.play("Celebration", finishCelebration);
        }

        /// <summary>
        /// All seven behaviours end up enabled, whatever state each was in before the celebration.
        /// </summary>
        private void finishCelebration(string name)
        {
            _playerMovement.enabled = true;
            _playerAttack.enabled = true;
            _playerDash.enabled = true;
            _playerDown.enabled = true;
            _playerJump.enabled = true;
            _playerThrow.enabled = true;
            _flip.enabled = true;
        }
        #endregion

        public override void showIdle()
        {
            _playerMovement.showAnimIdle(string.Empty);
        }

        /// <summary>
        ///** FUNCIÓN CREADA ESPECIFICAMENTE PARA CUANDO SE ESPERA UNA ENTIDAD DESDE EL BUTTON, PALANCA O LADRILLO!
        /// </summary>
        public void showIdleWaiting()
        {
            _playerMovement.showIdleWaiting();
        }

        public void activeDash(bool active)
        {
            _playerDash.enabled = active;
        }

        /// <summary>
        /// Activar/Desactivar el control del movimiento de Galdano en el nivel.
        /// </summary>
        public override void activeMovement(bool active)
        {
            // Enabling also plays the idle animation, so any code that re-enables movement resets
            // the pose to idle.
            _playerMovement.enabled = active;
            if (_playerMovement.enabled)
            {
                _playerMovement.showAnimIdle(string.Empty);
            }
        }

        /// <summary>
        /// With false, movement and flip stop and _stopMovementSquareProcess is raised. With true,
        /// all three are released. Idle is shown first in both cases.
        /// </summary>
        public override void forceStopMovementAfterCompleteSquareProcess(bool enable)
        {
            _playerMovement.showAnimIdle(string.Empty);
            _stopMovementSquareProcess = !enable;
            activeMovement(enable);
            _flip.enabled = enable;
        }

        /// <summary>
        /// Unlike activeMovement, this shows idle even when disabling.
        /// </summary>
        public void activeMovementAndIdle(bool active)
        {
            _playerMovement.showAnimIdle(string.Empty);
            _playerMovement.enabled = active;
        }

        public void showIdleAfterCameraZoom()
        {
            _playerMovement.showAnimIdle(string.Empty);
        }

        public override void activeFlip(bool active)
        {
            _flip.enabled = active;
        }
        public void activeAppear(bool active)
        {
            _playerAppear.enabled = active;
        }

        public void activeDown(bool active)
        {
            _playerDown.enabled = active;
        }

        public void activeAttack(bool active)
        {
            _playerAttack.enabled = active;
        }

        public void activeJump(bool active)
        {
            // Disabling also clears the jump state, so a jump cannot resume when the behaviour is
            // later turned back on.
            _playerJump.enabled = active;
            if (!active)
            {
                _playerJump.deactiveJump();
            }
        }

        public void activeThrow(bool active)
        {
            _playerThrow.enabled = active;
        }

        public void activeSniperMode(bool active)
        {
            _sniperMode.enabled = active;
        }
        #region FailedEntity
        public override void showFailedSummonEntity()
        {
            // completedFail runs when the Failed animation ends and restores down, attack, jump
            // and movement.
            _animationManager.play("Failed", completedFail);
        }

        protected void completedFail(string name)
        {
            playerDown.isDown(false);
            activeAttack(true);
            activeJump(true);
            activeMovement(true);
            showIdle();
        }
        #endregion

        #region Falling by obstacle
        public override void showFallingByObstacle(Vector2 fallingForce, Action<string> callback = null)
        {
            // Ignored when already falling or when the damage or dying behaviour is active, so one
            // fall cannot stack on another.
            if (_isFallingObstacle || _playerDamage.enabled || _playerDying.enabled)
            {
                return;
            }

            activeMovement(false);
            // Setting _isDashing makes OnCollisionEnter2D land the player without giving movement
            // back. Control stays off until resetShowFallingByObstacle.
            _isDashing = _isFallingObstacle = true;
            flip.enabled = false;
            activeJump(false);
            _playerDash.cancelDash();
            // Velocity is zeroed before the impulse, so the new motion comes only from
            // fallingForce.
            _rigi.velocity = Vector2.zero;
            _animationManager.play("Haimrik_dashF", callback);
            _rigi.AddForce(fallingForce, ForceMode2D.Impulse);
        }

        public override void resetShowFallingByObstacle()
        {
            // While dying, the fall's locks stay in place so the death sequence keeps control.
            if (_playerDying.enabled)
            {
                return;
            }

            activeMovement(true);
            _isDashing = _isFallingObstacle = false;
            activeJump(true);
            flip.enabled = true;
            _isTrapFall = false;
        }

        #endregion

        #region WordRelated
        /// <summary>
        /// putItemInHand reads the word-taken handler. The other two are exposed through read-only
        /// properties.
        /// </summary>
        public override void setTutorialWordsHandlers(Action<Word> overDangerHandler, Action<Word> overWordHandler, Action<Word> wordTakenHandler)
        {
            _overDangerHandler = overDangerHandler;
            _overWordHandler = overWordHandler;
            _wordTakenHandler = wordTakenHandler;
        }

        public override void customAttackTrigger()
        {
            if (_currentHandItem != null) _currentHandItem.activateCustomAttack();
        }

        public override void putItemInHand(HandEquipment handEquipment)
        {
            // Any previous item is finalized before the new one is stored, so at most one item is
            // held.
            discardHandItem();
            _currentHandItem = handEquipment;
            _currentHandItem.gameObject.transform.parent = hand.gameObject.transform;
            Vector3 tmp = _currentHandItem.gameObject.transform.localScale;
            tmp.x = 1;
            // The item takes the hand's local scale and sits at the hand's origin. The x scale in
            // tmp is not applied.
            _currentHandItem.gameObject.transform.localScale = hand.transform.localScale;
            _currentHandItem.gameObject.transform.localPosition = Vector3.zero;

            if (_wordTakenHandler != null)
            {
                // Gets _overWord, which startInLevel clears to null, so the handler can receive
                // null.
                _wordTakenHandler(_overWord);
            }
        }

        public override void discardHandItem()
        {
            if (_currentHandItem != null)
            {
                _currentHandItem.finalize();
                _currentHandItem = null;
                _canStartTargetMode = false;
            }
        }

        /// <summary>
        /// Drops the reference like discardHandItem but leaves the item object as it is, for cases
        /// where something else finalizes it.
        /// </summary>
        public override void discardHandItemWithoutFinalize()
        {
            if (_currentHandItem != null)
            {
                _currentHandItem = null;
                _canStartTargetMode = false;
            }
        }
        #endregion

        #region Fatigue

        public override void showCover()
        {
            // Same guard as initZoomCameraEffect. Movement, jump and flip are not touched by the
            // cover pose.
            if (_isDying || _isDead || _isRebirth)
            {
                return;
            }

            activeDown(false);
            activeDash(false);
            activeAttack(false);
            _playerDamage.enabled = false;
            _animationManager.play("Cover");
        }

        #endregion

        #region MoveToPoint
        public override void moveToPoint(Vector3 pos)
        {

            Debug.Log("mover al player inhabilitado corriendo");
            // The player is turned to face the target first, so it runs facing the way it moves.
            if (((this.transform.position.x > pos.x) && !_isLeft) || ((this.transform.position.x < pos.x) && _isLeft))
            {
                this.setFlip();
            }
            // Input is not disabled here, so the player's own controls stay as they were during
            // the scripted run.
            StartCoroutine(this.startMovingToPoint(pos));
        }


        private IEnumerator startMovingToPoint(Vector3 pos)
        {
            // The short wait lets the flip take effect before the run starts.
            yield return new WaitForSeconds(0.1f);
            this.showRunAnimInCoroutine();

            // For example, at x = 0 with a target at 100, deltaDistance is −100 and direction is
            // 1. The loop runs until x passes 100 and deltaDistance turns positive.
            float deltaDistance = this.transform.position.x - pos.x;
            int direction = deltaDistance > 0 ? -1 : 1;

            // The loop moves the player toward the target and stops once it passes it,
            // moving 200 units per second; for example, 60 fps gives about 3.3 units per frame.
            while (deltaDistance * direction <= 0)
            {
                // A death during the run stops the loop at once and leaves the dying animation in
                // place.
                if (this._isDying)
                {
                    break;
                }
                // While time is stopped the coroutine waits a frame without moving, so the run
                // resumes where it stopped.
                if (Time.timeScale == 0f)
                {
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    this.transform.Translate(new Vector3(direction * Time.deltaTime * 200, 0, 0));
                    deltaDistance = this.transform.position.x - pos.x;

                    yield return new WaitForEndOfFrame();
                }
            }
            // The idle animation plays only if the run ended without the player dying.
            if (this._isDying)
            {
                yield return null;
            }
            else
            {
                this._animationManager.play("Idle");
            }
        }

        private void showRunAnimInCoroutine()
        {
            if (_isDying) return;
            _animationManager.play("Run");
        }
        #endregion

        #region Climbing
        public void showClimbing()
        {
            Debug.Log("--- SHOW CLIMBING ---");
            // Plays the state directly on the Animator, without going through _animationManager.
            oi.Play("Haimrik_usingBack");
        }
        #endregion

        /// <summary>
        /// Simular que galdano muere ahogado.
        /// </summary>
        public override void showDrowned()
        {
            Debug.Log("<color=red>showDrowned</color>");
            // The result of the DYING check is ignored. The drowning animation and flag are set
            // either way.
            PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.DYING);
            _animationManager.play("Haimrik_drowning");
            _isDrowned = true;
        }

        #region Movement player
        public void setMovingLeft(bool value)
        {
            _isMovingLeft = value;
        }
        public void setMovingRight(bool value)
        {
            _isMovingRight = value;
        }
        #endregion

        #region Sounds
        /// <summary>
        /// Registered in Awake as the step sound callback for animation events. CHASE goes through
        /// the entity sounds with the current step type, and every other state through the
        /// WordEntitySounds on the Animator's object with variant 0.
        /// </summary>
        public override void enterToPlaySoundWalk(WordEntityState stateSound)
        {
            if (stateSound == WordEntityState.CHASE)
            {
                _soundControllerEntity.play(WordEntityState.CHASE, (int)currentTypeOfStep);
            }
            else
            {
                oi.GetComponent<WordEntitySounds>().play(stateSound, 0);
            }

        }

        #endregion

        public Animator animator
        {
            get { return oi; }
        }

        public Word lastWordOver
        {
            get { return _lastWordOver; }
            set { _lastWordOver = value; }
        }

        public HandEquipment currentHandItem
        {
            get { return _currentHandItem; }
            set { _currentHandItem = value; }
        }

        public Action<Word> overDangerHandler
        {
            get { return _overDangerHandler; }
        }

        public Action<Word> overWordHandler
        {
            get { return _overWordHandler; }
        }

        public Action<Word> wordTakenHandler
        {
            get { return _wordTakenHandler; }
        }

        public PlayerAppear playerAppear
        {
            get { return _playerAppear; }
        }

        public override PlayerDying playerDying
        {
            get { return _playerDying; }
        }

        public override PlayerDamage playerDamage
        {
            get { return _playerDamage; }
        }

        public PlayerAttack playerAttack
        {
            get { return _playerAttack; }
        }

        public AnimationTakeItem animationItem
        {
            get { return _animationItem; }
        }
        public PlayerDown playerDown
        {
            get { return _playerDown; }
        }

        public Flip flip
        {
            get { return _flip; }
        }

        public bool inZoomMode
        {
            get { return _inZoomMode; }
        }

        public PlayerRebirth playerRebirth
        {
            get { return _playerRebirth; }
        }

        public override float inputX
        {
            get { return _playerMovement.inputX; }
        }

        public override float inputY
        {
            get { return _playerMovement.inputY; }
        }

        public bool isJumping
        {
            get { return _playerJump.isJump; }
        }

        public override bool isAiming
        {
            get
            {
                return _sniperMode.isAiming;
            }
        }

        public override bool isActiveMovement
        {
            get
            {
                return this._playerMovement.enabled;
            }
            set
            {
                this._isActiveMovement = value;
            }
        }

        public override bool isJump
        {
            get
            {
                return _playerJump.isJump;
            }

            set
            {
                _playerJump.isJump = value;
            }
        }

        public bool isReadySwitch
        {
            // True only in IDLE or RUN.
            get { return PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.IDLE || PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.RUN; }
        }

        public bool isDrowned
        {
            get { return _isDrowned; }
        }

        /// <summary>
        /// En espera. Se usa esta propiedad para frenar el movimiento de Galdano. Por ejemplo, cuando está entrando por un
        /// teletrasportador y se espera que haya un fade out del juego.
        /// NOTA: Si Galdano está escuchando input (isReadySwitch == true) e input (isWaiting == true) entonces isMovingLeft e
        /// isMovingRight deben ser false.
        /// </summary>
        public bool isWaiting
        {
            get { return _isWaiting; }
            set
            {
                _isWaiting = value;

                // Setting false leaves the moving flags as they are. Input must set them again.
                if (_isWaiting)
                {
                    _isMovingLeft = _isMovingRight = false;
                }
            }
        }

        public PlayerMovement playerMovement
        {
            get { return _playerMovement; }
        }
    }
}
