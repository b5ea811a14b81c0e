/*
 * Drives Madeleine's player character as a state machine. Each frame Update reads input through
 * Control, and handlers propose a state that validateNextState accepts or rejects against the
 * current state. showNewState then plays the matching animation and sound through the objects
 * passed to initialize, which must run before Update does anything. _isBusy, set by most action
 * states and cleared when their animations complete or are cancelled, blocks movement input.
 * _isLanded, driven by floor collisions, is required by nearly every transition except damage and
 * death.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerMadeleineFSM : MonoBehaviour
	{
		/// <summary>
		/// States with no case in validateNextState (DOWN, DEAD, REBIRTH) accept only the generic
		/// WAITING, DAMAGE and DYING rules, and DEAD refuses even DAMAGE and DYING.
		/// </summary>
		private enum States 
		{
			NONE,
			APPEAR,
			IDLE,
			RUN,
			JUMP,
			DASH,
			DOWN,
			ACTIVATION,
			ATTACK,
			DAMAGE,
			DYING,
			DEAD,
			REBIRTH,
			WAITING,
			USE_START,
			THROW
		}

		[SerializeField] private States _currentState;

		[SerializeField] private ColliderEventsController _wordTrigger;
		[SerializeField] private ColliderEventsController _wordActivator;
		[SerializeField] private Transform _handBone;
		[SerializeField] private ProcessButtons _process;
		[SerializeField] private TextLifeBar _lifeBar;
		[SerializeField] private SpriteRenderer _useTuto;
		[SerializeField] private GameObject _colliderDefense;

		private PlayerMadeleine _main;
		private PlayerMadeleineMovement _movement;
		private WordEntityAnimations _animations;
		private WordEntitySounds _sounds;
		private Control _control;
		private Rigidbody2D _rigibody;

		/// <summary>
		/// True between a Floor or Platform collision enter and its exit; startJump and
		/// startTrapFall clear it early.
		/// </summary>
		private bool _isLanded;

		private Word _wordBelow;
		private Word _wordDetected;
		private HandEquipment _currentHandEquipment;
		private IActionZone _currentActionZone;
		private bool _enabledControlling = false;

        /// <summary>
        /// While true, getInput skips movement, jump, use and word activation, and dash and throw
        /// refuse to start.
        /// </summary>
        private bool _isBusy = false;

		/// <summary>
		/// Set when a hold process completes, so releasing the button no longer cancels it;
		/// activateWord and useStartFinalized consume it.
		/// </summary>
		private bool _processFinalized;
        private int _currentLife;

        private int _dashDirection;
        /// <summary>
        /// Time.time of the last accepted dash, read by isTimeToDash for the cooldown.
        /// </summary>
        private float _lastDashTime = 0f;

		/// <summary>
		/// Used here as the dash duration in seconds passed to Invoke.
		/// </summary>
		private const float MIN_INPUT_VALUE = 0.5f;
        private const float DASH_COOL_DOWN = 0.8f;

		private Boolean _initialized;
		/// <summary>
		/// 1 when the killing hit was flagged vampire, else 0; selects the dying and dead animation
		/// and the dying sound variant.
		/// </summary>
		private int _subStateDying = 0;
		/// <summary>
		/// Set while touching a LimitMove collider; blocks air steering in horizontalInputDetected.
		/// </summary>
		private Boolean _hitLimitMove = false;

		private void Awake()
		{
			// Both trigger controllers report enter and exit through these handlers: one for words
			// in front, one for words underfoot.
			_wordTrigger.triggerEventHandler = wordTriggerHandler;
			_wordActivator.triggerEventHandler = wordActivatorHandler;

			_rigibody = GetComponent<Rigidbody2D>();
		}

		private void Start() {
			setMadeleineNameByLanguage();
			// The bar starts from PlayerMadeleine's life on this GameObject, not from the life
			// passed to initialize.
			_lifeBar.init( GetComponent<PlayerMadeleine>().life );
		}

		private void setMadeleineNameByLanguage() {
			// Only the Russian language changes the label; other languages keep the TextMesh's
			// existing text.
			if( GameController.instance.currentLanguage == GameController.LanguageGame.rus )
			{
				_lifeBar.GetComponent<TextMesh>().text = "Мадлен";
			}
		}

		/// <summary>
		/// Resets every flag and proposes APPEAR, which is accepted only when the current state is
		/// NONE, the default and what finalize sets. _initialized is set last, so Update ignores
		/// input until this has run.
		/// </summary>
		public void initialize(PlayerMadeleine main, PlayerMadeleineMovement movement, WordEntityAnimations animations, WordEntitySounds sounds, Control control, int life) {
			_main = main;
			_movement = movement;
			_animations = animations;
			_sounds = sounds;
			_control = control;

			_isLanded = true;

			_enabledControlling = false;
			_isBusy = false;

			_processFinalized = false;
			_currentLife = life;
			_lastDashTime = 0f;
			_subStateDying = 0;

			// Animation completion callbacks drive most returns to IDLE and clear _isBusy.
			_animations.setAnimationEventsHandlers(animationCompleted, animationTrigger);

			_useTuto.enabled = true;
			_useTuto.sprite = null;

			_hitLimitMove = false;

			_colliderDefense.SetActive( true );
			
			_process.initialize();
			
			// APPEAR sets _isBusy, so movement input waits until the "appear" animation completes.
			proposeNextState(States.APPEAR);
			Debug.Log("<color=blue>Ya se inicializo Madeleine </color>");
			_initialized = true;
		}

		public void finalize()
		{
			// Drops pending dashFinalized or restartLevel calls so they can't fire after teardown.
			CancelInvoke();
			StopAllCoroutines();
			_initialized = false;
			_currentState = States.NONE;
			_wordBelow = null;
			_wordDetected = null;
			discardHandEquipment();
			_lifeBar.reset();
		}

		public void enableControlling(bool value) {
			_enabledControlling = value;
			if(!_enabledControlling) {
				// IDLE is proposed first; the next Update then proposes WAITING because
				// controlling is off.
				proposeNextState(States.IDLE);
			}
		}

// ---------------------------------------------------------------------
// Input
// ---------------------------------------------------------------------
		private void Update()
		{
			if(!_initialized) return;
			
			getInput();
		}

		private void getInput()
		{
			if(!_enabledControlling) {
				// WAITING is proposed every frame until accepted, which needs _isBusy false and
				// _isLanded true, so a running action or jump finishes first.
				if(_currentState != States.WAITING) {
					proposeNextState(States.WAITING);
				}
				return;
			}

			// Dash and throw are polled before the busy check because their handlers test _isBusy
			// themselves.
			_control.detectButton(8, startDashLeft );
			_control.detectButton(9, startDashRight );
			_control.detectButton(2, showThrow );
			// Button releases are watched only in the two hold states, so only a release during a
			// hold can cancel it.
			if(_currentState == States.ACTIVATION) {
				_control.detectButtonUp(13, cancelWordActivation );
			}
			else if(_currentState == States.USE_START) {
				_control.detectButtonUp(3, cancelUseOrAttack );
			}

			if(_isBusy) return;

			float _inputX = _control.detectAxisRaw(0, false);

			_control.detectButtonDown(6, startJump, false);
			// Any non-zero raw axis counts as movement; there is no dead zone here.
			if(Mathf.Abs(_inputX) > 0) {
				horizontalInputDetected(_inputX);
			}
			else {
				horizontalInputNotDetected();
			}

			// Use, attack and word activation can start only from IDLE.
			if(_currentState == States.IDLE) {
				_control.detectButtonDown(3, startUseOrAttack, false);
				_control.detectButtonDown(13, startWordActivation, false);
			}
		}

		// MOVIMIENTO HORIZONTAL
// ---------------------------------------------------------------------
		private void horizontalInputDetected(float inputX) {
			// RUN is accepted from IDLE, WAITING, RUN's own case excluded, JUMP, DASH, THROW or
			// DAMAGE, mostly only when landed. In the air RUN is refused, so a JUMP steers with
			// the sign of the smoothed axis unless a LimitMove collider is touched.
			if(_currentState == States.RUN || proposeNextState(States.RUN)) {
				_movement.moveHorizontal(inputX);
			}
			else if(_currentState == States.JUMP && !_hitLimitMove) {
				float inputX2 = _control.detectAxis(0, false);
				_movement.moveHorizontal( Mathf.Sign( inputX2 ) );
			}
		}

		private void horizontalInputNotDetected() {
			// IDLE is tried first and is refused in the air because it needs _isLanded. A JUMP
			// then keeps drifting while the smoothed axis is still non-zero, for example easing
			// out after release; any other refusal just stops horizontal movement.
			if(_currentState != States.IDLE && !proposeNextState(States.IDLE)) {
				if(_currentState == States.JUMP) {
					float inputX = _control.detectAxis(0, false);
					if(inputX != 0) {
						_movement.moveHorizontal( Mathf.Sign( inputX ) );
					}
					else {
						_movement.stopHorizontalMovement();
					}
				}
				else {
					_movement.stopHorizontalMovement();
				}
			}
		}

        // Salto
// ---------------------------------------------------------------------
		private void startJump(string param) {
			// Clearing _isLanded at once blocks a second jump and most transitions until the next
			// Floor or Platform collision.
			if(proposeNextState(States.JUMP)) {
				_isLanded = false;
				_movement.jump();
			}
		}


		// ACTIVACION DE ZONAS DE ACCION
// ---------------------------------------------------------------------
		private void wordTriggerHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			// Only entering a "Word"-tagged object updates _wordDetected; the use prompt appears
			// when the held equipment can use that word.
			if(onEnter) {
				if(hitObject.tag == "Word") {
					_wordDetected = processWordHit(hitObject, onEnter);

					if(_currentHandEquipment != null && _currentHandEquipment.canActivateUse(_wordDetected) ) {
						_useTuto.sprite = AtlasController.instance.getKeySprite("Actions");
					}
				}
			}
			else {
				// Any exit clears only the prompt sprite; _wordDetected keeps the last word
				// entered.
				_useTuto.sprite = null;
			}
		}

		public void showTutorial(bool show)
		{
			_useTuto.enabled = show;
		}
// ---------------------------------------------------------------------

		// ACTIVACION DE ACCIONES
		private void startUseOrAttack(string param) {
			// Priority is a registered action zone, then equipment use on the detected word, then
			// a plain attack.
			if(_currentActionZone != null) {
				startActionZoneActivation();
				return;
			}

			if(_wordDetected != null && _currentHandEquipment != null && _currentHandEquipment.canActivateUse(_wordDetected) ) {
				startUsingActivation();
				return;
			}

			// Si estoy aqui, quiere decir que debo atacar
			proposeNextState(States.ATTACK);
		}
// ---------------------------------------------------------------------

		private void startActionZoneActivation() {
			// When the square process completes it calls activateActionZone; releasing the button
			// first cancels through cancelUseOrAttack.
			if(proposeNextState(States.USE_START)) {
				_processFinalized = false;
				_process.playSquareProcess(1f, activateActionZone);
				_useTuto.sprite = null;
			}
		}

		private void startUsingActivation() {
			if(proposeNextState(States.USE_START)) {
				_processFinalized = false;
				// processFinalized only sets the flag here; the equipment is used later, when the
				// "use_start" animation completes and useStartFinalized runs.
				_process.playSquareProcess(1f, processFinalized);
				_useTuto.sprite = null;
			}
		}

		private void cancelUseOrAttack(string param) {
			// Once the hold has completed, a late release must not undo it.
			if(_processFinalized) {
				return;
			}
			_process.cancelAnimations();
			if(_currentState == States.USE_START) {
				if(_currentActionZone != null) {
					// The zone is switched off on a cancelled hold.
					_currentActionZone.activateActionZone(false);
				}
			}

			proposeNextState(States.IDLE);
			_processFinalized = false;
			_isBusy = false;

		}

		/// <summary>
		/// Activates the zone immediately, marks the hold complete and stops the process display;
		/// useStartFinalized later sees the zone and skips equipment use.
		/// </summary>
		private void activateActionZone() {
			_currentActionZone.activateActionZone(true);
			_processFinalized = true;
			_process.cancelAnimations();
		}




// ---------------------------------------------------------------------
		// ACTIVACION PALABRAS EN PISO
// ---------------------------------------------------------------------
		private void wordActivatorHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			// _wordBelow becomes the word on enter and null on exit, whichever word left.
			if(hitObject.tag == "Word") {
				_wordBelow = processWordHit(hitObject, onEnter);
			}
		}

		/// <summary>
		/// Finds the Word on the hit object or a parent; returns null when there is none, or on
		/// exit.
		/// </summary>
		private Word processWordHit(GameObject wordGO, bool onEnter) {
			Word _word = wordGO.GetComponentInParent<Word>();
			if(_word == null) {
				return null;
			}
			if(onEnter) {
				return _word;
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// Finalizes the held item and drops the reference; does nothing when nothing is held.
		/// </summary>
		public void discardHandEquipment() {
			if(_currentHandEquipment != null) {
				_currentHandEquipment.finalize();
				_currentHandEquipment = null;
			}
		}

		private void startWordActivation(string param) {
			// Word activation needs a word underfoot; otherwise the press is ignored.
			if(_wordBelow == null) {
				return;
			}
			Debug.Log("startWordActivation");
			if(proposeNextState(States.ACTIVATION)) {
				_processFinalized = false;
				_process.playTriangleProcess(1f, processFinalized);
			}
		}

		private void cancelWordActivation(string param) {
			Debug.Log("cancelWordActivation");
			// A release after the triangle process completes is ignored, so the activation plays
			// out.
			if(!_processFinalized) {
				_sounds.stopSound();
				proposeNextState(States.IDLE);
				_process.cancelAnimations();
				_isBusy = false;
			}
		}

		/// <summary>
		/// activateWord is called while the flag is still false, so it returns at once. Setting the
		/// flag afterwards lets the "activation" animation completion run activateWord for real.
		/// For example: hold completes, the flag becomes true, the animation ends, and activateWord
		/// clears the flag and activates the word.
		/// </summary>
		private void processFinalized()
		{
			activateWord();
			_processFinalized = true;
		}

		/// <summary>
		/// Consumes the flag, then activates the word underfoot. The returned entity is either
		/// equipped or invoked as magic; a missing word or entity ends silently.
		/// </summary>
		private void activateWord() {
			if(!_processFinalized) {
				return;
			}

			_processFinalized = false;

			if(_wordBelow == null) {
				return;
			}

			WordEntity _other = _wordBelow.activateWord(null, 0);
			if(_other == null) {
				return;
			}

			if(_other.isHandEquipment()) {
				setHandEquipment( _other.ToHandEquipment() );
			}
			else if(_other.isMagic()) {
				_other.ToMagic().invoke();
			}
		}

		/// <summary>
		/// Any item already held is finalized before the new one is parented to the hand bone.
		/// </summary>
		public void setHandEquipment(HandEquipment handEquipment) {
			if(_currentHandEquipment != null) {
				discardHandEquipment();
			}
			_currentHandEquipment = handEquipment;
			_currentHandEquipment.transform.parent = _handBone;
			_currentHandEquipment.transform.localPosition = Vector3.zero;
			// The negative x scale mirrors the item inside the hand bone.
			_currentHandEquipment.transform.localScale = new Vector3(-1f, 1, 1);
		}
// ---------------------------------------------------------------------
		// For ActionZone--------------------------------------------------
// ------------------------------------------------------------------------
		public void registerActionZone(IActionZone actionZone) {
			// While registered, startUseOrAttack prefers this zone over equipment use and attack.
			_currentActionZone = actionZone;
			_useTuto.sprite = AtlasController.instance.getKeySprite("Actions");
		}

		public void unregisterActionZone() {
			_currentActionZone = null;
			_useTuto.sprite = null;
		}

		public HandEquipment currentHandEquipment {
			get { return _currentHandEquipment; }
		}
// ------------------------------------------------------------------------



// ---------------------------------------------------------------------
// Acciones
// ---------------------------------------------------------------------
		public void registerDamage(int damage, bool damageVampire = false) {
			// Example with 3 life: damage 1 enters DAMAGE and leaves 2, while damage 3 enters
			// DYING and sets 0. Life changes only if the transition is accepted, so hits during
			// DAMAGE, DYING or DEAD are ignored.
			if(_currentLife - damage > 0) {
				if(proposeNextState(States.DAMAGE)) {
					_currentLife -= damage;
                	_lifeBar.show(_currentLife);
				}
			}
			else {
				// Set before proposing because showNewState reads it for the dying variant.
				_subStateDying = damageVampire ? 1 : 0;
				if(proposeNextState(States.DYING)) {
					_currentLife = 0;
                	_lifeBar.hide();
				}
			}
		}

// ---------------------------------------------------------------------
		private void useStartFinalized() {
			// Returns to IDLE first. If the hold completed without an action zone, the held
			// equipment is used on the detected word and then discarded; with a zone, the zone was
			// already activated.
			proposeNextState(States.IDLE);
			if(_processFinalized) {
				if(_currentActionZone == null) {
					_currentHandEquipment.activateUse(_wordDetected);
					discardHandEquipment();
				}

				_processFinalized = false;
			}
		}
// ---------------------------------------------------------------------
		// DASH
// ---------------------------------------------------------------------
		private void startDashLeft(string param) {
			// A dash needs a landed, idle-capable state, and validateNextState also enforces the
			// cooldown.
			if(_isBusy || !_isLanded) return;
			_dashDirection = -1;
			if(proposeNextState(States.DASH)) {
				_movement.startDash(-1);
				_lastDashTime = Time.time;
				// dashFinalized runs 0.5 s later unless finalize cancels it.
				Invoke("dashFinalized", MIN_INPUT_VALUE);
			}
		}

		private void startDashRight(string param) {
			if(_isBusy || !_isLanded) return;
			_dashDirection = 1;
			if(proposeNextState(States.DASH)) {
				_movement.startDash(1);
				_lastDashTime = Time.time;
				Invoke("dashFinalized", MIN_INPUT_VALUE);
			}
		}

		private void dashFinalized() {
			// IDLE needs _isLanded; if airborne, the state stays DASH but _isBusy still clears.
			proposeNextState(States.IDLE);
			_movement.stopHorizontalMovement();
			_isBusy = false;
		}
// ---------------------------------------------------------------------
		// Throwing weapon
// ---------------------------------------------------------------------
		private void showThrow(string param) {
			// Throwing needs held equipment; the launch happens at the "throw" animation trigger,
			// not here.
			if(_isBusy || _currentHandEquipment == null) {
				return;
			}

			if(proposeNextState(States.THROW)) {
				_movement.stopHorizontalMovement();
			}
		}

		private void throwObject() {
			// The direction follows the facing sign. For example, with a scale.x of -1 the force
			// is (-500, 100).
			Vector2 _launchForce = new Vector2(500 * Mathf.Sign( transform.localScale.x ), 100);
			float _rotationForce = Mathf.Sign( transform.localScale.x )*UnityEngine.Random.Range(-360, -720);
			_currentHandEquipment.startLaunchSettings(_launchForce, _rotationForce, true);
			// Dropping the reference means discardHandEquipment no longer finalizes the launched
			// item.
			_currentHandEquipment = null;
		}

		public void startTrapFall() {
			_isLanded = false;
		}
// ---------------------------------------------------------------------
// Animations controlling
// ---------------------------------------------------------------------
		private void animationCompleted(string animName) {
			// Animation ends return the character to IDLE and clear _isBusy, except for "dying",
			// which moves to DEAD and restarts the level.
			switch(animName) {
				case "activation":
					activateWord();
					proposeNextState(States.IDLE);
					_isBusy = false;
				break;
				case "appear":
				case "hurt":
				case "throw":
					proposeNextState(States.IDLE);
					_isBusy = false;
				break;
				case "attack":
					proposeNextState(States.IDLE);
					_isBusy = false;
				break;
				case "dying":
					// GeneralInformation is optional; GameController is assumed present.
					if(GeneralInformation.instance != null) GeneralInformation.instance.diePlayer();
					GameController.instance.gameStatsPlusValueDeath();
					proposeNextState(States.DEAD);
					// The restart runs after 2 s unless finalize cancels pending invokes.
					Invoke("restartLevel", 2);
				break;
				case "use_start":
					useStartFinalized();
					_isBusy = false;
				break;
			}
		}

		/// <summary>
		/// Mid-animation events: the throw is released at the trigger so it lines up with the
		/// animation.
		/// </summary>
		private void animationTrigger(string animName, int index) {
			switch(animName) {
				case "throw":
					throwObject();
				break;
			}
		}

		private void restartLevel() {
			_main.restartLevel();
		}

// ---------------------------------------------------------------------
// State pattern
// ---------------------------------------------------------------------
		private bool proposeNextState(States newState) {
			// The single entry point for state changes; callers use the result to decide whether
			// to act, for example to move or jump.
			if(!validateNextState(newState)) {
				return false;
			}
			showNewState(newState);
			return true;
		}

		private bool validateNextState(States newState) {
			// WAITING can interrupt any state, but only when not busy and landed.
			if(newState == States.WAITING && _currentState != States.WAITING && !_isBusy && _isLanded) return true;
			// Damage and death override every state except DAMAGE, DYING and DEAD, with no landing
			// requirement.
			if(newState == States.DAMAGE || newState == States.DYING) {
				if(_currentState != States.DAMAGE && _currentState != States.DYING && _currentState != States.DEAD) {
					return true;
				}
			}

			switch(_currentState) {
				case States.NONE:
					if(newState == States.APPEAR) {
						return true;
					}
				break;
				case States.APPEAR:
					if(newState == States.IDLE) {
						return true;
					}
				break;
				case States.IDLE:
					// From IDLE a dash additionally needs the cooldown to have passed.
					if(_isLanded && (newState == States.RUN || newState == States.JUMP || newState == States.ACTIVATION || newState == States.ATTACK || newState == States.USE_START || (isTimeToDash() && newState == States.DASH) || newState == States.THROW)) {
						return true;
					}
				break;
				case States.WAITING:
					if(_isLanded && (newState == States.IDLE || newState == States.RUN || newState == States.JUMP || newState == States.ACTIVATION || newState == States.ATTACK)) {
						return true;
					}
				break;
				case States.RUN:
					if(_isLanded && (newState == States.IDLE || newState == States.JUMP || (isTimeToDash() && newState == States.DASH) || newState == States.THROW)) {
						return true;
					}
				break;
				case States.ACTIVATION:
				case States.ATTACK:
				case States.USE_START:
					// Hold and attack states leave only to IDLE or JUMP; cancel and completion
					// handlers use IDLE.
					if(_isLanded && (newState == States.IDLE || newState == States.JUMP)) {
						return true;
					}
				break;
				case States.JUMP:
					// JUMP to JUMP is allowed once landed again, which lets a jump start directly
					// after landing.
					if(_isLanded && (newState == States.IDLE || newState == States.JUMP || newState == States.RUN)) {
						return true;
					}
				break;
				case States.DASH:
					if(_isLanded && (newState == States.IDLE || newState == States.JUMP || newState == States.RUN)) {
						return true;
					}
				break;
				case States.THROW:
					if(_isLanded && (newState == States.IDLE || newState == States.RUN) ) {
						return true;
					}
				break;
				case States.DAMAGE:
					// DAMAGE can leave without being landed.
					if(newState == States.IDLE || newState == States.RUN) {
						return true;
					}
				break;
				case States.DYING:
					if(newState == States.DEAD) {
						return true;
					}
				break;
			}
			return false;
		}

		/// <summary>
		/// The state is stored before side effects; this method sets _isBusy but never clears it.
		/// </summary>
		private void showNewState(States newState) {
			_currentState = newState;
			switch(newState) {
				case States.APPEAR:
					_animations.showAppear();
					_sounds.play(WordEntityState.APPEAR);
					_isBusy = true;
				break;
				case States.IDLE:
					// Entering IDLE always halts horizontal velocity.
					_movement.stopHorizontalMovement();
					_animations.showIdle();
					_sounds.play(WordEntityState.IDLE);
				break;
				case States.RUN:
					_animations.showRun();
				break;
				case States.JUMP:
					_animations.showJump();
					_sounds.play(WordEntityState.JUMPING);
				break;
				case States.DASH:
					Debug.Log("_movement.direction: " + _movement.direction + " - _dashDirection: " + _dashDirection );
					_animations.showDash((int)_movement.direction, _dashDirection);
					_sounds.play(WordEntityState.DASH);
					_isBusy = true;
				break;
				case States.DOWN:
					_animations.showCrouch();
					_sounds.play(WordEntityState.CROUCH);
					_isBusy = true;
				break;
				case States.ACTIVATION:
					_animations.showActivation();
					_sounds.play(WordEntityState.USE_START);
					_isBusy = true;
				break;
				case States.ATTACK:
					_animations.showAttack();
					_sounds.play(WordEntityState.ATTACK);
					_isBusy = true;
				break;
				case States.USE_START:
					_animations.showUseStart();
					_sounds.play(WordEntityState.USE_START);
					_isBusy = true;
				break;
				case States.THROW:
					_animations.showThrow();
					_sounds.play(WordEntityState.ATTACK);
					_isBusy = true;
				break;
				case States.DAMAGE:
					_animations.showHurt();
					_sounds.play(WordEntityState.HURT);
					_isBusy = true;
				break;
				case States.DYING:
					// The defense collider is turned off for the whole death sequence; initialize
					// turns it back on.
					_colliderDefense.SetActive(false);
					_animations.showDying(_subStateDying);
					_sounds.play(WordEntityState.DYING, _subStateDying);
					_isBusy = true;
				break;
				case States.DEAD:
					_animations.showDead(_subStateDying);
					_sounds.play(WordEntityState.DEAD);
					_isBusy = true;
				break;
			}
		}
		
		/// <summary>
		/// With a last dash at t = 10.0 and a 0.8 s cooldown, a dash is allowed only once Time.time
		/// exceeds 10.8.
		/// </summary>
		private bool isTimeToDash() {
			return _lastDashTime + DASH_COOL_DOWN < Time.time;
		}
// ---------------------------------------------------------------------
// Toques con el suelo-----------------------------------------------
		private void OnCollisionEnter2D(Collision2D hitObj) {
			// Landing on Floor or Platform re-enables the landed-only transitions.
			if(hitObj.gameObject.tag == "Floor" || hitObj.gameObject.tag == "Platform") {
				_isLanded = true;
				_sounds.play(WordEntityState.LANDING);
			}
			// While touching LimitMove, jump steering is disabled.
			if(hitObj.gameObject.tag == "LimitMove") {
				_hitLimitMove = true;
			}
		}

		private void OnCollisionExit2D(Collision2D hitObj) {
			if(hitObj.gameObject.tag == "Floor" || hitObj.gameObject.tag == "Platform") {
				_isLanded = false;
			}
			if(hitObj.gameObject.tag == "LimitMove") {
				_hitLimitMove = false;
			}
		}
// ------------------------------------------------------------------------

		public Rigidbody2D rigibody { get { return _rigibody; } }

		/// <summary>
		/// True only in IDLE or RUN.
		/// </summary>
		public bool isReadySwitch { 
			get {
				return _currentState == States.IDLE || _currentState == States.RUN;
			}
		}

		public int currentLife {
			get {
				return _currentLife; 
			}
		}
	}
}
