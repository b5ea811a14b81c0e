/*
 * Soldier mob that turns on its first idle and chases on later ones. It dies if it lands after a
 * fast fall, is sent to FALLING when no floor is left below it, and ends the level when
 * teleported. The teleporter sensor is active only when the instance parameters are exactly
 * "enable".
 */
using UnityEngine;

namespace LorriFen.Galdano 
{
	public class SheryanSoldierLvl1AI : MobAI
	{
		[SerializeField]
		private ColliderEventsController _floorDetector;
		[SerializeField]
		private GameObject _teleporterSensor;

		bool _turnedOnBeggining;
		Rigidbody2D _body;
		bool _killOnLanding;
		bool _reachEndOfLevel = true;


		public SheryanSoldierLvl1AI ()
		{
		}

		protected override void Awake()
		{
			base.Awake();

			this._body = GetComponent<Rigidbody2D> ();

			this._floorDetector.triggerEventHandler = this.floorDetectorHandler;
		}

		public override void initialize () 
		{
			base.initialize ();

			this._turnedOnBeggining = false;
			this._killOnLanding = false;
			this._reachEndOfLevel = false;

			if (this._entity.instanceParameters != "enable") {
				this._teleporterSensor.SetActive (false);
			} else {
				this._teleporterSensor.SetActive (true);
			}
		}

		/// <summary>
		/// Left empty; the only handler this class sets is the floor detector in Awake.
		/// </summary>
		protected override void initializeCollidersEventHandlers ()
		{
		}

		protected override void idleState () 
		{
			// After teleporting, idle proposes no state.
			if (this._reachEndOfLevel) {
				return;
			}

			if (this._turnedOnBeggining) {
				this.proposeNextState (WordEntityState.CHASE, 0);
			} else {
				this.proposeNextState (WordEntityState.TURN, 0);
				this._turnedOnBeggining = true;
			}	
		}

		protected override void chaseState () {
		}

		void OnCollisionEnter2D (Collision2D col)
		{
			Debug.Log ("<color=red>col.gameObject.tag: " + col.gameObject.tag + " - _body.velocity.y: " + this._body.velocity.y + "</color>");
			// Set by floorDetectorHandler; 1000 EART damage then kills the soldier, and it is
			// finalized three seconds later.
			if (this._killOnLanding) {
				((Summon)this._entity.ToAutonomousEntity ()).hitWithElement (1000, WordEntity.Element.EART, null);
				Invoke ("finalizeForFalling", 3);
			}
		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity) 
		{
			// Hit points change only if the state change is accepted, e.g. 10 hp and 4 points go
			// to HURT leaving 6, while 10 points reach 0 and go to DYING substate 1.
			if (this._entity.hitPoints - points > 0) {
				if (this.proposeNextState (WordEntityState.HURT, 0)) {
					if (this._changeColorWord != null) {
						this._changeColorWord.updateDamageMobWord (points);
					}
					this._entity.modifyHitPoints (-points);
				}
			} else {
				if (this.proposeNextState (WordEntityState.DYING, 1)) {
					this._entity.modifyHitPoints (-points);
					if (this._changeColorWord != null) {
						this._changeColorWord.updateDamageMobWord (points);
					}
				}
			}
		}

		void floorDetectorHandler (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			if (onEnter && hitObject.tag == "Floor") {
				// Touching the floor with a downward speed over 1000 marks a deadly landing.
				if (this._body.velocity.y < -1000) {
					this._killOnLanding = true;
				}
			}

			if (!onEnter) {
				// On leaving a collider, casts 15 units down from 5 units above against layer 14
				// only; with nothing below, the soldier falls and gets a horizontal velocity of
				// 100 to 200, its vertical speed set to zero.
				RaycastHit2D hit = Physics2D.Raycast(transform.position + Vector3.up * 5, -Vector2.up, 15, 1<<14);
				if (hit.collider == null) {
					this.proposeNextState (WordEntityState.FALLING, 0);
					this._body.velocity = Vector3.right * Random.Range(100f, 200f);
				}
			}
		}

		void finalizeForFalling () {
			this._entity.finalize ();
		}

		public override void teleported (int destinationIndex)  
		{
			this._reachEndOfLevel = true;
			this.proposeNextState (WordEntityState.IDLE, 0);
			this._entity.finalize ();
			this._entity.level.levelsManager.activeNextLevel ();
		}
	}
}
