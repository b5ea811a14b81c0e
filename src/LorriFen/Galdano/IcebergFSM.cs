/*
 * Transition rules and entry actions for the ice wall. Accepted transitions are NONE to APPEAR,
 * APPEAR to IDLE or DYING, IDLE to HURT or DYING, HURT to IDLE or DYING, and DYING to DEAD. APPEAR
 * and IDLE enable colliders and HURT shows the hurt animation. DYING disables colliders, plays the
 * dying animation, shows steam through IcebergAI and calls the dying handler. DEAD disables
 * colliders and calls the dead handler.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class IcebergFSM : WordEntityFSM
	{
		/// <summary>
		/// Null is passed as the sound controller, and no entry action plays a sound.
		/// </summary>
		public IcebergFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations) : base(entity, ai, animations, null)
		{
		}
		// *********************************************************************
		// MÉTODOS PÚBLICOS
		// *********************************************************************
		public void setStatesToNone()
		{
			// Writes both fields without running exit or entry processing, so a NONE to APPEAR
			// proposal is accepted next.
			currentState = WordEntityState.NONE;
			previousState = WordEntityState.NONE;
		}
        // *********************************************************************
        // MÉTODOS PROTEGIDOS
        // *********************************************************************
        protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
		{
			// Any unmatched proposal returns false; for example IDLE to APPEAR is refused.
			switch(currentState)
			{
				case WordEntityState.NONE:
					if(newState == WordEntityState.APPEAR)
					{
						return true;
					}
					break;

				case WordEntityState.APPEAR:
					if(newState == WordEntityState.IDLE || newState == WordEntityState.DYING)
					{
						return true;
					}
					break;         				

				case WordEntityState.IDLE:
					if(newState == WordEntityState.HURT || newState == WordEntityState.DYING)
					{
						return true;
					}
					break;

				case WordEntityState.HURT:
					if(newState == WordEntityState.IDLE || newState == WordEntityState.DYING)
					{
						return true;
					}
					break;

				case WordEntityState.DYING:
					if(newState == WordEntityState.DEAD)
					{
						return true;
					}
					break;

				case WordEntityState.DEAD:
					break;

				default:
					showDefaultStateMessage<WallFSM>();
					break;
			}
			return false;
		}

		// ----------------------------------------------------------------------
		protected override void exitStateProcessing()
		{
			switch(previousState)
			{
				case WordEntityState.NONE:
					break;

				case WordEntityState.APPEAR:
					break;

				case WordEntityState.IDLE:
					break;

				case WordEntityState.HURT:
					break;

				case WordEntityState.DYING:
					break;

				case WordEntityState.DEAD:
					break;

				default:
					showDefaultStateMessage<WallFSM>();
					break;
			}
		}

		// ------------------------------------------------------------------------
		protected override void enterStateProcessing()
		{
			//Dependiendo del estado actual se aplican las acciones
			switch(currentState)
			{
				case WordEntityState.NONE:
					break;

				case WordEntityState.APPEAR:
					_entity.enableAllColliders(true);
					break;

				case WordEntityState.IDLE:
					_entity.enableAllColliders(true);
					break;

				case WordEntityState.HURT:
					_animations.showHurt(0);
					break;

				case WordEntityState.DYING:
					_entity.enableAllColliders(false);
					// The steam call casts the AI to IcebergAI, so this FSM works only under that
					// AI.
					_animations.showDying(0);
					((IcebergAI)_ai).showSteamParticles();
					_entity.ToAutonomousEntity().entityDyingHandler();
					break;

				case WordEntityState.DEAD:
					// Colliders are switched off again here as well as on entering DYING.
					_entity.enableAllColliders(false);
					_entity.ToAutonomousEntity().entityDeadHandler();
					break;

				default:
					showDefaultStateMessage<WallFSM>();
					break;
			}
		}
	}
}
