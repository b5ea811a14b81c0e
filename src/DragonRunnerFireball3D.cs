/*
 * A 3D fireball that rises along its up axis while its sprite faces the main camera. Hitting the
 * player or Masamba plays an explosion and damages them. Hitting the floor turns it into a fire
 * patch whose separate effector damages the first character that then touches it. The patch and
 * the explosion scroll with the floor speed. Every timer calls finalize; whichever pending
 * finalize fires first ends the fireball, because finalize cancels the rest and hands the instance
 * back through the stored callback.
 */
using UnityEngine;
using LorriFen.Galdano;

public class DragonRunnerFireball3D : MonoBehaviour {

	[SerializeField] Animator _flyingFireball;
	[SerializeField] Animator _groundedFireball;
	[SerializeField] ColliderEventsController _fyingAttackEffector;
	[SerializeField] ColliderEventsController _groundAttackEffector;
	[SerializeField] float _flyingSpeed;

	private System.Action<DragonRunnerFireball3D> _finalizedHandler;
	private RunnerLevelController _runnerLevel;

	private int  _currentState;
	private const int FLYING = 1;
	private const int GROUNDED = 2;
	private const int EXPLOITED = 3;

	// Use this for initialization
	void Awake () {
		_fyingAttackEffector.triggerEventHandler = flyingEffectorHandler;
		_groundAttackEffector.triggerEventHandler = groundEffectorHandler;
		// Keeps the ground animation from running while the fire patch is still hidden.
		_groundedFireball.Stop();
	}

	/// <summary>
	/// speed replaces the serialized _flyingSpeed for this instance.
	/// </summary>
	public void initialize(System.Action<DragonRunnerFireball3D> finalizedHandler, RunnerLevelController runnerLevel, float speed){
		_finalizedHandler = finalizedHandler;
		_runnerLevel = runnerLevel;
		_flyingSpeed = speed;
		_currentState = FLYING;
		gameObject.SetActive(true);
		_flyingFireball.gameObject.SetActive(true);
		_flyingFireball.Play("FireBall");
		_fyingAttackEffector.gameObject.SetActive(true);
		_groundAttackEffector.gameObject.SetActive(false);
		_groundedFireball.gameObject.SetActive(false);
		// Requires an IndependentSound component on the same object.
		GetComponent<IndependentSound>().initSound();
		// This is a lifetime cap. For example, with a floor hit at 2 s, the 5 s timer fires at 7
		// s, before this 8 s one.
		Invoke("finalize", 8f);
	}
	
	public void finalize(){
		// Drops every other queued finalize, so a stale timer cannot end the object after it is
		// initialized again.
		CancelInvoke();
		StopAllCoroutines();
		gameObject.SetActive(false);
		_currentState = 0;
		if(_finalizedHandler != null){
			_finalizedHandler(this);
		}
	}

	void flyingEffectorHandler (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(!onEnter || _currentState == EXPLOITED)
			return;
		if(hitObject.tag == "Player"){
			_flyingFireball.Play("FireBall_explotion");
			_currentState = EXPLOITED;
			hitObject.GetComponentInParent<PlayerRunner>().startDamage();
			Invoke("finalize", 3f);
		}else if(hitObject.tag == "Masamba"){
			_flyingFireball.Play("FireBall_explotion");
			_currentState = EXPLOITED;
			hitObject.GetComponentInParent<MasambaRunner>().startDamage(WordEntity.Element.FIRE);
			Invoke("finalize", 3f);
		}else if(hitObject.tag == "Floor"){
			transform.forward = Vector3.up;
			_flyingFireball.gameObject.SetActive(false);
			_groundedFireball.gameObject.SetActive(true);
			_groundedFireball.Play("fireRoad_explotion");
			_fyingAttackEffector.gameObject.SetActive(false);
			_groundAttackEffector.gameObject.SetActive(true);
			// From here on, only the ground effector can cause damage, because the flying effector
			// was just deactivated.
			_currentState = GROUNDED;
			Invoke("finalize", 5f);
		}
	}

	void groundEffectorHandler (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		// After one burn the patch stops damaging, since EXPLOITED makes both handlers return
		// early.
		if(!onEnter || _currentState == EXPLOITED)
			return;
		if(hitObject.tag == "Player"){
			_groundedFireball.Play("fireRoad_burn");
			_currentState = EXPLOITED;
			hitObject.GetComponentInParent<PlayerRunner>().startDamage();
		}else if(hitObject.tag == "Masamba"){
			_groundedFireball.Play("fireRoad_burn");
			_currentState = EXPLOITED;
			hitObject.GetComponentInParent<MasambaRunner>().startDamage(WordEntity.Element.FIRE);
		}
	}
	// Update is called once per frame
	void Update () {
		if(_currentState == FLYING){
			transform.localPosition  += transform.up * _flyingSpeed * Time.deltaTime;
			// Each frame the flying sprite is turned to face the main camera.
			_flyingFireball.transform.forward = Camera.main.transform.position - transform.position;
		}else if(_currentState == GROUNDED){
			transform.Translate(transform.right * _runnerLevel.floorSpeed * Time.deltaTime);
			_groundedFireball.transform.forward = Vector3.forward;
		}else if( _currentState == EXPLOITED){
			// Moves in world space so the rotation set on the floor impact does not change the
			// drift direction.
			transform.Translate(Vector3.right * _runnerLevel.floorSpeed * Time.deltaTime, Space.World);
		}
	}
}
