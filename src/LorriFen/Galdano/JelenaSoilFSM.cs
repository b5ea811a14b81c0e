/*
 * Transition rules and entry actions for a trap whose AI is Jelena_Soil. APPEAR may go to ATTACK
 * only after the appear animation has completed and while the player is alive. IDLE may attack
 * only while the player is alive, HURT and ATTACK can return to IDLE, and DYING leads only to
 * DEAD. Every entry plays the animation and sound for the new state using the current substate.
 * DEAD also calls the AI's afterDead.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class JelenaSoilFSM : TrapFSM
	{
		// *********************************************************************
		// MÉTODOS DE INSTANCIA
		// *********************************************************************
		public JelenaSoilFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
		{
		}

		// ----------------------------------------------------------------------
		protected override bool validateNextState(WordEntityState newState, int nextSubstateIndex)
		{
			switch(currentState)
			{
				case WordEntityState.NONE:
					if(newState == WordEntityState.APPEAR)
					{
						return true;
					}
					break;

				// APPEAR cannot go to HURT or DYING; it must first reach IDLE or ATTACK.
				case WordEntityState.APPEAR:
					if(newState == WordEntityState.IDLE || (newState == WordEntityState.ATTACK && validateAnimationCompleted("appear") && _entity.playerIsLive))
					{
						return true;
					}
					break;         

				case WordEntityState.IDLE:
					// HURT and DYING are accepted from IDLE unconditionally; only ATTACK checks
					// that the player is alive.
					if((newState == WordEntityState.ATTACK && _entity.playerIsLive) || (newState == WordEntityState.HURT) ||(newState == WordEntityState.DYING))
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

				case WordEntityState.ATTACK:
				    // ATTACK can be interrupted by HURT or DYING, and it may also return to IDLE.
				    if(newState == WordEntityState.IDLE || newState == WordEntityState.HURT || newState == WordEntityState.DYING)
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
					showDefaultStateMessage<TrapFSM>();
					break;
			}
			// Any unmatched proposal, such as DEAD to anything, returns false.
			return false;
		}

		// ------------------------------------------------------------------------
		protected override void enterStateProcessing()
		{
			//Variable autónoma de entidad que define su estado
			switch(currentState)
			{
				case WordEntityState.NONE:
					break;

				case WordEntityState.APPEAR:
					_entity.enableAllColliders(true);
					_animations.showAppear(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;

				case WordEntityState.IDLE:
					_animations.showIdle(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;

                case WordEntityState.HURT:
					_animations.showHurt(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					break;

				case WordEntityState.ATTACK:
					_animations.showAttack(currentSubStateId);
					
					_sounds.play(currentState, currentSubStateId);
					break;

				case WordEntityState.DYING:
					_animations.showDying(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
					_entity.enableAllColliders(false);
					// Hit points are zeroed here too, so reaching DYING by any path leaves none.
					_entity.setHitPointsToZero();
					_entity.ToAutonomousEntity().entityDyingHandler();
					break;

				case WordEntityState.DEAD:
					_animations.showDead(currentSubStateId);
					_sounds.play(currentState, currentSubStateId);
                    ((Jelena_Soil)_ai).afterDead();
                    // The afterDead call above casts the AI to Jelena_Soil and throws for any
                    // other AI.
                    _entity.ToAutonomousEntity().entityDeadHandler();
					break;

				default:
					showDefaultStateMessage<TrapFSM>();
					break;
			}
		}
	}
}
