/*
 * Drives a melee soldier that fights both the player and other word entities. Sensor callbacks set
 * perception flags and remember targets, and the per-state methods read those flags to propose
 * IDLE, CHASE or ATTACK. An attack trigger later damages whichever targets the effector last
 * recorded. An optional arrow shield moves arrows that touch it to layer 0, and it is switched off
 * once the dying animation ends. On a fatal hit the first blocker is enabled and shifted 500
 * units, so initialize must restore the local position saved in Awake before the soldier is
 * reused.
 */
namespace LorriFen.Galdano
{
	using UnityEngine;

	public class SoldierMadeleineLvl2RightAI : MobAI
	{
		#region SERIALIZABLE ATTRIBUTES

		[SerializeField]
		private ColliderEventsController _arrowShield;

		#endregion

		#region BASE IMPLEMENTATION

		protected override void Awake()
		{
			base.Awake();

			// The shield is optional; without it no arrows are intercepted and the dying step has
			// nothing to switch off.
			if (_arrowShield != null)
			{
				_arrowShield.colliderEventHandler = arrowShieldCollided;
			}

			// Captured once, before any death has moved the blocker, so initialize can undo the
			// 500-unit shift made in hitWithElement.
			_blockerInitialPosition = _entity.blocker [0].transform.localPosition;
		}

		public override void initialize()
		{
			base.initialize();

			_obstacleInFront = false;

			// One second between attacks; idleState proposes ATTACK only when restTimeCompleted
			// reports that this interval has passed.
			_timeToRestAfterAttack = 1f;

			_entityInAttackZone = false;

			// Re-enabled here because the end of the dying animation turns the shield off.
			if (_arrowShield != null)
			{
				_arrowShield.gameObject.SetActive(true);
			}

			_entity.blocker [0].transform.localPosition = _blockerInitialPosition;
		}

		protected override void initializeCollidersEventHandlers()
		{
			base.initializeCollidersEventHandlers();
			// The third sensor is used for obstacles; its enter and exit toggle _obstacleInFront.
			_entity.sensor[2].triggerEventHandler = obstacleSensorEvent;
		}

		protected override void animationCompletedEvent(string animationName)
		{
			//DEBUG_ANIMATION
			Debug.Log("<color=blue>Finalizada animacion de: </color>" + animationName);
			//DEBUG_ANIMATION

			_animationCompletedName = animationName;
			switch (animationName)
			{
			case "appear":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				if (_lifeBar != null)
				{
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
				// The shield is turned off before DEAD is proposed, so a dead soldier no longer
				// changes arrow layers.
				if (_arrowShield != null)
				{
					_arrowShield.gameObject.SetActive(false);
				}
				proposeNextState(WordEntityState.DEAD, currentSubStateId);
				break;
			}
		}

		protected override void idleState()
		{
			// While an obstacle is ahead the soldier makes no decision at all: it neither attacks
			// nor chases until the sensor reports the exit.
			if (_obstacleInFront)
			{
				return;
			}

			// Another entity within reach counts the same as the player. The attack still waits
			// for the rest time, while a nearby target that is out of reach starts a chase.
			if (_perception.playerInAttackZone || _entityInAttackZone)
			{
				if (restTimeCompleted())
				{
					proposeNextState(WordEntityState.ATTACK);
				}
			}
			else if (_perception.playerIsNear)
			{
				proposeNextState(WordEntityState.CHASE);
			}
		}

		protected override void chaseState()
		{
			// The obstacle check comes first, so a blocked chase falls back to IDLE even when a
			// target is within reach.
			if (_obstacleInFront)
			{
				proposeNextState(WordEntityState.IDLE);
			}
			else if (_perception.playerInAttackZone || _entityInAttackZone)
			{
				proposeNextState(WordEntityState.ATTACK);
			}
		}

		protected void obstacleSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if (objectDetected.tag == "Obstacle")
			{
				Debug.Log("<color=purple>OBSTACLE SENSOR</color>");
				_obstacleInFront = onEnter;
			}
		}

		protected override void proximitySensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if (objectDetected.tag == "Player" || objectDetected.tag == "WordEntity" || objectDetected.tag == "Npc" && onEnter)
			{
				_perception.playerIsNear = onEnter;
			}
		}

		protected override void attackSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			// Players and other entities are tracked in separate flags, so one of them leaving
			// does not clear the other.
			if (objectDetected.tag == "Player")
			{
				_perception.playerInAttackZone = onEnter;
			}
			else if (objectDetected.tag == "WordEntity" || objectDetected.tag == "Npc")
			{
				_entityInAttackZone = onEnter;
			}
		}

		protected override void attackEffectorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			//DEBUG_ATTACK
			Debug.Log("<color=purple>ATTACK EFFECTOR</color>");
			//DEBUG_ATTACK

			base.attackEffectorEvent(isTrigger, onEnter, objectDetected, colliderIndex);

			// Only one player and one entity are remembered. A later enter replaces the earlier
			// one, and the exit of any object carrying that component clears it.
			if (objectDetected.tag == "Player")
			{
				PlayerMadeleine targetPlayer = objectDetected.GetComponentInParent<PlayerMadeleine>();
				if (targetPlayer)
				{
					if (onEnter)
					{
						_detectedMadeleine = targetPlayer;
					}
					else
					{
						_detectedMadeleine = null;
					}
				}
			}
			else if (objectDetected.tag == "WordEntity")
			{
				AutonomousEntity targetAutonomousEntity = objectDetected.GetComponentInParent<AutonomousEntity>();
				if (targetAutonomousEntity)
				{
					if (onEnter)
					{
						_detectedAutonomousEnemy = targetAutonomousEntity;
					}
					else
					{
						_detectedAutonomousEnemy = null;
					}
				}
			}
		}

		protected override void registerDamageToTargets()
		{
			base.registerDamageToTargets();

			// The damage value is cast to int, which truncates: 12.7 becomes 12.
			if (_detectedMadeleine != null)
			{
				_detectedMadeleine.registerDamage((int)(_entity.ToAutonomousEntity().damage), false);
			}

			if (_detectedAutonomousEnemy != null)
			{
				_detectedAutonomousEnemy.hitWithElement((int)(_entity.ToAutonomousEntity().damage), _entity.elementalAttackStrength, _entity);
			}
		}

		protected void arrowShieldCollided(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			if (!onEnter)
			{
				return;
			}

			// Only an object with Arrow2D on itself is affected; moving it to layer 0 changes
			// which layers it collides with under the physics layer settings.
			Arrow2D arrow = hitObject.GetComponent<Arrow2D>();
			if (arrow != null)
			{
				hitObject.layer = 0;
			}
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			// Hit points drop only if the state machine accepts the proposed state, so a hit it
			// refuses costs nothing.
			if (_entity.hitPoints - points > 0)
			{
				if (proposeNextState(WordEntityState.HURT))
				{
					_entity.modifyHitPoints(-points);
					if (_lifeBar != null)
					{
						_lifeBar.cropSprite(points);
					}
				}
			}
			else if (proposeNextState(WordEntityState.DYING, 3))
			{
				_entity.modifyHitPoints(-points);
				if (_lifeBar != null)
				{
					_lifeBar.cropSprite(points);
				}
			}

			// This check runs after the proposal, so it also applies when DYING was accepted just
			// now. The blocker is enabled and moved 500 units along its local up axis, and
			// disableBlockers turns all blockers off again 0.2 seconds later.
			if (currentState == WordEntityState.DYING)
			{
				_entity.enableBlokers(true);
				_entity.blocker[0].transform.Translate(0, 500, 0);
				Invoke("disableBlockers", 0.2f);
			}
		}

		private void disableBlockers()
		{
			_entity.enableBlokers(false);
		}



		#endregion

		#region ATTRIBUTES

		protected PlayerMadeleine _detectedMadeleine;

		protected AutonomousEntity _detectedAutonomousEnemy;

		protected bool _obstacleInFront;

		/// <summary>
		/// True while an object tagged WordEntity or Npc is inside the attack sensor.
		/// </summary>
		private bool _entityInAttackZone;

		private Vector3 _blockerInitialPosition;

		#endregion
	}

}
