/*
 * Runs the same intro walk as the plain jester. Normal movement here starts only after a
 * one-second idle pause. While following, the jester moves along a fixed direction from
 * _introDestine toward _destine instead of straight along x. The follow start and stop checks
 * still compare only x positions. They use the 60% hysteresis band between _distanceToFollow and
 * _distanceToStop.
 */
using UnityEngine;

public class JesterTown3_3_stairs : MonoBehaviour {

	[SerializeField]
	private float _introSpeed;
	[SerializeField]
	private float _followSpeed;
	[SerializeField]
	private Transform _introDestine;
	[SerializeField]
	private Transform _destine;
	[SerializeField]
	private Transform _followTarget;
	[SerializeField]
	private float _distanceToFollow;
	[SerializeField]
	private LorriFen.Galdano.ColliderEventsController _playerDetector;

	public LorriFen.Galdano.ConversationController _conversationController;
	public LorriFen.Galdano.PlayerIngame _player;

	private Animator _animator;
	private bool _inIntroMovement;
	private bool _inNormalMovement;
	private Vector3 _directionMovement;

	private enum States { NONE, IDLE, FOLLOW };
	private States _currentState;
	private float _distanceToStop;
	private bool _followingPlayer;

	#region Unity Methods
	private void Start() {
		_animator = GetComponentInChildren<Animator>();
		_inNormalMovement = false;
		_followingPlayer = false;
		_distanceToStop = _distanceToFollow * 0.6f;
		_player.setCanMove(false);
		// The direction is computed once, at Start, so moving those transforms later does not
		// change the path. For example, a difference of (300, 400) normalizes to (0.6, 0.8).
		_directionMovement = _destine.position - _introDestine.position;
		_directionMovement.Normalize();
		_playerDetector.triggerEventHandler = playerDetected;
	}
	private void playerDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
		if (!onEnter) {
			return;
		}

		if (hitObject.tag == "Player") {
			Debug.Log("<color=red>PLAYER DETECTED</color>");
			startIntroWalk();
			// Calling setCanMove(false) again here repeats the Start call at the moment the intro
			// begins.
			_player.setCanMove(false);
			_playerDetector.gameObject.SetActive(false);
		}
	}
	#endregion

	#region Movement Methods
	private void startIntroWalk() {
		_inIntroMovement = true;
	}

	private void Update() {
		if (_inNormalMovement) {
			normalMovement();
		}
		else if (_inIntroMovement) {
			introMovement();
		}
	}

	private void introMovement() {
		if (this.transform.position.x < _introDestine.position.x) {
			this.transform.Translate(_introSpeed * Time.deltaTime, 0, 0);
			showFollow();
		}
		else {
			showIdle();
			_inIntroMovement = false;
			// Invoke looks the method up by its string name. Renaming startNormalMovement would
			// make this call silently do nothing. Until it fires, Update runs neither branch, so
			// the jester holds the idle pose for one second.
			Invoke("startNormalMovement", 1f);
		}
	}

	private void startNormalMovement() {
		_inNormalMovement = true;
	}

	private void normalMovement() {
		if (_followTarget.position.x - this.transform.position.x > _distanceToFollow) {
			_followingPlayer = true;
		}

		if (_followingPlayer) {
			if (_followTarget.position.x - this.transform.position.x > _distanceToStop) {
				// Transform.Translate with a vector uses local space by default. The step is
				// _followSpeed units per second along the normalized stair direction.
				this.transform.Translate(_directionMovement * _followSpeed * Time.deltaTime);
				showFollow();
			}
			else {
				_followingPlayer = false;
			}
		}
		else {
			showIdle();
		}
	}
	#endregion

	#region Animation Methods
	private void showIdle() {
		if (_currentState == States.IDLE) {
			return;
		}

		_animator.Play("JesterIdle");
		_currentState = States.IDLE;
	}

	private void showFollow() {
		if (_currentState == States.FOLLOW) {
			return;
		}

		_animator.Play("JesterWalk");
		_currentState = States.FOLLOW;
	}
	#endregion
}
