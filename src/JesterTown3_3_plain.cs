/*
 * Moves the jester to the right in two phases, both driven from Update. The first phase is an
 * intro walk along x until the jester reaches _introDestine. The second is a follow mode that
 * keeps the jester trailing _followTarget along x. The intro starts when the detector reports a
 * "Player" object entering, or when initJester is called. Animation changes go through showIdle
 * and showFollow, which never replay a clip that is already showing.
 */
using UnityEngine;

public class JesterTown3_3_plain : MonoBehaviour {

	[SerializeField]
	private float _introSpeed;
	[SerializeField]
	private float _followSpeed;
	[SerializeField]
	private Transform _introDestine;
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

	private enum States { NONE, IDLE, FOLLOW };
	private States _currentState;
	private float _distanceToStop;
	private bool _followingPlayer;

    #region Unity Methods
    private void Start() {
		_animator = GetComponentInChildren<Animator>();
		_inNormalMovement = false;
		_followingPlayer = false;
		// The stop gap is 60% of the start gap. With _distanceToFollow at 100, the jester starts
		// walking when the target is more than 100 ahead and halts once the gap is 60 or less. The
		// band between the two keeps it from toggling every frame.
		_distanceToStop = _distanceToFollow * 0.6f;
		_player.setCanMove(false);
		// Assigning the handler this way replaces whatever handler the detector held before.
		_playerDetector.triggerEventHandler = playerDetected;
	}

	private void playerDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
		if (!onEnter) {
			return;
		}

		if (hitObject.tag == "Player") {
			Debug.Log("<color=red>PLAYER DETECTED</color>");
			startIntroWalk();
			// Deactivating the detector means a later entry cannot restart the intro walk.
			_playerDetector.gameObject.SetActive(false);
		}
	}
	#endregion

	public void initJester() {
		startIntroWalk();
		_player.setCanMove(false);
	}

	#region Movement Methods
	private void startIntroWalk() {
		_inIntroMovement = true;
	}

    private void Update() {
		// Normal movement is checked first, so once the intro hands over, the intro branch is
		// never reached again.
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
			_inNormalMovement = true;
		}
	}

	private void normalMovement() {
		// Only a positive gap counts. A target at or behind the jester's x never starts following.
		if (_followTarget.position.x - this.transform.position.x > _distanceToFollow) {
			_followingPlayer = true;
		}

		if (_followingPlayer) {
			if (_followTarget.position.x - this.transform.position.x > _distanceToStop) {
				this.transform.Translate(_followSpeed * Time.deltaTime, 0, 0);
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
		// _currentState starts at NONE, so the first call always plays the clip. After that, the
		// guard stops Animator.Play from restarting the clip on every frame.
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
