/*
 * Locust trap AI that resolves one encounter per life. The first entering trigger from an object
 * named "DetectLocust" or tagged "Player" decides the outcome, and _resultResolved blocks any
 * later one until finalize clears it. hitByUsing reads poisonSoil from the SoilFinalAI on the
 * entity's first existing reference: without poison the player is frozen and the locust attacks,
 * and with poison the locust dies at DYING substate 1.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class LocustFinalAI : TrapAI {


		#region PRIVATE VARS
		private bool frozenLocust;
		private bool normalLocust = true;
		private bool _resultResolved;
		#endregion


		#region CONSTRUCTOR METHODS
		public LocustFinalAI () {

		}
		#endregion
	

		#region OVERRIDE METHODS
		protected override void initializeFSM(){
			_statesMachine = new LocustFinalFSM(_entity, this, _animations, _sounds);
			// The rest time of 3 is applied by the FSM's setAttackRestTime when ATTACK is left.
			_attackRestTime = 3f;
		}


		protected override void sensorTriggerEvent(bool isTrigger, bool onEnter, GameObject triggedObject, int colliderIndex){

			// Once an outcome has been chosen, every trigger event is ignored until finalize
			// resets the flag.
			if (_resultResolved)
				return;

			if (onEnter) {
				
				// The name test comes before the tag test, so a detector object takes this branch
				// even if it is also tagged "Player".
				if (triggedObject.name == "DetectLocust") {
					Debug.Log ("<color=magenta>DetectLocust</color>");
					// The tool argument is null, and hitByUsing never reads it.
					hitByUsing (null);
					_entity.word.level.levelsManager.player.discardHandItem ();
					_resultResolved = true;
				}
				else if (triggedObject.tag == "Player") {
					Debug.Log ("<color=magenta>PLAYER</color>");
					player.isTrapFall = true;
					player.cancelDash ();
					player.setCanMove (false);
					proposeNextState (WordEntityState.ATTACK, 0);
					_resultResolved = true;
				}

			

			}//onEnter
				
		}

		public override void finalize(){
			base.finalize ();
			// Re-enables the player component that hitByUsing disables on the unpoisoned path.
			player.enabled = true;
			_resultResolved = false;
			}

		protected override void registerDamageToTargets(){
			Debug.Log ("<color=magenta>registerDamageToTargets</color>");
			player.cancelDash ();
			player.setCanMove (false);
			// Damage is rounded to an integer before it is shown.
			player.showDamage (_entity.elementalAttackStrength [0],
				Mathf.RoundToInt (_entity.ToAutonomousEntity().damage), true);
		}

		protected override void hitByUsing(WordEntity tool){
			// The first existing reference must carry a SoilFinalAI, or GetComponent returns null
			// and this line throws.
			if (!_entity.ToAutonomousEntity ().existingEntityReferences [0].GetComponent<SoilFinalAI> ().poisonSoil) {
				player.cancelDash ();
				player.setCanMove (false);
				player.canFlip = false;
				player.isTrapFall = true;
				player.enabled = false;
				proposeNextState (WordEntityState.ATTACK, 0);
			} else {
				_entity.setHitPointsToZero ();
				// Hit points are zeroed before DYING is proposed; LocustFinalFSM accepts DYING
				// from either IDLE substate.
				proposeNextState (WordEntityState.DYING, 1);
			}
		}

		#endregion
	}
}
