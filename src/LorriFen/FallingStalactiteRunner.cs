using UnityEngine;

namespace LorriFen
{
	namespace Galdano
	{
		/**
		 * Class Name: FallingStalactiteRunner
		 * Project: LorriFen - Mobile
		 * 
		 * Brief Description: This script controls the falling stalactite event which is a foreground event triggered at certain points in the level.
		 */ 
		public class FallingStalactiteRunner : AutonomousEntity {
			
			/// <summary>
			/// Used without timeSpeed, so the stalactite moves at the same speed in the air even
			/// during slow motion.
			/// </summary>
			[SerializeField] private float _airSpeed;
			[SerializeField] private Renderer _sprite;
			
			private Animator _explosion;
			private ParticleSystem _smoke;
			
			private Rigidbody2D _body;

			// Associated level class
			private MurdockRunnerLevelController _murdockLevel;

			// Movement control variables
			private float _floorSpeed;
			private bool _enableAirMovement;
			private bool _enableFloorMovement;

			// Method Name: Awake
			/**
			 * Brief Description: Initializes private components on awake.
			 * 
			 * Return Value: void
			 */ 
			private void Awake() {
				// Assign private component variables
				_body = GetComponent<Rigidbody2D>();

				// Adding a method to child collider event handlers
				_defense [0].triggerEventHandler = defenseColliderHit;
				// The floor sensor sends collider events, while defense and effector send trigger
				// events.
				_sensor [0].colliderEventHandler = floorDetectorHit;
				_effector [0].triggerEventHandler = attackColliderHit;

				// Get the explosion and smoke references and deactivate the gameObject for explosion
				_explosion = GetComponentInChildren<Animator>();
				_explosion.gameObject.SetActive (false);
				// Finds the first Animator and first ParticleSystem among the children, which may
				// include this object itself, so each must be set up only once.
				_smoke = GetComponentInChildren<ParticleSystem> ();
				_smoke.gameObject.SetActive (false);
			} // End of Awake

			// Method Name: setLevelControllerReference
			/**
			 * Brief Description: Stores the level controller this stalactite belongs to.
			 * 
			 * Inputs: 
			 * 		MurdockRunnerLevelController level
			 * 
			 * Return Value: void
			 */ 
			public void setLevelControllerReference(MurdockRunnerLevelController level) {
				// Must be called before initialize, which reads _murdockLevel.floorSpeed.
				_murdockLevel = level;
			} // End of setLevelControllerReference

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
				
				// Initalize stalactite parameters
				_type = WordEntity.Type.AUTONOMOUS_ENTITY;
				// Throws if setLevelControllerReference was not called first.
				_floorSpeed = _murdockLevel.floorSpeed;

				// Enable the stalactite defense and effector colliders
				_defense [0].gameObject.SetActive (true);
				_effector [0].gameObject.SetActive (true);
				
				// Non-kinematic, so physics can move it down while Update moves it sideways.
				_body.isKinematic = false;
				
				_sprite.enabled = true;
				_explosion.gameObject.SetActive (false);
				_smoke.gameObject.SetActive (false);
				
				_enableAirMovement = true;
				// Air and floor movement never run together; floorDetectorHit switches from one to
				// the other.
				_enableFloorMovement = false;
				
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
				_enableAirMovement = false;
				_enableFloorMovement = false;
				
				// Cancels any finalize that is still pending, so a restart cannot be finalized
				// later by an old timer.
				CancelInvoke ();

				Debug.Log ("<color=magenta> --- finalize --- </color>");
			} // End of finalize
			
			// Method Name: restart
			/**
			 * Brief Description: Recall the initialize function and set previously initialized parameters.
			 * 
			 * Return Value: void
			 */ 
			public virtual void restart() {
				if (!_initialized) {
					return;
				}
				
				finalize();
				// The stored appear position is reused and no instance parameters are passed.
				initialize (_appearPosition);
			} // End of restart

			/* ### This script's methods ### */
			
			// Method Name: Update
			/**
			 * Brief Description: Manages the air and floor movement of the stalactite.
			 * 
			 * Return Value: void
			 */ 
			void Update () {					
				// Ignore this entity if it is not initialized
				if (!_initialized) {
					// Update is skipped until initialize has run, so it never reads the level
					// reference before it is set.
					return;
				}

				/* AIR STALACTITE MOVEMENT EVENTS AND VARIABLES */
				if(_enableAirMovement)
				{
					transform.Translate(_airSpeed * Time.deltaTime, 0, 0);
				}
				
				/* FLOOR STALACTITE MOVEMENT EVENTS AND VARIABLES */
				else if(_enableFloorMovement)
				{
					// After landing it scrolls with the floor, scaled by timeSpeed, until the
					// delayed finalize runs.
					transform.Translate(_floorSpeed * _murdockLevel.timeSpeed * Time.deltaTime, 0, 0);
				}
			} // End of Update

			// Method Name: defenseColliderHit
			/**
			 * Brief Description: Determines defense collider has been hit and is triggered by fireball, and activates the smoke event and deactivates
			 * 					   the defense and effector colliders and the velocity and renderer.
			 * 
			 * Inputs: 
			 * 		bool isTrigger, bool onEnter, GameObject hitObject, int colliderId
			 * 
			 * Return Value: void
			 */ 
			private void defenseColliderHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
				// Check if a projectile has hit the entity
				if (!onEnter || hitObject.tag != "Projectile"){
					// Anything that is not a Projectile is ignored.
					return;
				}
				
				_defense [0].gameObject.SetActive (false);
				_effector [0].gameObject.SetActive (false);
				
				_smoke.gameObject.SetActive (true);
				_smoke.Play ();
				
				_sprite.enabled = false;
				
				// Made kinematic with zero velocity so the smoke stays where the stalactite was
				// hit.
				_body.velocity = Vector3.zero;
				_body.isKinematic = true;

				Debug.Log ("<color=magenta> --- Invoke finalize in defenseColliderHit - 3 seconds --- </color>" );
				CancelInvoke ();
				// CancelInvoke comes first so only one finalize is pending; if a floor hit comes
				// later, its 4 second timer replaces this one.
				Invoke ("finalize", 3f);
			} // End of defenseColliderHit

			// Method Name: floorDetectorHit
			/**
			 * Brief Description: Allows the stalactite to be destroyed after colliding with the floor and keeps the stalactite on the floor after colliding.
			 * 
			 * Inputs: 
			 * 		bool isTrigger, bool onEnter, GameObject hitObject, int colliderId
			 * 
			 * Return Value: void
			 */ 
			private void floorDetectorHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
				// Check if the stalactite has hit the floor
				if (!onEnter || hitObject.tag != "Floor") {
					// Only objects tagged "Floor" count as landing.
					return;
				}

				Debug.Log ("<color=red>floorDetectorHit</color>");

				_defense [0].gameObject.SetActive (false);
				_effector [0].gameObject.SetActive (false);
				
				_body.velocity = Vector2.zero;
				_body.isKinematic = true;
				
				_explosion.gameObject.SetActive (true);
				_explosion.Play ("Default Take");
				
				_sprite.enabled = false;

				Debug.Log ("<color=magenta> --- Invoke finalize in floorDetectorHit - 4 seconds --- </color>" );
				CancelInvoke ();
				// The delay leaves time for the explosion to play while the stalactite scrolls
				// with the floor.
				Invoke ("finalize", 4f);

				/* FLOOR STALACTITE MOVEMENT */
				_enableAirMovement = false;
				_enableFloorMovement = true;
			} // End of floorDetectorHit

			// Method Name: attackColliderHit
			/**
			 * Brief Description: Allow the stalactite to damage the player and any missiles.
			 * 
			 * Inputs: 
			 * 		bool isTrigger, bool onEnter, GameObject hitObject, int colliderId
			 * 
			 * Return Value: void
			 */ 
			private void attackColliderHit (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
				// Make sure the effector collider hit something
				if (!onEnter || hitObject.tag == "Player") {
					// Objects tagged "Player" return here, so the damage call below only runs for
					// objects without that tag.
					return;
				}

				// Disable defense and effector colliders after attacking player or missiles
				_defense [0].gameObject.SetActive (false);
				_effector [0].gameObject.SetActive (false);

				Debug.Log ("<color=red>Stalactite Hit Object: </color>" + hitObject.tag);

				// Retreive player's damge script
				MasambaRunner masamba = hitObject.transform.parent.GetComponent<MasambaRunner> ();

				if (masamba != null) {
					// Activate the damage component to do damage at a rate per time in the player's script
					masamba.startDamage (WordEntity.Element.ICE);
				}

			} // End of attackColliderHit
		} // End of FallingStalactiteRunner class
	} // End of Galdano namespace
} // End of LorriFen namespace
