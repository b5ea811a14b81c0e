/*
 * A pit trap variant that starts with its effectors off. wordActivated opens it only while the
 * player's hand is empty; with an item in hand it proposes DYING in substate 1 instead.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class HoleRuneAI : HoleAI
	{
		// *********************************************************************
		// MÉTODOS DE INSTANCIA
		// *********************************************************************

		public override void initialize()
		{
			_initialized = true;
			proposeNextState(WordEntityState.IDLE);
			_entity.enableEffectors(false);
			Debug.Log("<color=purple>HoleRuneAI.initialize</color>");
		}

		/// <summary>
		/// Runs a full reset instead of restoring the last state.
		/// </summary>
		public override void restart()
		{
			finalize();
			initialize();
			_animations.initialize();
		}


		public void wordActivated()
		{
			if (currentState == WordEntityState.DYING)
			{
				return;
			}

			if (_entity.level.levelsManager.player.currentHandItem == null)
			{
				_entity.enableEffectors(true);
			}
			else
			{
				proposeNextState(WordEntityState.DYING, 1);
			}
		}
	}
}
