/*
 * Controls a rideable mount with its own small state machine, separate from WordEntityFSM.
 * initialize makes it face the same way as the player, hooks an empty animation handler and starts
 * CHASE. After that, Update processes the current state every frame. changeState runs the old
 * state's exit logic, stores the new state and runs its entry logic, which plays mount and player
 * animations. Input from the shared control drives jumping. Touching the floor moves JUMPING or
 * FALLING to LANDING, which goes back to CHASE on the next frame, and leaving the floor outside a
 * jump starts FALLING.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class MountAction : MonoBehaviour 
	{
		protected WordEntityState _currentState;
		protected int _currentSubstateId;
		protected WordEntity _entity;
		protected WordEntityAnimations _animations;
		protected float _direction;
		protected float _inputX;
		protected float _inputY;
		protected Control _control;
		protected Player _player;
		protected Rigidbody2D _rigidbody;

		protected bool _initialized;

		protected virtual void Awake()
		{
			_entity = GetComponent<WordEntity>();
			_animations = GetComponent<WordEntityAnimations>();
			_rigidbody = GetComponent<Rigidbody2D>();

			// The control is fetched in Awake, so ManagerController must already exist by then.
			_control = ManagerController.instance.getControl();
		}

		public virtual void initialize()
		{
			_player = _entity.word.level.levelsManager.player;
			// The sign of the player's x scale gives the facing, +1 or -1, and the mount's x scale
			// is multiplied by it.
			_direction = Mathf.Sign(_player.transform.localScale.x);
			transform.localScale = new Vector3(_direction * transform.localScale.x, transform.localScale.y, transform.localScale.z);

			_animations.setAnimationEventsHandlers(animationCompletedHandler,null);

			// Starting in CHASE makes the mount run at once, without waiting for input.
			changeState(WordEntityState.CHASE);

			_initialized = true;
		}

		public virtual void finalize()
		{
			_initialized = false;
		}

		public bool changeState(WordEntityState nextState, int substateIndex = 0)
		{
			// Exit logic runs against the old state before the fields change. The method always
			// returns true, so no transition is refused.
			currentStateEnd();
			_currentState = nextState;
			_currentSubstateId = substateIndex;
			newStateStart();
			return true;
		}

		protected virtual void currentStateEnd()
		{
			switch(_currentState)
			{
			case WordEntityState.NONE:
				break;
			case WordEntityState.APPEAR:
				break;
			case WordEntityState.IDLE:
				break;
			case WordEntityState.CHASE:
				break;
			case WordEntityState.JUMPING:
				break;
			case WordEntityState.FALLING:
				break;
			case WordEntityState.LANDING:
				break;
			}
		}

		protected virtual void newStateStart()
		{
			switch(_currentState)
			{
			case WordEntityState.NONE:
				break;
			case WordEntityState.APPEAR:
				_animations.showAppear();
				break;
			case WordEntityState.IDLE:
				_animations.showIdle();
				_player.showMountIdle();
				break;
			case WordEntityState.CHASE:
				_animations.showRun();
				_player.showMountRun();
				break;
			case WordEntityState.JUMPING:
				Debug.Log("jumping start");
				// A world-space impulse of (700, 800), applied once when JUMPING is entered.
				_rigidbody.AddForce(new Vector2(700,800),ForceMode2D.Impulse);
				_animations.showJump();
				_player.showMountRun();
				break;
			case WordEntityState.LANDING:
				// Velocity is zeroed on landing, and landingState switches to CHASE on the next
				// Update.
				_rigidbody.velocity = Vector2.zero;
				break;
			}
		}

		void animationCompletedHandler(string animationName)
		{}

		protected virtual void Update()
		{
			// Nothing runs before initialize or after finalize.
			if(_initialized)
			{
				processCurrentState();
			}
		}

		protected virtual void processCurrentState()
		{
			switch(_currentState)
			{
			case WordEntityState.NONE:
				break;
			case WordEntityState.APPEAR:
				appearState();
				break;
			case WordEntityState.IDLE:
				idleState();
				break;
			case WordEntityState.CHASE:
				runState();
				break;
			case WordEntityState.JUMPING:
			case WordEntityState.FALLING:
				jumpingFallingState();
				break;
			case WordEntityState.LANDING:
				landingState();
				break;
			}
		}

		protected virtual void appearState()
		{}
		protected virtual void idleState()
		{
			getInput();
			// 0.2 is the dead zone on the horizontal axis.
			if(Mathf.Abs(_inputX)>0.2f)
			{
				changeState(WordEntityState.CHASE);
			}
		}
		protected virtual void runState()
		{
			getInput ();
			// Running moves the mount every frame whatever the input.
			displaceHorizontal (1000f);
		}
		protected virtual void jumpingFallingState()
		{
			getInput ();
			if(Mathf.Abs(_inputX)>0.2f)
			{
				displaceHorizontal (1000f);
			}
		}
		protected virtual void landingState()
		{
			changeState(WordEntityState.CHASE);
		}

		protected virtual void getInput()
		{
			_inputX = _control.detectAxisRaw(RewiredActions.Horizontal);
			_inputY = _control.detectAxisRaw(RewiredActions.Vertical);
			// The jump button calls processJumpInput, which accepts a jump only from IDLE or
			// CHASE.
			_control.detectButtonDown(RewiredActions.Jump,processJumpInput);
		}

		protected virtual void processJumpInput(string param) 
		{ 
			if(_currentState == WordEntityState.IDLE || _currentState == WordEntityState.CHASE)
			{
				changeState(WordEntityState.JUMPING);
			}

		}

		void OnCollisionEnter2D(Collision2D collision) 
		{
			if(collision.gameObject.tag == "Floor")
			{
				if(_currentState == WordEntityState.JUMPING || _currentState == WordEntityState.FALLING)
				{
					changeState(WordEntityState.LANDING);
				}
			}
		}
		void OnCollisionExit2D(Collision2D collision)
		{
			// Leaving the floor during JUMPING keeps JUMPING. In any other state, LANDING
			// included, the mount switches to FALLING.
			if(collision.gameObject.tag == "Floor" && _currentState != WordEntityState.JUMPING)
			{
				changeState(WordEntityState.FALLING);
			}
		}

		protected virtual void displaceHorizontal(float speed)
		{
			// With a negative facing, the x scale is flipped, the direction is recomputed from the
			// new scale and the player is flipped too. For example, a scale of -1 becomes +1 and
			// the direction becomes +1. The mount then moves 700 units per second along its x
			// axis.
			if(_direction<0)
			{
				transform.localScale = new Vector3(-transform.localScale.x,transform.localScale.y,transform.localScale.z);
				_direction = Mathf.Sign(transform.localScale.x);
				_player.setFlip();
			}
			transform.Translate(700*Time.deltaTime,0,0);
		}
	}
}
