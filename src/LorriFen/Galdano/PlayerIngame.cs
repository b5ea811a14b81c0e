/*
 * Drives the player character inside a level: each frame it reads input through Control, turns it
 * into a set of state flags, and plays clips through a StateManager. Multi-step actions such as
 * attack combos, dashes, word pickup, the winch, damage and death move forward when the
 * StateManager reports a finished clip to animationCompleted, which switches on the clip name and
 * clears or sets the matching flags. Physics callbacks keep the grounded and platform flags
 * current. Setup runs Awake, then init, and Update does nothing until init has run.
 */
using System;
using LorriFen.Galdano;
using UnityEngine;

namespace  LorriFen.Galdano
{
	/// <summary>
	/// Unity adds a DashMove when this component is added, and the class relies on that: it calls
	/// GetComponent&lt;DashMove&gt;() in several places without checking for null.
	/// </summary>
	[RequireComponent(typeof(DashMove))]
	public class PlayerIngame : Player
	{
		
        /// <summary>
        /// True between initZoomCameraEffect and finishedZoomCameraEffect. While it is set, landing
        /// on the floor and closing the pause menu do not give movement back.
        /// </summary>
        private bool _initZoom = false;
		/// <summary>
		/// Horizontal velocity worked out in movementAxisX as _speed times the sign of the input.
		/// For example, _speed 300 with _inputX -0.6 gives -300. The obstacle-fall methods set it
		/// to zero.
		/// </summary>
		protected float _newSpeed;
		/// <summary>
		/// Number of attack presses in the current melee combo. animationCompleted reads it to
		/// decide whether the next hit follows. resetAttackState, both dashes, throwItem and
		/// restart set it back to 0.
		/// </summary>
		private int _counterAttack = 0;
		/// <summary>
		/// Optional effect object. showDamage shows it only when it is assigned, and hides it again
		/// 0.3 s later through Invoke("hideEffect").
		/// </summary>
		public GameObject hitEffect;
		/// <summary>
		/// One-shot latch for showFalling, so the fall impulse is applied once. It is set again
		/// when the Haimrik_DrunkHelpFalling clip completes.
		/// </summary>
		private bool canFalling=true;
		/// <summary>
		/// The Movement component from the prefab if one exists, otherwise one that Awake adds.
		/// Walking and jumping go through its applyVelocity and applyForce.
		/// </summary>
		protected Movement _movement;
		/// <summary>
		/// Only restart reads this. When it is set, restart moves it up to the player's parent,
		/// resets its scale to 1 and deactivates it.
		/// </summary>
		private GameObject _effect;
 
		private const float _jumpSpeed = 10f;

        private const float _maxSpeedRunning = 500f;
        private const float _accelerationRunning = 1000f;

        private LayerMask _floorLayerMask = 16384; // mask 14

		/// <summary>
		/// Child component that plays the item popups: obtained, fusion, replace, and the failure
		/// shown when a provider word returns nothing.
		/// </summary>
		private AnimationTakeItem _animationItem;
        /// <summary>
        /// Fetched from the main camera in init, and only when not in town mode.
        /// </summary>
        private CameraWordsLevel _cameraWordsLevel;
        //Cachea ciertos componentes para no estar preguntando al sistema por ellos.
        private bool _isAwaken = false;
        /// <summary>
        /// Set as the last step of init. Update returns early until it is true, and Start only
        /// calls init when nothing else has called it yet.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// Cached GameController.instance. OnCollisionEnter2D reads its isTown flag to decide
        /// whether landing gives movement back.
        /// </summary>
        private GameController _gameController;

        /// <summary>
        /// Cached singleton. Its volEffect is passed to SystemEffects.showEffect when the player is
        /// damaged.
        /// </summary>
        private SoundController _soundController;
        /// <summary>
        /// Set by showDrowned and cleared by finalice. While it is set, showJump and avoidDash
        /// refuse to act.
        /// </summary>
        private bool _isDrowning;

        /// <summary>
        /// Edge latch for the down button. It lets showDown run only once per press, whether the
        /// press is seen by downPress or by downHoldPressed, and lets cancelDown run only once on
        /// release.
        /// </summary>
        private bool _previousStateButtonY;

		/// <summary>
		/// Entry point used by a level manager. Entity sounds stay muted until startInLevel unmutes
		/// them, and _inWordsLevel is set before init so init sees it.
		/// </summary>
		public override void initInWorldsLevel(WordsLevelsManager levelsManager)
        {
            // The component is fetched here too, so the mute call has a target even if Awake has
            // not cached it yet.
            if (_soundControllerEntity == null)
            {
                _soundControllerEntity = GetComponent<WordEntitySounds>();
            }
            _soundControllerEntity.mute(true);
			_levelsManager = levelsManager;
			_inWordsLevel = true;
			init ();
		}
        /// <summary>
        /// Town entry point. Unlike initInWorldsLevel, it enables jumping and unmutes sounds right
        /// away, and leaves _levelsManager as it was.
        /// </summary>
        public void initInTown()
        {            
			_canJump = true;
            if (_soundControllerEntity == null)
            {
                _soundControllerEntity = GetComponent<WordEntitySounds>();
            }
            _soundControllerEntity.mute(false);
			init ();
		}
        
		/// <summary>
		/// Guarded by _isAwaken because init calls Awake itself when Unity has not yet done so.
		/// Without the guard, a second run would add a second StateManager and a second
		/// PlayerCountSteps.
		/// </summary>
		protected void Awake()
		{
            if (_isAwaken){
                return;
            }
            // The base Player setup runs before any component here is cached.
            base.Awake();
            // The sniper, laid and grab components all start disabled. putItemInHand and
            // activateSniper later enable the sniper component for suitable long-range weapons.
            _sniperMode = GetComponent<SniperMode>();
            _sniperMode.enabled = false;
            _laidComponent = GetComponent<PlayerLaid>();
            _laidComponent.enabled = false;
			_grapComponent = GetComponent<PlayerGrab>();
			_grapComponent.enabled = false;
            _soundControllerEntity = GetComponent<WordEntitySounds>();

            _physicCollider = GetComponent<CircleCollider2D>();
			_rigi = GetComponent<Rigidbody2D>();
			oi = GetComponentInChildren<Animator>();
			_handCollision = GetComponentInChildren<HandCollision>();
			_detectCollision = GetComponentInChildren<DetectCollision>();
			_processButtons = GetComponentInChildren<ProcessButtons>();
            // Hides the second child of the first child under TargetViewPivots. The chained
            // lookups throw if that hierarchy is missing.
            transform.FindChild("TargetViewPivots").GetChild(0).GetChild(1).gameObject.SetActive(false);

			//cachea los componentes para animacion y movimiento			
			_animationManager = oi.gameObject.AddComponent<StateManager> ();

			//agrega el movimiento
			_movement = gameObject.GetComponent<Movement> ();
			// An existing Movement on the prefab is reused instead of adding a duplicate.
			if (_movement == null) {
				_movement = gameObject.AddComponent<Movement>();
			}
            _animationItem = GetComponentInChildren<AnimationTakeItem>();

            // Animation events on the Animator object route their sound requests to
            // enterToPlaySoundWalk.
            oi.GetComponent<AnimationEventsController>().initializeSoundEvents(enterToPlaySoundWalk);

            _isAwaken = true;
            oi.gameObject.AddComponent<PlayerCountSteps>();

            if (_soundControllerEntity == null)
            {
                _soundControllerEntity = GetComponent<WordEntitySounds>();
            }

            // Sounds start muted. startInLevel, initInTown or initInWorldsLevel decide when they
            // are heard.
            _soundControllerEntity.mute(true);
		}

		/// <summary>
		/// When a manager has already run initInWorldsLevel or initInTown, init is skipped here.
		/// The process buttons and the life bar are still initialized. The life bar gets 12, the
		/// same maximum health that restart sets and the health setter clamps to.
		/// </summary>
		void Start(){
            if (!_initialized)
            {
                init();
            }//if

            _processButtons.initialize();
            nameLifeBar.init(12);
		}

		/// <summary>
		/// Shared setup for both entry points. The Awake fallback makes sure the cached components
		/// exist even when a manager calls this before Unity has woken the object.
		/// </summary>
		public void init(){
            if (!_isAwaken)
            {
                Awake();
            }//if			

			// Every finished clip from the StateManager is reported to animationCompleted. The
			// state machine depends on this wiring being in place.
			_animationManager.animationCompleted = animationCompleted;
         
            if (_handCollision != null) {
                _handCollision.gameObject.SetActive (false);
			}

			_inActionZone = false;

            // In a level, the player stays locked until the Appear clip completes, because the
            // Appear case in animationCompleted calls setCanMove(true).
            if (!_modeTown)
            {
                setCanMove(false);
                _cameraWordsLevel = Camera.main.GetComponent<CameraWordsLevel>();
            }//if

            // A fresh Control is created on each init. Input is read from it in Update.
            _gameController = GameController.instance;

            _control = new Control();

            //Control galdano can only move in game with hud pause inactive
            if (GameController.instance.globalEvents != null && !GameController.instance.globalEvents.hudPause.activeSelf)
            {
                _control.setCategory(CategoryControl.Category.Default);
            }//if 

            // Update starts processing input only from this point on.
            _initialized = true;

            _sniperMode.enabled = false;

            _soundController = SoundController.Instance;

            this.tutorialDetector.initialize(this);
		}

		/// <summary>
		/// Respawns the player after death. It clears every action flag, restores full health of
		/// 12, drops any held item, and plays Rebirth through showRebirth. Movement, jumping and
		/// flipping come back only in the Rebirth case of animationCompleted. The start event is
		/// raised last, after the state is consistent.
		/// </summary>
		public override void restart(){
            Debug.Log("<color=blue> Se llamo al restar del player ingame!</color>");
            // The effect object, if set, is detached from the player and reset before finalice
            // cancels the dash and the hand collision.
            if(_effect){
				_effect.transform.parent = transform.parent;
				_effect.transform.localScale = new Vector3(1f,1f,1f);
				_effect.SetActive(false);
			}
			finalice();
			_rigi.isKinematic = false;
			// Gravity scale is set to 200 here. The drunk-help fall later sets it to 100.
			_rigi.gravityScale = 200f;
			_rigi.velocity = Vector2.zero;
			_counterAttack = 0;
            _isRebirth = true;
            showRebirth ();
			_health = 12;
			_currentLine = 0;
			_isGrounded = true;
            GetComponent<DashMove>().canForceDash = true;

			_doingAction = _isDashing = _isCover = _isAttack = false;

			if(_currentHandItem!=null){
				_currentHandItem.finalize ();
				_currentHandItem = null;
			}

			_currentMagic = null;
			_currentMount = null;
			_inActionZone = _isMounting = _isDead = _isDying = _isAppear =  false;
			_canAttack = _canDash = _canDamage = true;
			_lockRight = _isFailed = _lockLeft = false;
			// In the two named town scenes, the life bar is left as it is instead of being reset.
			if (Application.loadedLevelName != "New_Test_Town" && Application.loadedLevelName != "Town_Pax")
			{
                nameLifeBar.reset ();
			}

            launchRebirthStartEvent();
		}
        
        /// <summary>
        /// Only plays the clip and sets _isDrowning. That flag blocks jumps and dashes until
        /// finalice clears it.
        /// </summary>
        public override void showDrowned()
        {
            _animationManager.play("Haimrik_drowning");
            _isDrowning = true;
        }

		/// <summary>
		/// Instant death, whatever the current health. Subtracting 100 from a health of at most 12
		/// always leaves it below 1; for example, 12 becomes -88.
		/// </summary>
		public override void killHimself(bool showAnim=true)
        {        
            Debug.Log("<color=lime>show killHimself por componente</color>");
            _soundControllerEntity.play(WordEntityState.HURT, 0);
			resetAttack ();
			_canMove = false;
			_health -= 100;
            if (_isDown && _currentHandItem != null)
            {
                _currentHandItem.finalize();
                _currentHandItem = null;
            }
            Debug.Log("<color=lime>show Damage 1</color>");
            _isDamage = false;
			// showDying runs before _isDying is set, because showDying returns at once when
			// _isDying is already true.
			showDying(true);
			_isDying = _isDead = true;
            throwHandItemByDead();
			_control.setVibration (0.5f);
		}

		/// <summary>
		/// Buttons are dispatched even when _canMove is false. Only steering, flipping and the
		/// idle/run choice below are skipped in that case. A pause stops all input handling.
		/// </summary>
		protected void Update(){
            base.Update();

            if (!_initialized)
            {
                return;
            }//if

            if (_isPaused)
            {
                return;
            }//if

            _inputX = _control.detectAxisRaw(0, false);
            _inputY = _control.detectAxisRaw(5, false);

            // Para que el personaje no camine raro en la escalera (sentido contrario)
            if (_mixInputMovement && _inputY != 0)
            {
                // On stairs, mixMove makes vertical input drive horizontal movement. For example,
                // _inputY 1 with _sentToMoveStair -1 gives _inputX -1, so pushing up walks left
                // along that stair.
                _inputX = _inputY * _sentToMoveStair;
            }

            //detect axisJump button pressed
            _control.detectButtonDown(6, showJump, false);

            //detect axisXbox one y button pressed
            _control.detectButtonDown(3, selectUseOrAttack, false);
            // Releasing the same button cancels a use process that is held but not finished.
            _control.detectButtonUp(3, cancelUseOrAttack);

            //detect axisDown button pressed
            _control.detectButtonDown(13, downPress, false);
            _control.detectButtonUp(13, downUp);
            // Down is handled three ways. The held check covers a press that was refused while
            // moving and can succeed once the player stops.
            _control.detectButton(13, downHoldPressed);


            _control.detectButtonDown(2, showThrow, false);

            //detect axisDashRight button pressed
            _control.detectButton(8, showDashLeft);

            //detect axisDashLeft button pressed
            _control.detectButton(9, showDashRight);

            // The steps below build on each other. Movement flags from the input come first, then
            // flipping, then the lock release, then velocity and animation.
            if (!_canMove){
                return;
            }

			checkMovementDirection ();


			checkFlip ();

			checkDirection ();
			movementAxisX ();
			movementAxisY ();
		}
        
        /// <summary>
        /// A press while running does nothing. The latch keeps a later held event from firing
        /// showDown a second time.
        /// </summary>
        private void downPress(string name)
        {
            if (_isRun)
            {
                return;
            }//if

            if (!_previousStateButtonY)
            {
                _previousStateButtonY = true;
                showDown(string.Empty);
            }
        }

        /// <summary>
        /// The latch is cleared before cancelDown, so the next press can start a new down.
        /// </summary>
        private void downUp(string name)
        {
            if (_previousStateButtonY)
            {
                _previousStateButtonY = false;
                cancelDown(string.Empty);
            }
        }

        /// <summary>
        /// These conditions match the ones showDown checks. The latch is therefore set only when
        /// showDown can actually proceed, and a refused hold does not block later presses.
        /// </summary>
        private void downHoldPressed(string name)
        {
            if (_isAttack || _isAttackHand || _isThrow || _isDashing || _isDown || _isJump || _isCover || !_canDown || _isFailed || _isMovingLeft || _isMovingRight || _sniperMode.isAiming || _isDying || _isDead)
            {
                return;
            }//if

            if (!_previousStateButtonY)
            {
                _previousStateButtonY = true;
                showDown(string.Empty);
            }
        }

		/// <summary>
		/// Direction locks are only cleared here, once DetectCollision no longer stops movement.
		/// They are set through the lockLeft and lockRight setters.
		/// </summary>
		private void checkDirection(){
			if (!_detectCollision.stopMovement) {
				_lockLeft = _lockRight = false;
			}
		}
		
		/// <summary>
		/// Values of 0.2 or less in magnitude are a dead zone that keeps the previous flags. For
		/// example, _inputX 0.8 sets moving-right, and a following 0.1 leaves it set. Only an exact
		/// 0 clears both flags.
		/// </summary>
		private void checkMovementDirection(){
			if (_inputX == 0) {
				_isMovingRight = _isMovingLeft = false;
			} else {
				if (Mathf.Abs (_inputX) > 0.2f){
					_isMovingRight = _inputX > 0;
					_isMovingLeft = _inputX < 0;
				}
			}
		}
		
		/// <summary>
		/// The player turns when the input sign and the sign of the scale disagree. For example,
		/// _inputX -1 with localScale.x 1 calls setFlip. Any non-zero input that reaches this far
		/// also allows idle again.
		/// </summary>
		private void checkFlip(){
            if (_inputX == 0 || _isDying ||_isDashing || _sniperMode.isAiming || _isFalling)
            {
                return;
            }//if

			if(Mathf.Sign(_inputX) > 0 && Mathf.Sign(transform.localScale.x) < 0  ||  Mathf.Sign(_inputX) < 0 && Mathf.Sign(transform.localScale.x) > 0){
                setFlip();
			}

			_canIdle = true;
		}

		/// <summary>
		/// Sets walking velocity and picks the run or idle animation. It returns at once during any
		/// action, fall, dash, aim, mount or rebirth, so those states keep control of the body.
		/// </summary>
		protected virtual void movementAxisX(){
			if (_grapComponent.grabRope || _isFalling || _isFailed || _isDashing || _isAppear || _isAttack || _isAttackHand || _isThrow || _isDying || _isDead || _isDown || _isUsing || _isTrapFall || _doingAction || _sniperMode.isAiming || _isMounting || _isRebirth) {
				return;
			}

			_newSpeed =  _speed * (Mathf.Sign (_inputX));// Quitar el Mathf.Sing si ponen velocidad negativa para el lado izq
			
			// The player moves if the direction held is not locked, or if no direction is flagged
			// at all. Holding right while _lockRight is set goes to the else branch and shows idle
			// without any velocity.
			if ((_isMovingLeft && !_lockLeft || _isMovingRight && !_lockRight) || (!_isMovingLeft && !_isMovingRight)) {
				// isWalk is true for any non-zero input, including values inside the 0.2 dead
				// zone. Small stick values still apply full speed in the sign's direction.
				if (isWalk){		
					_movement.applyVelocity(_newSpeed, _rigi.velocity.y);
					if (!_isJump){
					
						_isIdle = _isIdleUp = false;
					
						showRun ();
						
					}				
				}else if (!_isJump && !_sniperMode.isAiming){				
					_isRun = false;
					showIdle ();				
				}
			} else {
				// While aiming, the sniper pose is kept and no idle animation is forced.
				if (_sniperMode.isAiming) return;
			    _isRun = false;
				if (!_isJump) showIdle();
			}
		}

	    private void movementAxisY()
	    {
	        if (_isDying || _doingAction || !_canIdle || _isCover || _isRebirth || _isDown || _grapComponent.isGrab || _isAttack || _isDashing || _isJump || _isAppear || _sniperMode.isAiming)
	        {
	            return;
	        }
	        // The custom upward idle plays only once per upward push, because _isIdleUp is checked
	        // first. It needs an item with an up clip, no horizontal input and the stick held up.
	        if (!_isIdleUp && _currentHandItem != null && _inputX == 0 && _inputY > 0 && _currentHandItem.playerCustomAnimations.hasCustomUpAnimation)
	        {
	            _isIdle = true;
	            _isIdleUp = true;
	            _animationManager.play(_currentHandItem.playerCustomAnimations.sniperModeIdleUpAnim);
	        }
	        // Any vertical value below 1 ends the upward idle, so a partly tilted stick also
	        // leaves it.
	        if (_isIdleUp && _inputY < 1)
	        {
	            _isIdle = false;
	            _isIdleUp = false;
	        }
	    }

		/// <summary>
		/// Flipping at the player's request is refused while dead, dashing, locked by _canFlip or
		/// doing an action. Internal callers that must turn anyway use flipWithoutRestrict.
		/// </summary>
		public override void setFlip(){
            if (_isDead || _isDashing || !_canFlip || _doingAction) {
                return;
            }
            flipWithoutRestrict();
		}

        /// <summary>
        /// Mirrors the sprite by negating scale.x and toggles _isLeft, so the two stay in step.
        /// getFlip reads the sign of the same scale.
        /// </summary>
        private void flipWithoutRestrict()
        {
            Vector3 theScale = gameObject.transform.localScale;
            theScale.x *= -1;
            gameObject.transform.localScale = theScale;
            if (_isLeft)
            {
                _isLeft = false;
            }
            else
            {
                _isLeft = true;
            }
        }

	    /// <summary>
	    /// Receives the name of each finished clip and moves the matching action to its next step.
	    /// Most cases clear their busy flag and hand control back through showIdle or setCanMove.
	    /// Combo and winch cases play the next clip instead, which calls this method again when
	    /// that clip ends.
	    /// </summary>
	    public virtual void animationCompleted(string name){
			// A clip started by an artifact ends the action here, before the named cases run.
			// showIdle is then allowed because _doingAction is already false.
			if (_doingAction && name == _customAnimationName){
                Debug.Log("---caso especial---");
				_customAnimationName = string.Empty;
				_doingAction = false;
				_canFlip = true;
                showIdle ();
			}
			switch (name) {
				// After Appear, dashing, flipping, ducking and damage are all allowed again. In a
				// cutscene only _canMove is set, without the jump and attack permissions that
				// setCanMove would grant.
				case "Appear":
	            case "Appear_Item":
	                _isAppear = false;
	                _isGrounded = _init = GetComponent<DashMove>().canForceDash = _canDash = true;
	                if (!_isCutScene)
	                {
	                    setCanMove(true);
	                }
	                else {
	                    _canMove = true;
	                }
	                _canFlip = _canDown = _canDamage = true;
	                nameLifeBar.hide();
                    break;
     		    // Each of the three failure clips from showFailedAnimation ends the same way.
     		    case "Failed":
                case "FailedMud":
                case "FailedGunPower":
					_isFailed=false;
					setCanMove(true);
					showIdle ();
                    break;
				// If activateWord marked a failure while ducking, the failure sound plays and jump
				// and movement stay blocked until the Failed clip completes.
				case "Down":
						_isDown = false;
					if (!_isFailed){
						if (!_isCutScene){
							_canJump = true;
						}
						if (!_isCover) {
                            _canMove = true;
                        }
                    }else{
                        _soundControllerEntity.play(WordEntityState.USE_FAILED, 0);
                    }
					break;
				// Damage recovery clears every action flag. Movement comes back only while health
				// is above 0, so a dying player stays locked.
				case "Damage":
                    _isDashing = _isCover = _isThrow = _isUsing = _doingAction = _isDown = _isDamage = _inCustomAttackAnimation = _inCustomUpAttack = _isFailed = false;
					_canJump = true;
					_canDash = true;
						_isJump = false;
						if (_health > 0){
							_canMove = true;
							showIdle ();
						}
                    _currentTypeDamage = WordEntity.Element.NONE;
					
					_control.stopVibration();
					break;
				// Rebirth is the only place after restart that unlocks movement, jump, down and
				// flip, and it raises the end event.
				case "Rebirth":
					_canMove = _canJump = _canDown = _canFlip = true;
					_isThrow = _isUsing = _isRebirth = false;
					showIdle ();
                    launchRebirthEndEvent();
                    _control.stopVibration();
                    break;
				case "Throw":
					_detectCollision.stopMovement = false;
					_isThrow = false;
					_canMove = true;
					if (_isDying && _health < 1){
						showDying(true);
					}
                    break;
                // The end of a dash or of an obstacle fall gives movement back, unless damage or
                // cover took over in the meantime.
                case "Haimrik_dashF":
                    _isDashing = false;
                    if (!_isDamage && !_isCover){
						_canMove = true;
                        _isFallingObstacle = false;
                        showIdle();
					}				
                    break;
				// The Dying clip ends with a level restart. The vibration is stopped and entities
				// are finalized, which also dismounts the player.
				case "Dying":
					_detectCollision.stopMovement = false;
                    _isDying = _isAttack = _isDashing = _isAttackHand = _inCustomUpAttack = _inCustomAttackAnimation = false;
					_levelsManager.restartLevel();
					_control.stopVibration();
                    finalizeCurrentEntities();
					break;
				case "Cover":
					_isCover = false;
					break;
				// The Death clip is used when SystemEffects showed no effect or in boss levels. It
				// raises the death end event before the level restarts.
				case "Death":
					_isDead = false;
					_isDying = false;
                    Debug.Log("<color=blue>Se murio el playerIngame</color>");
                    launchDeathEndEvent();
					_levelsManager.restartLevel();
					_control.stopVibration();
                    finalizeCurrentEntities();
					break;
				// Using the held item consumes it. The item acts on _overDanger and is then
				// released from the hand.
				case "Using":	
					if (!_isCutScene){
						_canJump = true;
					}
					_isUsing = false;
					_detectCollision.stopMovement = false;
	                    _currentHandItem.activateUse(_overDanger);
	                    _currentHandItem.deactivateUse();
		                _currentHandItem = null;
                        showIdle ();
                    break;
	            // Melee combo step: a hit taken during the clip drops the combo. With a single
	            // press counted, the combo ends. For example, pressing twice during AttackHand1
	            // gives _counterAttack 2, which chains into AttackHand2.
	            case "AttackHand1":
	                if (_isDamage)
	                {
	                    _isAttack = false;
	                    _isAttackHand = false;
	                    _counterAttack = 0;
	                    return;
	                }
	                // A player who started dying during the clip ends the combo instead of
	                // chaining.
	                if (_counterAttack == 1 || _isDying)
	                {
	                    resetAttack();
	                }
	                else
	                {
	                    _animationManager.play("AttackHand2");
	                    _soundControllerEntity.play(WordEntityState.ATTACK, 1);
	                }
	                if (_currentHandItem != null && (!_currentHandItem.gameObject.activeSelf))
	                {
	                    _currentHandItem = null;
	                }
	                break;
	            case "Attack1":
	                if (_isDamage)
	                {
	                    _isAttack = false;
	                    _isAttackHand = false;
	                    _counterAttack = 0;
	                    return;
	                }
	                if (_counterAttack == 1 || _isDying)
	                {
	                    resetAttack();
	                }
	                else
	                {
	                    _currentHandItem.activateDamage(true);
	                    _animationManager.play("Attack2");
	                    _soundControllerEntity.play(WordEntityState.ATTACK, 1);
	                }
	                if (_currentHandItem != null && (!_currentHandItem.gameObject.activeSelf))
	                {
	                    _currentHandItem = null;
	                }
	                break;
	            // Second step. Only a third press made before this clip ends leads on to the third
	            // clip.
	            case "AttackHand2":
	                if (_isDamage)
	                {
	                    _isAttack = false;
	                    _isAttackHand = false;
	                    _counterAttack = 0;
	                    return;
	                }
	                // For example, three presses give _counterAttack 3, which is not 2, so
	                // AttackHand3 plays. Two presses end the combo here.
	                if (_counterAttack == 2 || _isDying)
	                {
	                    resetAttack();
	                }
	                else
	                {
	                    _animationManager.play("AttackHand3");
	                    _soundControllerEntity.play(WordEntityState.ATTACK, 2);
	                }
	                break;
	            case "Attack2":
	                if (_isDamage)
	                {
	                    _isAttack = false;
	                    _isAttackHand = false;
	                    _counterAttack = 0;
	                    return;
	                }
	                if (_counterAttack == 2 || _isDying)
	                {
	                    resetAttack();
	                }
	                else
	                {
	                    _currentHandItem.activateDamage(true);
	                    _animationManager.play("Attack3");
	                    _soundControllerEntity.play(WordEntityState.ATTACK, 2);
	                }
	                break;
	                
	                // The last hit always ends the combo once at least three presses were counted.
	                // Extra presses past three are ignored by initAttack.
	                case "Attack3":
	                case "AttackHand3" :
                if (_counterAttack >= 3 || _isDying)
	                {
	                    resetAttack();
	                }
	                break;

                // Crossbow clips fall back into the looping crossbow idle instead of the normal
                // idle.
                case "CrossbowStart":
	                case "CrossbowAttack":
	                    _animationManager.play("CrossbowIdle");
	                    break;
	                // Winch sequence Start, Activation, End. The zone delegate decides whether the
	                // activation clip plays; a missing delegate counts as false and skips straight
	                // to End.
	                case "Winch_Start":
	                    if (executeActionDelegate())
	                    {
	                        _animationManager.play("Winch_Activation");
	                    }
	                    else
	                    {
	                        _animationManager.play("Winch_End");
	                    }
	                    break;
	                    case "Winch_Activation":
	                    _animationManager.play("Winch_End");
	                    break;
	                    case "Winch_End":
	                    _doingAction = false;
	                    _canFlip = true;
	                    _canDash = true;
	                    showIdle();
	                    break;

	                    // Ranged custom attacks end here. The weapon sprite hidden in initAttack
	                    // is shown again.
	                    case "Haimrik_slingshotAttack":
	                    case "CrossbowFrontAttack":
	                    case "Haimrik_ballestaTopShot":
	                    _isAttack = _inCustomUpAttack = _inCustomAttackAnimation = false;
	                    resetAttack();
	                if (_currentHandItem != null)
	                    _currentHandItem.GetComponent<SpriteRenderer>().enabled = true;
	                    break;
					// While aiming, damage returns to the item's sniper idle clip instead of the
					// normal idle, if health is left.
					case "CrossbowDamage":
	                    _isDashing = _isThrow = _isUsing = _isDown = _isDamage = false;
						_canJump = true;
						if (_health > 0){
							_canMove = true;
							_animationManager.play(_currentHandItem.playerCustomAnimations.sniperModeIdleAnimation);
	                }
	                _control.stopVibration();
	                _currentTypeDamage = WordEntity.Element.NONE;
	                break;
	                // Celebration unlocks the player. A finished hug locks them.
	                case "Celebration":
                    _isThrow = false;
                    setCanMove(true);
                    break;
                    case "HugFinish":
                    setCanMove(false);
                    break;
					// Sets the one-shot latch again, loops the fall clip and lowers gravity to 100
					// for the rest of the fall.
					case "Haimrik_DrunkHelpFalling":
                    canFalling = true;
                    _animationManager.play("Haimrik_FallingLoop");
					_rigi.gravityScale = 100f;
					break;
					// Getting up clears the action and the left lock before movement is allowed
					// again.
					case "Haimrik_risingUp":
					_isIdleUp = _isIdle = _doingAction = lockLeft = false;
					detectCollision.stopMovement = false;
					setCanMove(true);
					break;
			}
		}

		/// <summary>
		/// Recovery from a trap fall runs before the _isDying guard. The rigidbody and rotation are
		/// therefore reset even when death was already under way.
		/// </summary>
		public override void showDying(bool showAnim = true){
			if (_isTrapFall){
				rigibody.constraints = RigidbodyConstraints2D.FreezeRotation;
				transform.eulerAngles = Vector3.zero;
				rigibody.velocity = Vector3.zero;
				rigibody.angularVelocity = 0;
				_physicCollider.enabled = true;
				_isTrapFall = false;
			}
			// Dying starts only once. Repeat calls only do the trap-fall reset above.
			if (_isDying) {
				return;
			}
			if (_isAttack || _isAttackHand) {
				showTestAttack();
			}
			if (_sniperMode.enabled) {
				_sniperMode.endSniperMode();
			}
			_sniperMode.enabled = false;
			_isDying = true;
            _soundControllerEntity.play(WordEntityState.DYING, 0);
            _isJump = _canMove = false;
            tutorialDetector.removeTutorials();
			if (showAnim) {
				_animationManager.play("Dying");
			} else {
				// Without an animation there is no Dying clip to complete, so the restart is
				// scheduled directly after 1 second.
				Invoke("afterShowDying", 1f);
			}
            GameController.instance.gameStatsPlusValueDeath();
            
            launchDeathStartEvent();
		}

		/// <summary>
		/// Does the same work as the Dying case of animationCompleted, for the path without an
		/// animation.
		/// </summary>
		private void afterShowDying(){
			_detectCollision.stopMovement = false;
			_isDying = _isAttack = _isDashing = _isAttackHand = false;
			_levelsManager.restartLevel();
		}

        /// <summary>
        /// Besides the base cleanup, a mounted player is dismounted so the rigidbody stops being
        /// kinematic.
        /// </summary>
        public override void finalizeCurrentEntities()
	    {
            base.finalizeCurrentEntities();
            if (_currentMount != null)
            {
                setMounthMode(false);
            }//if
        }

		/// <summary>
		/// Raises the death end event without a clip or a level restart.
		/// </summary>
		public override void playerDeathByBoss(){
			_isDead = false;
            launchDeathEndEvent();
		}

		/// <summary>
		/// Ends any attack. It disables the hand hitbox, releases the movement stop and returns to
		/// cover if shielding, otherwise to idle with movement allowed.
		/// </summary>
		public override void resetAttack(){
			_handCollision.isInCollision = false;
			_handCollision.gameObject.SetActive(false);
			_detectCollision.stopMovement = false;
			resetAttackState ();
			if (_isCover) {
				showCover ();
			}else{
				showIdle ();
				_canMove = true;
			}
		}	

		/// <summary>
		/// Clears the attack flags and the item's damage without touching the animation. Dashes and
		/// damage use it so they can play their own clip.
		/// </summary>
		private void resetAttackState(){
			_counterAttack = 0;
			_isAttack = _isAttackHand = false;
			if (_currentHandItem != null) {
				_currentHandItem.activateDamage(false);
			}				
		}

		/// <summary>
		/// Aiming is ended and the sniper is disabled, since the player is no longer grounded.
		/// </summary>
		public override void startTrapFall(){
            Debug.Log("<color=red>startTrapFall</color>");
			_isTrapFall = true;
			_isGrounded = false;
			if (_sniperMode.isAiming){
				_sniperMode.endSniperMode();
			}
			_sniperMode.enabled = false;
		}

		public override void resetCollision(){
			_detectCollision.stopMovement = false;
		}

		/// <summary>
		/// Returns 1 when the scale is positive or zero, since Mathf.Sign(0) is 1, and -1 when
		/// flipped.
		/// </summary>
		public override int getFlip(){
			return (int)Mathf.Sign (gameObject.transform.localScale.x);
		}

		/// <summary>
		/// Most guards keep idle from interrupting a state that must end through its own clip. The
		/// current-animation check avoids restarting Idle every frame.
		/// </summary>
		public override void showIdle(){
            if (_animationManager.currentAnimation == "Idle" || _isDying || _doingAction || !_canIdle || _isIdle || _isCover || _isRebirth || _isDown || _grapComponent.isGrab) //muevo esto el isdown lo puse pq al tocar dos veces el boton rrapido(en _canDown) no cancel isdown y se podia mover en el medio de un algo tabio 
			{
				return;
			}
			if (_control != null) {
				_control.stopVibration();
			}


			
			_isIdle = true;
			_isDashing = _isDamage = false;
 Debug.Log(
@"------>Playeringame.showIdle --> paso a showIdle <-------");

			// With no item the bare idle plays. An item can supply its own idle clip.
			if (_currentHandItem == null)
            {
	            _animationManager.play("Idle");
			} else if (_currentHandItem.hasCustomPlayerAnimations && _currentHandItem.playerCustomAnimations.hasCustomIdleAnimation)
            {
                _animationManager.play(_currentHandItem.playerCustomAnimations.idleAnimation);
            }
            else if(_inputY < 1 || !_currentHandItem.playerCustomAnimations.hasCustomUpAnimation)
			{
                // With the stick held fully up and an item that has an up clip, nothing plays
                // here, so movementAxisY's upward idle is not replaced.
                _animationManager.play("Idle_Item");
			}//if
		}

		/// <summary>
		/// Moves the player into the respawn state. The fall and trap flags are cleared, the player
		/// is turned back to face right, and a fade starts on the main camera. The collider is
		/// re-enabled in case a trap fall turned it off.
		/// </summary>
		public override void showRebirth(){
			_physicCollider.enabled = true;
			_isFalling = _canMove = _isIdle = _isIdleUp = _isRun = false;
            _isTrapFall = _isFallingObstacle = false;
            _getFirstDown = false;
            tutorialDetector.resetTutoFlags();
			if (_isLeft){
                flipWithoutRestrict();
			}
            _animationManager.play("Rebirth");
            // The rebirth sound is delayed 0.5 s after the clip starts.
            Invoke("soundRebirth", 0.5f);
            Camera.main.GetComponent<Fade>().startFade(true, 1, 0);
        }
        
        private void soundRebirth()
        {
            _soundControllerEntity.play(WordEntityState.APPEAR, 2);
        }

		/// <summary>
		/// Bound in Update to button 9. DashFront plays when the dash goes the way the player
		/// faces; for example, getFlip 1 gives DashFront, and getFlip -1 gives DashBack. The
		/// DashMove component moves the body and the Haimrik_dashF case ends the dash.
		/// </summary>
		public void showDashRight(string isRigth){
	        if (avoidDash())
	        {
	            return;
	        }//if
            resetAttackState();
        	_isDashing = _canIdle = _canAttack = true;
            _isIdle = _isIdleUp = _isRun = _isAttack = _isAttackHand = false;
            _isMovingRight = true;
			_counterAttack = 0;

            _control.stopVibration();

			if(getFlip() > 0){
				_animationManager.play("DashFront");
			}else{
				_animationManager.play("DashBack");
			}
	        _soundControllerEntity.play(WordEntityState.TAUNT, 0);
			GetComponent<DashMove>().dashRight (getFlip());
		}

        public void showDashLeft(string isRigth)
        {
            if (avoidDash())
            {
                return;
            }
            resetAttackState();
            _isDashing = _canIdle = true;
            _isIdle = _isIdleUp = _isRun = _isAttack = _isAttackHand = false;
            _isMovingLeft = true;
            _counterAttack = 0;

            _control.stopVibration();

            if (getFlip() > 0)
            {
                _animationManager.play("DashBack");
            }
            else
            {
                _animationManager.play("DashFront");
            }
            _soundControllerEntity.play(WordEntityState.TAUNT, 0);
            GetComponent<DashMove>().dashLeft(getFlip());
        }

        /// <summary>
        /// One check shared by both dashes. A dash needs the player on the ground, free of every
        /// action, and allowed by _canDash.
        /// </summary>
        private bool avoidDash()
        {
            return _isFalling || !_canDash || !_isGrounded || _isDown || _isDamage || _isDashing || _isThrow || _isDying || _isDead || _isRespawn || _isJump || _isUsing || _doingAction || _isFailed || _isAppear || _isRebirth || _sniperMode.isAiming ||_isCutScene ||_isCover||_isDrowning;
        }

		/// <summary>
		/// Starts the drunk-help sequence and marks an action, so input does not move the player
		/// until a later clip clears it.
		/// </summary>
		public override void showFallingHelp() {
            _animationManager.play("Haimrik_DrunkHelpStart");
			_doingAction = true;
		}

		/// <summary>
		/// The impulse always points left and up, at (-300, 500), whichever way the player faces.
		/// </summary>
		public override void showFalling() {
            if (!canFalling) return;
                     
            canFalling = false;          
			_rigi.AddForce(new Vector2(-300f, 500f), ForceMode2D.Impulse);
            _animationManager.play("Haimrik_DrunkHelpFalling");			
		}

		public override void showAnimFalling() {
            _animationManager.play("Haimrik_FallingLoop");
		}
		
		public override void showAttackMasamba(){
            _animationManager.play("Haimrik_masambaDeath");
			_doingAction = true;
		}

		/// <summary>
		/// Prepares the player for a line of a level. It unmutes sounds, clears held items and
		/// attack state, stops the body, faces right, and plays Appear without the teleporter flag.
		/// Appear's completion then gives back control.
		/// </summary>
		public override void startInLevel(int startLine = 0){
            if (_soundControllerEntity == null)
            {
                _soundControllerEntity = GetComponent<WordEntitySounds>();
            }
            _soundControllerEntity.mute(false);
            cancelDash ();
			_canMove = false;
            _canStartTargetMode = false;
            _currentHandItem = null;
            _isDamage = _isDown = _isAttackHand = _isAttack = _isAttack2 = _isAttack3 = false;
            _overWord = null;
            _lockRight = _lockLeft = false;
            rigibody.velocity = Vector2.zero;
            _physicCollider.enabled = true;
            if (_isLeft)
            {
                flipWithoutRestrict();
            }
			showAppear (false);
            _sniperMode.enabled = false;
            _currentLine = startLine;
        }

		/// <summary>
		/// Cancelling the dash also sets _canMove false, so the player stays locked until something
		/// enables movement again.
		/// </summary>
		public override void finalice(){
            cancelDash ();
            _handCollision.reset ();
			_init = false;
			_canMove = false;
            _isDrowning = false;
		}

		/// <summary>
		/// Only hand equipment is placed in the hand. Other entity kinds are ignored.
		/// </summary>
		public override void setInitialEntity(WordEntity entity){
			if (entity.isHandEquipment()){
				putItemInHand (entity.ToHandEquipment());
			}
		}

		/// <summary>
		/// Teleporter appearances skip the sound. Movement, flip, down and damage stay off until
		/// the Appear clip completes.
		/// </summary>
		public void showAppear(bool isTeleporter){
			if (_soundControllerEntity != null && !isTeleporter) {
				_soundControllerEntity.play (WordEntityState.APPEAR, 0);
				}
			_physicCollider.enabled = true;
			_isDying = _isDead = _isDown = _isAttack = false;
            _isDashing = _isJump = _canDown = false;
            _canMove = _canFlip = _canDamage = false;
            _isIdle = _isIdleUp = _isRun = false;
            _isAppear = true;
            _getFirstDown = false;
            nameLifeBar.hide();
            if (_currentHandItem == null)
            {
	            _animationManager.play("Appear");
            }
            else
            {
                _animationManager.play("Appear_Item");
            }
        }
		
		/// <summary>
		/// Cover clears all other action flags. While _isCover is set, showIdle refuses, and the
		/// Cover case of animationCompleted is what clears it.
		/// </summary>
		public override void showCover(){
			if (_isDying || _isDead || _isRebirth) {
				return;
			}
			_isCover = true;
			_isDown = _isDashing = _isAttackHand = _isJump = false;
			_isAttack = _isAttack2 = _isAttack3 = false;
			_isThrow = _isIdle = _isIdleUp = _isRun = false;
			_animationManager.play("Cover");
		}

		private void hideEffect(){
			hitEffect.SetActive (false);
		}

		/// <summary>
		/// Applies a hit. Health drops by hitpoint, and the life bar shows what is left or hides at
		/// 0. Boss levels and normal levels differ only in how the dying clip and the effect are
		/// chosen. During Appear the health loss is applied but the method returns before any
		/// damage clip plays.
		/// </summary>
		public override void showDamage(WordEntity.Element damageType, int hitpoint = 1, bool showAnim = true){
            Debug.Log("<color=lime>show Damage</color>");
            if (_isDying || _isRebirth)
            {
                return;
            }
            Debug.Log("<color=lime>show 1</color>");
            //No entrar en estado de daño por ser atacado malignamente por habilidades después de renacer
            if (!_isAppear && !canDamage)
            {
                return;
            }
            Debug.Log("<color=lime>show 2</color>");
            if (hitEffect != null) {
				hitEffect.SetActive(true);
				Invoke("hideEffect", 0.3f);
			}
            _soundControllerEntity.play(WordEntityState.HURT, 0);
			_isDown = _isIdle = _isIdleUp = _isRun = _doingAction = false;
			_canFlip = true;
			resetAttackState ();
			// For example, health 12 and hitpoint 3 leave 9, which the life bar then shows.
			_health -= hitpoint;
            if (_isDown && _currentHandItem != null)
            {
                _currentHandItem.finalize();
                _currentHandItem = null;
            }
			if (_health > 0) {
				nameLifeBar.show (_health);
			} else {
				nameLifeBar.hide ();
			}
			_currentTypeDamage = damageType;
			_canMove = false;
           // In a boss level, death plays Dying only in Dragon_2, which restarts through the Dying
           // case. Every other boss level plays Death and restarts through the Death case.
           if(_levelsManager.currentLevel.isBossLevel){
				if (_health < 1) {
					_isDying = _isDead = true;
                    GameController.instance.gameStatsPlusValueDeath();
                    if (_sniperMode.enabled) {
						_sniperMode.endTargetModeByDeath("");
	                }
					throwHandItemByDead();
					SystemEffects.instance.showEffect(transform, _currentTypeDamage, _soundController.volEffect);
                    if(_levelsManager.currentLevel.levelName == "Dragon_2"){
						_animationManager.play("Dying");                                                 
					}else{
						_animationManager.play("Death");                           
					}
					_sniperMode.enabled = false;
				} else {
				    if (_isAppear)
	                {
	                    return;
	                }
	                if (!_sniperMode.isAiming)
	                {
	                    _animationManager.play("Damage");
	                }
	                else
	                {
	                    _animationManager.play(_currentHandItem.playerCustomAnimations
	                        .sniperModeDamageAnimation);
	                }
				}
			} else {
                // In a normal level, showDying already starts the Dying clip. Death is played over
                // it only when SystemEffects reports that no effect was shown.
                if (_health < 1)
                {
					
					_isDamage = false;
					showDying(true);
					_isDying = _isDead = true;
					if (_sniperMode.enabled) {
						_sniperMode.endTargetModeByDeath("");
					}
					throwHandItemByDead();
					var effectActivated = SystemEffects.instance.showEffect
                            (transform, _currentTypeDamage, _soundController.volEffect);
					if (!effectActivated)
					{
					    _animationManager.play("Death");
					}
                    _sniperMode.enabled = false;
				}
                else
                {
                    // _isDamage blocks jumping, dashing and attacking until the Damage clip
                    // completes or the player lands.
                    _isDamage = true;
                    if (_isAppear)
                    {
                        return;
                    }
                    SystemEffects.instance.showEffect(transform, _currentTypeDamage, _soundController.volEffect);
                    if (!_sniperMode.isAiming)
                    {
                        _animationManager.play("Damage");
                    }
                    else
                    {
                        _animationManager.play(_currentHandItem.playerCustomAnimations
                            .sniperModeDamageAnimation);
                    }
                }
			}

			_control.setVibration (0.5f);
		}
		
		/// <summary>
		/// The attacker is ignored. Both overloads behave the same.
		/// </summary>
		public override void showDamage(WordEntity.Element damageType, WordEntity attacker, int hitpoint = 1, bool showAnim = true){
			showDamage (damageType, hitpoint, showAnim);
		}
		
		public void showWalk(){
			_isRun = false;
			_animationManager.play("Walk");
		}

	    /// <summary>
	    /// Throwing needs the player on the ground, able to move, idle otherwise, and holding an
	    /// item that can be launched. The Throw case of animationCompleted gives movement back.
	    /// </summary>
	    public void showThrow(string message)
	    {
	        if (!_isGrounded || !_canMove || _isDead || _isDying || _isCutScene || _isAttack || _isAttackHand || _isThrow ||
	            _isDashing || _isRebirth || _isAppear || _isDamage || _isUsing || _isFailed || _isDown ||
	            _sniperMode.isAiming || _doingAction || _currentHandItem == null || !_currentHandItem.canBeLaunched)
	        {
	            return;
	        }
	        _soundControllerEntity.play(WordEntityState.THROW, 0);
	        _canMove = false;
	        _isThrow = true;
	        _animationManager.play("Throw");
	    }
	    
		/// <summary>
		/// After changeSpeed, _isChangedSpeed forces the clip to be chosen again even while already
		/// running, so walk or run matches the new speed.
		/// </summary>
		public override void showRun(){
			if (!_isChangedSpeed){
				if (_animationManager.currentAnimation == "Run" || _isRun){
					return;
				}
			}
			_isRun = true;
            if (_control != null)
			{
				_control.stopVibration ();
			}
			_isChangedSpeed = false;
			if (_currentHandItem == null)
			{
                // Speeds up to 250 use the walk clip. For example, 300 halved to 150 switches from
                // Run to Walk on the next call.
                if (_speed < 251)
                {
                    _animationManager.play("Walk");
                }else {
                    _animationManager.play("Run");
                }
	            
			} else if (_currentHandItem.hasCustomPlayerAnimations && _currentHandItem.playerCustomAnimations.hasCustomRunAnimation)
			{
                _animationManager.play(_currentHandItem.playerCustomAnimations.runAnimation);
			}
			else {
				_animationManager.play("Run_Item");
			}
		}

		/// <summary>
		/// Jumping needs the player grounded or on a platform and free of every action. The state
		/// flags go false before the force is applied, so landing can restore them.
		/// </summary>
		public override void showJump(string message=""){
			if (!_canJump || _isDashing || _isFailed || _isDown || _isAttack || _isAttackHand || _isDead || _isJump || _isDamage || _isDying || _isAppear || _isRebirth || _isUsing || _isThrow || _sniperMode.isAiming || (!_isGrounded && !_isPlatform) || _doingAction || _isFallingObstacle ||_isDrowning) {
				return;
			}
			_isJump = true;
			_isGrounded = _isIdle = _isIdleUp = _isRun = false;
			_animationManager.play("JumpStart");
            _soundControllerEntity.play(WordEntityState.JUMPING, 0);
			// Sideways momentum is added only when moving in an unlocked direction. 15 times the
			// facing sign is used rather than the input, so a jump pushes the way the player
			// faces.
			if ((_isMovingLeft && _lockLeft) || (_isMovingRight && _lockRight)) {
				_movement.applyForce(0, JUMP_POWER, true);
			} else if (_inputX == 0) {
				_movement.applyForce(0, JUMP_POWER, true);
			} else {
                _movement.applyForce(15*Mathf.Sign(getFlip()), JUMP_POWER, true);
			}
		}
		
		/// <summary>
		/// The Y button does one thing, in this order of priority: the action zone, then using the
		/// held item, then attacking.
		/// </summary>
		private void selectUseOrAttack(string message){
            //Control with interactive x
            if (_inActionZone)
            {
                activateActionZone();
            }
            else if (_currentHandItem != null)
            {
                if (_currentHandItem.canActivateUse(_overDanger) && !_isDashing && !_isThrow)
                {
                    // Use needs the player to face the danger. For example, a player at x 2 facing
                    // right with the danger at x 5 qualifies, and the same player facing left
                    // attacks instead.
                    if ((transform.position.x < _overDanger.position.x && !_isLeft) || (transform.position.x > _overDanger.position.x && _isLeft))
                    {
                        // The use runs only after the square process completes, which then calls
                        // showUseItem. Letting go of the button early reaches cancelUseOrAttack.
                        _processButtons.playSquareProcess(1, showUseItem);
                        _showingProcessButton = true;
                        setCanMove(false);
                    }
                }
                else
                {
                    initAttack("");
                }
            }
            else
            {
                initAttack("");
            }
		}

        /// <summary>
        /// Undoes only a process that was shown. A plain button release with nothing pending
        /// changes nothing.
        /// </summary>
        private void cancelUseOrAttack(string parameter)
        {
            if (_showingProcessButton)
            {
                _processButtons.cancelAnimations();
                setCanMove(true);
                _showingProcessButton = false;
                _doingAction = false;
                _canFlip = true;
            }
        }

        /// <summary>
        /// Runs when the hold process ends, so it checks the state and facing again, since they may
        /// have changed during the hold. If those checks fail it falls back to an attack.
        /// </summary>
        private void showUseItem()
        {
            //Control with interactive x
            if (!_isGrounded || _isDashing || _isThrow || _isDying || _isDead || _isDown || _isUsing) {
                return;
            }
            if (_currentHandItem != null && _overDanger != null && _overDanger.entitiesData[0].entity.isLive){
                if ((transform.position.x < _overDanger.position.x && !_isLeft) || (transform.position.x > _overDanger.position.x && _isLeft))
                {
                    _canJump = true;
                    _isUsing = false;
                    _detectCollision.stopMovement = false;
                    _currentHandItem.activateUse(_overDanger);

                    _currentHandItem.deactivateUse();
                    _currentHandItem = null;
                    _isIdle = _isIdleUp = _isRun = false;

                    tutorialDetector.tutorialF(false);

                    if (_currentHandItem != null &&
                        _currentHandItem.hasCustomPlayerAnimations &&
                        _currentHandItem.playerCustomAnimations.hasCustomUsingAnimation)
                    {
                        _animationManager.play(_currentHandItem.playerCustomAnimations.usingAnimation);
                    } else
                    {
                        showIdle();   
                    }
                    
                }else{
                    initAttack("");
                }
			}else{
                initAttack("");
			}
	    }

        /// <summary>
        /// _canDash is turned off before the guard, so even a refused activation blocks dashing
        /// until something re-enables it.
        /// </summary>
        public override void activateActionZone()
        {
            this._canDash = false;
            if (_isDying || _isDead || _doingAction || _isDashing || _isDamage || _sniperMode.isAiming || _isThrow || _isAttackHand || _isAppear)
            {
                return;
            }//if
            // The winch always makes the player face right before playing Winch_Start. The chain
            // ends in the Winch_End case.
            switch (_currentActionZone)
            {
                case ActionZones.WINCH:
                    if (_isLeft)
                    {
                        setFlip();
                    }
                    _animationManager.play("Winch_Start");
                    _doingAction = true;
                    _canFlip = _isIdle = _isIdleUp = _isRun = false;
                    break;
                case ActionZones.ENTITY_PICKER_COLLECTOR:                    
                    Debug.Log("PLAYER INGAME - ENTITY PICKER");
                    break;
            }
            // Artifacts are handled after the zone switch. An artifact that refuses the current
            // item plays a failure clip and locks movement.
            if (_currentArtifact != null)
            {
                if (!_currentArtifact.canUse(_currentHandItem))
                {
                    setCanMove(false);
                    showFailedAnimation("");
                    return;
                }
                ArtifactPlayerUsageData artifactUsageData = _currentArtifact.use(this, _currentHandItem);
                _customAnimationName = artifactUsageData.playerAnimation;
                _animationManager.play(_customAnimationName);
                // A timed hold is shown only when the use succeeded and has a duration. The
                // artifact's finalizedPlayerProcess receives its completion, and the clip's end
                // clears _doingAction in animationCompleted.
                if (artifactUsageData.useSucessfull && artifactUsageData.usingTime > 0)
                {
                    _processButtons.playSquareProcessTime(artifactUsageData.usingTime, _currentArtifact.finalizedPlayerProcess);
                    _showingProcessButton = true;
                    this.tutorialDetector.tutorialF(false);
                }//if
                _doingAction = true;
                _canFlip = _isIdle = _isIdleUp = _isRun = false;
            }//if
			
		}

		/// <summary>
		/// Returns false when no zone delegate is set.
		/// </summary>
		private bool executeActionDelegate(){
			if (_actionDelegate != null) {
				return _actionDelegate ();
			}
			return false;
		}
        
	    public override void finalizeDoingAction()
	    {
            _doingAction = _isIdle = _isIdleUp = false;
        }

        /// <summary>
        /// Completion and failure both dismiss the hold process and give back movement.
        /// </summary>
        public override void currentArtifactUseCompleted()
        {
            cancelUseOrAttack(string.Empty);
        }

	    public override void currentArtifactUseFailed()
	    {
            cancelUseOrAttack(string.Empty);
        }


        /// <summary>
        /// Only cancels pending calls to itself. initAttack schedules it 1 s after each combo
        /// press.
        /// </summary>
        void showTestAttack(){
			CancelInvoke ("showTestAttack"); 
		}

        /// <summary>
        /// Weapons with their own attack clips skip the combo. Otherwise each press adds to
        /// _counterAttack, and a clip starts only on the first press of a combo. Whether the combo
        /// goes on is decided in animationCompleted from the count reached.
        /// </summary>
        private void initAttack(string message)
        {
            if (!_canAttack || _isDamage || _isAppear || _isThrow || _isDown || _isDashing || _isCover || _isRebirth ||
                _isDying || _isUsing || _isFailed || _sniperMode.isAiming || _inCustomAttackAnimation || _inCustomUpAttack || _doingAction || _isFalling)
            {
                return;
            }
            //Pregunta por las habilidades raras.            
            if (_currentHandItem != null && _currentHandItem.hasCustomPlayerAnimations &&
                _currentHandItem.playerCustomAnimations.hasCustomAttackAnimation)
            {
                if (_currentHandItem.canActivateCustomAttack())
                {
                    // Some ranged weapons are hidden during the attack clip. Their sprite is shown
                    // again when the clip ends or when the player lands.
                    if (_currentHandItem.isLongRangeWeapon() &&
                        _currentHandItem.ToLongRangeWeapon().hideWeaponInAttackAnimation)
                    {
                        _currentHandItem.GetComponentInChildren<SpriteRenderer>().enabled = false;
                    }
                    _isAttack =_inCustomAttackAnimation = true;
                    _isIdle = _isIdleUp = _isRun = false;
                    if (_inputX == 0 && _inputY > 0 &&
                        _currentHandItem.playerCustomAnimations.hasCustomUpAnimation)
                    {
                        _animationManager.play(
                            _currentHandItem.playerCustomAnimations.sniperModeAttackUpAnim);
                        _inCustomUpAttack = true;
                    }
                    else
                    {
                        _animationManager.play(_currentHandItem.playerCustomAnimations.attackAnimation);
                    }

                }
                return;
            }//if


            // Combo attacks need the player on the ground and not jumping.
            if (!_isGrounded || _isJump)
            {
                return;
            }//if
            _counterAttack++;
            CancelInvoke("showTestAttack");
            // Presses beyond the third still raise the counter but start nothing. Any count of 3
            // or more ends the combo at the final clip.
            if (_counterAttack < 4)
            {

                //Para arma cuerpo a cuerpo
                if (_currentHandItem != null && _currentHandItem.registerDamage)
                {
                    // Later presses only keep the item's damage active. The animation chain is not
                    // restarted while _isAttack is set.
                    _currentHandItem.activateDamage(true);
                    if (!_isAttack)
                    {
                        _isAttack = true;
                        _isIdle = _isIdleUp = _isRun = false;
                        _animationManager.play("Attack1");
                    }
                }else if (!_isAttackHand)
                {
                    _isAttackHand = true;
                    _isIdle = _isIdleUp = _isRun = false;
                    _animationManager.play("AttackHand1");
                    _handCollision.gameObject.SetActive(true);
                    _handCollision.generateDamage();
                }
                // The attack sound plays on the first press only. The chained clips play their own
                // sounds with higher indices.
                if (_counterAttack == 1)
                {
                    _soundControllerEntity.play(WordEntityState.ATTACK, 0);
                }
                Invoke("showTestAttack", 1);
            }
        }
        

		/// <summary>
		/// The item is launched only when something is parented under the hand. The force is 500 in
		/// the facing direction and 100 up, with a spin from Random.Range(-360, -720) times the
		/// facing sign. The hand state is cleared either way.
		/// </summary>
		public override void throwItem(){
			if (hand.transform.childCount > 0) {
				Vector2 throwForce = new Vector2(500*Mathf.Sign(transform.localScale.x), 100);
				float throwAngle = Mathf.Sign(transform.localScale.x)*UnityEngine.Random.Range (-360,-720);
                if (_currentHandItem != null)
                {
                    _currentHandItem.startLaunchSettings(throwForce,throwAngle, true);	
                }				
			}
            _sniperMode.enabled = false;
            _currentHandItem = null;
            _canStartTargetMode = _inCustomAttackAnimation = _inCustomUpAttack = _isIdle = _isIdleUp = _isRun = false;
            _canIdle = true;
            _counterAttack = 0;
		}

        private void throwHandItemByDead(){
			if (hand.transform.childCount > 0) {
				Vector2 throwForce = new Vector2(0, _accelerationRunning);
				float throwAngle = Mathf.Sign(transform.localScale.x) * UnityEngine.Random.Range (-360,-720);
			    if (_currentHandItem != null)
			    {
			        // On death the item is released with no force, only a spin.
			        _currentHandItem.startLaunchSettings(Vector2.zero, throwAngle, true);	
			    }
					
			}
		}
        
		/// <summary>
		/// The factor compounds over calls. For example, 300 times 0.5 gives 150, and times 0.5
		/// again gives 75.
		/// </summary>
		public override void changeSpeed(float multiplicator){
			_speed *=  multiplicator;
			_isChangedSpeed = true;
        }

        /// <summary>
        /// Ducking does something only over a word. It starts the triangle process and blocks
        /// jumping. downPressCompleted stays false until set from outside, and cancelDown reads it
        /// to tell an early release.
        /// </summary>
        public void showDown(string parameter)
        {
	        if (_isAttack || _isAttackHand || _isThrow || _isDashing || _isDown || _isJump || _isCover || !_canDown ||
	            _isFailed || _isMovingLeft || _isMovingRight || _sniperMode.isAiming || _isDying || _isDead)
	        {
	            return;
	        }
	        if (_overWord != null)
	        {
	            Debug.Log("<color=magenta> Entro a activar el showDown </color>");
	            _canJump = false;
	            _isIdle = _isIdleUp = _isRun = false;
	            _isDown = true;
	            _soundControllerEntity.play(WordEntityState.WAIT, 0);
	            if (!_isMounting)
	            {
	                _animationManager.play("Down");
	            }
	            else
	            {
	                _animationManager.play("Haimrik_upMasambaRideDown");
	            }
	            downPressCompleted = false;
	            _processButtons.playTriangleProcess(1);
	        }
	    }

	    /// <summary>
	    /// Releasing before the duck process completes undoes the duck. After completion the duck
	    /// stays, and the Down clip's end clears it.
	    /// </summary>
	    public void cancelDown(string parameter)
	    {
	        Debug.Log("<color=red>cancelDown</color>");
	        if (!_isDown)
	        {
	            return;
	        }
	        Debug.Log("<color=red>cancelDown 1 downPressCompleted:</color>" + downPressCompleted);
	        if (!downPressCompleted)
	        {
	            Debug.Log("<color=red>cancelDown 2</color>");
	            _soundControllerEntity.stopSound();
	            _isDown = false;
	            if (!_isCutScene)
	            {
	                _canJump = true;
	            }
	            _canMove = true;
	            _processButtons.cancelAnimations();
	            showIdle();
	        }
	    }
	    
		public override void cancelDash(){
			GetComponent<DashMove> ().cancelMovementDash ();
            _canMove = false;
			_canDash = true;
		}

		/// <summary>
		/// Takes the entity offered by the word under the player, given the held item. Providers
		/// that return nothing produce a failure. Hand equipment goes into the hand, magic is
		/// invoked once and dropped, and a mount puts the player into mounted mode.
		/// </summary>
		public override void activateWord(){
			if(_overWord==null && !_isDown){
				return;
			}
			
			if (_overWord == null) {
				return;
			}

            GeneralInformation.instance.itemPlayer ();

            var wordEntity = _overWord.activateWord(_currentHandItem);
           
			// For example, a provider with a non-supply first entity costs the player the held
			// item as well as playing the failure clip.
			if (_overWord.isProvider() && wordEntity == null){
				_animationItem.itemFail();
				if (_overWord.entitiesData != null && _overWord.entitiesData.Length > 0 && !_overWord.entitiesData[0].entity.isSupply()) {
					discardHandItem();
				}
                showFailedAnimation(_overWord.text);
				_isFailed = true;
                _isDown = false;
                _soundControllerEntity.play(WordEntityState.USE_FAILED, 0);
                
				return;
			}

		    if (wordEntity == null)
		    {
		        return;
		    }
		    if (wordEntity.isHandEquipment()){
				// Picking up the item already held returns before the taken handler runs.
				if (wordEntity.ToHandEquipment () == _currentHandItem){

					return;
				}
				putItemInHand (wordEntity.ToHandEquipment ());
			}else if (wordEntity.isMagic()){
				discardHandItem();
				_currentMagic = wordEntity.ToMagic ();
				_currentMagic.invoke ();
				_currentMagic = null;
			}else if (wordEntity.isMount()){
				_currentMount = wordEntity.ToMount();
				setMounthMode(true);
			}
		    if (_wordTakenHandler != null)
		    {
                _wordTakenHandler(_overWord);
		    }

		}

        /// <summary>
        /// Mud and gunpowder words get their own failure clips. Each has a case in
        /// animationCompleted that gives back movement.
        /// </summary>
        private void showFailedAnimation(string wordText)
        {
            switch(wordText)
            {
                case "mud":                    
                    _animationManager.play("FailedMud");
                    break;
                case "gunpower":
                    _animationManager.play("FailedGunPower");
                    break;
                default:
                    _animationManager.play("Failed");
                    break;
            }
        }

	/// <summary>
	/// Any previous item is finalized first. The new one is parented to the hand, takes the hand's
	/// scale and sits at its origin.
	/// </summary>
	public override void putItemInHand (HandEquipment handEquipment){
			discardHandItem ();
			_currentHandItem = handEquipment;
            _currentHandItem.gameObject.transform.parent = hand.gameObject.transform;
            Vector3 theCurrentScale = _currentHandItem.gameObject.transform.localScale;
            theCurrentScale.x = 1f;
            _currentHandItem.gameObject.transform.localScale = hand.transform.localScale;
            _currentHandItem.gameObject.transform.localPosition = Vector3.zero;

			if (_wordTakenHandler != null) {
				_wordTakenHandler (_overWord);
			}

            // Sniper mode is tied to the held item: it is enabled only for long-range weapons that
            // allow it.
            if (_currentHandItem.isLongRangeWeapon() && _currentHandItem.ToLongRangeWeapon().canEnableSniperMode)
            {
                _sniperMode.enabled = true;
            }
            else
            {
                _sniperMode.enabled = false;
            }
		}

		public override void showFailedSummonEntity(){
			_animationManager.play("Failed");
			_isFailed=true;
			_isDown = false;
		}

		/// <summary>
		/// Finalizing the item also clears the permission to start target mode.
		/// </summary>
		public override void discardHandItem(){
            if (_currentHandItem != null)
            {
                _currentHandItem.finalize();
                _currentHandItem = null;
                _canStartTargetMode = false;
            }
		}
		
		/// <summary>
		/// While mounted, the body is kinematic and movement, down and jump are off. Dismounting
		/// reverses all three.
		/// </summary>
		private void setMounthMode(bool option){
			_isMounting = option;
			_rigi.isKinematic = option;
			_canMove = _canDown = _canJump = !option;
		}

		public override void activateSniper(bool isActivate){
			_sniperMode.enabled = isActivate;
		}

		/// <summary>
		/// Knocks the player back with a (±500, 500) impulse in the facing direction. The clip is
		/// played on the Animator directly, not through the StateManager. In town, a mid-jump hit
		/// is ignored.
		/// </summary>
		public override void showFallingByObstacle(){
            if (_isFallingObstacle || _isDamage || _isDying || _isDead)
            {
                return;
            }
            if (_modeTown && _isJump) {
                return;
            }
            Debug.Log("<color=yellow> paso al showFallingByObstacle </color>");
            _isFallingObstacle = _isDashing = true;
            oi.Play("Galdano_dashF");
            _soundControllerEntity.play(WordEntityState.HURT, 0);
			_isRun  = _isIdleUp  = _isIdle  =  false;
            _rigi.AddForce(new Vector2((_isLeft ? -500 : 500), 500), ForceMode2D.Impulse);
			_newSpeed = 0;
		}

        /// <summary>
        /// Same as the overload above but with a force given by the caller, no sound, and no town
        /// check.
        /// </summary>
        public override void showFallingByObstacle(Vector2 fallingForce, System.Action<string> callback = null)
        {
            if (_isFallingObstacle || _isDamage || _isDying || _isDead)
            {
                return;
            }
            _isFallingObstacle = _isDashing = true;
            oi.Play("Galdano_dashF");
            _isRun = _isIdleUp = _isIdle = false;
            _rigi.AddForce(fallingForce, ForceMode2D.Impulse);
            _newSpeed = 0;
        }

		public override void showMountIdle(){
			if(_isDying || _isDead){
				return;
			}
            _animationManager.play("Mount_Idle");
        }

		public override void showMountRun(){
			if(_isDying || _isDead){
				return;
			}
            _animationManager.play("Haimrik_upMasambaRide");
        }

		public override void playItemFusion(Sprite newImage, Sprite oldImage, Sprite resultImage, Color colorNewImg,
            Color colorOldImg, Color colorResultImg, bool newIsHori, bool oldIsHori, bool resulIsHori){
            _animationItem.itemFusion(newImage, oldImage, resultImage, colorNewImg, colorOldImg, colorResultImg, newIsHori, oldIsHori, resulIsHori);
		}

		public override void playItemReplace(Sprite newImage, Sprite oldImage, Color imgNewColor, Color imgOldColor, bool newIsHori, bool oldIsHori){
			_animationItem.itemReplace(newImage, oldImage, imgNewColor, imgOldColor, newIsHori, oldIsHori);
		}

		public override void playItemObtained(Sprite miniImage, Color imgColor, bool isHorizontal){
			_animationItem.itemObtained (miniImage, imgColor, isHorizontal);
		}

	    /// <summary>
	    /// Landing on a Floor resets the jump, platform and damage flags. Outside town, and when no
	    /// zoom, cover or trap fall is active, it also gives movement back. A FloorLine on the
	    /// floor records which line the player is on now.
	    /// </summary>
	    public override void OnCollisionEnter2D(Collision2D col)
	    {
            if (col.gameObject.tag == "Floor")
            {
                Debug.Log("<color=yellow>Toco suelo 1 ---> </color>"+ col.gameObject.name);
                if (_isJump)
                {
                    _soundControllerEntity.play(WordEntityState.LANDING, (int)currentTypeOfStep);
                }
                _isPlatform = false;
                _isGrounded = true;
                _isJump = false;
                if (_isDamage) {
                    _isDamage = false;
                }

                if (!_gameController.isTown && !_initZoom && !_isCover && !_isTrapFall)
                {
                    _canMove = true;
                }
                    

                //esto es para saber en que linea caiste de la trampa
                if (col.gameObject.GetComponent<FloorLine>() != null)
                {
                    _currentLine = col.gameObject.GetComponent<FloorLine>().lineId;
                }
	            
                //Customizacion de animaciones.
                if (_inCustomAttackAnimation)
                {
                    // A custom attack that was airborne ends on landing, and the weapon sprite
                    // comes back.
                    _inCustomAttackAnimation = false;
                    resetAttack();
                    if (_currentHandItem != null)
                    {
                        _currentHandItem.GetComponent<SpriteRenderer>().enabled = true;
                    }
                }
	        }

			// Landing from a jump or dash on a Platform marks the player as on a platform rather
			// than grounded. showJump accepts either. Velocity is cancelled except during a dash,
			// so the dash keeps its motion.
			if (col.gameObject.tag == "Floor" || col.gameObject.tag == "Platform") {
				if ((_isJump || _isDashing)) {
                    Debug.Log("<color=yellow>Toco suelo 2</color>");
					if (col.gameObject.tag == "Platform") {
						_isPlatform = true;
						_isGrounded = false;
					}
					_isJump = false;
					if (_isDamage) {
						_isDamage = false;
					}
                    if (!_isDashing) { 
                    _movement.cancelVelocity ();
					}
				}
			}
		}

		/// <summary>
		/// Leaving a Floor marks the player as not grounded only while jumping or dashing. Walking
		/// off an edge is picked up instead by the fall logic.
		/// </summary>
		void OnCollisionExit2D(Collision2D col){
			if (_isAppear || _isRebirth) {//paso esto por que si hacia una trampa por debajo y me mataba en el aire se mataba pero no volvia a caer por que quedaba _isGrounded en TRUE!!
				return;
			}
            if (col.gameObject.tag != "Floor")
            {
                return;
            }
			if ((_isJump || _isDashing) ) {				
                Debug.Log("<color=yellow>OnCollisionExit2D para colocarl el _isGrounded en false</color>");
                _isGrounded = false;
			}
		}

		void OnCollisionStay2D(Collision2D col){
			if (col.gameObject.tag == "Floor") {
				// The grounded state is restored while touching a Floor and not rising. For
				// example, a player sliding down with velocity.y -2 and _isFalling set is grounded
				// again and stops falling.
				if (_rigi.velocity.y > 0 || (_isGrounded && !_isFalling) ){
					return;
				}
                Debug.Log("<color=yellow>OnCollisionStay2D para colocarl el _isGrounded en true</color>" + _isGrounded);
				_isGrounded = true;
				_isFalling = false;
			}
			if (col.gameObject.tag == "Platform") {
				_isPlatform = true;
			}
		}

		/// <summary>
		/// The camera zoom freezes the player and cancels any dash. finishedZoomCameraEffect gives
		/// movement back.
		/// </summary>
		public override void initZoomCameraEffect(){
            _initZoom = true;
			_canMove = false;
			cancelDash ();
		}

		public override void finishedZoomCameraEffect(){
            _initZoom = false;
			_canMove = true;
		}
        
		public override void showCannonIdle() {
            _animationManager.play("Haimrik_torchIdle");
        }
		
		public override void showCannonUsing() {
            _animationManager.play("Haimrik_torchAttack");
        }

		/// <summary>
		/// These handlers are called when the player is over a danger, is over a word, or takes a
		/// word; they notify the HUD.
		/// </summary>
		public override void setTutorialWordsHandlers(Action<Word> overDangerHandler, Action<Word> overWordHandler, Action<Word> wordTakenHandler)
	    {
			_overDangerHandler = overDangerHandler;
			_overWordHandler = overWordHandler;
			_wordTakenHandler = wordTakenHandler;
		}

		/// <summary>
		/// Teleports to another line. Items are hidden, dashing is off, velocity is zeroed, and
		/// Appear plays without sound. After it, _isLeft matches isLeftTeleporter; for example, a
		/// left teleporter turns a right-facing player left.
		/// </summary>
		public override void changeLine(int newLineIndex, bool isLeftTeleporter, bool flip){
			if (_isDying) {
				return;
			}
			hideItemsHands ();

			if((!isLeftTeleporter && _isLeft) || (isLeftTeleporter && !_isLeft)){
                flipWithoutRestrict();
            }

			_canDash = false;
			GetComponent<DashMove>().cancelMovementDash();
			GetComponent<DashMove>().canForceDash = false;


			_currentLine = newLineIndex;
			_control.stopVibration ();

			_animationItem.cancelAnimations ();

			rigibody.velocity = Vector2.zero;

			showAppear (true);
		}

		/// <summary>
		/// While a conversation runs, the player is frozen and idle.
		/// </summary>
		public override void startConversation(){
			setCanMove(false);
			showIdle ();
			_isInConversation = true;
		}

		public override void endConversation(bool playerMove){
			Debug.Log("<color=blue> Entro a llamar el endConversation del player ingame </color>");
			_isIdle = _isIdleUp = _isRun = false;
			// Movement is enabled only when playerMove is false. Passing true keeps the player
			// locked after the conversation.
			setCanMove(!playerMove);
			showIdle ();
			_isInConversation = false;
		}

		/// <summary>
		/// Returns one JSON member named after the object. The invariant culture keeps decimal
		/// points. The lower-cased bool gives true or false, for example "Player": {"health": 12,
		/// ..., "modeTown": false}.
		/// </summary>
		public string data(){
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"{0}\": {{\"health\": {1}, \"speed\": {2}, \"JUMP_POWER\": {3}, \"positionX\": {4}, \"positionY\": {5}, \"modeTown\": {6}}}", this.name, _health, _speed, JUMP_POWER, transform.position.x, transform.position.y, _modeTown.ToString().ToLower());
		}

		/// <summary>
		/// Target mode is refused during any action or while off the ground.
		/// </summary>
		public override bool canStartSniperMode(){
			if (_isAttack || _isDamage || _isDying || _isDead || _isDown || _isDashing || _isAppear || _isRebirth || _doingAction || _isThrow || _isJump || !_isGrounded) {
				return false;
			}
			return true;
		}

		public override void showRisingUp()
		{
			_animationManager.play("Haimrik_risingUp");
		}

		/// <summary>
		/// Movement is locked even when the celebration clip is refused, so a dead or dying player
		/// stays locked.
		/// </summary>
		public override void showCelebration(){
			setCanMove(false);
			if (_isDead || _isDying || _isRebirth) {
				return;
			}
			_animationManager.play("Celebration");
		}

		/// <summary>
		/// Stores the zone and its delegate. activateActionZone and the Winch_Start case use them.
		/// </summary>
		public override void setActionZone(ActionZones action, Func<bool> actionDelegate, ScenaryEntity entityReference){
			_currentActionZone = action;
			_inActionZone = true;
			_actionDelegate = actionDelegate;
			_currentScenaryEntity = entityReference;
		}
		
		public override void disableActionZone(){
			_inActionZone = false;
			_currentActionZone = ActionZones.NONE;
			_actionDelegate = null;
			_currentScenaryEntity = null;
        }

        /// <summary>
        /// Enters an action zone for the artifact and shows its tutorial prompt. disableArtifact
        /// reverses both.
        /// </summary>
        public override void setArtifact(Artifact artifact, ActionZones actionZone = ActionZones.NONE)
        {
            _currentArtifact = artifact;
            _inActionZone = true;
            this.tutorialDetector.tutorialF(true);
        }//setArtifact

        public override void disableArtifact()
        {
            _currentArtifact = null;
            _inActionZone = false;
            this.tutorialDetector.tutorialF(false);
        }//disableArtifact

        public bool isWalk
        {
	        // The getter also stores the result, so reading it keeps _isWalk current.
	        get { _isWalk = (Mathf.Abs(_inputX) > 0); return _isWalk; }
            set { _isWalk = value; }
        }

        public bool lockRight
        {
			get { return _lockRight; }
			set { _lockRight = value; }
		}

		public bool lockLeft
        {
			get { return _lockLeft; }
			set { _lockLeft = value; }
		}

		public int currentLine{
			get {
				return _currentLine;
			}
		}

	    //Getter de word y delegados que le avisan al HUD cuando pasa por los getters y setters.
	    public Word overWord
	    {
	        get { return _overWord; }
	        // Setting the word, even to null, notifies the HUD handler when one is set.
	        set
	        {
	            _overWord = value;
	            if (_overWordHandler != null)
	            {
	                _overWordHandler(value);
	            }
	        }
	    }
		public bool isMovingRight {
			get {
				return _isMovingRight;
			}
		}

		public bool isMovingLeft {
			get {
				return _isMovingLeft;
			}
			set {
				_isMovingLeft = value;
			}
		}

        public override void customAttackTrigger()
        {
            if (_currentHandItem != null)
            {
                _currentHandItem.activateCustomAttack();
            }
        }

	    public bool isActiveMovement
	    {
	        set { _isActiveMovement = value; }
            get { return _isActiveMovement; }
	    }

	    public bool isRun
	    {
	        set { this._isRun = value; }
            get { return _isRun; }
	    }

		/// <summary>
		/// Enabling movement clears the transient flags. Jump comes back outside cutscenes, while
		/// attack, dash and down come back only outside town mode. Disabling clears all of them,
		/// including the direction flags. Both paths end in showIdle.
		/// </summary>
		public override void setCanMove(bool value){
			_canMove = value;

            if (_canMove)
			{
				_isIdle = _isIdleUp = _isRun = _isFailed = false;
				if (!_isCutScene)
				{
					_canJump = _canDash = true;
				}
	            _canAttack = _canDash = _canDown = _modeTown ? false : true;
			} else
            {
				_isMovingLeft = _isMovingRight = false;
				_canJump = _canAttack = _canDash = _canDown = _isJump =  false;
			}
			showIdle ();
		}

		/// <summary>
		/// Opening pause in a level cancels a duck and its process, and gives back jump and
		/// movement unless a zoom or cover keeps them locked. Aiming always ends.
		/// </summary>
		public override void pauseActivated(bool pauseOpen){
			_isPaused = pauseOpen;
            if (_sniperMode.enabled && _sniperMode.isAiming)
            {
                _sniperMode.endSniperMode();
			}
            if (pauseOpen && (!_modeTown)) {
                if (_isDown)
                {
                    _soundControllerEntity.stopSound();
                }
                _isDown = false;
                if (!_isCutScene && !_initZoom)
                {
                    _canJump = true;
                }
                if (!_initZoom && !_isCover) {
                    _canMove = _canDash = true;
                }
                _processButtons.cancelAnimations();
            }
        }

        public float inputX
	    {
	        get { return _inputX; }
	    }

		public float inputY
	    {
	        get { return _inputY; }
	    }

		public bool canJump
	    {
			get { return _canJump;}
			set { Debug.Log("Va a cambiar el can jump!!! "+value);  _canJump = value;
			 Debug.Log("Va a cambiar el can jump, quedo: "+_canJump);
			}
	    }

		public bool isDashing
	    {
			get { return _isDashing; }
			set { _isDashing = value; }
	    }

		/// <summary>
		/// Sets how Update turns vertical input into horizontal movement on stairs. vel gives the
		/// direction multiplier.
		/// </summary>
		public override void mixMove(bool value, float vel) {
			_mixInputMovement = value;
			_sentToMoveStair = vel;
		}

        /// <summary>
        /// Chase sounds use the current step type. Other animation sounds go to the sound component
        /// on the Animator object, when it has one.
        /// </summary>
        public override void enterToPlaySoundWalk(WordEntityState stateSound)
        {
            if (stateSound == WordEntityState.CHASE)
            {
                _soundControllerEntity.play(WordEntityState.CHASE, (int)currentTypeOfStep);
            }
            else if (oi.GetComponent<WordEntitySounds>() != null)
            {
                oi.GetComponent<WordEntitySounds>().play(stateSound, 0);
            }
        }

	    public bool canDown
	    {
			get { return _canDown; }
			set { _canDown = value; }
	    }

		public bool isCover
	    {
			get { return _isCover; }
			set { _isCover = value; }
	    }

		public HandEquipment currentHandItem
	    {
			get { return _currentHandItem; }
			set { _currentHandItem = value; }
	    }

		public bool modeTown
	    {
			get { return _modeTown; }
			set { _modeTown = value; }
	    }

		public Word lastWordOver
	    {
			get { return _lastWordOver; }
			set { _lastWordOver = value; }
	    }

		public bool isTrapFall
	    {
			get { return _isTrapFall; }
			set { _isTrapFall = value; }
	    }

		public bool isGrounded
	    {
			get { return _isGrounded; }
			set { _isGrounded = value; }
	    }

		public bool getFirstDown
	    {
			get { return _getFirstDown; }
			set { _getFirstDown = value; }
	    }

		public Rigidbody2D rigibody
		{
			get { return _rigi; }
		}
		
		public bool isDying{
			get { return _isDying; }
		}

		public int health{
			get { return _health; }
			// Caps health at 12 but allows any lower value. For example, 15 becomes 12 and -3
			// stays -3.
			set { _health = value >= 12 ? 12 : value; }
		}
		
		public DetectCollision detectCollision{
			get { return _detectCollision; }
		}
		
		public ScenaryEntity currentScenaryEntity{
			get {
				return _currentScenaryEntity;
			}
		}

        public bool isCutScene
	    {
            set { _isCutScene = value; }
            get { return _isCutScene; }
	    }

        /// <summary>
        /// Writes _canMove directly, without the flag resets and idle that setCanMove performs.
        /// </summary>
        public bool onlyCanMove
	    {
            set { _canMove = value; }
            get { return _canMove; }
	    }
		
		public bool isLeft{
			get { return _isLeft; }
			set { _isLeft = value; }
		}

		public bool inCustomAttackAnimation
		{
			get { return _inCustomAttackAnimation; }
			set { _inCustomAttackAnimation = value; }
		}

		public bool isAttack{
			get { return _isAttack; }
			set { _isAttack = value; }
		}

		public bool isAttackHand{
			get { return _isAttackHand; }
			set { _isAttackHand = value; }
		}

		public bool isThrow{
			get { return _isThrow; }
			set { _isThrow = value; }
		}

		public bool canIdle{
			get { return _canIdle; }
			set { _canIdle = value; }
		}

		public bool isDead{
			get { return _isDead; }
		}

		public StateManager animationManager{
			get { return _animationManager; }
		}

		public bool isIdle{
			get { return _isIdle; }
			set { _isIdle = value; }
		}

		public SniperMode sniperMode{
			get { return _sniperMode; }
		}

		public bool canFlip{
			get { return _canFlip; }
			set { _canFlip = value; }
		}

		public bool isJump{
			get { return _isJump; }
			set { _isJump = value; }
		}

		public float speed{
			get { return _speed; }
			set { _speed = value; }
		}

		public bool isAppear{
			get { return _isAppear; }
			set { _isAppear = value; }
		}

		public bool doingAction{
			get { return _doingAction; }
			set { _doingAction = value; }
		}

		public bool canDamage{
			get { return _canDamage; }
			set { _canDamage = value; }
		}

		public bool canDash{
			get { return _canDash; }
			set { _canDash = value; }
		}

		/// <summary>
		/// Alive means health above 0. Killing always drops it to 0 or below.
		/// </summary>
		public bool isLive{
			get { return _health > 0; }
		}

		private static bool _firstLoad = false;
		
	}
}
