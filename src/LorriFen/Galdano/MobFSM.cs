/*
 * Defines the mob's transition rules and the actions tied to entering or leaving a state.
 * validateNextState accepts DYING from any living state, then checks the requested state against a
 * per-state whitelist. enterStateProcessing starts the matching animation, sound and movement.
 * exitStateProcessing stops movement after running states and starts the attack rest timer that
 * MobAI.idleState waits on. Several enter and exit actions cast the AI to MobAI, so this FSM
 * relies on a MobAI owner.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class MobFSM : WordEntityFSM 
	{
		protected MobMovement _movement;

		public MobFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, MobMovement movement, WordEntitySounds soundController) : base(entity, ai, animations, soundController)
		{
			_movement = movement;
		}

		protected override bool validateNextState (WordEntityState newState, int nextSubstateIndex)
		{
			// Checked before the per-state table so that death pre-empts any state except DYING
			// and DEAD themselves.
			if(currentState != WordEntityState.DYING && currentState != WordEntityState.DEAD)
			{
				if(newState == WordEntityState.DYING)
				{
					return true;
				}
			}
			// Anything not listed for the current state is rejected. DEAD and JUMPING accept
			// nothing, and HURT is reachable only from IDLE, CHASE, ATTACK and BACK_TO_BASE.
			switch(currentState)
			{
			case WordEntityState.NONE:
				if(newState == WordEntityState.APPEAR)
				{
					return true;
				}
				break;
			case WordEntityState.APPEAR:
				if(newState == WordEntityState.IDLE)
				{
					return true;
				}
				break;
			case WordEntityState.IDLE:
				if(newState == WordEntityState.CHASE ||
				   newState == WordEntityState.ATTACK ||
				   newState == WordEntityState.TURN ||
				   newState == WordEntityState.HURT ||
				   newState == WordEntityState.BACK_TO_BASE ||
				   newState == WordEntityState.TAUNT ||
				   newState == WordEntityState.CROUCH ||
				   newState == WordEntityState.FALLING)
				{
					return true;
				}
				break;
			case WordEntityState.CHASE:
				if(newState == WordEntityState.IDLE ||
				   newState == WordEntityState.ATTACK ||
				   newState == WordEntityState.TURN ||
				   newState == WordEntityState.HURT ||
				   newState == WordEntityState.BACK_TO_BASE ||
				   newState == WordEntityState.TELEPORT ||
				   newState == WordEntityState.TAUNT ||
				   newState == WordEntityState.CROUCH ||
				   newState == WordEntityState.FALLING)
				{
					return true;
				}
				break;
			// TURN and HURT can only settle back to IDLE.
			case WordEntityState.TURN:
				if(newState == WordEntityState.IDLE)
				{
					return true;
				}
				break;
			case WordEntityState.HURT:
				if(newState == WordEntityState.IDLE)
				{
					return true;
				}
				break;
			case WordEntityState.ATTACK:
				if(newState == WordEntityState.IDLE ||
					newState == WordEntityState.HURT ||
					newState == WordEntityState.TAUNT)
				{
					return true;
				}
				break;
			case WordEntityState.BACK_TO_BASE:
				if(newState == WordEntityState.IDLE ||
				   newState == WordEntityState.TURN ||
				   newState == WordEntityState.HURT)
				{
					return true;
				}
				break;
			case WordEntityState.TELEPORT:
				if(newState == WordEntityState.IDLE ||
				   newState == WordEntityState.CHASE)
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
			case WordEntityState.TAUNT:
				if(newState == WordEntityState.IDLE ||
				   newState == WordEntityState.CHASE ||
					newState == WordEntityState.CROUCH)
				{
					return true;
				}
				break;
			case WordEntityState.DEFY:
				if(newState == WordEntityState.IDLE ||
				   newState == WordEntityState.CHASE)
				{
					return true;
				}
				break;
			case WordEntityState.JUMPING:
				break;
			case WordEntityState.CROUCH:
				if(newState == WordEntityState.IDLE ||
					newState == WordEntityState.CHASE)
				{
					return true;
				}
				break;
			case WordEntityState.FALLING:
				if(newState == WordEntityState.IDLE ||
					newState == WordEntityState.CHASE ||
					newState == WordEntityState.DYING)
				{
					return true;
				}
				break;
			default:
				Debug.Log("Validate Next State: " + newState);
				showDefaultStateMessage<MobAI>();
				break;
			}

			return false;
		}

		protected override void enterStateProcessing()
		{
			switch(currentState)
			{
			case WordEntityState.NONE:
				break;
			case WordEntityState.APPEAR:
				// Colliders are enabled on appearing so the sensors start reporting.
				_entity.enableAllColliders(true);
				_animations.showAppear(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.IDLE:
				_animations.showIdle(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.CHASE:
				_animations.showRun(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				// Movement started here is stopped in exitStateProcessing when CHASE is left;
				// BACK_TO_BASE works the same way.
				_movement.move();
				break;
			case WordEntityState.TURN:
				// TURN only flips through the movement component, with no clip or sound;
				// MobAI.turnState then proposes IDLE.
				_movement.turn();
				break;
			case WordEntityState.HURT:
				_animations.showHurt(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				_animations.effects.showBloodSplash();
				break;
			case WordEntityState.ATTACK:
				_animations.showAttack(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.BACK_TO_BASE:
				_animations.showRun(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				_movement.move();
				break;
			case WordEntityState.TELEPORT:
				_animations.showTeleport(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.DYING:
				_animations.showDying(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				// Disabling colliders stops the sensors and effector from changing perception or
				// targets while the mob dies.
				_entity.enableAllColliders(false);
				_entity.ToSummon().entityDyingHandler();
				(_ai as MobAI).hideLifeBar();
				break;
			case WordEntityState.DEAD:
				_animations.showDead(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				_entity.ToSummon().entityDeadHandler();
				break;
			case WordEntityState.TAUNT:
				_animations.showTaunt(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.DEFY:
				_animations.showDefy(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.CROUCH:
				_animations.showCrouch(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;
			case WordEntityState.FALLING:
				_animations.showFalling(currentSubStateId);
				_sounds.play(currentState, currentSubStateId);
				break;
			default:
				Debug.Log("Enter State: " + currentState);
				showDefaultStateMessage<MobFSM>();
				break;
			}
		}

		protected override void exitStateProcessing()
		{
			// Exit actions are chosen from previousState, the state being left.
			switch(previousState)
			{
			case WordEntityState.NONE:
				break;
			case WordEntityState.APPEAR:
				break;
			case WordEntityState.IDLE:
				break;
			case WordEntityState.CHASE:
				_movement.stop();
				break;
			case WordEntityState.TURN:
				break;
			case WordEntityState.HURT:
				break;
			case WordEntityState.ATTACK:
				(_ai as MobAI).setAttackRestTime();
				break;
			case WordEntityState.BACK_TO_BASE:
				_movement.stop();
				break;
			case WordEntityState.TELEPORT:
				break;
			case WordEntityState.DYING:
				break;
			case WordEntityState.DEAD:
				break;
			case WordEntityState.TAUNT:
				break;
			case WordEntityState.DEFY:
				break;
			case WordEntityState.JUMPING:
				break;
			case WordEntityState.CROUCH:
				break;
			case WordEntityState.FALLING:
				break;
			default:
				Debug.Log("Exit State: " + previousState);
				showDefaultStateMessage<MobAI>();
				break;
			}
		}
	}
}
