/*
 * Acts as a 3D arrow tagged with its shooter, pulled down by strong extra gravity. It freezes on
 * any non-shield contact. A player arrow that hits a shield is thrown back once. Enemy arrows just
 * stop hurting when they touch a shield. Its child trigger damages the first word entity or player
 * it enters, then resets and deactivates the arrow.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Arrow3D : Projectile {
		public enum 	ArrowShooterId	{ PLAYER, ENEMY };

		//PROPERTIES
		private ArrowShooterId _arrowShooterId;
		public ArrowShooterId arrowShooterId{ get{ return _arrowShooterId; }}
		
		bool		 _doDamage;
		bool		 _hitWithShield;
		
		public override void init() {
			base.init();
			
			GetComponentInChildren<ColliderEventsController>().triggerEventHandler = attackTriggerEvent;
			_rigidbody = GetComponent<Rigidbody>();
			// The arrow starts with a slow spin about its own right axis.
			_rigidbody.angularVelocity = transform.right * 0.3f;

			
			_doDamage = true;
			
			initScale = transform.localScale;
		}
		
		public void setArrowShooter(ArrowShooterId arrowShooter) {
			_arrowShooterId = arrowShooter;
		}
		
		void FixedUpdate() {
			if(_rigidbody == null) {
				init();
			}
			// Each physics step adds 99 times the gravity force on top of any built-in gravity, so
			// the arrow drops steeply.
			_rigidbody.AddForce(99.0f *  Physics.gravity * _rigidbody.mass);
		}
		
		
		void OnCollisionEnter(Collision collision) {
			// Any collision ends the damage window, so an arrow that has landed or hit a shield
			// can no longer hurt through its trigger.
			_doDamage =	false;
			if(collision.gameObject.tag != "Shield")
				_rigidbody.isKinematic	=	true;
			if (collision.gameObject.tag == "Shield") {
                // Enemy arrows hitting a shield get no bounce.
                if (_arrowShooterId == ArrowShooterId.PLAYER)
                {
					if(_hitWithShield)
						return;

                    _rigidbody.velocity = Vector3.zero;
					// Velocity was just zeroed, so both signs read 0 and return 1: the impulse is
					// (-500, 500, -500) and the spin is -36000 about x.
					float direction	=	Mathf.Sign(_rigidbody.velocity.z);
					_rigidbody.AddForce(new Vector3(-500 * Mathf.Sign(_rigidbody.velocity.x), 500.0f, -1 * direction * 500.0f), ForceMode.Impulse);
                    _rigidbody.angularVelocity = new Vector3(-1 * direction * 36000.0f, 0.0f, 0.0f);
					_hitWithShield = true;
                }
            }
		}
		
		private void attackTriggerEvent(bool isTrigger, bool onEnter, GameObject collidedObject, int colliderId)
		{
			if(!_doDamage || !onEnter)
			{
				return;
			}
			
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
		}
		
		public override void resetValue() {
            if (transform.localScale.x < 0) {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }
            
            
			transform.rotation = Quaternion.identity;
			_rigidbody.velocity = Vector3.zero;
			_rigidbody.isKinematic	=	false;
			_doDamage = true;
			transform.localScale = initScale;
			gameObject.SetActive(false);
		}
	}
}
