/*
 * Runs a pit trap whose ceiling drops when the trap is hit by an element. A hit makes the
 * ceiling's Rigidbody2D dynamic. When the ceiling touches an object tagged "Activator", it is
 * frozen, the floor is shown, a hobgoblin already at the bottom is killed and a recorded thrown
 * tool is finalized. Sensor 2 records a hobgoblin reaching the bottom, and sensor 3 records thrown
 * tools and kills hobgoblins that arrive after the landing. initialize restores the ceiling,
 * sensors and flags so the pit can be used again.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class PitAI : CrocodileAI {
		[SerializeField]
		private GameObject _floor;
		[SerializeField]
		private ColliderEventsController _ceiling;
		[SerializeField]
		private ParticleSystem[] _startParticles;
		[SerializeField]
		private ParticleSystem[] _endParticles;
		/// <summary>
		/// Snapshot of the ceiling's starting transform, taken once in Awake and pasted back by
		/// each initialize so a fallen ceiling returns to the top.
		/// </summary>
		private TransformBackup _ceilingBackup;
		private Rigidbody2D _ceillingBody;
		/// <summary>
		/// Set once the ceiling has landed; from then on startCeilFalling does nothing.
		/// </summary>
		private bool _ceilingHitGobling;
		/// <summary>
		/// Set by goblinInBottom together with _goblinReference, so ceilContact can use the
		/// reference without a null check.
		/// </summary>
		private bool _goblinInBottom;
		private HobgoblinAI _goblinReference;
		private CameraWordsLevel _camera;
		// GOLD
		private bool _goldInBottom;
		private HandEquipment _goldReference;
		// Player_
		private Player _playerInBottom;
		private bool _ceilingFallEnd;
		public PitAI () {
		}

		protected override void Awake () {
			base.Awake ();
			this._ceilingBackup = new TransformBackup (this._ceiling.transform, true);
			this._ceillingBody = this._ceiling.GetComponent<Rigidbody2D> ();
			this._camera = Camera.main.GetComponent<CameraWordsLevel> ();
			// Registers sensor 3 under ID 3, the same value the colliderIndex == 3 branch of
			// sensorTriggerEvent tests.
			this._entity.sensor [3].registerID (3);
		}

		public override void initialize () {
			base.initialize ();

			this._floor.SetActive (false);
			this._entity.sensor [2].triggerEventHandler = this.goblinInBottom;
			this._entity.effector [1].gameObject.SetActive (true);
			this._entity.sensor [1].gameObject.SetActive (true);
			this._entity.sensor [2].gameObject.SetActive (true);
			this._ceiling.triggerEventHandler = this.ceilContact;
			
			// The body is made kinematic with zero velocity before its transform is restored, so
			// it holds at the top instead of falling again.
			this._ceillingBody.isKinematic = true;
			this._ceillingBody.velocity = Vector2.zero;
			this._ceilingBackup.pasteTransformData (this._ceiling.transform);
			this._entity.enableDefenses (true);
			this._ceiling.enableColliders (true);
			
			this._ceilingHitGobling = false;
			this._goblinInBottom = false;
			this._goblinReference = null;
			
			this._goldInBottom = false;
			this._goldReference = null;
			
			this._playerInBottom = null;
			this._ceilingFallEnd = false;
			this.stopAllParticles ();
		}

		/// <summary>
		/// Only enter events act. Damage to the player is the entity's damage rounded to an int,
		/// e.g. 2.6 gives 3.
		/// </summary>
		protected override void sensorTriggerEvent (bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex)
		{
			if (!onEnter) {
				return;
			}

			if (hitObject.tag == "Player" && this.player.isLive) {
				this.player.showDamage (WordEntity.Element.NEUTRAL, Mathf.RoundToInt (this._entity.ToAutonomousEntity ().damage), true);
			}

			if (hitObject.tag == "WordEntity") {
				HobgoblinAI hobgobling = hitObject.GetComponentInParent<HobgoblinAI> ();
				if (!!hobgobling) {
					hobgobling.fallInPit ();
				}

				if (colliderIndex == 3) {
					HandEquipment tool = hitObject.GetComponentInParent<HandEquipment> ();
					// Only a thrown, non-specialized tool counts as gold at the bottom;
					// ceilContact finalizes it when the ceiling lands.
					if (!!tool && tool.isThrow && !tool.isSpecializedHandEquipment ()) {
						this._goldInBottom = true;
						this._goldReference = tool;
					}
					
					if (hobgobling != null && this._ceilingFallEnd) {
						Debug.Log("<color=magenta>MATA EL HOBGOBLIN DESPUES DE CAER EL TECHO.</color>");
						hobgobling.killByFallingRocks();
					}
				}
			}
		} 


		protected override void hitWithElement (float damage, WordEntity.Element element, WordEntity ent)  {
			this.startCeilFalling ();
		}

		private void startCeilFalling () {
			Debug.Log ("<color=red>startCeilFalling</color>");
			if (this._ceilingHitGobling) {
				return;
			}

			// Turning kinematic off hands the ceiling to physics, so it drops until ceilContact
			// freezes it.
			this._ceillingBody.isKinematic = false;
			this._entity.enableDefenses (false);
			
			this.playStartParticles ();
			// End particles start 0.8 s after the start particles; Invoke finds the method by its
			// name string, so renaming playEndParticles breaks this call.
			Invoke ("playEndParticles", 0.8f);

			// The achievement and finalizeGold run only when a hobgoblin was recorded at the
			// bottom before the fall began.
			if (!!this._goblinReference) {
				if (!GameController.instance.achievementsManager.isAchievementUnlocked(12)) {
					GameController.instance.achievementsManager.unlockAchievement(12);
				}
				this._goblinReference.finalizeGold ();
			}
		}

		/// <summary>
		/// There is no onEnter check, so exit events also record the hobgoblin and call
		/// fallInBottom.
		/// </summary>
		private void goblinInBottom (bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex) {

			if (hitObject.tag == "WordEntity"){
				HobgoblinAI goblin = hitObject.GetComponentInParent<HobgoblinAI> ();
				if (!!goblin) {
					this._goblinReference = goblin;
					Debug.Log ("<color=red>goblinInBottom</color>");
					this._goblinReference.fallInBottom ();
					this._goblinInBottom = true;
				}
			}
		}

		private void ceilContact (bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex) {
			if (!onEnter) {
				return;
			}

			if (hitObject.tag == "Activator") {
				// Freezing the body stops the ceiling where the Activator is; colliders, effector
				// 1 and sensors 1 and 2 are switched off so the landed ceiling no longer triggers
				// anything.
				this._ceillingBody.isKinematic = true;
				this._ceillingBody.velocity = Vector2.zero;
				this._entity.effector [1].gameObject.SetActive (false);
				this._ceiling.enableColliders (false);
				this._ceilingHitGobling = true;
				
				this._camera.startEartquakeEffect (0, 10, 0.5f, 0.1f);
				this._floor.SetActive (true);
				this._ceilingFallEnd = true;
				this._entity.sensor [1].gameObject.SetActive (false);
				this._entity.sensor [2].gameObject.SetActive (false);
				
				if (this._goblinInBottom) {
					this._goblinReference.killByFallingRocks ();
				} else {
					Debug.Log("<color=magenta>EL HOBGOBLIN NO ESTA EN EL FONDO DEL PIT.</color>");
				}
				// The reference is cleared after finalizing, so only a tool recorded anew by
				// sensor 3 is finalized later.
				if (this._goldInBottom && this._goldReference != null) {
					this._goldReference.finalize ();
					this._goldReference = null;
				}
				this._sounds.play (WordEntityState.ATTACK);
			}
		}

		protected override void playerJumpTrap (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {	
			base.playerJumpTrap (isTrigger, onEnter, hitObject, colliderId);

			this._playerInBottom = hitObject.GetComponentInParent<Player> ();
		}

		/// <summary>
		/// On each physics step while a collision on this object continues, damages the recorded
		/// player unless it is already dying or dead.
		/// </summary>
		private void OnCollisionStay2D () {
			if (this._playerInBottom != null) {
				if (!this._playerInBottom.isDying && !this._playerInBottom.isDead) {
					Debug.Log ("<color=red>PLAYER MUERE POR PIT ON COLLISION STAY</color>");
					this._playerInBottom.showDamage (WordEntity.Element.NEUTRAL, Mathf.RoundToInt (this._entity.ToAutonomousEntity ().damage), true);
				}
			}
		}

		protected override void playerFinalizeFallingByObstacle (string param)
		{
			Debug.Log ("<color=magenta>playerFinalizeFallingByObstacle</color>");
			this.player.resetShowFallingByObstacle ();
			this.player.canFlip = true;
		}
		
		/// <summary>
		/// A null array is skipped; each particle object is activated before Play because
		/// stopAllParticles deactivates them.
		/// </summary>
		private void playStartParticles () {
			if (this._startParticles == null) {
				return;
			}
			for (var p = 0; p < this._startParticles.Length; p++) {
				this._startParticles [p].gameObject.SetActive (true);
				this._startParticles [p].Play ();
			}
		}
		
		private void playEndParticles () {
			if (this._endParticles == null) {
				return;
			}
			for (var p = 0; p < this._endParticles.Length; p++) {
				this._endParticles [p].gameObject.SetActive (true);
				this._endParticles [p].Play ();
			}
		}
		
		private void stopAllParticles () {
			if (this._startParticles != null) {
				for (var p = 0; p < this._startParticles.Length; p++) {
					this._startParticles [p].gameObject.SetActive (false);
					this._startParticles [p].Stop ();
				}
			}
			if (this._endParticles != null) {
				for (var p = 0; p < this._endParticles.Length; p++) {
					this._endParticles [p].gameObject.SetActive (false);
					this._endParticles [p].Stop ();
				}
			}
		}
	}
}
