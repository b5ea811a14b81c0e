/*
 * Moves a 2D fireball along its own right axis until its effector touches the player, Masamba or
 * the floor. On impact it hides the flying sprite, plays an explosion, damages a hit character and
 * drifts with the level's floor speed. Two seconds later it deactivates itself and passes itself
 * to the handler given to initialize. initialize must run first, because Update and finalize use
 * the level reference and the handler it stores.
 */
using UnityEngine;
using LorriFen.Galdano;

public class DragonRunnerFireball2D : MonoBehaviour {

	[SerializeField] Animator _flyingFireball;
	[SerializeField] Animator _playerExplosion;
	[SerializeField] Animator _floorExplosion;
	[SerializeField] ColliderEventsController _fyingAttackEffector;
	[SerializeField] float _flyingSpeed;

	private System.Action<DragonRunnerFireball2D> _finalizedHandler;
	private RunnerLevelController _runnerLevel;

	/// <summary>
	/// Holds FLYING or EXPLOITED while active, and 0 after finalize, which makes Update do nothing.
	/// </summary>
	private int  _currentState;
	private const int FLYING = 1;
	private const int GROUNDED = 2;
	private const int EXPLOITED = 3;
	private GenericAudioController _audioController;

	// Use this for initialization
	void Awake () {
		// The callback is hooked once per instance in Awake, so calling initialize again reuses
		// it.
		_fyingAttackEffector.triggerEventHandler = flyingEffectorHandler;
		_floorExplosion.Stop();
		_audioController = GetComponent<GenericAudioController>();
	}

	public void initialize(System.Action<DragonRunnerFireball2D> finalizedHandler, RunnerLevelController runnerLevel){
		_finalizedHandler = finalizedHandler;
		_runnerLevel = runnerLevel;
		_currentState = FLYING;
		gameObject.SetActive(true);
		_flyingFireball.gameObject.SetActive(true);
		_flyingFireball.Play("FireBall");
		_fyingAttackEffector.gameObject.SetActive(true);
		_floorExplosion.gameObject.SetActive(false);
		_playerExplosion.gameObject.SetActive(false);
	}

	public void finalize(){
		gameObject.SetActive(false);
		_currentState = 0;
		if(_finalizedHandler != null){
			_finalizedHandler(this);
		}
	}

	void flyingEffectorHandler (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		// Exit events and any contact after the first impact are ignored, so one fireball explodes
		// and deals damage at most once.
		if(!onEnter || _currentState == EXPLOITED)
			return;
		if(hitObject.tag == "Player"){
			// With rotation reset, transform.right equals world right, so the drift after impact
			// in Update runs along world X.
			transform.eulerAngles = Vector3.zero;
			_flyingFireball.gameObject.SetActive(false);
			_audioController.playSound(1);
			_playerExplosion.gameObject.SetActive(true);
			_playerExplosion.Play("LateralFireball_playerExplotion");
			_fyingAttackEffector.gameObject.SetActive(false);
			_currentState = EXPLOITED;
			hitObject.GetComponentInParent<PlayerRunner>().startDamage();
			// finalize is scheduled by its method name, so renaming that method silently breaks
			// this delayed call.
			Invoke("finalize", 2f);
		}else if(hitObject.tag == "Masamba"){
			transform.eulerAngles = Vector3.zero;
			_flyingFireball.gameObject.SetActive(false);
			_audioController.playSound(1);
			_playerExplosion.gameObject.SetActive(true);
			_playerExplosion.Play("LateralFireball_playerExplotion");
			_fyingAttackEffector.gameObject.SetActive(false);
			_currentState = EXPLOITED;
			hitObject.GetComponentInParent<MasambaRunner>().startDamage(WordEntity.Element.FIRE);
			Invoke("finalize", 2f);
		}else if(hitObject.tag == "Floor"){
			transform.eulerAngles = Vector3.zero;
			_flyingFireball.gameObject.SetActive(false);
			_audioController.playSound(1);
			_floorExplosion.gameObject.SetActive(true);
			_floorExplosion.Play("LateralFireball_explotion");
			_fyingAttackEffector.gameObject.SetActive(false);
			_currentState = EXPLOITED;
			Invoke("finalize", 2f);
		}
	}
	// Update is called once per frame
	void Update () {
		if(_currentState == FLYING){
			transform.localPosition  += transform.right * _flyingSpeed * Time.deltaTime;
		}else if( _currentState == EXPLOITED){
			// After impact the explosion moves at the level's floor speed instead of the
			// fireball's own flying speed.
			transform.Translate(transform.right * _runnerLevel.floorSpeed * Time.deltaTime);
		}
	}
}
