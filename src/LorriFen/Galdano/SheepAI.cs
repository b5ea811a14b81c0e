/*
 * Sheep entity that can be frozen with ICE, thawed with LIGHT and used. Freezing disables the
 * word's collider and shows idle substate 1. Using an unfrozen sheep sends it to DYING, and
 * resetSheep proposes IDLE five seconds later, which SheepFSM allows from DEAD.
 */
using UnityEngine;

namespace LorriFen.Galdano {

	public class SheepAI : WallAI {

		private bool _isFrozen;
		/// <summary>
		/// False from a use until resetSheep runs; while false, every element hit is ignored.
		/// </summary>
		private bool _canUse = true;

		public SheepAI () {}

		protected override void initializeFSM () {
			this._statesMachine = new SheepFSM (this._entity, this, this._animations, this._sounds);
		}

		public override void initialize () {
			this._isFrozen = false;
			this._canUse = true;
			// Cancels a pending resetSheep from a previous use.
			this.CancelInvoke ();
			base.initialize();
		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity = null)  {
			if (!this._canUse) {
				return;
			}

			// LIGHT only acts on a frozen sheep and ICE only on an unfrozen one, so repeated hits
			// of the same element change nothing; other elements are logged and ignored.
			switch (element) {
			case WordEntity.Element.LIGHT:
				if (!this._isFrozen) {
					return;
				}
				Debug.Log ("<color=blue>Va a realizar daño de tipo LIGHT</color>");
				this._entity.word.GetComponent<BoxCollider2D> ().enabled = true;
				this._isFrozen = false;

				this.proposeNextState (WordEntityState.IDLE, 0);
				break;
			
			case WordEntity.Element.ICE:
				if (this._isFrozen) {
					return;
				}
				Debug.Log("TIPO ICE");
				this._entity.word.GetComponent<BoxCollider2D> ().enabled = false;
				this._isFrozen = true;
				this.proposeNextState (WordEntityState.IDLE, 1);
				break;
			default:
				Debug.Log("No se encontro tipo de daño.");
				break;
			}
		}

		protected override void hitByUsing (WordEntity tool) {
			// Using a frozen sheep does nothing.
			if (this._isFrozen) {
				return;
			}
			Debug.Log ("entro al hitByUsing del SoilAI");
			this._entity.word.level.levelsManager.player.tutorialDetector.tutorial.SetActive(false);
			this._canUse = false;
			this.proposeNextState (WordEntityState.DYING, 0);
			this.Invoke ("resetSheep", 5f);
		}

		/// <summary>
		/// The IDLE proposal is accepted from DEAD, IDLE or ATTACK but rejected from DYING, so the
		/// sheep only returns if it reached DEAD within the five seconds.
		/// </summary>
		private void resetSheep () {
			this._isFrozen = false;
			this._canUse = true;
			this.proposeNextState (WordEntityState.IDLE, 0);
		}
	}

	public class SheepFSM : WallFSM {
		public SheepFSM (WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base (entity, ai, animations, soundController) {
			
		}

		/// <summary>
		/// DEAD can go back to IDLE, which the reset relies on; APPEAR goes to ATTACK only after
		/// the appear animation has completed.
		/// </summary>
		protected override bool validateNextState (WordEntityState newState, int nextSubstateIndex) {
			Debug.Log ("Va a intentar cambiar al estado " + newState + "  con el subtate " + nextSubstateIndex);
			switch (this.currentState) {
			case WordEntityState.NONE:
				if (newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE) {
					return true;
				}
				break;
			
			case WordEntityState.APPEAR:
				if (newState == WordEntityState.IDLE
				    || (newState == WordEntityState.ATTACK && this.validateAnimationCompleted ("appear"))) {
					return true;
				}
				break;
			
			case WordEntityState.IDLE:
				if (newState == WordEntityState.ATTACK || newState == WordEntityState.DYING || newState == WordEntityState.IDLE) {
					return true;
				}
				break;
			case WordEntityState.ATTACK:
				if (newState == WordEntityState.IDLE || newState == WordEntityState.DYING || newState == WordEntityState.ATTACK) {
					return true;
				}
				break;
			
			case WordEntityState.DYING:
				if (newState == WordEntityState.DEAD) {
					return true;
				}
				break;
			
			case WordEntityState.DEAD:
				if (newState == WordEntityState.IDLE) {
					return true;
				}
				break;
				
			default:
				this.showDefaultStateMessage<TrapFSM> ();
				break;
			}
			
			return false;		
		}

		protected override void enterStateProcessing () {
			switch (this.currentState) {
			case WordEntityState.NONE:
				break;
			
			case WordEntityState.APPEAR:
				this._entity.enableAllColliders (true);
				break;
			
			// Colliders are re-enabled here because DYING turned them off and a reset sheep comes
			// back through IDLE.
			case WordEntityState.IDLE:
				this._sounds.play (this.currentState, this.currentSubStateId);
				this._animations.showIdle (this.currentSubStateId);
				this._entity.enableAllColliders (true);
				break;
				
			case WordEntityState.HURT:
				this._animations.showHurt (this.currentSubStateId);
				break;
			
			case WordEntityState.DYING:
				this._sounds.play (this.currentState, this.currentSubStateId);
				this._animations.showDying (this.currentSubStateId);
				this._entity.enableAllColliders (false);
				break;
			
			case WordEntityState.DEAD:
				this._animations.showDead (this.currentSubStateId);
				this._entity.ToAutonomousEntity ().entityDeadHandler ();
				break;
				
			default:
				this.showDefaultStateMessage<WallFSM> ();
				break;
			}
		}
	}
}
