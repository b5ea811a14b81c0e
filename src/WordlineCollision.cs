/*
 * Controls a word line that can drop as a physics body and damage what it touches. Its damage
 * triggers and physics colliders stay off until startFalling makes the body non-kinematic, enables
 * them, plays two particle groups 0.8 seconds apart, and adds extra gravity every physics step.
 * finalize restores the transform saved in Awake and the idle state. A damage trigger kills a
 * player at most once until finalize clears _wasKilling, and hits autonomous word entities for 100
 * with the EART element. Teleporter and blocker objects on each side are toggled as opposite
 * pairs.
 */
using UnityEngine;
using LorriFen.Galdano;

public class WordlineCollision : MonoBehaviour
{
	[SerializeField] private ColliderEventsController[] _damageColliders;
	[SerializeField] private Collider[] _physicColliders;
	
	[SerializeField] private GameObject _teleporterLeft; 
	[SerializeField] private GameObject _blockerLeft; 
	[SerializeField] private GameObject _teleporterRight; 
	[SerializeField] private GameObject _blockerRight; 

	[SerializeField] private ParticleSystem[] _collisionParticlesGroup1;
	[SerializeField] private ParticleSystem[] _collisionParticlesGroup2;
	
	private TransformBackup _transformBackup;
	private Rigidbody _rigidBody;
	private bool _isFalling;

	private GenericAudioController _audio;
	private bool _collisionSoundPlayed = false;

	/// <summary>
	/// Set once this line has killed the player, and blocks further kills; finalize clears it.
	/// </summary>
	public bool wasKilling {
		get { return _wasKilling; } set{ _wasKilling = value; }
	}

	private bool _wasKilling;


	private void Awake()
	{
		// The snapshot is taken in Awake, so finalize always returns the line to its pose at load
		// time.
		_transformBackup = new TransformBackup(transform, false);
		_rigidBody = GetComponent<Rigidbody>();
		enableColliders(false);

		for(int i = 0; i < _damageColliders.Length; i++)
		{
			// Every damage collider reports to the same handler; which collider fired is not used.
			_damageColliders[i].triggerEventHandler = playerDamageHandler;
		}

		this._wasKilling = false;
		this._audio = GetComponentInParent<GenericAudioController>();
		this.stopCollisionParticles();
	}


	public void enablePhysicColliders()
	{
		for(int i = 0; i < _physicColliders.Length; i++)
		{
			_physicColliders[i].enabled = true;
		}
	}

	public void startFalling()
	{
		_rigidBody.isKinematic = false;
		enableColliders(true);
		_isFalling = true;
		// Reset so the landing sound plays once per fall.
		this._collisionSoundPlayed = false;
		this.playCollisionParticles1();
		// This delayed call is cancelled by CancelInvoke in finalize if finalize runs within 0.8
		// seconds.
		this.Invoke("playCollisionParticles2", 0.8f);
	}

	public void finalize()
	{
		Debug.Log("<color=blue>Entro finalize</color>");
		_transformBackup.pasteTransformData(transform);
		enableColliders(false);
		_isFalling = false;
		// Leftover velocity is cleared, then the body is made kinematic, so physics no longer
		// moves it until the next startFalling.
		_rigidBody.velocity = Vector3.zero;
		_rigidBody.isKinematic = true;
		this._wasKilling = false;
		// Passing false shows both teleporters and hides both blockers.
		this.disableAllTeleporting(false);
		this.stopCollisionParticles();
		this.CancelInvoke();
	}

	private void playerDamageHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{
		if(!onEnter) return;

		if(hitObject.tag == "Player")
		{
			Player player = hitObject.GetComponentInParent<Player>();

			Debug.Log ("<color=blue>Va a entrar a playerDamageHandler </color>" + _wasKilling);
			// A kill needs a Player component on the hit object or its parents, no earlier kill by
			// this line, and the player's dying component to be disabled.
			if(player && !_wasKilling && !player.playerDying.enabled)
			{
				Debug.Log ("<color=blue>Entro playerDamageHandler </color>" + _wasKilling);
				// The flag is set before killHimself, so further trigger entries during the same
				// contact cannot kill twice.
				this._wasKilling = true;

				// A mine controller of either kind found among the parents is notified. The two
				// checks are independent, so both are notified if both are present.
				MineLvl4Controller mine4 = GetComponentInParent<MineLvl4Controller>();
				if(mine4)
				{
					mine4.canAttackChange();
				}

				MineLvl3Controller mine3 = GetComponentInParent<MineLvl3Controller>();
				if(mine3)
				{
					mine3.canAttackChange();
				}
				Debug.Log ("<color=blue>Entro playerDamageHandler </color>" + _wasKilling);
				player.killHimself(true);

			}
		}
		else if(hitObject.tag == "WordEntity")
		{
			WordEntity entity = hitObject.GetComponentInParent<WordEntity>();
			if(entity && entity.isAutonomousEntity())
			{
				entity.ToAutonomousEntity().hitWithElement(100, WordEntity.Element.EART);
			}
		}
	}


	private void enableColliders(bool value)
	{
		for(int i = 0; i < _damageColliders.Length; i++)
		{
			_damageColliders[i].gameObject.SetActive(value);
		}

		for(int i = 0; i < _physicColliders.Length; i++)
		{
			_physicColliders[i].enabled = value;
		}
	}

	private void FixedUpdate()
	{
		if(_isFalling)
		{
			// With default gravity (0, -9.81, 0), this adds a force of about (0, -784.8, 0) every
			// physics step while falling, on top of any gravity the rigidbody already applies.
			_rigidBody.AddForce(Physics.gravity * (80));
		}
	}

	/// <summary>
	/// true hides the left teleporter and shows the left blocker, and false reverses this.
	/// Unassigned objects are skipped.
	/// </summary>
	public void disableLeftTeleporting(bool value)
	{
		if(_teleporterLeft)
		{
			_teleporterLeft.SetActive(!value);
		}
		if(_blockerLeft)
		{
			_blockerLeft.SetActive(value);
		}
	}

	public void disableAllTeleporting(bool value)
	{
		Debug.Log("<color=orange>disableAllTeleporting: " + value + "</color>");
		if(_teleporterLeft)
		{
			_teleporterLeft.SetActive(!value);
		}
		if(_blockerLeft)
		{
			_blockerLeft.SetActive(value);
		}
		if(_teleporterRight)
		{
			_teleporterRight.SetActive(!value);
		}
		if(_blockerRight)
		{
			_blockerRight.SetActive(value);
		}
	}

	private void OnCollisionEnter()
	{
		// Any contact while the body is dynamic stops it dead. _isFalling stays true, so the extra
		// force is still applied afterwards.
		if(!this._rigidBody.isKinematic)
		{
			this._rigidBody.velocity = Vector3.zero;
		}

		// Only the first contact after startFalling plays sound 1.
		if(!this._collisionSoundPlayed)
		{
			this._audio.playSound(1);
			this._collisionSoundPlayed = true;
		}
	}

	private void playCollisionParticles1()
	{
		if(this._collisionParticlesGroup1 == null) return;

		for(int i = 0; i < this._collisionParticlesGroup1.Length; i++)
		{
			this._collisionParticlesGroup1[i].gameObject.SetActive(true);
			this._collisionParticlesGroup1[i].Play();
		}
	}

	private void playCollisionParticles2()
	{
		if(this._collisionParticlesGroup2 == null) return;

		for(int i = 0; i < this._collisionParticlesGroup2.Length; i++)
		{
			this._collisionParticlesGroup2[i].gameObject.SetActive(true);
			this._collisionParticlesGroup2[i].Play();
		}
	}

	/// <summary>
	/// Deactivates and stops both groups. Awake calls this, so the particles start hidden.
	/// </summary>
	private void stopCollisionParticles()
	{
		if(this._collisionParticlesGroup1 != null)
		{
			for(int i = 0; i < this._collisionParticlesGroup1.Length; i++)
			{
				this._collisionParticlesGroup1[i].gameObject.SetActive(false);
				this._collisionParticlesGroup1[i].Stop();
			}
		}

		if(this._collisionParticlesGroup2 != null)
		{
			for(int i = 0; i < this._collisionParticlesGroup2.Length; i++)
			{
				this._collisionParticlesGroup2[i].gameObject.SetActive(false);
				this._collisionParticlesGroup2[i].Stop();
			}
		}
	}
}
