/*
 * Controls a golem tank attacker. The idle state attacks when the player is in range and the rest
 * time is over, turns when the target is behind, and otherwise chases. Chase switches to attack on
 * reach. Its first defense collider slows it to 60% of max speed when it hits an obstacle, and
 * finalize restores the collider and kinematic body.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WitterGolemAI : TankAttackerAI {

        #region Unity's Events

        private CircleCollider2D _colliderComponent;

        private void Awake()
        {
            base.Awake();
            _colliderComponent = GetComponent<CircleCollider2D>();
            _entity.defense[0].triggerEventHandler = collisionWithObstacle;
        }

        /// <summary>
        /// Zeroes the rotation each time the object is enabled.
        /// </summary>
        private void OnEnable() {
                transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            }

        #endregion

        #region Initialization / Finalization

        public override void finalize() {
            base.finalize();
            GetComponent<CircleCollider2D>().enabled = true;
            GetComponent<Rigidbody2D>().isKinematic = true;
        }

        #endregion

        #region FSM States Processing

        /// <summary>
        /// Turning is allowed only while the circle collider is enabled; with it disabled, a target
        /// behind leaves the golem idle.
        /// </summary>
        protected override void idleState() {
            if(_perception.playerInAttackZone) {
            if(restTimeCompleted())	{
                proposeNextState(WordEntityState.ATTACK);
                }
            }else if(!_perception.isTargetInfront) {
                if ( _colliderComponent.enabled){
                proposeNextState(WordEntityState.TURN);
                }
        }else {
            proposeNextState(WordEntityState.CHASE);
        } 
        }

        protected override void chaseState() {
            if(_perception.playerInAttackZone) {
                proposeNextState(WordEntityState.ATTACK);
        }
        }

        /// <summary>
        /// Only enter events with the "Obstacle" tag count. Example: maxSpeed 10 sets the current
        /// speed to 6.
        /// </summary>
        private void collisionWithObstacle(bool isTrigger, bool onEnter, GameObject collidedObject, int id){
            if (!onEnter){
                return;
            }
            Debug.Log("El ogro se estrello contra la roca.");
            if (collidedObject.tag == "Obstacle"){
                Debug.Log("El ogro se estrello contra la roca.");
                _movement.setCurrentSpeed(_movement.maxSpeed*0.6f);
            }
        }
        #endregion
    }
}
