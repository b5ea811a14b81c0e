/*
 * Runs the wake-up sequence. Start hides the town player, loops the sleep sound, holds the
 * sleeping animator in Idle and mirrors the player's x scale. holdButton starts a 1.5 s hold
 * process that calls getUp, which plays "Down". AnimationStateManager then reports each finished
 * state to animationCompleted. Leaving Idle switches to the get-up sound; finishing Down reveals
 * the town player, opens the conversation and hides the sleeping animator. cancelButton restores
 * the prompt and cancels the hold.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class PlayerGetUp : MonoBehaviour {

		private AnimationStateManager _animationManager;
		private Animator _animator;
		private StateAnimation _animation;
		public GameObject _playerInTown;
		private Player _player;
		private bool _canMove;
		public GameObject _pressEnter;
		private PlayerTownSound _componetSound;
		private Control _control;
		private ManagerController _managerController;
		public TeleporterTown teleporterTown;
		private int cont;
		private System.Action _actionHoldButton;
		private ProcessButtons _processButtons;
		private bool isGetUp;

		void Awake() {
			Debug.Log("PlayerGetUp.Awake");
		}

		void Start() {
			_playerInTown.SetActive(false);
			_managerController = ManagerController.instance;
			_control = _managerController.getControl();
			// The Player is reached through the root of the inactive town-player object.
			_player = _playerInTown.transform.root.GetComponent<Player>();
			_animator = GetComponentInChildren<Animator>();
			_animation = new StateAnimation(_animator);
			_animationManager = _animator.gameObject.GetComponent<AnimationStateManager>();
			// Subscribing here is what makes animationCompleted drive the rest of the sequence.
			_animationManager.OnExitEvent = animationCompleted;
			_canMove = false;
			_processButtons = GetComponentInChildren<ProcessButtons>();
			_processButtons.initialize();
			_animator.SetBool("Idle", true);
			_player.modeTown = true;
			_componetSound = GetComponent<PlayerTownSound>();
			_componetSound.changeSound(_componetSound.SOUNDSLEEPGET);
			// Negates the x scale, for example 1 becomes -1, so the player faces the opposite way.
			_player.transform.localScale = new Vector2(-_player.transform.localScale.x, _player.transform.localScale.y);
		}

		void animationCompleted(int hashAnimationName) {
			switch (States.getName(hashAnimationName)) {
			case "Idle":
				_componetSound.changeSound(_componetSound.SOUNDGETUPGET);
				break;
			case "Down":
				_canMove = true;
				_playerInTown.SetActive(true);
				GetComponent<ConversationController>().canShowConversationEvent = true;
				GetComponent<ConversationController>().showConversation(string.Empty);
				_animator.gameObject.SetActive(false);
				break;
			}
		}

		void getUp() {
			isGetUp = true;
			_animator.SetBool("Idle", false);
			_pressEnter.SetActive(false);
			_animation.play("Down");
		}

		void holdButton(string message) {
			_pressEnter.SetActive(false);
			// getUp runs only if the 1.5 s hold completes; cancelButton aborts it.
			_actionHoldButton = getUp;
			_processButtons.playSquareProcess(1.5f, _actionHoldButton);
		}

		void cancelButton(string message) {
			_pressEnter.SetActive(true);
			_processButtons.cancelAnimations();
		}

		void Update() {
		}
	}
}
