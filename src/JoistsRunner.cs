/*
 * A joist entity that travels horizontally at the runner level's floor speed, scaled by the
 * level's time speed. A projectile hitting its defense collider swaps in the attack collider and
 * starts smoke. One second later it releases the physics body with gravity. When the attack
 * collider touches the boss, the body spins, debris plays and the body is hidden. finalize resets
 * physics, colliders and child transforms to the values captured in Awake, and the entity
 * finalizes itself once it passes far to the left.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriFen.Galdano;

public class JoistsRunner : AutonomousEntity 
{
	[SerializeField] private ParticleSystem _smoke;
	[SerializeField] private ParticleSystem _impactDebris;
	[SerializeField] private Transform _debrisInitialParent;

	// PRIVATE VARIABLES
	private Rigidbody2D _body;
	private RunnerLevelController _runnerLevel;
	private bool _enableMovement;
	private float _speed;
	/// <summary>
	/// Stored gravity and spin that Update reapplies each frame scaled by the time speed.
	/// </summary>
	private float _gravityScale;
	private float _angularVelocity;

	/// <summary>
	/// Captured once in Awake and restored in finalize, so a reused instance starts from the same
	/// pose.
	/// </summary>
	private Vector3 _baseInitialPosition;
	private Vector3 _baseInitialRotation;
	private Vector3 _basePosition;
	private Vector3 _debrisInitialPosition;

	[SerializeField] private List<SpriteRenderer> fireSprite;

	private void Awake()
	{

		_body = GetComponentInChildren<Rigidbody2D>();

		_defense[0].triggerEventHandler = defenseColliderHit;
		_effector[0].triggerEventHandler = attackColliderHit;

		_smoke.Stop();

		_baseInitialPosition = _body.transform.localPosition;
		_baseInitialRotation = _body.transform.localEulerAngles;
		_debrisInitialPosition = _impactDebris.transform.localPosition;

		Debug.Log("---_baseInitialPosition: "+_baseInitialPosition);
	}	



	public override void initialize (Vector3 position, string instanceParameters = "")
	{
		Debug.Log("<color=red>--- JOIST RUNNER initialize ----</color>");

		base.initialize(instanceParameters);

		// The speed is read once here, so later changes to the floor speed do not affect a joist
		// already running.
		transform.position = _appearPosition = position;
		_type = WordEntity.Type.AUTONOMOUS_ENTITY;

		_runnerLevel = _word.level.GetComponent<RunnerLevelController>();

		_speed = _runnerLevel.floorSpeed;

		_defense[0].gameObject.SetActive(true);
		_smoke.Stop();
		_impactDebris.Stop();

		_enableMovement = true;		
		_initialized = true;
	}

	public override void finalize ()
	{
		Debug.Log("<color=red>--- JOIST RUNNER FINALIZE ----</color>");

		base.finalize();

		_enableMovement = false;

		_body.gameObject.SetActive(true);

		_body.gravityScale = 0;
		_body.velocity = Vector2.zero; 
		_body.angularVelocity = 0;

		_body.GetComponent<SpriteRenderer>().sortingOrder = 2;

		transform.eulerAngles = Vector3.zero;

		// Zeroing the stored values keeps Update from reapplying gravity or spin after a reset.
		_gravityScale = _angularVelocity = 0;
		_defense[0].gameObject.SetActive(true);
		_effector[0].gameObject.SetActive(false);

		_body.isKinematic = true;

		_smoke.Stop();
		
		// showDebris detaches the debris, so it is reparented and repositioned here.
		_impactDebris.transform.parent = _debrisInitialParent;
		_impactDebris.transform.localPosition = _debrisInitialPosition;

		_body.transform.localPosition = _baseInitialPosition;
		_body.transform.localEulerAngles = _baseInitialRotation;

		CancelInvoke();

	}
	/// <summary>
	/// Does nothing before initialize. Otherwise it is the same reset as finalize.
	/// </summary>
	public virtual void restart()
	{    
		if (!_initialized)  return ;     
		Debug.Log("<color=red>--- JOIST RUNNER restart ----</color>");
		finalize();
	}


	private void Update() 
	{

		if (!_enableMovement) return;

		// Moves along world x regardless of the body's rotation. For example, speed 300, time
		// speed 0.5 and deltaTime 0.02 move it 3 units.
		transform.Translate( _speed * _runnerLevel.timeSpeed * Time.deltaTime, 0, 0, Space.World);

		// At time speed 1 the stored values apply unchanged. Lower values slow falling and
		// spinning together with the world.
		_body.gravityScale = _gravityScale * _runnerLevel.timeSpeed;
		_body.angularVelocity = _angularVelocity * _runnerLevel.timeSpeed;

		// Below 0.5 the velocity is scaled every frame. For example, time speed 0.4 multiplies it
		// by 0.6 each frame, so it decays quickly.
		if (_runnerLevel.timeSpeed < 0.5f)
		{
			_body.velocity = _body.velocity * 1.5f * _runnerLevel.timeSpeed;
		}


		// Finalizes itself once it passes x −3500.
		if (transform.position.x < -3500)
		{
			finalize();
		}	
	}

	private void OnCollisionEnter () {
		// Any 2D collision makes the body kinematic, which stops physics from moving it further.
		_body.isKinematic = true;
	}

	private void OnCollisionEnter2D (Collision2D collision) {
		OnCollisionEnter();
	}

	private void defenseColliderHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) 
	{
		if (!onEnter) return;

		if (hitObject.tag == "Projectile")
		{
			_defense[0].gameObject.SetActive(false);
			_effector[0].gameObject.SetActive(true);

			_smoke.Play();
			Invoke("activateStalactiteFalling", 1f);
		}
		
	}

	/// <summary>
	/// Releases the body to fall with gravity 100. A sorting order of 50 against 49 for the fire
	/// sprites draws the joist above them.
	/// </summary>
	void activateStalactiteFalling () {
		
		_body.isKinematic = false;
		_body.gravityScale = _gravityScale = 100;

		_body.GetComponent<SpriteRenderer>().sortingOrder = 50;
		for (int i = 0; i < fireSprite.Count; i++) {
			fireSprite[i].sortingOrder = 49;
		}
	}

	/// <summary>
	/// Reacts only to entering colliders tagged "Boss". Disabling the attack collider means a
	/// single boss contact is handled.
	/// </summary>
	private void attackColliderHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) 
	{
		if (!onEnter) return;

		if (hitObject.tag == "Boss")
		{
			Debug.Log("<color=magenta>_impactDebris.Play</color>");
			Debug.Log("--- _body: ---" + hitObject.name + " - tag: " + hitObject.tag);

			_effector[0].gameObject.SetActive(false);
			_body.angularVelocity = 5000f;

			// Debris appears after 0.3 s, just before the body is hidden at 0.4 s.
			Invoke("showDebris", 0.3f);


			Invoke("disableWood", 0.4f);


		}
	}

	void showDebris ()
	{
		// Detaching keeps the debris in place in the world while the joist moves on.
		_impactDebris.transform.parent = null;
		_impactDebris.Play();
	}

	void disableWood()
	{
		Debug.Log("<color=magenta>disableWood</color>");
		_body.gameObject.SetActive(false);
	}


	



}
