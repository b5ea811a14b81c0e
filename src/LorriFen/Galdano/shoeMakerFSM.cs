/*
 * Defines the allowed state changes for a wall-type entity that can attack, and keeps the base
 * behaviour on entering each state.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class shoeMakerFSM : WallFSM
	{
		public shoeMakerFSM( WordEntity entity , WordEntityAI ai , WordEntityAnimations animations , WordEntitySounds soundController ) : base( entity , ai , animations , soundController )
		{

		}

		/// <summary>
		/// NONE goes to APPEAR or IDLE, APPEAR to IDLE, IDLE to itself, ATTACK or DYING, ATTACK
		/// back to IDLE or DYING, and DYING to DEAD. DEAD accepts nothing, and any state without a
		/// case, such as HURT, logs the default message and is refused.
		/// </summary>
		protected override bool validateNextState( WordEntityState newState , int nextSubstateIndex )
		{
			switch( currentState )
			{

				case WordEntityState.NONE:
					if( newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE )
						return true;
					break;

				case WordEntityState.APPEAR:
					if( newState == WordEntityState.IDLE )
						return true;
					break;

				case WordEntityState.IDLE:
					if ( newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK || newState == WordEntityState.DYING)
						return true;
					break;

				case WordEntityState.ATTACK:
					if( newState == WordEntityState.IDLE || newState == WordEntityState.DYING )
						return true;
					break;

				case WordEntityState.DYING:
					if ( newState == WordEntityState.DEAD)
						return true;
					break;

				case WordEntityState.DEAD:
					break;

				default:
					showDefaultStateMessage<shoeMakerFSM>();
					break;
			}

			return false;
		}
	}
}
