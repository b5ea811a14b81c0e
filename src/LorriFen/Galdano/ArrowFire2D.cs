/*
 * Acts as a fire arrow: an Arrow2D whose hits also show an explosion effect. Awake clones two
 * particle prefabs so each arrow owns hidden copies. init(direction) stores the launch direction
 * and mirrors the side explosion to match it. On a hit, the UP direction uses the upward effect
 * and every other direction uses the side one. The effect is placed at _particleSpot and parented
 * beside the hit object. A TimeDestructor times it before the arrow resets. endProjectileLifetime
 * keeps or destroys the side copy depending on whether the arrow is pooled.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ArrowFire2D : Arrow2D {
		//INSPECTOR PROPERTIES
		[SerializeField]
		protected 	Animator _collisionParticles = null;
		[SerializeField]
		protected 	Animator _collisionParticlesUp = null;
		[SerializeField]
		protected	Transform		_particleSpot				=	null;
		
		//FUNCTIONS
		protected override void Awake()
		{
			base.Awake();

			// The serialized prefab reference is replaced by this arrow's own instance, which
			// starts hidden.
			_collisionParticles = Object.Instantiate(_collisionParticles) as Animator;

			_collisionParticles.gameObject.SetActive(false);
			
			_collisionParticlesUp = Object.Instantiate(_collisionParticlesUp) as Animator;
			
			_collisionParticlesUp.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Written by init(direction); it chooses both the mirroring and which explosion plays.
		/// </summary>
		CrossbowRunner.Direction2D _direction;
		public override void init(CrossbowRunner.Direction2D direction)
		{
			Debug.Log("<color=blue>ArrowFire2D.Direction2D: " + direction + "</color>");
			_direction = direction;
			setExpotionAngle();
			init();
		}
		
		public override void init() {
			base.init();
		}

		void setExpotionAngle()
		{
			// FRONT forces a positive x scale and BACK a negative one; UP and any other value
			// leave the scale unchanged.
			switch (_direction) {
			case CrossbowRunner.Direction2D.FRONT:
				_collisionParticles.transform.localScale = new Vector3(Mathf.Abs(_collisionParticles.transform.localScale.x), _collisionParticles.transform.localScale.y, _collisionParticles.transform.localScale.z); 
				break;
			case CrossbowRunner.Direction2D.BACK:
				_collisionParticles.transform.localScale = new Vector3(Mathf.Abs(_collisionParticles.transform.localScale.x) * -1, _collisionParticles.transform.localScale.y, _collisionParticles.transform.localScale.z); 
				break;
			}
		}
		
		protected override void attackTriggerEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			if(!_doDamage || !onEnter)
			{
				return;
			}
			_doDamage = false;
			
			if(hitObject.tag	==	"WordEntity")
			{
				// A side explosion still showing from an earlier hit is hidden first. If it has no
				// TimeDestructor, one is added with cancelDeactiveObject called on it.
				if(_collisionParticles != null && _collisionParticles.gameObject.activeInHierarchy) {
					_collisionParticles.gameObject.SetActive(false);
					if (_collisionParticles.gameObject.GetComponent<TimeDestructor>() == null) {
						_collisionParticles.gameObject.AddComponent<TimeDestructor>().cancelDeactiveObject();
					}
				}
				// The entity takes the damage before the explosion spawns and the arrow resets.
				hitObject.GetComponentInParent<AutonomousEntity>().hitWithElement(damageToEntities, elementalAttackStrength, null);
				enableExplosion(hitObject);
			}
			else if(hitObject.tag	==	"Player")
			{
				if(_collisionParticles != null && _collisionParticles.gameObject.activeInHierarchy) {
					_collisionParticles.gameObject.SetActive(false);
					if (_collisionParticles.gameObject.GetComponent<TimeDestructor>() == null) {
						_collisionParticles.gameObject.AddComponent<TimeDestructor>().cancelDeactiveObject();
					}
				}
				hitObject.GetComponentInParent<Player>().showDamage(WordEntity.Element.NEUTRAL, damageToPlayer, true);
				enableExplosion(hitObject);
			}
			else if(hitObject.tag	==	"Boss")
			{
				if(_collisionParticles != null && _collisionParticles.gameObject.activeInHierarchy) {
					_collisionParticles.gameObject.SetActive(false);
					if (_collisionParticles.gameObject.GetComponent<TimeDestructor>() == null) {
						_collisionParticles.gameObject.AddComponent<TimeDestructor>().cancelDeactiveObject();
					}
				}
				enableExplosion(hitObject);
			}
		}
		
		void enableExplosion(GameObject hitObject){
			if (_direction == CrossbowRunner.Direction2D.UP){
				_collisionParticlesUp.gameObject.SetActive(true);
				if (_collisionParticlesUp.gameObject.GetComponent<TimeDestructor>() == null) {
					_collisionParticlesUp.gameObject.AddComponent<TimeDestructor>();
				}
				// The TimeDestructor is given a 1.5 second time and the arrow's pool flag.
				_collisionParticlesUp.gameObject.GetComponent<TimeDestructor>().setTime(1.5f, isInPool);
				_collisionParticlesUp.transform.position = _particleSpot.transform.position;
				// The effect is re-parented to the hit object's parent rather than the arrow, so
				// it stays when the arrow is deactivated.
				_collisionParticlesUp.transform.parent = hitObject.transform.parent;
				resetValue();
				gameObject.SetActive(false);
			}else{
				_collisionParticles.gameObject.SetActive(true);
				if (_collisionParticles.gameObject.GetComponent<TimeDestructor>() == null) {
					_collisionParticles.gameObject.AddComponent<TimeDestructor>();
				}
				_collisionParticles.gameObject.GetComponent<TimeDestructor>().setTime(1.5f, isInPool);
				_collisionParticles.transform.position = _particleSpot.transform.position;
				_collisionParticles.transform.parent = hitObject.transform.parent;
				resetValue();
				gameObject.SetActive(false);
			}
		}
		
		public override void resetValue() {
			// Arrow2D's reset also clears the spin, in-ground and shield flags, so a pooled arrow
			// flies as a new one.
			base.resetValue();
			if (transform.localScale.x < 0) {
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}
			transform.rotation = Quaternion.identity;
			_rigidbody2D.velocity = Vector3.zero;
			_rigidbody2D.isKinematic	=	false;
			_doDamage = true;
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// A pooled arrow keeps its side explosion, detached and hidden for the next hit. A
		/// non-pooled one destroys it immediately.
		/// </summary>
		protected virtual void endProjectileLifetime() {
			
			if(_collisionParticles != null) {
				if(!isInPool) {
					Object.DestroyImmediate(_collisionParticles.gameObject);
				} else {
					_collisionParticles.transform.parent = null;
					_collisionParticles.gameObject.SetActive(false);
				}
			}
			
			base.endProjectileLifetime();
		}



	}
}
