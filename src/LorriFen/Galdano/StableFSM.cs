/*
 * Replaces the mob state machine's entry handling for DYING only. Instead of the base entry it
 * plays the dying animation and sound for the current substate, then calls the entity's dying
 * handler. Every other state is entered through the base.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class StableFSM : MobFSM
	{
		protected MobMovement _movement;

		public StableFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds sounds)
			: base (entity, ai, animations, movement, sounds)
		{
			_movement = movement;
		}

		protected override void enterStateProcessing()
		{
			if (currentState != WordEntityState.DYING) {
			
				base.enterStateProcessing ();
			}
		
			switch (currentState)
			{
			case WordEntityState.DYING:
				_animations.showDying(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				_entity.ToAutonomousEntity().entityDyingHandler();
				break;
			}
		}


	}
}
