/*
 * Drives an NPC Madeleine through the wall level along a fixed sequence of target words and
 * coordinates her with the level's portcullises and lever trap. setNextTargetWord advances a phase
 * counter and faces her toward the target, and Update walks her while _isChasingWords is set. At
 * the lever word she waits until the first portcullis is closed, either on arrival or through the
 * portcullisWasClosed callback, then throws the lever and moves on. Later words bring rain and
 * anthropomorphization on the level, and touching a gate obstacle asks the level to record a
 * checkpoint.
 */
using UnityEngine;
using LorriFen.Galdano;

public class MadeleineCooperativeTheWall : MonoBehaviour {
	[SerializeField] private float _life;
	[SerializeField] private ColliderEventsController _defense3D;
	[SerializeField] private float _speed;
	[SerializeField] private ColliderEventsController _wordDetector;
	[SerializeField] private ColliderEventsController _obstacleDetector;
	[SerializeField] private Animator _lever;
	[SerializeField] private GenericSlideBar _lifeBar;
	
	[Header("Word References")]
	[SerializeField] private Word _leverWord;
	[SerializeField] private Word _fireWord;
	[SerializeField] private Word _rainWord;
	[SerializeField] private Word _guardWord;
	[SerializeField] private Word _anthropoWord;

	bool _initialized;
	float _speedMutiplier = 1f;
	Word _currentTargetWord;
	int _faseCounter;
	bool _isChasingWords; 
	Animator _animator;
	LevelWitterMadeleineTheWall _level;
	bool _leverWordReached, _leverActivated, _walkToEndOfLevel;
	float _initialLife;
	bool _isLive = true;
	bool _blockedByObstacle;
	/// <summary>
	/// True from reaching the lever word until the trap fires; while it is set, a hit leaves her
	/// idle.
	/// </summary>
	bool _waitingToActivateLever;
	bool _wasChasingBeforeDamage;
	
	private void Awake(){
		_animator = GetComponentInChildren<Animator>();
		_defense3D.triggerEventHandler = defense3DCollided;
		_wordDetector.triggerEventHandler = wordDetected;
		_obstacleDetector.triggerEventHandler = obstacleDetected;
		_level = GetComponentInParent<LevelWitterMadeleineTheWall>();
		// This is a plain assignment, so this component is the level's only listener.
		_level.portcullisWasClosed = portcullisActivated;
		_initialLife = _life;
	}

	public void initialize(){
		_faseCounter = 0;
		setNextTargetWord();
		_speedMutiplier = 1f;
		_leverWordReached = false;
		_walkToEndOfLevel = false;
		_life = _initialLife;
		_isLive = true;
		_blockedByObstacle = false;
		_waitingToActivateLever = false;
		_leverActivated = false;
		_lifeBar.initialize(_initialLife, true);
		startIdle();
		Invoke ("startRun", 2f);
		_initialized = true;
	}

	public void initializeInCheckPoint(){
		// The increment below makes this phase 2, so she targets the fire word with the lever
		// treated as reached; life, other flags and movement are left as they were.
		_faseCounter = 1;
		setNextTargetWord();
		_leverWordReached = true;
	}

	public void finalize(){
		_initialized = false;
		CancelInvoke();
	}

	private void Update(){
		if(!_isChasingWords || !_initialized){
			return;
		}
		if(_walkToEndOfLevel){
			transform.position += Vector3.right * _speed * Time.deltaTime * _speedMutiplier;
		}
		else{
			transform.position += Vector3.right * _speed * Time.deltaTime * getMovementDirection() * _speedMutiplier;
		}
	}

	private void setNextTargetWord(){
		_faseCounter++;
		switch(_faseCounter){
		case 1:
			_currentTargetWord = _leverWord;
			break;
		case 2:
			_currentTargetWord = _fireWord;
			break;
		case 3:
			_currentTargetWord = _rainWord;
			break;
		case 4:
			_currentTargetWord = _guardWord;
			break;
		case 5:
			_currentTargetWord = _anthropoWord;
			break;
		case 6:
			// Phase 6 keeps the anthropomorphization word as the target and only idles her;
			// setDirection still uses that word.
			startIdle();
			break;
		}
		setDirection();
	}

	private void setDirection(){
		float dir = getMovementDirection();
		if((dir < 0f && transform.localScale.x > 0f) || (dir > 0f && transform.localScale.x < 0f)){
			flip();
		}
	}

	private void flip(){
		Vector3 scale = transform.localScale;
		scale.x *= -1f;
		transform.localScale = scale;
	}

	private float getMovementDirection(){
		return Mathf.Sign(_currentTargetWord.transform.position.x - transform.position.x);
	}

	private void wordDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(!onEnter || !_initialized){
			return;
		}
		if(hitObject.tag != "Word"){
			return;
		}
		Debug.Log ("<color=purple>Emile word detected: "+hitObject.name+"</color>");
		Word word = hitObject.GetComponentInParent<Word>();
		if(_currentTargetWord != word){
			return;
		}
		if(word == _leverWord){ //Llego a la primera palabra y activo la trampa
			_leverWordReached = true;
			_waitingToActivateLever = true;
			startIdle();
			// If the portcullis is still open she waits idle, and portcullisActivated retries once
			// it closes.
			if(!_level.portcullisOpen){
				activateTrapToSoldiers();
			}
		}
		else if(word == _fireWord){
			startIdle();
			Invoke("gotoNextWord", 2f);
		}
		else if(word == _rainWord){
			startDown();
			// She crouches now, and the rain environment is created a second later.
			Invoke("activateRain", 1f);
		}
		else if(word == _guardWord){
			startIdle();
			Invoke("gotoNextWord", .5f);
		}
		else if(word == _anthropoWord){
			// Turns her around before crouching; walkToEndOfLevel later moves her toward +x
			// whatever her facing.
			flip();
			startDown();
			Invoke("activateAnthropomorphization", 1f);
		}
	}

	private void obstacleDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(hitObject.tag != "Obstacle"){
			return;
		}
		_blockedByObstacle = onEnter;
		if(onEnter){
			startIdle();
			// Only obstacles with a gate AI among their parents trigger the checkpoint, and the
			// level records only the first one.
			if(hitObject.GetComponentInParent<GatesWitterMadeleineAI>() != null){
				Debug.Log ("DEBE HACER EL CHECK POINT");
				_level.registerCheckPoint();
			}
		}
		else{
			// Resumes walking half a second after the obstacle leaves the detector.
			Invoke("startRun",.5f);
		}
	}
	
	private void isChasingWordsTrue(){
		_isChasingWords = true;
	}

	private void activateTrapToSoldiers(){
		// Runs at most once, only after the lever word, and only while the first portcullis is
		// closed; a delayed call that finds it open again does nothing.
		if(_leverActivated || !_leverWordReached || _level.portcullisOpen){
			return;
		}
		startLeverActivation();
		_lever.Play("Use_Completed",0,0f);
		// Marking the lever activated here makes any later call return early.
		_leverActivated = true;
		_waitingToActivateLever = false;
		// She heads for the fire word three seconds after the throw.
		Invoke("gotoNextWord", 3f);
		_level.activateLeverTrap();
	}

	private void gotoNextWord(){
		setNextTargetWord();
		startRun();
	}

	private void portcullisActivated(){
		if(!_leverActivated && _leverWordReached){
			// The two-second delay means activateTrapToSoldiers checks the portcullis and lever
			// state again when it actually runs.
			Invoke("activateTrapToSoldiers",2f);
		}
	}

	private void activateRain(){
		Environment rain = _rainWord.activateWord().ToEnvironment();
		rain.invoke();
		// Registering makes the rain the level's current environment.
		_level.registerEnvironmentInLevel(rain);
		Invoke("gotoNextWord", 2f);
	}

	private void activateAnthropomorphization(){
		_level.activateAnthropomorphization();
		// Five seconds after the level call she starts the final walk toward +x.
		Invoke ("walkToEndOfLevel", 5f);
	}

	private void walkToEndOfLevel(){
		startRun();
		_walkToEndOfLevel = true;
	}

	public void registerDamage(float damage){
		Debug.Log("MADELEINE REGISTER DAMAGE "+damage);
		// Life still drops after death, but nothing else reacts.
		_life -= damage;
		if(!_isLive){
			return;
		}
		// Example: with 6 initial life, two projectile hits of 3 leave 3 and then 0; the second
		// hit cancels pending invokes and schedules the restart two seconds later.
		if(_life <= 0f){
			CancelInvoke();
			startDying();
			_isLive = false;
			_lifeBar.hideBar();
		}
		else{
			startDamage();
			_lifeBar.updateValue(_life, true);
		}
	}

	private void defense3DCollided(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(!onEnter){
			return;
		}
		if(hitObject.tag == "Projectile"){
			registerDamage(3f);
		}
	}

	private void startIdle(){
		if(!_isLive){
			return;
		}
		_isChasingWords = false;
		_animator.Play("MomWarrior_idle");
	}

	private void startLeverActivation(){
		if(!_isLive){
			return;
		}
		_isChasingWords = false;
		_animator.Play("MomWarrior_throw");
	}

	private void startRun(){
		if(!_isLive){
			return;
		}
		_isChasingWords = true;
		_animator.Play("MomWarrior_run");
	}

	private void startDown(){
		if(!_isLive){
			return;
		}
		_isChasingWords = false;
		_animator.Play("MomWarrior_activation");
	}

	private void startDamage(){
		if(!_isLive){
			return;
		}
		// A second hit during a pending check keeps the earlier walking state, because the first
		// hit already cleared _isChasingWords.
		_wasChasingBeforeDamage = _isChasingWords || (IsInvoking("checkForStateAfterDamage") && _wasChasingBeforeDamage);
		_isChasingWords = false;
		_animator.Play("MomWarrior_damage");
		Invoke ("checkForStateAfterDamage", .5f);
	}

	private void startDying(){
		_isChasingWords = false;
		_animator.Play("MomWarrior_dying");
		Invoke("restartLevel", 2f);
	}

	private void checkForStateAfterDamage(){
		// Waiting at the lever or being blocked by an obstacle takes priority, so a hit never
		// starts her walking away from either.
		if(_waitingToActivateLever || _blockedByObstacle){
			startIdle();
		}
		else if(!_wasChasingBeforeDamage && !_isChasingWords){
			startIdle();
		}
		else if(!_walkToEndOfLevel){
			startRun();
		}
		else{
			// During the end walk only the flag is set, and the damage animation is left playing.
			_isChasingWords = true;
		}
	}

	private void restartLevel(){
		_level.restartLevel();
	}

	public bool isMovingLeft{
		get{ return _isChasingWords && transform.localScale.x < 1f; }
	}
	
	public bool isMovingRight{
		get{ return _isChasingWords && transform.localScale.x > 0f; }
	}
	public float speedMultiplier{
		set{ _speedMutiplier = value; }
	}
}
