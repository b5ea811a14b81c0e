/*
 * A soldier that fights other entities as well as the player, dealing damage to a
 * MadeleineCooperativeTheWall NPC or an AutonomousEntity. Proximity and attack sensors set the
 * near and in-range flags that idleState and chaseState turn into CHASE or ATTACK proposals. The
 * attack effector records the NPC or autonomous entity it touches, and registerDamageToTargets
 * damages each recorded target. Its Rigidbody2D is made dynamic once the appear animation
 * finishes.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldierMadeleineLvl1RightAI : MobAI
	{
        protected MadeleineCooperativeTheWall _detectedNPCEnemy;
		protected AutonomousEntity _detectedAutonomousEnemy;
        private bool _entityInAttackZone;
        private Rigidbody2D _body;

		protected override void Awake()
		{
			base.Awake();

            // The Rigidbody2D must be present, since the appear handler sets its body type without
            // a null check.
            _body = GetComponent<Rigidbody2D>();
		}

		public override void initialize()
		{
			base.initialize();
			_timeToRestAfterAttack = 1;
            _entityInAttackZone = false;
		}

		protected override void animationCompletedEvent(string animationName)
		{
			Debug.Log("<color=blue>Finalizada animacion de: </color>" + animationName);

            _animationCompletedName = animationName;

            switch(animationName)
            {
                case "appear":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);
                    // Physics only starts moving the body once the appearance is done.
                    _body.bodyType = RigidbodyType2D.Dynamic;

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
			// An entity in the attack zone triggers attacks the same way as the player, waiting
			// for restTimeCompleted.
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
			if(_perception.playerInAttackZone || _entityInAttackZone) {
				proposeNextState(WordEntityState.ATTACK, 0);
			}
		}

		protected override void proximitySensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if((objectDetected.tag == "Player" || objectDetected.tag == "WordEntity" || (objectDetected.tag == "Npc" && onEnter))) {
				// Npc counts only on enter, so an Npc leaving does not clear playerIsNear, while a
				// Player or WordEntity leaving sets it false.
				_perception.playerIsNear = onEnter;
			}
		}

		protected override void attackSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "Player") {
				_perception.playerInAttackZone = onEnter;
			}
			else if(objectDetected.tag == "WordEntity" || objectDetected.tag == "Npc") {
				_entityInAttackZone = onEnter;
			}
		}

		protected override void attackEffectorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			Debug.Log("<color=purple>ATTACK EFFECTOR</color>");

			base.attackEffectorEvent(isTrigger, onEnter, objectDetected, colliderIndex);

			// Each tag keeps its own target, so an NPC and an autonomous entity can both be
			// damaged by one attack.
			if(objectDetected.tag == "Npc") {
                MadeleineCooperativeTheWall detectedNPCEnemy = objectDetected.GetComponentInParent<MadeleineCooperativeTheWall>();

				if(detectedNPCEnemy) {
					if(onEnter) {
						_detectedNPCEnemy = detectedNPCEnemy;
					}
					else {
						_detectedNPCEnemy = null;
					}
				}
			}
			else if(objectDetected.tag == "WordEntity") {
				AutonomousEntity detectedAutonomous = objectDetected.GetComponentInParent<AutonomousEntity>();

				if(detectedAutonomous) {
					if(onEnter) {
						_detectedAutonomousEnemy = detectedAutonomous;
					}
					else {
						_detectedAutonomousEnemy = null;
					}
				}
            }
		}

		protected override void registerDamageToTargets()
		{
			base.registerDamageToTargets();

            if (_detectedNPCEnemy != null)
            {
                // This call passes the damage uncast and with one argument, unlike the
                // PlayerMadeleine call in the other soldiers.
                _detectedNPCEnemy.registerDamage(_entity.ToAutonomousEntity().damage);
            }

            if (_detectedAutonomousEnemy != null)
            {
                // Passing this entity as the hitter lets the target record who hit it, as
                // SoldierAI does in killedByEntity.
                _detectedAutonomousEnemy.hitWithElement(_entity.ToAutonomousEntity().damage, _entity.elementalAttackStrength, _entity);
            }
		}

		/// <summary>
		/// Only the enter of an object with Arrow2D counts; that object is moved to layer 0.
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
	}
}
