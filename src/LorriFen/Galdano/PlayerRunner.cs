/*
 * Runs the player's ride through a runner level as a state machine. Each frame, Update reads input
 * and picks a dodge, pick-up ("down"), aim or idle state; every start method plays an animator
 * clip and writes _state. Clip-end callbacks from the StateManager return the player to idle or
 * hand over the word that was picked up. LateUpdate keeps the object on a bone, except while
 * dying, when it slides sideways. Update does nothing until initialize has created _control and
 * set _initialized. At zero health the player dies: a physics knock-back, then a fade that
 * restarts the level.
 */
using UnityEngine;
using Rewired;

namespace LorriFen.Galdano
{
	[SelectionBase]
	public class PlayerRunner : MonoBehaviour
	{
		/// <summary>
		/// Each start method writes one of these values. Its same-state guard then stops the clip
		/// from replaying on later frames.
		/// </summary>
		public enum PlayerState
		{
			NONE = 0,
			IDLE_STATIC,
			IDLE_DYNAMIC,
			AIM_FRONT,
			AIM_BACK,
			AIM_UP,
			DAMAGE,
			DYING,
			DOWN,
			DODGE,
			DODGE_END,
			AIM_DEPTH
		}
		private PlayerState _state;
		private Animator _animator;
		/// <summary>
		/// True for DOWN as well as DODGE, the two states in which the defense colliders are moved
		/// out of place.
		/// </summary>
		public bool isDodging{ get{ return _state == PlayerState.DODGE || _state == PlayerState.DOWN; } }

		private Word _wordBelow;
		private HandEquipment _handEquipment;
		private Rigidbody2D _body;

		[SerializeField]
		private int		_health;
		[SerializeField]
		private Transform		_playerBone;
		[SerializeField]
		private ColliderEventsController	_wordDetector;
		[SerializeField]
		private Transform							_handBone;
		[SerializeField]
		private GenericSlideBar				_lifeBar;
		[SerializeField]
		private TextLifeBar				_nameLifeBar;
		[SerializeField]
		private Transform							_defense2DCollider;
		[SerializeField]
		private Transform							_defense3DCollider;
		[SerializeField]
		private Transform							_hudOriginSpot;

		private RunnerLevelController _runnerLevel;
		/// <summary>
		/// Starting horizontal speed of the dying slide. Each LateUpdate grows its size by 10%:
		/// -10, -11, -12.1. It is clamped once it drops below floorSpeed; with a floor speed of
		/// -12, the third frame is held at -12.
		/// </summary>
		private float _dyingSpeed = -10f;
		private int _initialHealth;
		private bool _masambaIsRunning;
		private bool _dyingMovementEnabled;
		/// <summary>
		/// Set once an entity has been taken from the current word. It blocks further pick-ups
		/// until the detector reports leaving a word.
		/// </summary>
		private bool _downAndGetEntity;
		/// <summary>
		/// Recorded in Awake so the defense colliders can be put back after being lowered.
		/// </summary>
		private Vector3					_defense2DInitialPosition;
		private Vector3					_defense3DInitialPosition;
		public System.Action			dodgeHandler;
		public System.Action			shotChandelierHandler;
		public System.Action<Word>		wordTakenHandler;

		private Control _control;
		private bool _inSniperMode;
		private CameraWordsLevel _camera;
		private bool _enableSniperMode = true;
		private bool _showingFade;
		private HUDAmmoRunner _hudAmmo;
		private bool _initialized;
		private bool _canDown = true;


		public bool inSniperMode{ get{ return _inSniperMode; } }
		public HandEquipment handEquipment{ get{ return _handEquipment; } }
		public bool isLive{ get{ return _health > 0; } }
		public bool canDown{ get{ return _canDown; } set{ _canDown = value; } }
		public PlayerState state{ get{ return _state; } }

		/// <summary>
		/// _initialHealth keeps the inspector value so each initialize can restore full health. The
		/// pause subscription is undone in OnDestroy.
		/// </summary>
		private void Awake()
		{
			_animator = GetComponentInChildren<Animator> ();
			_animator.GetComponent<StateManager> ().animationCompleted = animationCompleted;
			_wordDetector.triggerEventHandler = wordBelowDetected;
			_body = GetComponent<Rigidbody2D> ();
			_initialHealth = _health;
			_defense2DInitialPosition = _defense2DCollider.localPosition;
			_defense3DInitialPosition = _defense3DCollider.localPosition;

			_camera = Camera.main.GetComponent<CameraWordsLevel> ();
			MenuActions.PauseEvent += pauseActivated;
		}

		public void initialize( RunnerLevelController runnerLevel )
		{
			Debug.Log ("<color=red>PLAYER RUNNER - INITIALIZE</color>");
			gameObject.SetActive (true);
			_health = _initialHealth;
			// NONE gets past every same-state guard, so the startIdle below always plays the
			// static idle clip.
			_state = PlayerState.NONE;
			_runnerLevel = runnerLevel;
			_handEquipment = null;
			_wordBelow = null;
			_canDown = true;

			// Kinematic while alive, so the bone drives the position; startDying switches to
			// Dynamic for the knock-back.
			_body.bodyType = RigidbodyType2D.Kinematic;
			_masambaIsRunning = false;
			_showingFade = false;
			startIdle ();

			_nameLifeBar.init (_initialHealth);
			_nameLifeBar.hide ();

			// The HUD is looked up only on the first initialize and reused afterwards.
			if (_hudAmmo == null) {
				_hudAmmo = _runnerLevel.GetComponent<WordsLevel> ().levelsManager.hudAmmo;
			}
			_hudAmmo.init (_hudOriginSpot);

			_control = new Control ();

			_initialized = true;

			Camera.main.GetComponent<Fade> ().startFade (true, 1f, 0f);
		}
	
		public void finalize()
		{
			_body.velocity = Vector3.zero;
			_handEquipment = null;
		}

		/// <summary>
		/// Input is ignored during DAMAGE and DYING. The damage clip ends through
		/// animationCompleted, which calls startIdle.
		/// </summary>
		private void Update()
		{
			if (!_initialized) {
				return;
			}
			if (_state == PlayerState.DAMAGE || _state == PlayerState.DYING) {
				return;
			}

			float verticalMovement = _control.detectAxisRaw (RewiredActions.Vertical);
			float verticalMovement2 = _control.detectAxisRaw (RewiredActions.AimV);
			if (verticalMovement == 0)
			{
				verticalMovement = _control.detectAxisRaw (RewiredActions.Vertical);
			}
			if (verticalMovement2 == 0)
			{
				verticalMovement2 = _control.detectAxisRaw (RewiredActions.AimV);
			}
		
			// Only one start call runs per frame. With a word below that has not yet been taken,
			// Dash (or, on a gamepad, AimV below -0.5) starts a pick-up instead of a dodge.
			if (_wordBelow != null && !_downAndGetEntity && (_control.detectButtonDown (RewiredActions.Dash) || (!Control.iskeyboard && verticalMovement2 < -0.5f))) {
				startDown ();
			} else if (Control.iskeyboard && _control.detectButtonDown (RewiredActions.Dash) || (!Control.iskeyboard && verticalMovement2 < -0.5f) ) {
				startDodge ();
			} else if ( verticalMovement < -0.5f) {
				startAimBack ();
			} else if (verticalMovement2 > 0.5f) {
				startAimUp ();
			}
			// Releasing Dash, or a gamepad AimV back at exactly 0, ends a dodge; endDodge does
			// nothing outside DODGE.
			if (_control.detectButtonUp (RewiredActions.Dash) || (!Control.iskeyboard && verticalMovement2 == 0) ) {
				endDodge ();
			}
			// Idle needs both axes at exactly zero. DOWN and DODGE are left alone so their clips
			// can finish through the callbacks.
			if (verticalMovement == 0 && verticalMovement2 == 0 && _state != PlayerState.DOWN && _state != PlayerState.DODGE) {
				startIdle ();
			}

			// These callbacks get the action name as a string; useHandItem and the sniper methods
			// check state themselves.
			_control.detectButton (RewiredActions.Attack, useHandItem);
			_control.detectButtonDown (RewiredActions.Aim, startSniperMode );
			_control.detectButtonUp (RewiredActions.Aim, endSniperMode );
		}

		/// <summary>
		/// While alive, the position copies _playerBone, so the animation drives movement.
		/// </summary>
		void LateUpdate()
		{
			if (_state != PlayerState.DYING) {
				transform.position = _playerBone.position;
			} else if( _dyingMovementEnabled ) {
				_dyingSpeed += 0.1f * _dyingSpeed;
				if (_dyingSpeed < _runnerLevel.floorSpeed) {
					_dyingSpeed = _runnerLevel.floorSpeed;
				}
				transform.Translate (_dyingSpeed * Time.deltaTime, 0, 0);
			}
		}

		/// <summary>
		/// Damage and dodge-end clips return to idle, and the dodge-start clip moves on to the
		/// dodge idle loop. At the end of the down clip, wordTakenHandler gets the current
		/// _wordBelow, which is null if the detector has already reported leaving.
		/// </summary>
		private void animationCompleted( string name )
		{
			switch (name) {
				case "Haimrik_upMasambaRideDamage":
				case "Haimrik_MasambaRideDodgingEnd":
					startIdle ();
					break;
				case "Haimrik_MasambaRideDodgingStart":
					showMountDodgeIdle ();
					break;
				case "Haimrik_upMasambaRideDown":
					if (wordTakenHandler != null) {
						wordTakenHandler (_wordBelow);
					}
					startIdle ();
					break;
			}
		}

		/// <summary>
		/// Only objects tagged "Word" count. Entering stores the Word; leaving clears both the word
		/// and the taken flag.
		/// </summary>
		private void wordBelowDetected( bool isTrigger, bool onEnter, GameObject detectedObject, int colliderId )
		{
			if (detectedObject.tag != "Word") {
				return;
			}

			if (onEnter)
			{
				_wordBelow = detectedObject.GetComponent<Word>();
				return;
			} 
			_wordBelow = null;
			_downAndGetEntity = false;
		}

		/// <summary>
		/// While running, sniper mode gives the depth aim, a held item gives the front aim, and
		/// otherwise the dynamic idle plays. Standing still always gives the static idle. The
		/// defense colliders are restored in every case.
		/// </summary>
		public void startIdle()
		{
			if (_masambaIsRunning) {
				if (_inSniperMode) {
					startAimDepth ();
				} else if (_handEquipment != null) {
					startAimFront ();
				} else {
					startIdleDynamic ();
				}
			} else {
				startIdleStatic ();
			}
			setNormalDefenseCollider ();
		}

		public void startIdleRunning()
		{
			_masambaIsRunning = true;
			startIdle ();
		}

		/// <summary>
		/// A jump does not change a back or up aim; endJump makes the same exception.
		/// </summary>
		public void startIdleJump()
		{
			if (_state == PlayerState.DYING) {
				return;
			}
			if (_state == PlayerState.AIM_BACK || _state == PlayerState.AIM_UP) {
				return;
			}
			_masambaIsRunning = false;
			startIdle ();
		}

		private void startIdleStatic()
		{
			if (_state == PlayerState.IDLE_STATIC || _state == PlayerState.DYING) {
				return;
			}
			_animator.Play ("Mount_Idle", 0, 0);
			_state = PlayerState.IDLE_STATIC;
		}

		private void startIdleDynamic()
		{
			if (_state == PlayerState.IDLE_DYNAMIC || _state == PlayerState.DYING) {
				return;
			}
			_animator.Play ("Haimrik_upMasambaRide", 0, 0);
			_state = PlayerState.IDLE_DYNAMIC;
		}

		/// <summary>
		/// Runs only once per death. Pausing is disabled, a force is applied to the now Dynamic
		/// body, and the fade is scheduled 2 s later by method name through Invoke.
		/// </summary>
		public void startDying()
		{
			if (_state == PlayerState.DYING) {
				return;
			}

			Debug.Log ("<color=red>PlayerRunner.startDying</color>");

			GlobalValues.set (ConstValues.CAN_PAUSE, false);
			_nameLifeBar.reset ();

			_animator.Play ("Haimrik_upMasambaRideDying");
			_state = PlayerState.DYING;
			_body.bodyType = RigidbodyType2D.Dynamic;
			_body.AddForce (new Vector2(10000, 40000));
			if (_handEquipment != null) {
				_handEquipment.finalize ();
			}

			Invoke ("startDyingFade", 2f);

			if (GeneralInformation.instance != null) {
				GeneralInformation.instance.diePlayer ();
			}

			GameController.instance.gameStatsPlusValueDeath();
		}

		/// <summary>
		/// _dyingMovementEnabled is read only in the DYING branch of LateUpdate.
		/// </summary>
		private void OnCollisionEnter2D(Collision2D collision)
		{
			if( collision.gameObject.tag == "Floor" || collision.gameObject.tag == "Obstacle" ) {
				startDyingMovement ();
			}
		}

		private void startDyingMovement()
		{
			// The knock-back stops here, and the body goes kinematic so LateUpdate's Translate
			// alone moves it.
			_body.velocity = Vector2.zero;
			_body.bodyType = RigidbodyType2D.Kinematic;
			_dyingMovementEnabled = true;
		}

		/// <summary>
		/// _showingFade stops a second fade. When the fade ends, restartLevel is called.
		/// </summary>
		public void startDyingFade()
		{	
			if (_showingFade) {
				return;
			}

			_showingFade = true;
			Camera.main.GetComponent<Fade> ().startFade (false, 5f,0f, restartLevel);
		}
	
		/// <summary>
		/// Each hit removes one point. For example, 3 → 2 plays the damage clip and shows 2 on the
		/// life bar, while 1 → 0 starts dying and hides the HUD.
		/// </summary>
		public void startDamage()
		{
			if (_state == PlayerState.DAMAGE || _state == PlayerState.DYING) {
				return;
			}

			_health--;

			if (_health > 0) {
				_animator.Play ("Haimrik_upMasambaRideDamage");
				_state = PlayerState.DAMAGE;
				_nameLifeBar.show (_health);
			} else {
				_health = 0;
				startDying ();
				HUDAmmo.enabledHud (false);
			}
			// endSniperMode skips startIdle while in DAMAGE, so the damage clip keeps playing.
			if (_inSniperMode) {
				endSniperMode (string.Empty);
			}
			setNormalDefenseCollider ();
		}

		private void startAimFront(){
			if (_state == PlayerState.AIM_FRONT || _state == PlayerState.DYING) {
				return;
			}

			_animator.Play ("Haimrik_upMasambaRideBallesta");
			_state = PlayerState.AIM_FRONT;
			setNormalDefenseCollider ();
		}

		private void startAimUp(){
			// Aiming up or back needs held equipment and is refused during damage, dying, down or
			// sniper mode.
			if (_state == PlayerState.AIM_UP || _handEquipment == null || _state == PlayerState.DAMAGE || _state == PlayerState.DYING || _state == PlayerState.DOWN || _inSniperMode) {
				return;
			}

			_animator.Play ("Haimrik_upMasambaRideBallestaUp");
			_state = PlayerState.AIM_UP;
			setNormalDefenseCollider ();
		}
	
		private void startAimBack(){
			if (_state == PlayerState.AIM_BACK || _handEquipment == null || _state == PlayerState.DAMAGE || _state == PlayerState.DYING || _state == PlayerState.DOWN || _inSniperMode || _inSniperMode) {
				return;
			}

			_animator.Play ("Haimrik_upMasambaRideBallestaBack");
			_state = PlayerState.AIM_BACK;
			setNormalDefenseCollider ();
		}

		private void startDown()
		{
			if (_state == PlayerState.DOWN || _state == PlayerState.DODGE || _state == PlayerState.DAMAGE || _state == PlayerState.DYING || _inSniperMode || !_canDown) {
				return;
			}

			// setLevelTimerSpeed leaves the speed alone in DOWN, so the down clip plays at normal
			// speed.
			_animator.speed = 1.0f;
			_animator.Play ("Haimrik_upMasambaRideDown");
			_state = PlayerState.DOWN;
			// The pick-up happens 0.5 s into the down clip, and the colliders are lowered until
			// idle restores them.
			Invoke ("getEntity", 0.5f);
			hideDefenseCollider ();
		}

		/// <summary>
		/// Checks again because the word may have been left or used within the 0.5 s delay.
		/// </summary>
		private void getEntity()
		{

			if (_wordBelow == null || !_wordBelow.isActivable () || _downAndGetEntity) {
				return;
			}

			GeneralInformation.instance.itemPlayer ();

			var wordBelowEntity = _wordBelow.activateWord (_handEquipment,0);
			_downAndGetEntity = true;

			// A new weapon, different from the held one, is equipped. Otherwise, a supply word
			// that yields a long-range weapon plays the arrow gain effect from the word's position
			// while the HUD is enabled.
			if (wordBelowEntity != null && wordBelowEntity.isWeapon () && wordBelowEntity != _handEquipment) {
				putItemInHand (wordBelowEntity);
			} else if( _wordBelow.entitiesData[0].entity.isSupply() && _hudAmmo.enabled && wordBelowEntity != null && wordBelowEntity.ToLongRangeWeapon() != null ) {
				_hudAmmo.startArrowIncrementEffect( _wordBelow.transform, wordBelowEntity.ToLongRangeWeapon().numAmmunitions );
			}
			updateArrowHudValue ();
		}

		private void startDodge()
		{
			// Dodging is refused during the jump tutorial. During the dodge tutorial, a dodge is
			// reported through dodgeHandler.
			if (_state == PlayerState.DODGE || _state == PlayerState.DODGE_END || _state == PlayerState.DOWN || _state == PlayerState.DAMAGE || _state == PlayerState.DYING || _runnerLevel.inJumpTutorial || _inSniperMode) {
				return;
			}
			_animator.Play ("Haimrik_MasambaRideDodgingStart",0,0f);
			_state = PlayerState.DODGE;
			hideDefenseCollider ();
			if (_runnerLevel.inDodgeTutorial && dodgeHandler != null) {
				dodgeHandler ();
			}
		}

		private void showMountDodgeIdle()
		{
			if (_state != PlayerState.DODGE) {
				return;
			}
			_animator.Play ("Haimrik_MasambaRideDodgingIdle",0,0f);
		}

		private void endDodge()
		{
			if (_state != PlayerState.DODGE) {
				return;
			}
			_animator.Play ("Haimrik_MasambaRideDodgingEnd",0,0f);
			_state = PlayerState.DODGE_END;
			setNormalDefenseCollider ();
		}

		public void endJump()
		{
			_masambaIsRunning = true;
			if (_state != PlayerState.DODGE && _state != PlayerState.AIM_BACK && _state != PlayerState.AIM_UP) {
				startIdleRunning ();
			}
		}

		private void useHandItem( string name )
		{
			// Attacks fire only from an aiming state and only with a weapon in hand.
			if (_state != PlayerState.AIM_FRONT && _state != PlayerState.AIM_UP && _state != PlayerState.AIM_BACK && _state != PlayerState.AIM_DEPTH) {
				return;
			}
			if (_handEquipment == null || !_handEquipment.isWeapon ()) {
				return;
			}

			// Front maps to 0, up to 1 and back to 2. AIM_DEPTH keeps 0, the same as front.
			int direction = 0;
			switch (_state) {
				case PlayerState.AIM_FRONT:
					direction = 0;
					break;
				case PlayerState.AIM_UP:
					direction = 1;
					break;
				case PlayerState.AIM_BACK:
					direction = 2;
					break;
			}

			// In the chandelier tutorial, only upward shots get through.
			if (_runnerLevel.inShotChandelierTutorial) {
				if (direction == 0 || direction == 2) {
					return;
				}
			}

			((CrossbowRunner)_handEquipment).activateAttack ((CrossbowRunner.Direction2D)direction);
			updateArrowHudValue ();
		}

		/// <summary>
		/// The old item is finalized before the new one is taken. The new item is parented to the
		/// hand bone and given its local scale, with zero position and rotation. Long-range weapons
		/// also set up the ammo HUD with image, visibility and count.
		/// </summary>
		public void putItemInHand( WordEntity entity )
		{
			discardHandItem ();
			_handEquipment = entity.ToHandEquipment ();
			_handEquipment.gameObject.transform.parent = _handBone;
			Vector3 scale = _handEquipment.gameObject.transform.localScale;
			scale.x = 1.0f;
			_handEquipment.gameObject.transform.localScale = _handBone.localScale;
			_handEquipment.gameObject.transform.localPosition = Vector3.zero;
			_handEquipment.gameObject.transform.localEulerAngles = Vector3.zero;

			if (_handEquipment.isLongRangeWeapon ()) {
				_hudAmmo.setImage (_handEquipment.ToLongRangeWeapon ().hudImage);
				_hudAmmo.enabledHud (true);
				_hudAmmo.setAmmo (_handEquipment.ToLongRangeWeapon ().numAmmunitions);
				updateArrowHudValue ();
			}
		}

		private void startSniperMode(string parameter)
		{
			// Needs the enable flag and a long-range weapon whose canEnableSniperMode is set.
			if (_inSniperMode || !_enableSniperMode ||_handEquipment == null || !_handEquipment.isLongRangeWeapon () || !_handEquipment.ToLongRangeWeapon().canEnableSniperMode ) {
				return;
			}
			_inSniperMode = true;
			_camera.viewTargetMovementStart (50f, 30f, 20f, 10f, 10f, 10f);
			startAimDepth ();
		}

		private void endSniperMode(string parameter)
		{
			// Sniper mode is not left while disabled; pauseActivated and startDamage both go
			// through this guard.
			if ( !_inSniperMode || !_enableSniperMode ) {
				return;
			}
			_inSniperMode = false;
			_camera.viewTargetMovementEnd ();
			if (_state != PlayerState.DAMAGE) {
				startIdle ();
			}
		}

		/// <summary>
		/// No guard here, so callers decide when the depth aim may start.
		/// </summary>
		private void startAimDepth(){
			_state = PlayerState.AIM_DEPTH;
			_animator.Play ("Haimrik_upMasambaRideBallestaDepth");
		}

		/// <summary>
		/// Moves both colliders one unit below their recorded local positions.
		/// </summary>
		private void hideDefenseCollider()
		{
			_defense2DCollider.transform.localPosition = _defense2DInitialPosition + Vector3.down;
			_defense3DCollider.transform.localPosition = _defense3DInitialPosition + Vector3.down;
		}

		private void setNormalDefenseCollider()
		{
			_defense2DCollider.transform.localPosition = _defense2DInitialPosition;
			_defense3DCollider.transform.localPosition = _defense3DInitialPosition;
		}

		private void discardHandItem()
		{
			if (_handEquipment != null) {
				_handEquipment.finalize ();
				_handEquipment = null;
			}
		}

		/// <summary>
		/// Ignored in DOWN so the speed set by startDown holds until the pick-up clip ends.
		/// </summary>
		public void setLevelTimerSpeed( float timeSpeed )
		{
			if (_state == PlayerState.DOWN) {
				return;
			}
			_animator.speed = timeSpeed;
		}

		/// <summary>
		/// Only specialized equipment updates the count, read through its long-range weapon view.
		/// </summary>
		private void updateArrowHudValue()
		{
			if (_handEquipment != null && _handEquipment.isSpecializedHandEquipment ()) {
				_hudAmmo.setAmmo (_handEquipment.ToLongRangeWeapon ().numAmmunitions);
			}
		}

		private void restartLevel()
		{
			_runnerLevel.restartLevel ();
		}

		public void enableSniperMode( bool enable )
		{
			_enableSniperMode = enable;
		}

		/// <summary>
		/// Any pause event, opening or closing, leaves sniper mode.
		/// </summary>
		private void pauseActivated( bool pauseOpen )
		{
			if (_inSniperMode) {
				endSniperMode (string.Empty);
			}
		}

		/// <summary>
		/// Unsubscribes from the static pause event so the destroyed player is no longer called.
		/// </summary>
		private void OnDestroy()
		{
			MenuActions.PauseEvent -= pauseActivated;
		}
	}
}
