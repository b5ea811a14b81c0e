/*
 * Makes a guardian mob that fights other word entities instead of the player. Only the attack
 * sensor and effector are wired, both filtered on the "WordEntity" tag. Idle goes straight to
 * attacking or chasing, and attack-frame damage goes to the single enemy last seen by the
 * effector.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class NatureGuardianAI : MobAI 
	{
		protected AutonomousEntity _detectedEnemy;

		public override void initialize()
		{
			base.initialize();

			// The guardian starts facing the positive direction.
			if(_movement.currentDirection < 0)
			{
				_movement.turn();
			}
		}

		protected override void initializeCollidersEventHandlers()
		{
			_entity.sensor[0].triggerEventHandler = attackSensorEvent;
			_entity.effector[0].triggerEventHandler = attackEffectorEvent;
		}

		protected override void animationCompletedEvent(string animationName)
		{
			Debug.Log("<color=blue>Finalizada animacion de: </color>" + animationName);
			_animationCompletedName = animationName;
			switch(animationName)
			{
			case "appear":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				// Two proposals in a row: IDLE is accepted from APPEAR, and CHASE is then accepted
				// from IDLE under MobFSM's table.
				proposeNextState(WordEntityState.CHASE, currentSubStateId);

				if(_lifeBar != null)
				{
					_lifeBar.show(true);
				}
				break;
			case "attack":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				// After attacking, IDLE then TAUNT chains the guardian into a taunt.
				proposeNextState(WordEntityState.TAUNT, 0);
				break;
			case "hurt":
			case "turn":
			case "teleport":
			case "taunt":
			case "defy":
			case "crouch":
			case "falling":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				break;
			case "dying":
				proposeNextState(WordEntityState.DEAD, currentSubStateId);
				break;
			}
		}

		protected override void idleState()
		{
		// There is no proximity or leash check: the guardian attacks when in range and rested,
		// otherwise it chases.
		if(_perception.playerInAttackZone)
				{
					if(restTimeCompleted())
					{
						proposeNextState(WordEntityState.ATTACK, 0);
					}
				}
				else
				{
					proposeNextState(WordEntityState.CHASE, 0);
				}
		}

		protected override void chaseState()
		{
			if(_perception.playerInAttackZone)
			{
				proposeNextState(WordEntityState.ATTACK, 0);
			}
		}

		protected override void attackSensorEvent (bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "WordEntity")
			{
				Debug.Log("<color=purple>ATTACK SENSOR</color>");
				_perception.playerInAttackZone = onEnter;
			}
		}

		protected override void attackEffectorEvent (bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "WordEntity")
			{
				Debug.Log("<color=purple>ATTACK EFFECTOR</color>");
				WordEntity entity = objectDetected.GetComponentInParent<WordEntity>();
				if(onEnter)
				{
					// Only one enemy is tracked. The latest entry replaces it, and any exit clears
					// it.
					_detectedEnemy = entity.ToAutonomousEntity();
				}
				else
				{
					_detectedEnemy = null;
				}
			}
		}

		protected override void registerDamageToTargets()
		{
			if(_detectedEnemy != null)
			{
				// Passes the whole elemental strength and this entity as the hitter to the enemy's
				// own hit handling.
				_detectedEnemy.hitWithElement(_entity.ToAutonomousEntity().damage, _entity.elementalAttackStrength, _entity);
			}
		}
	}
}
