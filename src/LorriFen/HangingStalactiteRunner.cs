using UnityEngine;

namespace LorriFen
{
	namespace Galdano
	{
		/**
		 * Class Name: HangingStalactiteRunner
		 * Project: LorriFen - Mobile
		 * 
		 * Brief Description: This script controls the falling of a hanging stalactite after its initial destruction.
		 */ 
		public class HangingStalactiteRunner : AutonomousEntity {

			// The stalactite's hanging chain and foreground sprite
			[SerializeField] private Transform _stalactiteBase;
			/// <summary>
			/// The hanging chain base is moved by hand, like the chandelier's, so it keeps
			/// scrolling after the stalactite falls.
			/// </summary>
			[SerializeField] private SpriteRenderer _sprite;

			// Stalactite event effects
			[SerializeField] private ParticleSystem _smoke;
			[SerializeField] private Animator _explosion;
			
			// Rigidbody component
			private Rigidbody2D _body;

			// Associated level class
			private RunnerLevelController _runnerLevel;

			// Movmement and physics control variables
			private bool _enableMovement;
			private float _speed;
			private float _gravityScale;
			private float _angularVelocity;
			private Vector3 _baseInitialPosition;
			private Vector3 _basePosition;
		
			// Method Name: Awake
			/**
			 * Brief Description: Initializes private variables.
			 * 
			 * Return Value: void
			 */ 
			private void Awake() {
				_body = GetComponent<Rigidbody2D>();

				// Adding a method to child colliders event handlers
				_defense [0].triggerEventHandler = defenseColliderHit;
				_effector [0].triggerEventHandler = attackColliderHit;

				// Store the base's start position to be able to restore it
				_baseInitialPosition = _stalactiteBase.localPosition;

				// Disable efect components
				_explosion.gameObject.SetActive (false);
				// The smoke is stopped, not switched off, so Play later needs no activation.
				_smoke.Stop ();
			} // End of Awake

			// Method Name: initialize
			/**
			 * Brief Description: Initializes stalactite parameters, types, level reference, and some variables before the dungeon starts
			 * 						(without changing the overrident method signature).  Retreives necessary word parameters.
			 * Inputs: 
			 * 		Vector3 position
			 * 			- world position where the stalactite should appear in the level
			 * 
			 * 		string instanceParameters (Optional)
			 * 			- Additional settings that can be parsed in WordEntity using XML format.
			 * 			Valid Parameters:
			 * 			"damage" - The damge it inflicts on the player (positive amount only)
			 * 				<damage>value here</damage>
			 * 			"speed" - The speed it moves at relative to the rest of the level (direction determined by the parent level class)
			 * 				 <speed>value here</speed>
			 * 			Ex.  initialize (startPosition, "<damage>15</damage> <speed>30</speed>");
			 * 
			 * Return Value: void
			 */ 
			public override void initialize (Vector3 position, string instanceParameters = "") {
				// Perform checks to see if instance is already initialized and parse instance parameter strings as needed
				base.initialize(instanceParameters);
				
				// Set the position where to track begins to position
				transform.position = _appearPosition = position;

				// Reset the stalactite base
				_stalactiteBase.localPosition = _baseInitialPosition;
				// Saves the world position after the local reset, as the starting point for the
				// per-frame chain movement.
				_basePosition = _stalactiteBase.position;

				// Initalize stalactite parameters
				_type = WordEntity.Type.AUTONOMOUS_ENTITY;
				_runnerLevel = _word.level.GetComponent<RunnerLevelController>();
				// Requires _word.level to carry a RunnerLevelController.
				_speed = _runnerLevel.floorSpeed;

				// Enable the stalactite defense collider and sprite
				_defense [0].gameObject.SetActive (true);
				_sprite.enabled = true;

				_smoke.Stop ();
				// The body stays kinematic from finalize until activateStalactiteFalling, so the
				// stalactite only scrolls while hanging.
				_enableMovement = true;

				// Success! (Mark so that it cannot be reinitailized without calling finalize first)
				_initialized = true;
			} // End of initialize
			
			// Method Name: finalize
			/**
			 * Brief Description: Allow the dungeon to keep track of how many entities are left, then destroy self.
			 * 
			 * Return Value: void
			 */ 
			public override void finalize() {
				// Perform checks to see if instance is already initialized and destroy instance as needed
				base.finalize();

				// Disable movement
				_enableMovement = false;

				// Restore gravityScale, velocity, and angular velocity
				_body.gravityScale = 0;
				_body.velocity = Vector2.zero;
				_body.angularVelocity = 0;

				transform.eulerAngles = Vector3.zero;
				_gravityScale = _angularVelocity = 0;

				// Enable defense collider and disable effector collider
				_defense [0].gameObject.SetActive (true);
				// The effector is switched on only by a projectile hit, so a hanging stalactite
				// cannot hurt the player.
				_effector [0].gameObject.SetActive (false);

				// Make sure stalactite rigidbody is kinematic
				_body.isKinematic = true;

				_explosion.gameObject.SetActive (false);
				_smoke.Stop ();

			} // End of finalize

			// Method Name: restart
			/**
			 * Brief Description: Recall the finalizer then call the constructor to reset its effect positions.
			 * 
			 * Return Value: void
			 */ 
			public virtual void restart() {
				if (!_initialized) {
					return;
				}
				
				finalize();
				// Restarts with the stored appear position and no instance parameters.
				initialize (_appearPosition);
			} // End of restart

			// Method Name: Update
			/**
			 * Brief Description: Manages the movement of the stalactite.
			 * 
			 * Return Value: void
			 */ 
			void Update () {					
				if (!_enableMovement) {
					return;
				}

				// Keep the stalactite moving forward as long as it does not hit the floor
				transform.Translate(_speed * _runnerLevel.timeSpeed * Time.deltaTime, 0, 0);
				// Gravity is scaled by timeSpeed every frame; it stays zero until
				// activateStalactiteFalling sets _gravityScale.
				_body.gravityScale = _gravityScale * _runnerLevel.timeSpeed;
				_body.angularVelocity = _angularVelocity * _runnerLevel.timeSpeed;

				// Prevent stalactite from hovering in the distance
				if(_runnerLevel.timeSpeed < 0.5f)
				{
					// Below 0.5 timeSpeed the velocity is multiplied by 1.5 × timeSpeed each
					// frame, for example 0.3 at timeSpeed 0.2, so it does not hang in the air.
					_body.velocity = _body.velocity * 1.5f * _runnerLevel.timeSpeed;
				}

				// If the stalactite is off screen, disable its instance
				if(transform.position.x < -2000f)
				{
					// The limit is -2000, further out than the chandelier's -1500, and the chain
					// is still moved once after finalize.
					finalize ();
				}

				// Continue the stalatite chain movement until it goes off screen
				_stalactiteBase.position = _basePosition + Vector3.right * (_speed * _runnerLevel.timeSpeed * Time.deltaTime);
				_stalactiteBase.eulerAngles = Vector3.zero;
				_basePosition = _stalactiteBase.position;
			} // End of Update

			// Method Name: OnCollisionEnter
			/**
			 * Brief Description: Turn the stalactite into a kinematic body when it hits the floor and stops moving.
			 * 
			 * Return Value: void
			 */ 
			void OnCollisionEnter()
			{
				// Stops the physics on first contact; after that it only scrolls.
				_body.isKinematic = true;
			} // End of OnCollisionEnter

			private void OnCollisionEnter2D(Collision2D collision)
			{
				OnCollisionEnter();
			}

			// Method Name: defenseColliderHit
			/**
			 * Brief Description: When the serach fireball hits the defense colldier, disable it and enable the smoke effect.  Activate the stalactite falling
			 * 						after 1 second.
			 * 
			 * Inputs: 
			 * 		bool isTrigger, bool onEnter, GameObject hitObject, int colliderId
			 * 
			 * Return Value: void
			 */ 
			private void defenseColliderHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
				if (!onEnter) {
					return;
				}

				if(hitObject.tag == "Projectile")
				{
					_defense [0].gameObject.SetActive (false);
					// The effector can hurt the player from the moment of the hit, before the fall
					// starts.
					_effector [0].gameObject.SetActive (true);

					_smoke.Play ();

					// Activate the stalactite falling after the the fireball hit.
					Invoke ("activateStalactiteFalling", 1);
				}
			} // End of defenseColliderHit

			// Method Name: activateStalactiteFalling
			/**
			 * Brief Description: Activates the movement of the stalactite falling.
			 * 
			 * Return Value: void
			 */ 
			void activateStalactiteFalling()
			{
				_body.isKinematic = false;
				// Falls with 100 times normal gravity, and Update scales this by timeSpeed.
				_body.gravityScale = _gravityScale = 100;
			} // End of activateStalactiteFalling

			// Method Name: attackColliderHit
			/**
			 * Brief Description: Disables the effector collider and activates the explosion when it collides with a collider.
			 * 
			 * Inputs: 
			 * 		bool isTrigger, bool onEnter, GameObject hitObject, int colliderId
			 * 
			 * Return Value: void
			 */ 
			private void attackColliderHit (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
				if (!onEnter) {
					// Reacts to any object entering the effector, not only the player.
					return;
				}

				// Deactivate effector collider
				_effector [0].gameObject.SetActive (false);

				// Activate the explosion animation after the stalactite is destroyed
				_explosion.gameObject.SetActive (true);
				_explosion.Play ("Default Take");

				// Remove sprite from the stalactite
				_sprite.enabled = false;
			} // End of attackColliderHit
		} // End of HangingStalactiteRunner class
	} // End of Galdano namespace
} // End of LorriFen namespace
