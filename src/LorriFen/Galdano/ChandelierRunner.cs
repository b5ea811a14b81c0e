using UnityEngine;

namespace LorriFen.Galdano
{
	/**
	 * Class Name: ChandelierRunner
	 * Project: LorriFen - Mobile
	 * 
	 * Brief Description: This script controls the chandelier probable foreground event which is a chandelier the player can destroy.
	 */ 
	public class ChandelierRunner : AutonomousEntity {

		// Inspector assigned
		[SerializeField] private ParticleSystem _explosion;
		/// <summary>
		/// The chain base is moved by hand in Update, keeping pace with the level scroll, so it
		/// stays in step with the chandelier until the chandelier falls.
		/// </summary>
		[SerializeField] private Transform _chandelierBase;
		[SerializeField] private SpriteRenderer _chandelierSprite;

		// Private Component Specific Variables
		private Rigidbody2D _body;
		/// <summary>
		/// Holds every particle system under this object, so attackColliderHit can stop all of them
		/// once the explosion plays.
		/// </summary>
		private ParticleSystem[] _particles;

		// Private Class Variables
		private RunnerLevelController _runnerLevel;
		private bool _enableMovement;
		/// <summary>
		/// Copied from the level's floor speed in initialize and scaled by the level's timeSpeed
		/// every frame, so slow motion also slows the chandelier.
		/// </summary>
		private float _speed;
		/// <summary>
		/// Unscaled gravity and spin are stored here because Update rewrites the rigidbody values
		/// from them each frame, multiplied by timeSpeed.
		/// </summary>
		private float _gravityScale;
		private float _angularVelocity;
		private Vector3 _baseInitialPosition;
		private Vector3 _basePosition;

		// Sound
		private ColorChanger _colorChanger;
		private WordEntitySounds _soundController;

		// Method Name: Awake
		/**
		 * Brief Description: Initializes private variables.
		 * 
		 * Return Value: void
		 */ 
		private void Awake() {
			// Assign private component variables
			_body = GetComponent<Rigidbody2D> ();
			// Taken before _explosion is cloned, so the separate explosion clone is not part of
			// this list.
			_particles = GetComponentsInChildren<ParticleSystem> ();

			// Adding a method to child defense colliders event handler
			for (int i = 0; i < _defense.Length; i++) {
				_defense [i].registerID (i);
				// The registered index comes back as colliderId, and defenseColliderHit treats
				// index 0 differently from all the others.
				_defense [i].triggerEventHandler = defenseColliderHit;
			}

			// Adding a method to child attack colliders event handler
			_effector [0].triggerEventHandler = attackColliderHit;

			// Create clone of the explosion and deactivate it
			_explosion = Instantiate (_explosion) as ParticleSystem;
			// A single clone is made per chandelier and reused, so it can be shown at the
			// chandelier's position without being a child of it.
			_explosion.gameObject.SetActive (false);

			// Store the base's start position to be able to restore it
			_baseInitialPosition = _chandelierBase.localPosition;
			
			// Retrieve sound scripts
			_colorChanger = GetComponentInChildren<ColorChanger> ();
			_soundController = GetComponent<WordEntitySounds> ();
		}

		// Method Name: initialize
		/**
		 * Brief Description: Initializes chandelier parameters, types, level reference, and some variables before the dungeon starts
		 * 						(without changing the overrident method signature).  Retreives necessary word parameters.
		 * Inputs: 
		 * 		Vector3 position
		 * 			- world position where the chandelier should appear in the level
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
			
			// Restore chandelier's base position
			_chandelierBase.localPosition = _baseInitialPosition;
			// The world position is saved after the local reset, because Update advances the base
			// from this saved value rather than from the moving parent.
			_basePosition = _chandelierBase.position;

			// Initalize chandelier parameters
			_type = WordEntity.Type.AUTONOMOUS_ENTITY;
			_runnerLevel = _word.level.GetComponent<RunnerLevelController> ();
			// Needs _word.level to hold a RunnerLevelController, otherwise _runnerLevel is null
			// and Update will throw.
			_speed = _runnerLevel.floorSpeed;

			// Enable the chandelier defense path
			for (int i = 0; i < _defense.Length; i++) {
				_defense [i].gameObject.SetActive (true);
			}

			// Movement is enabled last, after every field Update reads has been set.
			_enableMovement = true;

			// Sound
			_colorChanger.startChangeColor (new Color (0.572549f, 1.0f, 0.572549f), 2);

			// Success! (Mark so that it cannot be reinitailized without calling finalize first)
			_initialized = true;
		}

		// Method Name: finalize
		/**
		 * Brief Description: Allow the dungeon to keep track of how many entities are left, then destroy self.
		 * 
		 * Return Value: void
		 */ 
		public override void finalize() {
			// Perform checks to see if instance is already initialized and destroy instance as needed
			base.finalize ();

			// Disable movement
			_enableMovement = false;

			// Set chandelier sprite back to enable
			_chandelierSprite.enabled = true;

			// Restore gravity scale
			_body.gravityScale = 0;
			// Velocity and spin are cleared together with gravity, so a reused chandelier does not
			// carry over motion from its last fall.
			_body.velocity = Vector2.zero;
			_body.angularVelocity = 0;

			transform.eulerAngles = Vector3.zero;
			// Clears the stored values as well, or the next Update would apply the old gravity and
			// spin again.
			_gravityScale = _angularVelocity = 0;

			// Enable the chandelier defense path
			for (int i = 0; i < _defense.Length; i++) {
				_defense [i].gameObject.SetActive (true);
			}

			// Deactivate the effector collider
			_effector [0].gameObject.SetActive (false);

			// Reset chandelier base
			_body.isKinematic = true;
			// Frozen and kinematic, it hangs in place until a projectile hits defense collider 0
			// and releases it.
			_body.constraints = RigidbodyConstraints2D.FreezeAll;
		}

		// Method Name: restart
		/**
		 * Brief Description: Resets properties of the chandelier.  Nothing to change here.
		 * 
		 * Return Value: void
		 */ 
		public override void restart() {
			// Perform checks to see if instance is already initialized and recycle instance as needed
			if (!_initialized) {
				// An instance that was never initialized has nothing to reset.
				return;
			}

			// Destroy the world and state information so that it is able to use another world and state
			finalize();
		} // End of restart

		// Method Name: Update
		/**
		 * Brief Description: Controls the falling of the chandelier and the chandelier base.
		 * 
		 * Return Value: void
		 */ 
		void Update () {
			// To prevent chandelier movement
			if (!_enableMovement) {
				return;
			}

			// Chandelier movement
			transform.Translate(_speed * _runnerLevel.timeSpeed * Time.deltaTime, 0, 0);
			_body.gravityScale = _gravityScale * _runnerLevel.timeSpeed;
			_body.angularVelocity = _angularVelocity * _runnerLevel.timeSpeed;

            // Prevent chandelier levitation in place
            if(_runnerLevel.timeSpeed < 0.5f)
            {
                // When timeSpeed is under 0.5 the velocity is multiplied by 1.5 × timeSpeed, which
                // is below 0.75 each frame; for example at 0.2 it is multiplied by 0.3, so a
                // falling body slows fast instead of floating.
                _body.velocity = _body.velocity * 1.5f * _runnerLevel.timeSpeed;
            }

			// Once the chandelier is out of the view zone, disable the autonomous entity instance
			if(transform.position.x < -1500f)
			{
				// finalize stops movement but the rest of this frame still runs, so the base is
				// moved one last time.
				finalize ();
			}
			
			// Keep the chandelier chain movement until it disappears
			_chandelierBase.position = _basePosition + Vector3.right * (_speed * _runnerLevel.timeSpeed * Time.deltaTime);
			_chandelierBase.eulerAngles = Vector3.zero;
			_basePosition = _chandelierBase.position;
		} // End of Update

		// Method Name : OnCollisionEnter
		/**
		 * Brief Description: Turns the chandelier into a kinematic body when it collides.
		 * 
		 * Return Value: void
		 */ 
		void OnCollisionEnter()
		{
			// Once it touches anything the body stops simulating, and from then on it moves only
			// by scrolling.
			_body.isKinematic = true;
		} // End of OnCollisionEnter

		// Method Name : OnCollisionEnter2D
		/**
		 * Brief Description: Turns the chandelier into a kinematic body when its 2D body collides.
		 * 
		 * Return Value: void
		 */ 
		void OnCollisionEnter2D(Collision2D collision)
		{
			OnCollisionEnter ();
		} // End of OnCollisionEnter2D

		// Method Name: defenseColliderHit
		/**
		 * Brief Description: Knocks the chandelier down when a projectile hits it.
		 * 
		 * Inputs: 
		 * 		bool isTrigger, bool onEnter, GameObject hitObject, int colliderId
		 * 
		 * Return Value: void
		 */ 
		private void defenseColliderHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			// Only react when the collision starts
			if (!onEnter){
				// Only the start of a contact counts, so one hit is not handled again while the
				// contact lasts.
				return;
			}
			
			// Crack open the chandler only if the ball or fireball hits it
			if (colliderId == 0) {
				// Only a Projectile on collider 0 releases the chandelier; other objects on that
				// collider are ignored.
				if(hitObject.tag == "Projectile")
				{
					// Play hurt sound
					_soundController.play(WordEntityState.HURT, 0);
					
					for (int i = 0; i < _defense.Length; i++) {
						_defense [i].gameObject.SetActive (false);
					}
					
					// Activate the effector collider
					_effector[0].gameObject.SetActive(true);
					
					// Activate the gravity of the chandelier and the chandelier base
					_body.isKinematic = false;
					// Constraints are removed so the body can both fall and spin.
					_body.constraints = RigidbodyConstraints2D.None;
					_body.gravityScale = _gravityScale = 100;
					
					// Knock the chandelier off in a random direction
					_body.angularVelocity = _angularVelocity = Random.Range(60, 90) * (2 * Random.Range(0, 2) - 1);
					
					// Stop the color changer
					_colorChanger.stopChangeColor();

					// Tell the tutorial to update its attacks used count, display attack grading string, and go to the next tutorial step
					(_runnerLevel as MurdockRunnerLevelController).addChandelierUse();
					(_runnerLevel as MurdockRunnerLevelController).playerShotChandelier();
				}
			}
			else // All other defense colliders
			{
				// Any other defense collider only switches the defenses off and reports the use;
				// the chandelier does not fall.
				for (int i = 0; i < _defense.Length; i++) {
					_defense [i].gameObject.SetActive (false);
				}

				// Tell the tutorial to update its attacks used count, display attack grading string, and go to the next tutorial step
				(_runnerLevel as MurdockRunnerLevelController).addChandelierUse();
				(_runnerLevel as MurdockRunnerLevelController).playerShotChandelier();
			}
		} // End of defenseColliderHit

		// Method Name: attackColliderHit
		/**
		 * Brief Description: Triggers the explosion after the fireball hits.
		 * 
		 * Inputs: 
		 * 		bool isTrigger, bool onEnter, GameObject hitObject, int colliderId
		 * 
		 * Return Value: void
		 */ 
		private void attackColliderHit (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			// A hit from an object named "tutorialShotChandelier" does not set off the explosion.
			if (!onEnter || (hitObject.name == "tutorialShotChandelier")) {
				return;
			}

			// Hide sprite and deactivate the effector collider
			_chandelierSprite.enabled = false;
			_effector [0].gameObject.SetActive (false);
			
			// Set the explosion position, activate, and play animation
			_explosion.transform.position = transform.position;
			_explosion.gameObject.SetActive (true);
			_explosion.Play ();
			
			// Play explosion sound
			_soundController.play (WordEntityState.DYING, 0);
			
			// Stop the chandelier's particle effects
			for (int i = 0; i < _particles.Length; i++) {
				// Only the particle emitters are stopped; the body keeps falling and scrolling
				// until finalize runs.
				_particles [i].Stop ();
			}
		} // End of attackColliderHit
	} // End of class ChandelierRunner
} // End of Galdano namespace
