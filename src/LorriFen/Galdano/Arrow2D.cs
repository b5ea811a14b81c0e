/*
 * Acts as a 2D arrow that spins in flight, sticks where it lands, can be knocked back once by a
 * shield, and damages what its trigger collider first touches. init() hooks the child trigger to
 * attackTriggerEvent and picks a spin speed. OnCollisionEnter2D decides between bouncing and
 * sticking. resetValue() returns every flag to its launch state and deactivates the arrow.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Arrow2D : Projectile {

		protected	bool		 _doDamage;
		float 					 _spinSpeed;
		bool					 _canSpin = true;
		protected bool			_arrowInGround;
		protected bool			_hitWithShield;
 

		public override void init(CrossbowRunner.Direction2D direction) {
			Debug.Log("<color=blue>Arrow2D.Direction2D: " + direction + "</color>");
			init();
		}

		public override void init() {
			base.init();
			_doDamage = true;
			
			GetComponentInChildren<ColliderEventsController>().triggerEventHandler = attackTriggerEvent;
			// The int overload excludes the maximum, so the spin speed is a whole number from 30
			// to 49.
			_spinSpeed = Random.Range(30, 50);
			initScale = transform.localScale;
		}
		
		void Update() {
			if(_canSpin) {
				// A missing body triggers init() before any spin is applied.
				if(_rigidbody2D == null) {
					init();
				}
				// The spin direction follows the mirrored scale: with scale.x positive, speed 40
				// and a 0.02 s frame, angular velocity drops by 0.8 each frame.
				_rigidbody2D.angularVelocity	-=	Mathf.Sign(transform.localScale.x) * _spinSpeed * Time.deltaTime;
			}
			// A stuck arrow in a runner level scrolls with the floor at floorSpeed × timeSpeed per
			// second.
			if (_inRunnerLevel && _arrowInGround)
				transform.Translate(_runnerLevel.floorSpeed * _runnerLevel.timeSpeed * Time.deltaTime, 0, 0, Space.World);
		}
		
		void OnCollisionEnter2D(Collision2D collision) {
			// Bodies more than 50 units away in z are on another depth layer and are ignored.
			if (Mathf.Abs( collision.transform.position.z -  transform.position.z) > 50)
				return;
			if (collision.gameObject.tag == "Shield") {
				// Only the first shield contact bounces; later ones are ignored.
				if (_hitWithShield)
					return;
				float direction	=	Mathf.Sign(_rigidbody2D.velocity.x );
				transform.Translate(-direction * 20.0f, 0, 0);
				bounce();
			} else {
				// Any non-shield contact freezes the arrow in place as kinematic.
				_rigidbody2D.velocity =	Vector2.zero;
				_rigidbody2D.angularVelocity	= 0.0f;
				_rigidbody2D.isKinematic 		= true;
				_arrowInGround = true;
			}
			// Damage stays possible for 0.1 s after the first contact, then closes.
			Invoke("changeDoDamage", 0.1f);
			_canSpin = false;
		}
		
		void changeDoDamage()
		{
			_doDamage = false;
		}
		
		public void bounce()
		{
			_rigidbody2D.velocity = Vector2.zero;
			// Velocity was just zeroed, so Mathf.Sign reads 0 and returns 1: the impulse is always
			// (-200, 500) and the angular velocity -1200.
			float direction = Mathf.Sign(_rigidbody2D.velocity.x);
			_rigidbody2D.AddForce(new Vector2( -1 * direction * 200.0f, 500.0f), ForceMode2D.Impulse);
			_rigidbody2D.angularVelocity	= -1 * direction * 1200.0f;
			_hitWithShield = true;
		}

		protected virtual void attackTriggerEvent(bool isTrigger, bool onEnter, GameObject collidedObject, int colliderId)
		{
			// Damage is dealt only on enter events while the damage window is open.
			if(!_doDamage || !onEnter)
			{
				return;
			}
			
			// The window closes at once, so one arrow hits at most one target.
			_doDamage = false;
			
			if(collidedObject.tag	==	"WordEntity")
			{
				collidedObject.GetComponentInParent<AutonomousEntity>().hitWithElement(damageToEntities, elementalAttackStrength, null);
				resetValue();
				gameObject.SetActive(false);
			}
			else if(collidedObject.tag == "Player")
			{
				collidedObject.GetComponentInParent<Player>().showDamage(WordEntity.Element.NEUTRAL, damageToPlayer, true);
				resetValue();
				gameObject.SetActive(false);
			}
			else if(collidedObject.tag == "Boss")
			{
				resetValue();
				gameObject.SetActive(false);
			}
		}

		public override void resetValue ()
		{
			transform.rotation = Quaternion.identity;
			_rigidbody2D.velocity = Vector3.zero;
			_rigidbody2D.velocity = Vector2.zero;
			_rigidbody2D.isKinematic	=	false;
			_doDamage = true;
			_canSpin = true;
			_hitWithShield = false;
			_spinSpeed = Random.Range(30, 50);
			_arrowInGround = false;
			transform.localScale = initScale;
			gameObject.SetActive(false);
		}

		//PROPERTIES
		public bool doDamage{ get{ return _doDamage; }}
	}
}
