/*
 * A melee soldier that reacts to sensor colliders: the proximity, attack and effector events set
 * perception flags and remember the touched PlayerMadeleine. idleState and chaseState read those
 * flags on each call and propose IDLE, CHASE or ATTACK, and finished animations send the soldier
 * back to IDLE or from dying to DEAD. registerDamageToTargets applies this entity's damage to
 * whatever the effector last recorded. Two extra colliders handle defence: an arrow shield moves
 * touching arrows to layer 0, and the second defense collider sends projectiles straight into
 * dying. Any elemental hit the state machine accepts also proposes dying, so this soldier never
 * enters HURT from a hit.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Soldier1MadeleineLvl1AI : MobAI
	{	
		[SerializeField] private ColliderEventsController _arrowShield;

		protected PlayerMadeleine _detectedNPCEnemy;
		protected AutonomousEntity _detectedAutonomousEnemy;
		protected bool _obstacleInFront;
        private bool _entityInAttackZone;

		protected override void Awake()
		{
			base.Awake();

			if(_arrowShield != null) {
				// The shield's handler is wired only when the serialized reference is assigned, so
				// a prefab without a shield still works.
				_arrowShield.colliderEventHandler = arrowShieldCollided;
			}
		}

		protected override void initializeCollidersEventHandlers()
		{
			base.initializeCollidersEventHandlers();

			// Requires the entity's defense array to have at least two entries; index 1 is the
			// collider that reacts to projectiles.
			_entity.defense[1].triggerEventHandler = defense3DHitted;
		}

		public override void initialize()
		{
			base.initialize();

            _obstacleInFront = false;
			// Runs after base.initialize, so this rest value replaces any value the base assigned.
			_timeToRestAfterAttack = 1;
            _entityInAttackZone = false;

			if(_arrowShield != null) {
				// Re-enables the shield, which is switched off when the dying animation ends, so a
				// reused soldier starts with it active.
				_arrowShield.gameObject.SetActive(true);
			}
		}

		protected override void animationCompletedEvent(string animationName)
		{
            // The name is stored before the switch so other code can read which animation finished
            // last, including names the switch ignores.
            _animationCompletedName = animationName;

            switch(animationName)
            {
                case "appear":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);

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
					// The shield is switched off before moving to DEAD so a dead soldier stops
					// changing arrow layers.
					if(_arrowShield!=null) {
						_arrowShield.gameObject.SetActive(false);
					}

                    proposeNextState(WordEntityState.DEAD, currentSubStateId);
                    break;
            }			
		}

		protected override void idleState()
		{
            if (_obstacleInFront)
            {
                // While the obstacle flag is set the soldier stays in IDLE and neither attacks nor
                // chases.
                return;
            }

			// Either the player or another entity in the attack zone triggers an attack, but only
			// once restTimeCompleted reports that the rest after the last attack has passed;
			// otherwise it waits in IDLE.
			if(_perception.playerInAttackZone || _entityInAttackZone) {
				if(restTimeCompleted()) {
					proposeNextState(WordEntityState.ATTACK, 0);
				}

				return;
			}

			if(_perception.playerIsNear) {
				proposeNextState(WordEntityState.CHASE, 0);
			}
		}

		protected override void chaseState()
		{
            if (_obstacleInFront)
            {
                // Blocked by an obstacle, the chase drops back to IDLE, where idleState then holds
                // it.
                proposeNextState(WordEntityState.IDLE, 0);

                return;
            }

			if(_perception.playerInAttackZone || _entityInAttackZone) {
				proposeNextState(WordEntityState.ATTACK, 0);
			}
		}

		protected override void proximitySensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if ((objectDetected.tag == "Player" || objectDetected.tag == "WordEntity" || (objectDetected.tag == "Npc" && onEnter)))
			{
				// Exit events do not clear the flag in this method; an enter schedules
				// setPlayerIsNearTrue 0.5 s later through Unity's Invoke, so the chase starts
				// after that delay.
				if (onEnter)
				{
					Debug.Log("<color=red>proximitySensorEvent</color>");
					Invoke("setPlayerIsNearTrue", 0.5f);
				}
			}
		}

		void setPlayerIsNearTrue()
		{
			Debug.Log("<color=red>setPlayerIsNearTrue</color>");
			// Called by name through Invoke, so renaming it breaks the delayed call without a
			// compile error.
			_perception.playerIsNear = true;
		}

		protected override void attackSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "Player") {
				// The player's flag follows enter and exit directly: true on enter, false on exit.
				_perception.playerInAttackZone = onEnter;
			}
			else if(objectDetected.tag == "WordEntity" || objectDetected.tag == "Npc") {
				// One flag covers both tags, so the latest enter or exit of either one decides its
				// value.
				_entityInAttackZone = onEnter;
			}
		}

		protected override void attackEffectorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			Debug.Log("<color=purple>ATTACK EFFECTOR</color>");

			base.attackEffectorEvent(isTrigger, onEnter, objectDetected, colliderIndex);

            if (objectDetected.tag == "Player")
            {
				PlayerMadeleine detectedNPCEnemy = objectDetected.GetComponentInParent<PlayerMadeleine>();

				// Unity's bool conversion is false for a missing or destroyed component, so only a
				// real PlayerMadeleine is stored or cleared.
				if(detectedNPCEnemy)
				{
					if (onEnter)
					{
						_detectedNPCEnemy = detectedNPCEnemy;
					}
					else
					{
						_detectedNPCEnemy = null;
					}
				}
            }
		}

		protected override void registerDamageToTargets()
		{
			base.registerDamageToTargets();

			Debug.Log("COSA COSA - _detectedNPCEnemy: " + _detectedNPCEnemy);

			if(_detectedNPCEnemy != null)
			{
				// The damage is cast to int for PlayerMadeleine, so for example 7.8 becomes 7.
				_detectedNPCEnemy.registerDamage((int)_entity.ToAutonomousEntity().damage,false);
			}

            if (_detectedAutonomousEnemy != null)
            {
                _detectedAutonomousEnemy.hitWithElement(_entity.ToAutonomousEntity().damage, _entity.elementalAttackStrength, _entity);
            }
		}

		/// <summary>
		/// For any object carrying Arrow2D, entering the shield moves it to layer 0; exits and
		/// other objects are ignored.
		/// </summary>
		protected void arrowShieldCollided(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			if(!onEnter) {
				return;
			}

			Arrow2D arrowObj = hitObject.GetComponent<Arrow2D>();
			if(arrowObj != null) {
				hitObject.layer = 0;
			}
		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			// Every hit, whatever its points or element, proposes dying (substate 5); hit points
			// and the life bar change only if the state machine accepts that proposal.
			if(proposeNextState(WordEntityState.DYING,5)) {
				_entity.modifyHitPoints (-points);

				if(_lifeBar!=null) {
					_lifeBar.cropSprite(points);
				}
			}
		}

		/// <summary>
		/// Only the enter of an object tagged Projectile counts; it proposes dying with substate 1
		/// without touching hit points.
		/// </summary>
		private void defense3DHitted(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			if(!onEnter) {
				return;
			}

			Debug.Log("<color=blue>RECIBE SU CAÑONAZO</color>");

			if(hitObject.tag == "Projectile") {
				proposeNextState(WordEntityState.DYING, 1);
			}
		}
	}	
}
