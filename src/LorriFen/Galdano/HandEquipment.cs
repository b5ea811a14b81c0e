/*
 * Acts as a hand-held item that stays in a fixed local pose while carried and can be thrown with
 * force and spin. When damage registration is on, its effector triggers hit autonomous entities.
 * initialize() disables the physics collider, restores rotation, wires the triggers and starts the
 * movement component. startLaunchSettings() turns physics and sensors on, opens damage and
 * schedules finalize after the flying time. activateDamage() allows damage only where the melee or
 * launch flag matches the current mode.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class HandEquipment : Equipment
	{
		//INSPECTOR PROPERTIES
		[SerializeField]
		protected 	float						_damage						=	0.0f;
		[SerializeField]
		protected 	bool						_registerDamage				=	false;
		[SerializeField]
		protected	bool						_canBeLaunched				=	true;
		[SerializeField]
		protected	bool						_registerMeleeDamage		=	true;
		[SerializeField]
		protected	bool						_registerLaunchDamage		=	true;
		[SerializeField]
		protected	float						_flyingTime					=	2.5f;
		[SerializeField]
		protected	bool						_disappearOnLaunchHit		=	false;

		//PROPERTIES
		[SerializeField]
		protected 	bool						_hasPlayerCustomAnimations	=	false;
		[SerializeField]
		protected	PlayerCustomAnimationData	_playerCustomAnimations		=	null;

		[SerializeField]
		protected	float						_equipRotationAngle;
		
		//FUNCTIONS
		protected	ItemMovement				_movement					=	null;
		protected 	Quaternion					_initialRotation;
		protected	Vector3						_equipRotation;
		
		//INTERNAL PROPERTIES
		protected	bool						_damageActivated			=	false;
		protected	bool						_isThrow					=	false;
		
		protected	Collider2D					_collider2D					=	null;

		//EVENTS HANDLERS
		public System.Action launchCallback;
		
		protected override void Awake()
		{
			base.Awake();
			
			// The held pose rotates only about z, by the inspector angle.
			_equipRotation	=	new Vector3(0.0f, 0.0f, _equipRotationAngle);
			// Captured once, this rotation is restored on every initialize.
			_initialRotation = transform.rotation;
			_movement		=	GetComponent<ItemMovement>();
			_collider2D		=	GetComponent<Collider2D>();
		}
		
		public override	void initialize(string instanceParameters = "")
		{
			base.initialize(instanceParameters);

			enabled = true;

			// The physics collider stays off while held; only a launch turns it on.
			enablePhysicCollider(false);

			transform.rotation		=	_initialRotation;

			if(_registerDamage)
			{
				for(int i=0; i< _effector.Length	;	i++)
				{
					_effector[i].triggerEventHandler	=	damageRegister;
				}
			}

			_movement.initialize();
			_isThrow			=	false;
		}
		
		
		public	override	void	finalize()
		{
			base.finalize();
			
			_damageActivated    =   false;
			_movement.finalize();
			
			CancelInvoke();
		}

		public bool canActivateUse(Word word = null)
		{
			// Returns false without a word or target list. Otherwise it returns true on the first
			// live entity of the word that is also a target.
			if (word == null || targetEntities == null) {
				return false;
			}
			for (int i = 0; i < word.entitiesData.Length; i++)
			{
				if (word.entitiesData[i] != null && targetEntities.Contains(word.entitiesData[i].entity)) {
					if (word.entitiesData[i].entity.isLive) {
						return true;
					}
				}
			}
			return false;
		}
		
		public void activateUse(Word word = null) {
			// Unlike canActivateUse, this destroys every matching entity of the word, live or not.
			for (int i = 0; i < word.entitiesData.Length; i++)
			{
				if (word.entitiesData[i] != null && targetEntities.Contains(word.entitiesData[i].entity)) {
					word.entitiesData[i].entity.ToAutonomousEntity().destroyWithUsing(this);
				}
			}
		}
		
		public void deactivateUse() {
			finalize();
		}

		public virtual	void startLaunchSettings(Vector2 force, float angularVelocity, bool doDamage = true)
		{
			enablePhysicCollider(true);
			enableSensors(true);
			putInEntitiesContainer();
			_movement.startLaunchSettings(force, angularVelocity);
			// The thrown item finalizes itself after _flyingTime, 2.5 s by default.
			Invoke("finalize", _flyingTime);
			// Set before activateDamage so the launch flag, not the melee flag, is checked.
			_isThrow	=	true;

			activateDamage(doDamage);

			if(launchCallback != null)
				launchCallback();
		}
		
		public	void	activateDamage(bool option)
		{
			if(!_registerDamage)
			{
				return;
			}
			// && binds before ||: a thrown item needs _registerLaunchDamage and a held one
			// _registerMeleeDamage. Otherwise the flag is left unchanged and logged.
			if(_isThrow && _registerLaunchDamage || !_isThrow && _registerMeleeDamage)
			{
				_damageActivated	=	option;
			}
			else
			{
				Debug.Log("<color=orange>handEquipment.activateDamage() _isThrow: " + _isThrow + " - _registerMeleeDamage: " + _registerMeleeDamage + " - _registerLaunchDamage: " + _registerLaunchDamage + "</color>");
			}
		}
		
		protected virtual void damageRegister(bool isTrigger, bool onEnter, GameObject targetObject, int colliderIndex)
		{
			if(!_damageActivated ||!onEnter)
			{
				return;
			}
			// A thrown item moving slower than 200 units per second in x deals no damage, except
			// the object with the name shown.
			if(Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) < 200.0f && gameObject.name != "Bucket_mud(Clone)" && _isThrow) {
				return;
			}	
			if(targetObject.tag	==	"WordEntity" && onEnter && targetObject.GetComponentInParent<WordEntity>().type == WordEntity.Type.AUTONOMOUS_ENTITY)
			{
				bool hitEntity = targetObject.GetComponentInParent<AutonomousEntity>().hitWithElement(_damage, _elementalAttackStrength, this);
				
				// Damage closes after one hit until it is activated again.
				activateDamage(false);
				// The item vanishes only when it was thrown, is set to disappear, and
				// hitWithElement reported a hit.
				if(_isThrow && _disappearOnLaunchHit && hitEntity)
					finalize();
			}
		}
		
		public virtual bool canActivateCustomAttack() {
			Debug.Log("<color=red>Funcion virtual canActivateCustomAttack no implementada</color>");
			return false;
		}
		
		public virtual void activateCustomAttack() {
			Debug.Log("<color=red>Funcion virtual activateCustomAttack no implementada</color>");
		}
		
		public virtual void activateCustomUsing() {
			Debug.Log("<color=red>Funcion virtual activateCustomUsing no implementada</color>");
		}
		
		protected void enablePhysicCollider(bool option)
		{
			if(_collider2D != null)
			{
				_collider2D.enabled	=	option;
			}
		}
		
		void Update()
		{
			// While carried, the pose is forced back every frame, so only a throw lets the item
			// move freely.
			if(_initialized && !_isThrow)
			{
				transform.localPosition		=	Vector3.zero;
				transform.localEulerAngles	=	_equipRotation;
			}
		}

		//FUNCTIONS
		public virtual void targetViewActivated(bool option)
		{
			
		}
		
		//PROPERTIES
		public float damage{ get{ return _damage; }}
		public List<WordEntity> targetEntities{ get{ return _existingEntityReferences; } }
		public bool registerDamage{ get{ return _registerDamage; }}

		public bool isThrow								{	get{	return _isThrow;			}	set{	_isThrow			=	value;	}	}
		public bool registerMeleeDamage					{	get{	return _registerMeleeDamage;}	set{	_registerMeleeDamage=	value;	}	}
		public bool registerLaunchDamage				{	get{	return _registerLaunchDamage;}	set{	_registerLaunchDamage=	value;	}	}
		public bool hasCustomPlayerAnimations			{	get{	return _hasPlayerCustomAnimations	;		}	}
		public PlayerCustomAnimationData playerCustomAnimations	{	get{ return _playerCustomAnimations;	}	}
		public bool canBeLaunched{ get{ return _canBeLaunched; }}
	}
}
