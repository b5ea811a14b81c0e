/*
 * Transition rules and entry actions for items. The only accepted path is NONE, then IDLE, then
 * ATTACK, then DEAD, each state reachable only from the one before. Entering IDLE plays its sound.
 * ATTACK shows attack animation 0, plays its sound, stops movement and puts the entity into the
 * entities container. DEAD shows dead animation 0. Exit processing does nothing for the known
 * states.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ItemFSM : WordEntityFSM
	{
		ItemMovement _movement;

		// -----------------------------------------------------------------------
		public ItemFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntityMovement movement, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
		{
			// The cast throws InvalidCastException unless the movement passed in is an
			// ItemMovement or null.
			_movement = (ItemMovement)movement;
		}

		// ------------------------------------------------------------------------
		protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
		{
			// Valida la transición del estado actual al nuevo estado
			// y envía true o false de acuerdo a la validación realizada
			switch(currentState)
			{
				case WordEntityState.NONE:
					if(newState == WordEntityState.IDLE)
					{
						return true;
					}
					break;

				case WordEntityState.IDLE:
					if(newState == WordEntityState.ATTACK)
					{
						return true;
					}
					break;

				case WordEntityState.ATTACK:
					if(newState == WordEntityState.DEAD)
					{
						return true;
					}
					break;

				case WordEntityState.DEAD:
					break;

				default:
					showDefaultStateMessage<ItemFSM>();
					break;
			}
			// Any unmatched proposal, such as a repeated ATTACK, returns false.
			return false;
		}
		// ------------------------------------------------------------------------
		protected override void exitStateProcessing()
		{
			switch(previousState)
			{
				case WordEntityState.NONE:
					break;

				case WordEntityState.IDLE:
					break;

				case WordEntityState.ATTACK:
					break;

				case WordEntityState.DEAD:
					break;

				default:
					showDefaultStateMessage<ItemFSM>();
					break;
			}
		}
		// ------------------------------------------------------------------------
		protected override void enterStateProcessing()
		{
			switch(currentState)
			{
				case WordEntityState.NONE:
					break;

				case WordEntityState.IDLE:
					_sounds.play(currentState, currentSubStateId);
					break;

				case WordEntityState.ATTACK:
					_animations.showAttack(0);
					_sounds.play(currentState, currentSubStateId);
					_movement.stopMovement();
					_entity.putInEntitiesContainer();
					break;

				case WordEntityState.DEAD:
					_animations.showDead(0);
					break;

				default:
					showDefaultStateMessage<ItemFSM>();
					break;
			}
		}
	}
}
