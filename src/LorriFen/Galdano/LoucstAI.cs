/*
 * Locust trap AI that maps element hits to LocustFSM states and ignores the points value. ICE
 * freezes a normal locust into IDLE substate 1, LIGHT thaws a frozen one back to substate 0, and
 * METAL kills only a frozen one. Two flags track which form it is in.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class LoucstAI : TrapAI {

		#region PRIVATE VARS
		private bool frozenLocust;
		private bool normalLocust = true;
		#endregion


		#region CONSTRUCTOR METHODS
		public LoucstAI () {

		}
		#endregion
	

		#region OVERRIDE METHODS
		protected override void initializeFSM(){
			_statesMachine = new LocustFSM(_entity, this, _animations, _sounds);
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null){

			switch (element) {

			case WordEntity.Element.ICE:
					if (normalLocust) {
						// The flags change even when the proposal is rejected, because its return
						// value is not checked.
						proposeNextState (WordEntityState.IDLE, 1);
						normalLocust = false;
						frozenLocust = true;
				}
				break;

			case WordEntity.Element.LIGHT:
					if (frozenLocust) {
						proposeNextState (WordEntityState.IDLE, 0);
						normalLocust = true;
						frozenLocust = false;
				}
				break;

			case WordEntity.Element.METAL:
					if (frozenLocust) {
						// Hit points are zeroed before DYING is proposed. LocustFSM accepts DYING
						// only from IDLE substate 1, which is the frozen form.
						_entity.setHitPointsToZero ();
						proposeNextState (WordEntityState.DYING, 0);
				}
				break;

			default:
				// Any other element is only logged.
				Debug.Log ("No se encontro tipo de daño.");
				break;
			}
		}
		#endregion
	}
}
