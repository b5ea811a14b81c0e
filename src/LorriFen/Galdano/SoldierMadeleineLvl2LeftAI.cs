/*
 * A soldier that only pushes forward: initialize makes it face the positive direction, finishing
 * the appear animation sends it straight to CHASE, and idle falls back to CHASE unless it can
 * attack or is blocked. Only three colliders are wired, for the attack range, obstacles and the
 * attack effector. An object tagged Obstacle halts it in IDLE until the obstacle leaves the
 * sensor. Damage goes only to the PlayerMadeleine the effector last touched, and killWithLeverTrap
 * lets other code kill it.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldierMadeleineLvl2LeftAI : MobAI
	{
		protected PlayerMadeleine _detectedEnemy;
        protected bool _obstacleInFront;


		public override void initialize()
		{
			base.initialize();

			// A negative direction is flipped once so every soldier of this type starts facing the
			// positive side.
			if(_movement.currentDirection < 0) {
				_movement.turn();
			}

            _obstacleInFront = false;
			_timeToRestAfterAttack = 1;
		}

		protected override void initializeCollidersEventHandlers()
		{
			// The base method is not called, so only these three handlers are set; the entity
			// needs at least two sensors and one effector.
			_entity.sensor[0].triggerEventHandler = attackSensorEvent;
			_entity.sensor[1].triggerEventHandler = obstacleSensorEvent;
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
					// IDLE is proposed first and CHASE right after, in the same event.
					proposeNextState(WordEntityState.CHASE, currentSubStateId);

					if(_lifeBar!=null) {
						_lifeBar.show(true);
					}
					break;

				case "hurt":
				case "attack":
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
            if (_obstacleInFront)
            {
                return;
            }

			if(_perception.playerInAttackZone) {
				if(restTimeCompleted()) {
					proposeNextState(WordEntityState.ATTACK, 0);
				}

				return;
			}

			// With no obstacle and no player in range, idle always proposes CHASE again.
			proposeNextState(WordEntityState.CHASE, 0);
		}

		protected override void chaseState()
		{
			if(_obstacleInFront) {
				proposeNextState(WordEntityState.IDLE, 0);

				return;
			}

			if(_perception.playerInAttackZone) {
				proposeNextState(WordEntityState.ATTACK, 0);
			}
		}

		protected void obstacleSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "Obstacle") {
				Debug.Log("<color=purple>OBSTACLE SENSOR</color>");
				_obstacleInFront = onEnter;
			}
		}

		protected override void attackEffectorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "Player") {
				Debug.Log("<color=purple>ATTACK EFFECTOR</color>");

				// The component may be null here; it is stored as is on enter, and
				// registerDamageToTargets checks for null.
				PlayerMadeleine detectedEnemy = objectDetected.GetComponentInParent<PlayerMadeleine>();
                if (onEnter) {
					_detectedEnemy = detectedEnemy;
				}
				else {
					_detectedEnemy = null;
				}
			}
		}

		protected override void registerDamageToTargets()
		{
			// The base method is not called, so only the recorded player is damaged, with the
			// damage cast to int.
			if(_detectedEnemy != null)
			{ 
				_detectedEnemy.registerDamage((int)_entity.ToAutonomousEntity().damage,false);
			}
		}

		/// <summary>
		/// Proposes dying with substate 1 without changing hit points; nothing happens if the state
		/// machine refuses.
		/// </summary>
		public void killWithLeverTrap() {
			proposeNextState(WordEntityState.DYING, 1);
		}
	}
}
