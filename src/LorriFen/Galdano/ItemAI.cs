/*
 * Base for item AIs. initialize resets the states machine before proposing IDLE, and finalize
 * resets it and clears the player reference. The other fields are not set here.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public abstract class ItemAI : FSMBasedAI
	{
		// Campos de instancia
		protected ItemMovement _movement;
		protected Player _player;
		protected WordEntitySounds _soundWord;
		// -------------------------------------------------------------------
		public override void initialize()
		{
			_statesMachine.finalize();
			proposeNextState(WordEntityState.IDLE);						
		}
		// -------------------------------------------------------------------
		public override void finalize()
		{
			_statesMachine.finalize();
			_player = null;
		}
	}
}
