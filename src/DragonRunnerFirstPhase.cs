/*
 * Runs the first dragon boss phase. After a scripted entrance (the shadow slides in, the dragon
 * descends and roars), words entering its detector trigger either a fireball or a claw attack. An
 * Activator hitting the head opens the heart for six seconds, during which projectiles on the
 * heart cost health. At zero health the dragon retreats and the level moves on to the next dragon
 * phase. Spawned fireballs are tracked so finalize can end them all, and the _initialized flag
 * makes initialize and finalize each run once per cycle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

public class DragonRunnerFirstPhase : MonoBehaviour {

	/// <summary>
	/// Number of heart hits needed; Awake copies it to _initialHealth so each initialize can
	/// restore it.
	/// </summary>
	[SerializeField] int _health;
	[SerializeField] ColliderEventsController _wordDetector;
	[SerializeField] ColliderEventsController _headCollision;
	[SerializeField] ColliderEventsController _heartCollision;
	[SerializeField] DragonRunnerFireball2D _fireball2D;
	[SerializeField] Transform _fireballSpot;
	[SerializeField] Transform _fireballTarget;
	[SerializeField] ColliderEventsController _claws;
	[SerializeField] Transform _shadow;
	[SerializeField] GameObject _arrowShield;

	[Header("words references")]
	[SerializeField] List<Word> _fireballWords;
	[SerializeField] List<Word> _clawWords;

	private DragonRunnerFirstPhaseAnimations _animations;
	private RunnerLevelController _runnerLevel;
	private List<DragonRunnerFireball2D> _fireballInstances;
	/// <summary>
	/// True only between showWeakPoint and hideWeakPoint, the window in which heart hits count.
	/// </summary>
	private bool _canBeDamaged;
	private int _initialHealth;
	private Vector3 _initialPosition;
	private Vector3 _shadowInitialPosition;
	/// <summary>
	/// Set when the death retreat starts; it blocks the word, heart and claw handlers.
	/// </summary>
	private bool _finalizedFirstPhase;
	private bool _initialized;
	private bool _isDead;
	private WordEntitySounds _soundController;

	public AnimationEventsController wingEvent;
	public AudioSource wingsAudio;
	private WordEntitySounds _wingSoundController;

	// Use this for initialization
	void Awake () {
		_animations = GetComponent<DragonRunnerFirstPhaseAnimations>();
		_wordDetector.triggerEventHandler = wordDetected;
		_headCollision.triggerEventHandler = headCollided;
		_heartCollision.triggerEventHandler = heartCollided;
		_claws.triggerEventHandler = clawCollided;
		_fireball2D.gameObject.SetActive(false);
		// Health and start positions are captured before any movement, so every restart resets to
		// the same values.
		_initialHealth = _health;
		_initialPosition = transform.localPosition;
		_shadowInitialPosition = _shadow.transform.localPosition;
		_wingSoundController = wingsAudio.GetComponent<WordEntitySounds>();
		wingEvent.initializeSoundEvents (soundflying);
		_soundController = GetComponent<WordEntitySounds>();
	}
	
	public void initialize(RunnerLevelController runnerLevel){
		if(_initialized)
			return;
		_runnerLevel = runnerLevel;
		_health = _initialHealth;
		_animations.initialize();
		_arrowShield.SetActive(true);
		startDragonPresentation();
		_finalizedFirstPhase = false;
		// The list is created lazily on the first initialize and reused afterwards.
		if(_fireballInstances == null){
			_fireballInstances = new List<DragonRunnerFireball2D>();
		}
		if(_fireballInstances.Count > 0){
			_fireballInstances.Clear();
		}
		_initialized = true;
	}

	public void finalize(){
		if(!_initialized)
			return;
		_animations.finalize();
		// Walks backwards because each fireball's finalize calls finalizedFireball, which removes
		// it from this list.
		for(int i= _fireballInstances.Count -1; i >= 0; i--){
			_fireballInstances[i].finalize();
		}
		_fireballInstances.Clear();
		// Cancels pending showWeakPoint and hideWeakPoint calls so a later restart cannot open the
		// heart unexpectedly.
		CancelInvoke();
		StopAllCoroutines();
		_initialized = false;
	}

	private void startDragonPresentation(){
		StartCoroutine("presentationMovement");
	}

	private IEnumerator presentationMovement(){
		// The dragon starts 80 units above its rest position and the shadow 50 units to the left.
		transform.localPosition = _initialPosition + (Vector3.up * 80f);
		Vector3 shadowBackPosition = _shadowInitialPosition + (Vector3.left * 50f);
		_shadow.localPosition = shadowBackPosition;
		_animations.showIdle();
		_animations.showWeakHeart(false);
		yield return new WaitForSeconds(2f);
		// At timeSpeed 1 the shadow moves 0.3 × 50 = 15 units per second and stops within 2 units,
		// so this takes about 3.2 s.
		while(_shadowInitialPosition.x - _shadow.transform.localPosition.x > 2){
			_shadow.transform.localPosition += 0.3f * (_shadowInitialPosition - shadowBackPosition) * _runnerLevel.timeSpeed * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		_shadow.transform.localPosition = _shadowInitialPosition;
		yield return new WaitForSeconds(1f);
		// Waits until the level's time speed is back to at least 1.
		while(_runnerLevel.timeSpeed < 1f){
			yield return new WaitForEndOfFrame();
		}
		// The target is set 10 units past the rest position so the proportional step never stalls.
		// Starting 90 away, the step decays at a rate of 0.5 per second, and the loop ends when
		// the distance is 11, after about 4.2 s.
		Vector3 dragonTargetPosition = _initialPosition + (-Vector3.up * 10f);
		while(this.transform.localPosition.y - _initialPosition.y > 1f){
			transform.localPosition += 0.5f * (dragonTargetPosition - transform.localPosition) * _runnerLevel.timeSpeed * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		this.transform.localPosition = _initialPosition;
		yield return new WaitForSeconds(0.5f);
		_animations.showRoar();
		_soundController.play(WordEntityState.APPEAR,0);
	}

	void wordDetected (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(!onEnter || _finalizedFirstPhase)
			return;
		if(hitObject.tag == "Word"){
			Debug.Log("<color=white>word detected: "+hitObject.name+"</color>");

			Word word = hitObject.GetComponent<Word>();
			// A word found in both lists triggers only the fireball attack.
			if(_fireballWords.Contains(word)){
				Debug.Log("<color=blue>word detected: "+hitObject.name+"</color>");
				_soundController.play(WordEntityState.ATTACK,1);
				// throwFireBall2D is handed to the animation component as the callback that spawns
				// the fireball.
				_animations.showAttackFireball(throwFireBall2D);
			}else if(_clawWords.Contains(word)){
				Debug.Log("<color=purple>word detected: "+hitObject.name+"</color>");
				_soundController.play(WordEntityState.ATTACK,0);
				_animations.showAttackClaw();
			}
		}
	}

	void headCollided (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(!onEnter)
			return;
		if(hitObject.tag == "Activator"){
			Camera.main.GetComponent<CameraWordsLevel>().startEartquakeEffect(0,20,1.2f,0.1f);
			_animations.showDamage(true);
			_soundController.play(WordEntityState.HURT,0);
			// The heart opens 1 s after a head hit and closes 6 s after that.
			Invoke("showWeakPoint", 1f);
		}
	}

	void showWeakPoint(){
		_animations.showWeakHeart(true);
		Invoke ("hideWeakPoint", 6f);
		_canBeDamaged = true;
		_arrowShield.SetActive(false);
	}

	void hideWeakPoint(){
		_animations.showWeakHeart(false);
		_canBeDamaged = false;
		_arrowShield.SetActive(true);
	}

	void heartCollided (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		// Projectile hits are ignored unless the weak-point window is open.
		if(!onEnter || !_canBeDamaged || _finalizedFirstPhase)
			return;
		if(hitObject.tag == "Projectile"){
			_animations.showHeartDamage();
			_soundController.play(WordEntityState.HURT,0);
			// For example, with _health 3, the third projectile landed during open windows kills
			// the dragon.
			_health --;
			if(_health > 0){
				_animations.showDamage(true);
			}else{
				_soundController.play(WordEntityState.DYING,0);
				_isDead = true;
				_animations.showDeath();
				_arrowShield.SetActive(false);
				// Cancelling the pending hideWeakPoint keeps the shield off during the retreat.
				CancelInvoke();
				StartCoroutine("finalizeFirstPhase");
			}
		}
	}

	void clawCollided (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(!onEnter || _finalizedFirstPhase)
			return;
		if(hitObject.tag == "Player"){
			hitObject.GetComponentInParent<PlayerRunner>().startDamage();
		}else if(hitObject.tag == "Masamba"){
			hitObject.GetComponentInParent<MasambaRunner>().startDamage(WordEntity.Element.NEUTRAL);
		}
	}

	void throwFireBall2D(){
		// The inactive template is cloned here; the clone's initialize activates it.
		DragonRunnerFireball2D firebal = Instantiate(_fireball2D) as DragonRunnerFireball2D;
		firebal.transform.position = _fireballSpot.position;
		Vector3 direction =  _fireballTarget.position - _fireballSpot.position;
		// The fireball flies along its right axis, so setting right aims it at the target.
		firebal.transform.right = direction;
		firebal.initialize(finalizedFireball, _runnerLevel);
		_fireballInstances.Add(firebal);
	}

	void finalizedFireball(DragonRunnerFireball2D fireball){
		// Every fireball's finalize ends up here, which both untracks and destroys it.
		_fireballInstances.Remove(fireball);
		Destroy(fireball.gameObject);
	}

	IEnumerator finalizeFirstPhase(){
		_finalizedFirstPhase = true;
		// Stops any pending Invoke calls on the animation component as well.
		_animations.CancelInvoke();
		Vector3 shadowBackPosition = _shadowInitialPosition + (Vector3.left * 50f);
		Vector3 dragonBackPosition = _initialPosition + (Vector3.left * 50f);
		// The dragon and its shadow move left at 0.5 × 50 = 25 units per second, not scaled by
		// timeSpeed, for about 2 s.
		while(shadowBackPosition.x < _shadow.transform.localPosition.x){
			transform.localPosition += 0.5f * (dragonBackPosition - _initialPosition) * Time.deltaTime;
			_shadow.transform.localPosition += 0.5f * (shadowBackPosition - _shadowInitialPosition) * Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		_shadow.transform.localPosition = shadowBackPosition;
		yield return new WaitForSeconds(2f);
		finalize();
		// The level reference must actually be an AlgernonRunnerLevelController for the cast that
		// follows.
		gameObject.SetActive(false);
		((AlgernonRunnerLevelController)_runnerLevel).gotoNextDragonPhase();
	}

	/// <summary>
	/// Wing animation event: plays the landing sound only while the dragon is alive.
	/// </summary>
	public void soundflying(WordEntityState state){
		if(!_isDead)
			_wingSoundController.play(WordEntityState.LANDING,0);
	}
}
