/*
 * Drives a helper character through a fixed sequence of target words. It stops at the receive word
 * until the player sends something, then takes a pickaxe. It then picks up carbon at the carbon
 * word and throws it into the volcano at the volcano's mouth word. Update either walks it toward
 * the current target or asks the level controller to scroll the floor under it. Timers use Invoke
 * by method name, and animation completion or trigger callbacks end each action. Damage lowers
 * health, and at zero or below the level restarts after two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

public class BlacksmitherCooperative : MonoBehaviour 
{
	[SerializeField] private float _health;
	[SerializeField] private float _speed;

	[SerializeField] private ColliderEventsController _wordDetector;
	[SerializeField] private ColliderEventsController _attack;

	[SerializeField] private ScrollableProjectileObject _carbon;
	[SerializeField] private Transform _carbonSpot;

	[SerializeField] private VolcanosMouth _volcano;

	[SerializeField] private TextMesh _textCounter;

	[SerializeField] private GameObject _pickaxeSprite;
	[SerializeField] private GameObject _carbonSprite;

	[SerializeField] private GenericSlideBar _genericSlidebar;

	[Header("Word References")]
	[SerializeField] private Word _receiveWord;
	[SerializeField] private Word _carbonWord;
	[SerializeField] private Word _volcanosMouthWord;
	[SerializeField] private Word _playerSendWord;


	// PRIVATE VARIABLES
	private bool _initialized;

	private Word _currentTargetWord;
	/// <summary>
	/// Phase index advanced by setNextTargetWord: 1 targets the receive word, 2 the carbon word, 3
	/// the volcano's mouth word, and 4 only stops the helper while keeping the last target.
	/// </summary>
	private int _faseCounter;

	private bool _isChasingWords;
	private CooperativeEntityAnimations _animations;
	private BlacksmitherCooperativeLevelController _blacksmithLevel;

	private bool _waitingToReceivePickaxe;
	private bool _canGetPickaxe;
	private bool _pickaxeReceived;

	private bool _waitingToThrowCarbon;
	private bool _carbonThrowed;

	private bool _isDamaged;
	private bool _isDoingAction;

	/// <summary>
	/// Action IDs passed to the animation component's showAction.
	/// </summary>
	private const int ATTACK_ACTION = 1;
	private const int THROW_TO_VOLCANO = 0;

	private WordEntity _targetEntity;
	private List<WordEntity.Element> _attackElements;
	private float _initialHealth;
	/// <summary>
	/// The level controller sets this to 0 while it scrolls the floor in the helper's place and to
	/// 1 otherwise, which stops or allows the helper's own movement in Update.
	/// </summary>
	private float _speedMutiplier = 1.0f;

	/// <summary>
	/// Event subscriptions are made here once rather than in initialize, so repeated initialize
	/// calls do not subscribe twice. The inspector health is kept as the value initialize restores
	/// on each run.
	/// </summary>
	private void Awake()
	{

		_animations = GetComponent<CooperativeEntityAnimations>();

		_wordDetector.triggerEventHandler = wordDetected;
		_playerSendWord.GetComponent<WordSenderReceiver>().entitySendedReceivedEvent += playerSendEntity;

		_animations.animationEvents.initialize(animationCompleted, animationTriggerHandler);
		_attack.triggerEventHandler = attackTriggerHandler;

		_attackElements = new List<WordEntity.Element>();
		_attackElements.Add(WordEntity.Element.NEUTRAL);

		_initialHealth = _health;

		_carbon.gameObject.SetActive(false);

		_textCounter.gameObject.SetActive(false);
	}



	/// <summary>
	/// Resets all per-run state. With the counter at 0, setNextTargetWord moves to phase 1, targets
	/// the receive word and faces it. Running begins two seconds later through Invoke, so
	/// finalize's CancelInvoke can still stop it.
	/// </summary>
	public void initialize(BlacksmitherCooperativeLevelController blacksmithLevel)
	{
		_blacksmithLevel = blacksmithLevel;

		_faseCounter = 0;
		setNextTargetWord();

		startIdle();
		_health = _initialHealth;

		_waitingToReceivePickaxe = false;
		_canGetPickaxe = false;
		_pickaxeReceived = false;
		_waitingToThrowCarbon = false;
		_carbonThrowed = false;

		_speedMutiplier = 1.0f;

		_isDoingAction = false;

		_pickaxeSprite.SetActive(false);
		_carbonSprite.SetActive(false);

		_initialized = true;

		_genericSlidebar.initialize(_initialHealth, false);

		Invoke("startRun", 2.0f);

	}

	/// <summary>
	/// CancelInvoke with no name stops every pending Invoke on this component, including the
	/// self-repeating startCalling and startAttackAction loops.
	/// </summary>
	public void finalize()
	{
		Debug.Log("<color=magenta>BlacksmitherCooperative.finalize</color>");
		_initialized = false;
		_carbon.finalize();

		CancelInvoke();
	}


	private void Update() 
	{

		// Movement is frozen while not running, before initialize, during the damage animation or
		// during an attack or throw action.
		if (!_isChasingWords || !_initialized || _isDamaged || _isDoingAction) return;

		// Before the pickaxe is received, and while not stopped at the receive word, the helper
		// stays in place and the floor is scrolled left under it. After receiving it, the helper
		// walks by itself.
		if ( _pickaxeReceived ||  _waitingToReceivePickaxe)
		{			
			// getMovementDirection is ±1. For example, speed 200, deltaTime 0.02 and multiplier 1
			// move it 4 units per frame toward the target.
			transform.position += Vector3.right * _speed * Time.deltaTime * getMovementDirection() * _speedMutiplier;	
		}
		else {
			_blacksmithLevel.moveBlacksmitterFloor();
		}
	}



	/// <summary>
	/// Phase 4 does not change the target, so setDirection keeps facing the volcano's mouth word.
	/// </summary>
	private void setNextTargetWord()
	{
		_faseCounter++;

		switch(_faseCounter)
		{
			case 1: _currentTargetWord = _receiveWord; break;
			case 2: _currentTargetWord = _carbonWord; break;
			case 3: _currentTargetWord = _volcanosMouthWord; break;
			case 4:
				startIdle();
			break;
		}

		setDirection();
	}



	/// <summary>
	/// Flips localScale.x only when its sign disagrees with the direction. For example, a target at
	/// x 10 with the helper at x 50 gives −1, so a positive scale becomes negative.
	/// </summary>
	private void setDirection()
	{
		float movementDir = getMovementDirection();

		if ((movementDir < 0 && transform.localScale.x > 0) ||  (movementDir > 0 && transform.localScale.x < 0))
		{
			Vector3 localScale = transform.localScale;
			localScale.x *= -1;
			transform.localScale = localScale;
		}
	}


	private float getMovementDirection()
	{
		// Mathf.Sign returns 1 for zero, so a target at exactly the same x counts as rightward.
		return Mathf.Sign(_currentTargetWord.transform.position.x - transform.position.x);
	}


	/// <summary>
	/// Reacts only to entering colliders tagged "Word". Words are matched by reference to the three
	/// serialized words, whatever the current phase, and other words are ignored.
	/// </summary>
	private void wordDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{		
		if (!onEnter || !_initialized) return;
		if (hitObject.tag != "Word") return;

		Debug.Log("<color=purple>Emile word detected: "+hitObject.name+"</color>");


		Word word = hitObject.GetComponent<Word>();

		if (word == _receiveWord)
		{
			waitToReceive();
			return;
		}

		if (word == _carbonWord)
		{
			getCarbon();
			return;
		}

		if (word == _volcanosMouthWord)
		{
			waitToThrowCarbon();
			return;
		}
	}

	/// <summary>
	/// Sets a flag that the player has sent something. If the helper is already stopped at the
	/// receive word, the pickaxe arrives one second later and the calling loop stops. Otherwise
	/// waitToReceive uses the flag when the helper gets there.
	/// </summary>
	private void playerSendEntity(WordEntity entitySended)
	{
		Debug.Log("<color=magenta>entitySended: "+entitySended+"</color>");
		_canGetPickaxe = true;		
		if (_waitingToReceivePickaxe)
		{
			Invoke("receivePickaxe", 1f);
			CancelInvoke("startCalling");
		}
		_receiveWord.effects.showGlowingEffect(true, 2.0f);
	}



	/// <summary>
	/// If the player sent something earlier, the pickaxe is received after one second and the flag
	/// is cleared. Otherwise the calling loop begins after three seconds.
	/// </summary>
	private void waitToReceive()
	{
		startIdle();

		_waitingToReceivePickaxe = true;

		if (_canGetPickaxe)
		{
			Invoke("receivePickaxe", 1f);
			_canGetPickaxe = false;
			CancelInvoke("startCalling");
		}
		else
		{
			Invoke("startCalling", 3f);
		}
	}


	/// <summary>
	/// Reschedules itself every four seconds until receivePickaxe, playerSendEntity, startDeath or
	/// finalize cancels it. While damaged, it skips the animation but keeps looping. The integer
	/// Random.Range(0, 2) yields 0 or 1.
	/// </summary>
	private void startCalling()
	{
		if (!_isDamaged)
		{
			int ID = Random.Range(0, 2);
			_animations.showCalling(ID);
		}

		Invoke("startCalling", 4f);

	}


	/// <summary>
	/// Moves to phase 2, the carbon word. Setting _pickaxeReceived switches Update to
	/// self-movement. The pickaxe sprite appears after 0.5 s and running resumes after 3 s.
	/// </summary>
	private void receivePickaxe()
	{
		CancelInvoke("startCalling");

		startDown();
		setNextTargetWord();
		_pickaxeReceived 			= true;
		_waitingToReceivePickaxe	= false;

		Invoke("enablePickaxe", 0.5f);

		Invoke("startRun", 3f);

		startDown();
	}


	void enablePickaxe()
	{
		_pickaxeSprite.SetActive(true);
	}





	/// <summary>
	/// Moves to phase 3, the volcano's mouth word. The pickaxe sprite is swapped for the carbon
	/// sprite after 0.5 s, and running resumes after 4 s.
	/// </summary>
	private void getCarbon()
	{
		startDown();
		setNextTargetWord();

		Invoke("startRun", 4f);
		Invoke("enableCarbonSprite", 0.5f);

	}

	void enableCarbonSprite()
	{
		_pickaxeSprite.SetActive(false);
		_carbonSprite.SetActive(true);
	}




	/// <summary>
	/// The coroutine shows 3, 2, 1 one second apart. This matches the three-second delay before
	/// throwCarbon, so the counter disappears as the throw starts.
	/// </summary>
	private void waitToThrowCarbon()
	{
		startIdle();
		_genericSlidebar.hideBar();

		_waitingToThrowCarbon = true;
		Invoke("throwCarbon", 3f);

		StartCoroutine("startThrowCounting");
	}


	IEnumerator startThrowCounting ()
	{
		_textCounter.gameObject.SetActive(true);

		_textCounter.text = "3";
		yield return new WaitForSeconds(1f);
		_textCounter.text = "2";
		yield return new WaitForSeconds(1f);
		_textCounter.text = "1";
		yield return new WaitForSeconds(1f);

		_textCounter.gameObject.SetActive(false);
		
	}
	





	/// <summary>
	/// Only starts the throw animation. The carbon itself is launched when that animation fires its
	/// trigger.
	/// </summary>
	private void throwCarbon()
	{
		Debug.Log("throwCarbon");
		startAction(THROW_TO_VOLCANO);
	}





	// ANIMATION COMMANDS






	private void startIdle()
	{
		_isChasingWords = false;
		_animations.showIdle();
	}

	private void startRun()
	{
		_isChasingWords = true;
		_animations.showRun();
	}

	void startDown()
	{
		_isChasingWords = false;
		_animations.showDown();
	}

	/// <summary>
	/// _isDoingAction blocks Update until the throw animation completes or finalizeAttackAction
	/// runs.
	/// </summary>
	private void startAction(int actionID=0)
	{
		_isDoingAction = true;
		_animations.showAction(actionID);
	}

	/// <summary>
	/// For example, health 50 with damage 20 leaves 30 and plays the damage animation, which blocks
	/// Update until it completes. Damage 60 leaves −10 and starts death.
	/// </summary>
	public void startDamage(WordEntity.Element element, float damage)
	{
		Debug.Log("NPC: startDamage");

		_health -= damage;

		if (_health > 0)
		{
			_isDamaged = true;
			_animations.showDamage(0, true);

			_genericSlidebar.updateValue(_health, true);
		}
		else {
			startDeath();
		}



	}

	/// <summary>
	/// Clears every blocking flag and cancels the repeating loops, then asks the level controller
	/// to restart after two seconds.
	/// </summary>
	private void startDeath()
	{
		_genericSlidebar.hideBar();

		_isChasingWords = false;
		_isDoingAction = false;
		_isDamaged = false;

		_animations.showDeath();

		CancelInvoke("startCalling");
		CancelInvoke("startAttackAction");
		CancelInvoke("finalizeAttackAction");

		Invoke("restartLevel", 2f);

	}


	private void restartLevel()
	{
		_blacksmithLevel.restartLevel();
	}







	// ANIMATION CALLBACKS
	private void animationCompleted(string animationName)
	{
		// Called when an animation finishes, with the animation's name. "receiving" and "sending"
		// are accepted but do nothing.
		switch(animationName)
		{
			case "down": _animations.showIdle(); break;
			case "attack": doAfterAttack(); break;
			case "throw": 
				_waitingToThrowCarbon = false;
				// The finished throw animation ends the action and leaves the helper idle.
				_isDoingAction = false;
				startIdle();
			break;
			case "receiving": ; break;
			case "sending": ; break;
			case "calling":
				_animations.showIdle();
				break;

			// _isChasingWords is left untouched by startDamage, so the helper returns to running
			// or idle as it was before the hit.
			case "damage": _isDamaged = false; doAfterAnimation(); break;
		}
	}

	/// <summary>
	/// Called at a marked point inside an animation. The attack applies its hit there, and the
	/// throw launches the carbon there, before the animation ends.
	/// </summary>
	private void animationTriggerHandler(string animationName, int triggerID)
	{
		switch(animationName)
		{
			case "attack": registerDamageToTarget(); break;
			case "throw": throwCarbonObject(); _waitingToThrowCarbon = false; _carbonThrowed = true; break;
		}
	}

	private void doAfterAnimation()
	{
		if (_isChasingWords) startRun();
		else startIdle();
	}

	/// <summary>
	/// Once the target is dead, the attack loop is cancelled and running resumes one second later.
	/// Otherwise the already scheduled startAttackAction swings again.
	/// </summary>
	private void doAfterAttack()
	{
		_isDamaged = false;
		_animations.showIdle();

		if (!_targetEntity.ToAutonomousEntity().isLive)
		{
			CancelInvoke("startAttackAction");
			Invoke("finalizeAttackAction", 1f);
		}
	}

	private void finalizeAttackAction()
	{
		_isDoingAction = false;
		startRun();
	}


	// ACTIONS 
	private void attackTriggerHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{
		// Only entering colliders tagged "WordEntity" start an attack. The entity is looked up in
		// the parents because the hit collider may sit on a child object.
		if (!onEnter) return;

		if (hitObject.tag == "WordEntity")
		{
			_targetEntity = hitObject.GetComponentInParent<WordEntity>();
			startAttackAction();
		}
	}

	/// <summary>
	/// Reschedules itself every second. It swings only once the pickaxe is received and otherwise
	/// just waits. doAfterAttack, startDeath or finalize end the loop.
	/// </summary>
	private void startAttackAction()
	{
		if (_pickaxeReceived) startAction(ATTACK_ACTION);

		Invoke("startAttackAction", 1.0f);
	}

	private void registerDamageToTarget()
	{
		if (_targetEntity != null)
		{			
			// Passes the fixed value 17 and the single NEUTRAL element set up in Awake.
			_targetEntity.ToAutonomousEntity().hitWithElement(17, _attackElements, null);
		}
	}

	/// <summary>
	/// initialize reactivates the projectile, restores its saved transform and starts its lifetime.
	/// It is then moved to the carbon spot and pushed with a fixed force and spin.
	/// checkForCarbonInsideVolcan runs when the projectile finalizes.
	/// </summary>
	private void throwCarbonObject()
	{
		Debug.Log("<color=red>TIRAR EL CARBON AL VOLCAN.</color>");
		_carbonSprite.SetActive(false);
		_carbon.initialize();
		_carbon.finalizeHandler = checkForCarbonInsideVolcan;

		_carbon.transform.position = _carbonSpot.position;

		_carbon.rigidBody.AddForce(new Vector3(13000, 15000));
		_carbon.rigidBody.angularVelocity = 300;
	}

	/// <summary>
	/// Skipped after finalize. Otherwise, if the volcano has not registered the carbon by the end
	/// of the projectile's life, the level restarts.
	/// </summary>
	private void checkForCarbonInsideVolcan()
	{
		if (!_initialized) return;

		Debug.Log("<color=magenta>checkForCarbonInsideVolcan</color>");

		if (!_volcano.carbonReceived)
		{
			_blacksmithLevel.restartLevel();
		}
	}





	// ACCESSORS
	public bool isMovingLeft			{ get { return _isChasingWords && !_isDoingAction && !_isDamaged && transform.localScale.x < 1; } }
	/// <summary>
	/// Reports rightward movement from the sign of the horizontal scale.
	/// </summary>
	public bool isMovingRight			{ get { return _isChasingWords && !_isDoingAction && !_isDamaged && transform.localScale.x > 0; } }
	/// <summary>
	/// Write-only. It is set each floor update by the level controller.
	/// </summary>
	public float speedMultiplier 		{ set { _speedMutiplier = value; } }
	public bool pickaxeReceived 		{ get { return _pickaxeReceived; } }




	
}
