/*
 * Wall AI for a mine level. When the dying animation finishes, it goes DEAD and tells the
 * MineLvl4Controller cached in initialize to start the mine falling. Finishing "appear" or "hurt"
 * returns it to IDLE substate 0.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class MineWallsAI : WallAI {

		#region INSPECTOR VARS
		[SerializeField]
		private GameObject _pillars;
		#endregion


		#region PRIVATE VARS
		private MineLvl4Controller _levelController;
		#endregion


		#region OVERRIDE METHODS
		public override void initialize(){
			base.initialize();
			// The level object must carry a MineLvl4Controller, or the dying step throws on a null
			// controller.
			_levelController = _entity.word.level.GetComponent<MineLvl4Controller>();
		}

		protected override void animationCompletedEvent(string animationName){

			switch (animationName){

			case "appear":
				proposeNextState(WordEntityState.IDLE, 0);
				break;


			case "dying":
				proposeNextState(WordEntityState.DEAD, 0);
				// The mine starts falling whether or not the DEAD proposal is accepted.
				_levelController.startMineFalling ();
				break;
			

			case "hurt":
				proposeNextState(WordEntityState.IDLE, 0);
				break;
			}
		}
		#endregion
	}
}
