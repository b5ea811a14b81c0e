/*
 * Drives an NPC Madeleine through the garden level by walking her toward a fixed sequence of
 * target words. setNextTargetWord advances a phase counter and turns her to face the new target,
 * and Update then moves her along x while _isChasingWords is set. Reaching the current target runs
 * that word's reaction, mostly delayed Invoke calls that start the next phase. Halberdier deaths,
 * obstacles and projectile hits interrupt or resume the walk, and losing all life plays the death
 * animation and asks the level to restart.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriFen.Galdano;

public class MadeleineCooperativeTheGarden : MonoBehaviour {
	[SerializeField] private float _life;
	[SerializeField] private ColliderEventsController _defense3D;
	[SerializeField] private float _speed;
	[SerializeField] private ColliderEventsController _wordDetector;
	[SerializeField] private ColliderEventsController _obstacleDetector;
	[SerializeField] private GenericSlideBar _lifeBar;
	[SerializeField] private WordEntity _halberdierSoldier;
	
	[Header("Word References")]
	[SerializeField] private Word _seedsWord;
	[SerializeField] private Word _guardsWord;
	[SerializeField] private Word _soilWord;
	[SerializeField] private Word _vineGrowthWord;
	[SerializeField] private Word _halberdierGuardsWord;
	[SerializeField] private Word _winterWord;
	[SerializeField] private Word _finalGuardsWord;

	bool _initialized;
	float _speedMutiplier = 1f;
	Word _currentTargetWord;
	int _faseCounter;
	bool _isChasingWords; 
	Animator _animator;
	LevelWitterMadeleineTheGarden _level;
	bool _walkToEndOfLevel;
	float _initialLife;
	bool _isLive = true;
	bool _blockedByObstacle;
	bool _waitingToTowerDestruction;
	int _halberdierCounter;
	/// <summary>
	/// Remembers whether she was walking when hit, so checkForStateAfterDamage can resume the walk.
	/// </summary>
	bool _wasChasingBeforeDamage;
	
	private void Awake(){
		_animator = GetComponentInChildren<Animator>();
		_defense3D.triggerEventHandler = defense3DCollided;
		_wordDetector.triggerEventHandler = wordDetected;
		_obstacleDetector.triggerEventHandler = obstacleDetected;
		_level = GetComponentInParent<LevelWitterMadeleineTheGarden>();
		_initialLife = _life;
	}

	public void entitiesCreated(WordsLevel level){
		// Subscribes to the death of every entity spawned from the halberdier prefab; a null list
		// leaves nothing subscribed.
		List<WordEntity> refs = level.levelsManager.getEntityReferencesByPrefab(_halberdierSoldier);
		if(refs != null){
			for(int i=0; i<refs.Count; i++){
				refs[i].ToAutonomousEntity().deadEvent += halberdierSoldierKilled;
			}
		}
	}

	public void initialize(){
		// Starting from zero makes setNextTargetWord move to phase 1, the seeds word, and turn her
		// to face it.
		_faseCounter = 0;
		setNextTargetWord();
		_speedMutiplier = 1f;
		_walkToEndOfLevel = false;
		_life = _initialLife;
		_isLive = true;
		_blockedByObstacle = false;
		_waitingToTowerDestruction = false;
		_halberdierCounter = 0;
		_lifeBar.initialize(_initialLife, true);
		startIdle();
		// She stands idle for two seconds before walking; finalize cancels this if it runs first.
		Invoke ("startRun", 2f);
		_initialized = true;
	}

	public void finalize(){
		_initialized = false;
		// Cancels every pending string Invoke, such as queued runs, phase changes or a restart.
		CancelInvoke();
	}

	private void Update(){
		if(!_isChasingWords || !_initialized){
			return;
		}
		if(_walkToEndOfLevel){
			// Walking to the end ignores the target and always moves toward +x.
			transform.position += Vector3.right * _speed * Time.deltaTime * _speedMutiplier;
		}
		else{
			// Example: speed 4, a 0.02 s frame, multiplier 1 and a target to the left give a sign
			// of -1 and a step of -0.08.
			transform.position += Vector3.right * _speed * Time.deltaTime * getMovementDirection() * _speedMutiplier;
		}
	}

	private void setNextTargetWord(){
		_faseCounter++;
		switch(_faseCounter){
		case 1:
			_currentTargetWord = _seedsWord;
			break;
		case 2:
			_currentTargetWord = _guardsWord;
			break;
		case 3:
			_currentTargetWord = _soilWord;
			break;
		case 4:
			_currentTargetWord = _vineGrowthWord;
			break;
		case 5:
			_currentTargetWord = _halberdierGuardsWord;
			break;
		case 6:
			_currentTargetWord = _winterWord;
			break;
		case 7:
			_currentTargetWord = _finalGuardsWord;
			break;
		}
		setDirection();
	}

	private void setDirection(){
		// Mathf.Sign returns 1 for zero, so a target at her exact x counts as being to her right.
		float dir = getMovementDirection();
		// She flips only when her facing and the direction disagree, so calling this twice doesn't
		// turn her back.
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
		Word word = hitObject.GetComponentInParent<Word>();
		// Words other than the current target are ignored, even when she passes them.
		if(_currentTargetWord != word){
			return;
		}
		Debug.Log ("<color=purple>Emile word detected: "+word.name+"</color>");
		if(word == _seedsWord){
			startDown();
			Invoke("gotoNextWord", 2f);
		}
		else if(word == _guardsWord){
			startIdle();
			Invoke("gotoNextWord", .2f);
		}
		else if(word == _soilWord){
			startDown();
			Invoke("plantedSoil", 2f);
			Invoke("gotoNextWord", 1.5f);
		}
		else if(word == _vineGrowthWord){
			// Turns her away before she crouches; three seconds later setDirection faces her
			// toward the next target.
			flip();
			startDown();
			Invoke("gotoNextWord", 3f);
		}
		else if(word == _halberdierGuardsWord){
			// No timer advances this phase; halberdierSoldierKilled moves on after the second
			// soldier dies.
			startIdle();
		}
		else if(word == _winterWord){
			startDown();
			Invoke("activateWinter", 2f);
			// No next word is scheduled here, and the flag stays true until the final guards word
			// is reached.
			_waitingToTowerDestruction = true;
		}
		else if(word == _finalGuardsWord){
			walkToEndOfLevel();
			_waitingToTowerDestruction = false;
		}
	}

	private void obstacleDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(hitObject.tag != "Obstacle"){
			return;
		}
		// Tracks both enter and exit and isn't gated by _initialized, so blocking is recorded even
		// before initialize runs.
		_blockedByObstacle = onEnter;
		if(onEnter){
			startIdle();
		}
		else{
			// Resumes walking half a second after the obstacle leaves the detector.
			Invoke("startRun",.5f);
		}
	}
	
	private void isChasingWordsTrue(){
		_isChasingWords = true;
	}

	public void obstacleSoldierKilled(){
	}

	private void gotoNextWord(){
		setNextTargetWord();
		startRun();
	}

	private void plantedSoil(){
	}

	private void activateWinter(){
		Debug.Log ("<color=red>activateWinter</color>");
		Environment winter = _winterWord.activateWord().ToEnvironment();
		winter.invoke();
	}

	public void activateWinterAgain(){
		startDown();
		Invoke("activateWinter", 2f);
	}

	private void walkToEndOfLevel(){
		startRun();
		_walkToEndOfLevel = true;
	}

	public void registerDamage(float damage){
		Debug.Log("MADELEINE REGISTER DAMAGE "+damage);
		// Life keeps falling after death, but the _isLive check stops any further reaction.
		_life -= damage;
		if(!_isLive){
			return;
		}
		// Example: with 9 initial life, three projectile hits of 3 leave 6, then 3, then 0, and
		// the third hit kills her.
		if(_life <= 0f){
			// Cancelling first drops queued runs and phase changes; startDying then schedules the
			// restart, which this cancel no longer affects.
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

	private void halberdierSoldierKilled(WordEntity entity){
		_halberdierCounter++;
		// Because the test is for exactly 2, only the second death advances the phase and later
		// deaths do nothing.
		if(_halberdierCounter == 2){
			Invoke("gotoNextWord", 1f);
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
		// A hit while a post-damage check is still pending keeps the earlier answer, because the
		// first hit already cleared _isChasingWords. Example: a hit while running gives true, and
		// a second hit 0.2 s later still gives true.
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
		// Checked in order: an obstacle keeps her idle, then a non-walking state stays idle, then
		// the walk resumes, and during the end walk only the flag is set.
		if(_blockedByObstacle){
			startIdle();
		}
		else if(!_wasChasingBeforeDamage && !_isChasingWords){
			startIdle();
		}
		else if(!_walkToEndOfLevel){
			startRun();
		}
		else{
			_isChasingWords = true;
		}
	}

	private void restartLevel(){
		_level.restartLevel();
	}

	public void waterTankSoldiersKilled(){
		walkToEndOfLevel();
	}

	public bool isMovingLeft{
		// flip() only toggles the sign of scale x, so a unit scale reads -1 facing left, 1 right.
		get{ return _isChasingWords && transform.localScale.x < 1f; }
	}
	
	public bool isMovingRight{
		get{ return _isChasingWords && transform.localScale.x > 0f; }
	}
	public float speedMultiplier{
		// Write-only; initialize resets it to 1.
		set{ _speedMutiplier = value; }
	}
	public bool waitingToTowerDestruction{
		// True from reaching the winter word until reaching the final guards word.
		get{ return _waitingToTowerDestruction; }
	}
	
}
