/*
 * Moves an iceberg along x at a speed that ramps up after a delay, and swaps in a hidden
 * destruction copy when the iceberg breaks. Awake creates the copy, a trigger collider and the
 * event hookups, and initialize starts the ramp. startDestruction hands the current speed to the
 * copy, which plays a random sound, moves at full speed and deactivates itself after two seconds.
 */
using UnityEngine;
using LorriFen.Galdano;

public class IcebergRunner : MonoBehaviour{
	
	public ColliderEventsController effector;
	public GameObject icebergDestruction;
	public AudioClip[] audioDestruccion;

	private bool _enableMovement;
	private float _movementSpeed;
	private float _maxMovementSpeed;
	private AutonomousEntity _enemy;
	private MurdockRunnerLevelController _level;
	private AudioSource _audioSource;
	
	void Awake () {
		if(icebergDestruction!=null){
			// startDestruction drives this copy through its own IcebergRunner component.
			icebergDestruction = GameObject.Instantiate<GameObject>(icebergDestruction);
			icebergDestruction.SetActive(false);
		}
		
		var collider = gameObject.AddComponent<CircleCollider2D>();
		collider.radius = 1.0f;
		collider.isTrigger = true;
		
		gameObject.layer = 11;
		
		_enemy = GetComponent<AutonomousEntity> ();
		if(_enemy!=null){
			_enemy.finalizedEvent += finalizedEntity;
			_enemy.deadEvent += killedEntity;
		}
		
		if(effector!=null){
			effector.triggerEventHandler = collidedEvent;
		}
		_audioSource = GetComponent<AudioSource> ();
	}
	
	public void initialize(float delayTime, float movementSpeed, MurdockRunnerLevelController level){
		_maxMovementSpeed = movementSpeed;
		// Starts at 0.1 in the direction of the target speed.
		_movementSpeed = Mathf.Sign(_maxMovementSpeed) * 0.1f;
		_level = level;
		Invoke("enableMovement",delayTime);
	}
	private void initializeIcebergDestruction(float movementSpeed, MurdockRunnerLevelController level){

		Debug.Log("--- initializeIcebergDestruction ---");
		var selectedSound = Random.Range(0, audioDestruccion.Length);
        _audioSource.GetComponent<IndependentSound>().initSound();
		_audioSource.clip = audioDestruccion[selectedSound];
		_audioSource.Play();

		_maxMovementSpeed = movementSpeed;
		_movementSpeed = movementSpeed;
		_level = level;
		enableMovement();
		gameObject.SetActive(true);
		

		Invoke ("setDestructionDisable", 2.0f);
	}
	private void enableMovement(){
		_enableMovement = true;
	}
	
	void Update () {
		if(!_enableMovement){
			return;
		}
		updateSpeed();
		// Speed is scaled by both the level's time speed and the frame time.
		transform.Translate(_movementSpeed*_level.timeSpeed*Time.deltaTime,0f,0f);
	}
	/// <summary>
	/// Grows by 20% per frame until its magnitude reaches the target, then clamps; for example, a
	/// target of 5 starts at 0.1, passes 5 after 22 frames, and is then held at 5.
	/// </summary>
	private void updateSpeed(){
		if(Mathf.Abs(_movementSpeed) < Mathf.Abs(_maxMovementSpeed)){
			_movementSpeed += 0.2f*_movementSpeed;
		}else{
			_movementSpeed = _maxMovementSpeed;
		}
	}

	public void startDestruction(){
		icebergDestruction.SetActive(true);
		icebergDestruction.transform.position = transform.position;
		icebergDestruction.GetComponent<IcebergRunner>().initializeIcebergDestruction(_movementSpeed,_level);
		
		
	}

	/// <summary>
	/// Only the finalized subscription is removed; deadEvent stays attached.
	/// </summary>
	private void finalizedEntity(WordEntity entity){
		if(_enemy != null){
			_enemy.finalizedEvent -= finalizedEntity;
		}
	}

	private void setDestructionDisable(){
		Debug.Log("--- setDestructionDisable ---");
		gameObject.SetActive(false);
	}
	private void killedEntity(WordEntity entity){
		// A killed iceberg stays for 3 seconds before its entity is finalized.
		Invoke("finalizeKilledIceberg",3.0f);
	}
	private void finalizeKilledIceberg(){
		Debug.Log("--- finalizeKilledIceberg ---");
		_enemy.finalize();
	}
	
	private void collidedEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(!onEnter){
			return;
		}
		
		// Touching a Masamba-tagged object deals ICE damage to its parent MasambaRunner, then
		// breaks and finalizes this iceberg.
		if(hitObject.tag == "Masamba"){
			hitObject.GetComponentInParent<MasambaRunner> ().startDamage(WordEntity.Element.ICE);
			startDestruction();
			_enemy.finalize();
		}
	}
}
