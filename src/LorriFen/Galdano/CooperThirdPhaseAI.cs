/*
 * Runs a mounted boss through idle, walk, wait, run, attack and jump states. It reacts to the
 * player entering a detector, to word objects touching another detector, and to arrows striking
 * its shield or its defense collider. Collider and animation-event callbacks change the state and
 * store deferred actions (_endPreAttackAction, _endAttackAction, _endJumpAction); a later
 * callback, timer or Update check runs each one once and then clears it. Update slides the boss
 * along its facing direction at speed, and while jumping moves it along a three-point path. Start
 * must run before init. Three arrow hits during jumps break the collar and pass control to the
 * parent level through changePhase.
 */
using UnityEngine;
using System;
using System.Linq;

namespace LorriFen.Galdano {
	public class CooperThirdPhaseAI : MonoBehaviour
	{
		private const int INIT_LIFE = 3;
		/// <summary>
		/// Remaining hits before the phase ends; reset restores it to INIT_LIFE.
		/// </summary>
		private int _currentLife = 3;

		public ColliderEventsController playerDetector;
		public ColliderEventsController defenseDetector;
		public ColliderEventsController wordsDetector;
		public ColliderEventsController shield;
		public GameObject playerBloker;
		public AnimationEventsController masamba;
		public AnimationEventsController cooper;
		public float speed;
		public Dagger dagger;
		public Dagger2D dagger2D;
		public Animator collarAnim;
		public SpriteRenderer collarSprite;
		public SpriteRenderer gem;
		public Color colorGemDown;
		/// <summary>
		/// Words are matched by instance in isEqualToWordArray, not by text. A jump word starts a
		/// jump, and a blow or bite word picks which attack is armed next.
		/// </summary>
		public Word[] blow;
		public Word[] bite;
		public Word[] jump;		

		private MasambaStates _currentState;
		private bool _enableMovement;
		private float _initDirection;
		private float _currentDirection;
		private bool _playerInAttackZone;
		/// <summary>
		/// Filled in Start with the transforms of the three path points; attackJump positions them
		/// and Update feeds them to iTween.PutOnPath.
		/// </summary>
		private Transform[] _path = new Transform[3];
		private Animator _cooperAnim;
		private Animator _masambaAnim;
		private Player _player;
		private float _initialSpeed;
		private bool _canDetectWord = true;
		private GameObject _pointPath1;
		private GameObject _pointPath2;
		private GameObject _pointPath3;
		/// <summary>
		/// Progress along _path from 0 to 1; finishJump runs once it reaches 1.
		/// </summary>
		private float _currentPathPercent = 0;
		private Word _currentWord;
		private Word _lastWord;
		private float _point3FromPlayerX;
		private float _point2Y;
		/// <summary>
		/// Runs once through afterJump when init_wait completes after a jump: chase after
		/// attackJump, finishPhase after the last hit.
		/// </summary>
		private Action _endJumpAction;
		/// <summary>
		/// While false during a jump, Update throws knives once the path reaches 30%; jumpBehind
		/// sets it true so no knives are thrown.
		/// </summary>
		private bool _midJumpAction;
		private Vector3 _startPos;
		private float _jumpSpeed;
		/// <summary>
		/// Runs when the wait ends in doEndPreAttackAction; set by word checks, or to showWalk
		/// after an attack.
		/// </summary>
		private Action _endPreAttackAction;
		private TutorialCreator _turialCreator;
		/// <summary>
		/// Armed by wordBlow or wordBite and run by the next player-detector event in place of the
		/// default attackBite.
		/// </summary>
		private Action _endAttackAction;
		private Vector3 _initCameraPos;
		private WordEntitySounds _soundsCooper;

		// Use this for initialization
		void Start ()
		{
			// The callbacks are wired here, and initAnim needs _cooperAnim from this method, so
			// init must come after Start.
			playerDetector.triggerEventHandler = detectPlayer;
			wordsDetector.triggerEventHandler = detectWord;
			defenseDetector.triggerEventHandler = detectDefense;
			shield.colliderEventHandler = detectShield;

			masamba.initialize (masambaCompleteHandler, masambaTriggerEvent);
			cooper.initialize (cooperCompleteHandler, cooperTriggerEvent);
			_cooperAnim = cooper.GetComponent<Animator> ();
			_masambaAnim = masamba.GetComponent<Animator> ();		

			_soundsCooper = GetComponent<WordEntitySounds>();
			
			_player = FindObjectOfType<Player> ();

			_initialSpeed = speed;

			_pointPath1 = new GameObject("pointPath1");
			_pointPath2 = new GameObject("pointPath2");
			_pointPath3 = new GameObject("pointPath3");
			_path[0] = _pointPath1.transform;
			_path[1] = _pointPath2.transform;
			_path[2] = _pointPath3.transform;

			// Facing is the sign of the X scale, e.g. scale -2 gives -1; turn flips the scale and
			// _currentDirection together so they stay in step.
			_initDirection = Mathf.Sign (transform.localScale.x);
			_currentDirection = _initDirection;
		}

		/// <summary>
		/// Records the camera position for reset and returnCamera. startPos supplies the ground Y
		/// and Z of the jump path, and the animations start 0.1 s later.
		/// </summary>
		public void init (Vector3 startPos)
		{
			Debug.Log ("<<<<<<CooperThirdPhaseAI init>>>>>>");
			_initCameraPos = Camera.main.transform.position;
			_turialCreator = FindObjectOfType<TutorialCreator> ();
			_startPos = startPos;
			Invoke ("initAnim", 0.1f);
			
		}

		/// <summary>
		/// Timeline: idle now, collar animation at 1.5 s, first movement at 3 s.
		/// </summary>
		private void initAnim ()
		{
			showIdle ();
			_cooperAnim.Play ("Copper_idleMasamba");
			Invoke ("initAnimCollar", 1.5f);
			Invoke ("firstMovement", 3);
		}

		private void initAnimCollar ()
		{
			collarAnim.Play ("masambaCollar_riel1", 0, 0);
		}

		/// <summary>
		/// The state is set to WALK before attackBite because showIdle left it at IDLE, which
		/// attackBite ignores.
		/// </summary>
		private void firstMovement ()
		{
			if (_playerInAttackZone) {
				_currentState = MasambaStates.WALK;
				attackBite ();
			} else {
				showWalk ();
				_cooperAnim.Play ("Copper_runMasamba");
			}
			
			// Until this runs, Update does not move the boss.
			_enableMovement = true;
		}

		public void reset ()
		{
			// Drops pending timers such as doEndPreAttackAction or attackJump, and restores
			// timeScale, which a jump slows to 0.4 or 0.5.
			CancelInvoke ();
			Time.timeScale = 1;

			// Turns back only if the boss faces away from its starting direction.
			if (_currentDirection != _initDirection) {
				turn ();
			}
			
			_currentLife = INIT_LIFE;

			_currentState = MasambaStates.NONE;
			_enableMovement = false;
			_playerInAttackZone = false;
			_midJumpAction = false;
			_canDetectWord = true;

			playerBloker.SetActive (true);
			shield.gameObject.SetActive (true);

			Camera.main.transform.position = _initCameraPos;

			shield.GetComponent<BoxCollider2D> ().enabled = true;
			defenseDetector.GetComponent<BoxCollider2D> ().enabled = true;
			
			_lastWord = null;
			_endJumpAction = null;
			_endPreAttackAction = null;
			_endAttackAction = null;
		}

		/// <summary>
		/// The attack animation event hurts the player only if the player is still inside the
		/// detector at that frame.
		/// </summary>
		private void masambaTriggerEvent (string animationName, int triggerIndex)
		{
			switch (animationName) {
			case "attack":
				damagePlayer ();
				break;
			}
		}

		/// <summary>
		/// When an attack finishes, word detection is re-enabled. verifyWord runs inside the
		/// condition, so a matching word both arms its action and enters the wait; otherwise the
		/// boss waits and then walks by default.
		/// </summary>
		private void masambaCompleteHandler (string animationName)
		{
			switch (animationName) {
			case "attack":
				_canDetectWord = true;
				if (_currentWord != null && verifyWord ()) {

				} else {
					showWait ();
					if (_endPreAttackAction == null) {
						_endPreAttackAction = showWalk;
					}
				}
				break;
			case "shield":
				showWalk ();
				break;
			case "shield_idle":
				showWait ();
				break;
			// Order of precedence: a pending post-jump action, then a player in range, and only
			// then, in the WAIT state, the pre-attack idle plus a 2 s timer to
			// doEndPreAttackAction.
			case "init_wait":
				if (_endJumpAction != null) {
					afterJump ();
				} else if (_playerInAttackZone) {
					_currentState = MasambaStates.NONE;
					attackBite ();
				} else {
					if (_currentState != MasambaStates.WAIT) {
						Debug.Log ("<color=red>-----WTF!!!-----</color>");
						return;
					}
					_masambaAnim.Play ("Masamba_preAttackIdle");
					Invoke ("doEndPreAttackAction", 2);
				}
				break;
			}
		}

		private void cooperTriggerEvent (string animationName, int triggerIndex)
		{
			switch (animationName) {
			case "shot":
				throwKnive ();
				break;
			}
		}

		/// <summary>
		/// After a shot or a hurt animation, the rider returns to the running loop from its first
		/// frame.
		/// </summary>
		private void cooperCompleteHandler (string animationName)
		{
			switch (animationName) {
			case "shot":
			case "damage":
				_cooperAnim.Play("Copper_runMasamba", 0, 0);
				break;
			}
		}

		/// <summary>
		/// Only the player's child named defense counts. Both entering and leaving update the flag
		/// and, outside JUMP and WAIT, fire the armed attack or attackBite; attackBite's own state
		/// guard filters repeats.
		/// </summary>
		private void detectPlayer (bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if (objectDetected.tag == "Player" &&
				objectDetected.name == "defense") {
				_playerInAttackZone = onEnter;
				if (_currentState == MasambaStates.JUMP || _currentState == MasambaStates.WAIT) {
					return;
				}

				if (_endAttackAction != null) {
					_endAttackAction ();
					_endAttackAction = null;
				} else {
					attackBite ();
				}
			}
		}

		/// <summary>
		/// Ignored while _canDetectWord is false, which chase sets until an attack completes. Jump
		/// words act in any state, blow and bite only in WALK. Leaving clears _currentWord, but
		/// _lastWord keeps the word for throwKnive and the fade.
		/// </summary>
		private void detectWord (bool isTrigger, bool onEnter, GameObject collidedObject, int id)
		{
			if (onEnter) {
				if (collidedObject.tag != "Word" || !_canDetectWord)
					return;
				Word wordDetected = collidedObject.GetComponent<Word> ();
				_currentWord = wordDetected;
				_lastWord = _currentWord;
				Debug.Log ("detectWord: " + _currentWord);
				Debug.Log ("_currentState: " + _currentState);
				if (verifyOnlyJump ()) {
					return;
				}
				
				if (_currentState == MasambaStates.WALK) {
					verifyWord ();
				}
			} else if (collidedObject.tag == "Word") {
				_currentWord = null;
			}
		}

		/// <summary>
		/// A jump word arms wordJump, stops to wait, and fades and disables that word so it cannot
		/// be detected again.
		/// </summary>
		private bool verifyOnlyJump ()
		{
			Debug.Log ("_currentWord: " + _currentWord);
			if (isEqualToWordArray (_currentWord, jump)) {
				_endPreAttackAction = wordJump;
				showWait ();
				disapearWord();
				
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true and enters the wait when the current word is a blow or bite word; the armed
		/// action runs when the wait ends.
		/// </summary>
		private bool verifyWord ()
		{
			if (isEqualToWordArray (_currentWord, blow)) {
				Debug.Log ("Detect word blow");
				_endPreAttackAction = wordBlow;
				showWait ();
				return true;
			}
			
			if (isEqualToWordArray (_currentWord, bite)) {
				Debug.Log ("Detect word bite");
				_endPreAttackAction = wordBite;
				showWait ();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs at 2.5 times base speed and arms attackBlow for the next time the player detector
		/// fires.
		/// </summary>
		private void wordBlow ()
		{
			showRun ();
			_endAttackAction = attackBlow;
		}

		private void wordBite ()
		{
			showRun ();
			_endAttackAction = attackBite;
		}

		/// <summary>
		/// The 0.28 s delay uses scaled time, so it stretches if timeScale is below 1.
		/// </summary>
		private void wordJump ()
		{
			showRun ();
			Invoke ("attackJump", 0.28f);
		}

		/// <summary>
		/// Reached from the 2 s timer or from Update's edge check. Cancelling the timer keeps an
		/// edge-triggered call from running a second time. A player in range takes priority;
		/// otherwise the armed action runs only while still waiting, and is then cleared.
		/// </summary>
		private void doEndPreAttackAction ()
		{
			CancelInvoke ("doEndPreAttackAction");
			if (_playerInAttackZone) {
				_currentState = MasambaStates.NONE;
				attackBite ();
			} else if (_endPreAttackAction != null && _currentState == MasambaStates.WAIT) {
				Debug.Log ("doEndPreAttackAction2");
				_endPreAttackAction ();
				_endPreAttackAction = null;
			}
		}

		private void detectDefense (bool isTrigger, bool onEnter, GameObject collidedObject, int id)
		{
			// Once life is 0, further arrows are ignored here and in detectShield.
			if (!onEnter || collidedObject.name != "Projectile_Arrow_2D" || _currentLife == 0) {
				return;
			}
			
			Arrow2D arrow2D = collidedObject.GetComponent<Arrow2D> ();
			// Only a damaging arrow during a jump hurts the boss. Life drops before the switch, so
			// hits go 3→2 (riel3), 2→1 (riel4), 1→0 (broken collar).
			if (arrow2D.doDamage && _currentState == MasambaStates.JUMP) {
				_currentLife--;
				_cooperAnim.Play ("Hurt", 0, 0);
				_soundsCooper.play(WordEntityState.HURT);
				iTween.ColorFrom (collarSprite.gameObject, Color.red, 0.5f);
				Debug.Log ("<color=white>hurt masamba</color>");
				switch (_currentLife) {
				case 3:
					collarAnim.Play ("masambaCollar_riel2", 0, 0);
					break;
				case 2:
					collarAnim.Play ("masambaCollar_riel3", 0, 0);
					break;
				case 1:
					collarAnim.Play ("masambaCollar_riel4", 0, 0);
					break;
				// The final hit disables both colliders, sets finishPhase as the post-jump action
				// and turns pausing off.
				case 0:
					_masambaAnim.Play ("Jump");
					collarAnim.Play ("masambaCollar_broke", 0, 0);
					shield.GetComponent<BoxCollider2D> ().enabled = false;
					defenseDetector.GetComponent<BoxCollider2D> ().enabled = false;

					_endJumpAction = finishPhase;
					GlobalValues.set (ConstValues.CAN_PAUSE, false);
					break;
				}
				
				arrow2D.resetValue ();
			}
		}

		/// <summary>
		/// Stops the boss and hands over to the parent LevelCooperBossThirdPhase.
		/// </summary>
		private void finishPhase ()
		{
			_currentState = MasambaStates.IDLE;
			_masambaAnim.Play ("Idle");
			changeSpeed (0);

			Debug.Log("changePhase");
			GetComponentInParent<LevelCooperBossThirdPhase>().changePhase();
		}

		/// <summary>
		/// Arrows on the shield cause no damage and only play a protect animation; the animation
		/// chosen depends on whether the boss is walking or standing.
		/// </summary>
		private void detectShield (bool isTrigger, bool onEnter, GameObject collidedObject, int id)
		{
			if (!onEnter || collidedObject.name != "Projectile_Arrow_2D" || _currentLife == 0) {
				return;
			}
			
			Arrow2D arrow2D = collidedObject.GetComponent<Arrow2D> ();
			if (arrow2D.doDamage) {
				Debug.Log("detectShield");
				if (_currentState == MasambaStates.WALK){
					_masambaAnim.Play ("MasambaArmor_prottect", 0, 0);		
				}
				if( _currentState == MasambaStates.WAIT || _currentState == MasambaStates.IDLE){
					_masambaAnim.Play ("MasambaArmor_idleProtect", 0, 0);		
				}
			}
		}
		
		private void damagePlayer ()
		{
			if (_playerInAttackZone) {
				_player.showDamage (WordEntity.Element.NEUTRAL, 1, true);
			}
		}

		private void waitAfterAttack ()
		{
			_currentState = MasambaStates.NONE;
			if (_playerInAttackZone) {
				attackBite ();
			} else {
				showRun ();
			}
		}

		/// <summary>
		/// Requires _lastWord to be set; the dagger is parented to that word and aimed 10 units
		/// above the player, at speed 2000.
		/// </summary>
		private void throwKnive ()
		{
			Dagger dag = Instantiate (dagger) as Dagger;
			dag.transform.position = transform.position;
			dag.init (_player.transform.position+new Vector3(0,10,0), _lastWord.transform, 2000);
		}

		private void throwKniveToWord ()
		{
			Dagger2D dag = Instantiate (dagger2D) as Dagger2D;
			dag.transform.position = transform.position;
			dag.init (_currentWord.transform.position, _currentWord.transform, 2000);
		}
		
		/// <summary>
		/// Compares with the == operator, so a word matches only if it is one of the listed
		/// instances.
		/// </summary>
		private bool isEqualToWordArray (Word word, Word[] wordArray)
		{
			for (int i = 0; i < wordArray.Length; i++) {

				if (word == wordArray [i]) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Example: a base speed of 100 gives a run speed of 250.
		/// </summary>
		private void showRun ()
		{
			_currentState = MasambaStates.RUN;
			changeSpeed (_initialSpeed * 2.5f);
			_masambaAnim.Play ("MasambaArmor_run");
			Debug.Log("showRun");
		}

		private void showIdle ()
		{
			_currentState = MasambaStates.IDLE;
			_masambaAnim.Play ("MasambaArmor_idle");
			changeSpeed (0);
		}

		private void showWalk ()
		{
			_currentState = MasambaStates.WALK;
			changeSpeed (_initialSpeed);
			_masambaAnim.Play ("MasambaArmor_walk");
			_cooperAnim.Play ("Copper_runMasamba");
			Debug.Log("showWalk");
		}

		/// <summary>
		/// Speed is zeroed and the pre-attack animation restarts from frame 0 on every call.
		/// </summary>
		private void showWait ()
		{
			_currentState = MasambaStates.WAIT;
			changeSpeed (0);
			_masambaAnim.Play ("MasambaArmor_preAttack", 0, 0);
			_cooperAnim.Play ("Copper_idleMasamba");
			Debug.Log("showWait");
		}

		/// <summary>
		/// A short hop at path speed 1.5 (about 0.67 s); it does not reposition the second and
		/// third path points.
		/// </summary>
		private void jumpBehind ()
		{
			if (_currentState == MasambaStates.JUMP) {
				return;
			}

			Debug.Log("jumpBehind");
			
			_currentState = MasambaStates.JUMP;

			_pointPath1.transform.position = transform.position;
			changeSpeed(0);
			
			_masambaAnim.Play ("MasambaArmor_jump", 0, 0);

			_point3FromPlayerX = -320;
			_point2Y = 180;
			_jumpSpeed = 1.5f;
			
			_currentPathPercent = 0;
			_midJumpAction = true;
		}

		/// <summary>
		/// Ignored while already attacking, jumping, waiting or idle. Attack speed is base speed
		/// divided by 1.26, e.g. 126 gives 100.
		/// </summary>
		private void attackBlow ()
		{
			if (_currentState == MasambaStates.ATTACK ||
			    _currentState == MasambaStates.JUMP || 
			    _currentState == MasambaStates.WAIT || 
			    _currentState == MasambaStates.IDLE) {

				return;
			}

			_currentState = MasambaStates.ATTACK;
			changeSpeed (_initialSpeed / 1.26f);
			_masambaAnim.Play ("MasambaArmor_runAttack", 0, 0);
		}

		private void attackBite ()
		{
			if (_currentState == MasambaStates.ATTACK ||
		    	_currentState == MasambaStates.JUMP || 
		   		_currentState == MasambaStates.WAIT ||
		    	_currentState == MasambaStates.IDLE) {
				return;
			}

			Debug.Log("attackBite: "+_currentState);
			_currentState = MasambaStates.ATTACK;
			changeSpeed (_initialSpeed / 1.26f);
			_masambaAnim.Play ("MasambaArmor_biteAttack", 0, 0);
		}

		/// <summary>
		/// The first jump (life 3) slows time to 0.4 and shows an aiming tutorial; later jumps slow
		/// it to 0.5. At path speed 0.75 the arc takes about 1.33 s of scaled time.
		/// </summary>
		private void attackJump ()
		{
			Debug.Log("attackJump");
			_currentState = MasambaStates.JUMP;
			changeSpeed (0);
			_masambaAnim.Play ("MasambaArmor_jump", 0, 0);
			if(_currentLife == 3){
				Time.timeScale = 0.4f;
				_turialCreator.createTutorial(AtlasController.instance.getKeySprite("ShootUp")," = Aim Collar",Camera.main.transform, 800, 0, 230, false, false);
			}
			else{
				Time.timeScale = 0.5f;			
			}

			_jumpSpeed = 0.75f;

			_point3FromPlayerX = 500;
			_point2Y = 480;
			_currentPathPercent = 0;

			

			
			// Example, facing right at x=-800: start -900, apex 100 at ground Y plus 480, landing
			// 1100. Facing left, the start point keeps the current Y and Z instead of the ground
			// values.
			if (_currentDirection > 0) {
				_pointPath1.transform.position = new Vector3 (transform.position.x-100, _startPos.y, _startPos.z);
				_pointPath3.transform.position = new Vector3(_pointPath1.transform.position.x+2000 , _startPos.y, _startPos.z);
				_pointPath2.transform.position = new Vector3(_pointPath1.transform.position.x+1000, _startPos.y+_point2Y  , _startPos.z);
			} else {
				_pointPath1.transform.position = new Vector3 (transform.position.x+100, transform.position.y, transform.position.z);
				_pointPath3.transform.position = new Vector3 (_pointPath1.transform.position.x-2000, _startPos.y, _startPos.z);
				_pointPath2.transform.position = new Vector3(_pointPath1.transform.position.x-1000, _startPos.y+_point2Y  , _startPos.z);
			}
			// The blocker is turned off so the boss can pass the player. _midJumpAction is reset
			// to arm the knife throw, and chase follows once the jump ends.
			playerBloker.SetActive (false);
			_midJumpAction = false;
			_endJumpAction = chase;
			
			// The camera pulls back to (0,0,-1100) over 2 s, then returnCamera brings it back.
			Camera.main.GetComponent<CameraWordsLevel>().moveStaticCameraToPosition (new Vector3 (0, 0, -1100), 2.0f, returnCamera);
		}

		private void returnCamera ()
		{
			Camera.main.GetComponent<CameraWordsLevel>().moveStaticCameraToPosition (_initCameraPos, 2.0f);
		}

		private void attackKnives ()
		{
			Debug.Log("attackKnives");
			_cooperAnim.Play ("Copper_shotAttack", 0, 0);
			_soundsCooper.play(WordEntityState.ATTACK);
		}

		/// <summary>
		/// Update reads speed every frame, so this takes effect on the next frame.
		/// </summary>
		public void changeSpeed (float setSpeed)
		{
			speed = setSpeed;
			
		}

		public float getSpeed ()
		{
			return speed;
		}

		public float initialSpeed {
			get { return _initialSpeed; }
		}

		void Update ()
		{
			if (_enableMovement) {
				transform.Translate (_currentDirection * speed * Time.deltaTime, 0, 0);
			}
			
			// While waiting or idle, passing x=-1200 facing right or x=1200 facing left ends the
			// wait at once.
			if (_currentState == MasambaStates.WAIT || _currentState == MasambaStates.IDLE) {
				if (transform.position.x < -1200 && _currentDirection == 1 || transform.position.x > 1200 && _currentDirection == -1) {
					doEndPreAttackAction ();
				}
			}

			if (_currentState == MasambaStates.JUMP) {
				
				// Uses scaled deltaTime, so the slowed timeScale lengthens the jump.
				_currentPathPercent += _jumpSpeed * Time.deltaTime;
				iTween.PutOnPath (gameObject, _path, _currentPathPercent);
				
				if (_currentPathPercent >= 1) {
					finishJump ();
				}
				
				// Runs once per jump; the shield stays hidden until finishJump turns it back on.
				if (!_midJumpAction && _currentPathPercent >= 0.3f) {
					_midJumpAction = true;
					shield.gameObject.SetActive (false);
					attackKnives ();
					
				}
			}
		}

		public MasambaStates currentState { get { return _currentState; } }

		/// <summary>
		/// Restores time, shield and blocker, then waits while creeping at a third of base speed;
		/// the next init_wait completion runs _endJumpAction through afterJump.
		/// </summary>
		private void finishJump ()
		{
			Debug.Log ("finishJump");
			_turialCreator.removeTutorials();
			Time.timeScale = 1;
			shield.gameObject.SetActive (true);
			playerBloker.SetActive (true);
			_currentState = MasambaStates.NONE;
			
			Debug.Log ("_currentWord: " + _currentWord);

			showWait ();
			changeSpeed (_initialSpeed / 3);
		}

		/// <summary>
		/// Turns so the boss faces the player's X position.
		/// </summary>
		private void checkPlayer ()
		{
			
			if (_currentDirection > 0 && _player.transform.position.x < transform.position.x) {
				turn ();
			}
			
			if (_currentDirection < 0 && _player.transform.position.x > transform.position.x) {
				turn ();
			}
			
		}

		private void turn ()
		{
			_currentDirection *= -1;
			transform.localScale = new Vector3 (-1 * transform.localScale.x, transform.localScale.y, transform.localScale.z);
		}

		/// <summary>
		/// Faces the player first so that chase or finishPhase heads the right way; the action is
		/// cleared so it runs once.
		/// </summary>
		private void afterJump ()
		{
			Debug.Log("afterJump");
			checkPlayer ();
			_endJumpAction ();
			_endJumpAction = null;
		}

		/// <summary>
		/// Word detection stays off until the next attack animation completes.
		/// </summary>
		private void chase ()
		{
			_canDetectWord = false;
			showRun ();
		}

		/// <summary>
		/// Fades _lastWord's alpha from 1 to 0 over 1 s through tweenAlpha and disables its
		/// collider at once.
		/// </summary>
		private void disapearWord(){
			iTween.ValueTo (gameObject, iTween.Hash ("from", 1f, "to", 0f, "time", 1f,"onupdate","tweenAlpha"));
			_lastWord.GetComponent<BoxCollider2D>().enabled = false;
			_currentWord = null;
		}

		/// <summary>
		/// Writes the tweened alpha into the word's TextMesh color; does nothing without a last
		/// word.
		/// </summary>
		private void tweenAlpha(float value){
			if(_lastWord == null)return;
			Color color = _lastWord.GetComponent<TextMesh>().color;
			color.a = value;
			_lastWord.GetComponent<TextMesh>().color = color;
		}
	}
}
