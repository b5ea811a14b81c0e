/*
 * Runs a pit trap that swallows whatever enters its effector: the player, a hand item with a
 * collider, or an object tagged WordEntity or Npc. Each capture proposes ATTACK, then frees the
 * victim's rigidbody rotation and gives it a spin. hitByUsing zeroes hit points and proposes DYING
 * with a substate chosen by the current state. HoleFSM decides which proposals are accepted.
 * restart re-proposes the last live state.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class HoleAI : TrapAI
	{

		// *********************************************************************
		// MÉTODOS DE INSTANCIA
		// *********************************************************************

		protected override void Awake()
		{
			base.Awake();
			// The FSM is built in Awake, before initialize or restart use _statesMachine.
			_statesMachine = new HoleFSM(_entity, this, _animations, _sounds);
			initializeCollidersEventHandlers();
		}

		protected override void initializeCollidersEventHandlers()
		{
			_entity.effector[0].triggerEventHandler = effectorTriggerEvent;
		}

		protected override void hitByUsing(WordEntity tool)
		{
			_entity.setHitPointsToZero();
			// DYING uses substate 1 from IDLE and substate 2 from ATTACK. In any other state hit
			// points still drop to zero, but no state is proposed.
			if(_statesMachine.currentState == WordEntityState.IDLE)
			{
				proposeNextState(WordEntityState.DYING, 1);
			}
			else if(_statesMachine.currentState == WordEntityState.ATTACK)
			{
				proposeNextState(WordEntityState.DYING, 2);
			}
		}
        protected override void animationCompletedEvent(string animationName)
        {
            Debug.Log("<color=green>Animacion finalizada: " + animationName + "</color>");
            _animationCompletedName = animationName;

            switch (animationName)
            {
                case "dying_1":
				case "dying_2":
					// Both dying variants end in DEAD.
					proposeNextState(WordEntityState.DEAD);
                    break;
            }
        }
        protected override void effectorTriggerEvent(bool isTrigger, bool onEnter, GameObject triggedObject, int colliderIndex)
		{
			if(!onEnter)
			{
				return;
			}
			// For the player, the Player, CircleCollider2D and Rigidbody2D components are
			// required.
			if(triggedObject.tag == "Player")
			{
				proposeNextState(WordEntityState.ATTACK);
                triggedObject.GetComponent<Player>().startTrapFall();
                triggedObject.GetComponent<CircleCollider2D>().enabled = false;
				triggedObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				triggedObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None; 
				// The spin opposes the facing: localScale.x = 2 gives -100, and localScale.x = -1
				// gives 100.
				triggedObject.GetComponent<Rigidbody2D>().angularVelocity  = -Mathf.Sign(triggedObject.transform.localScale.x) * 100;
			}
			else
			{
				// A HandEquipment is taken only if it has a Collider2D; its rigidbody is optional.
				if(triggedObject.GetComponent<HandEquipment>() && triggedObject.GetComponent<Collider2D>())
				{
					Debug.Log("<color=green>effectorTriggerEvent: " + triggedObject.name + "</color>");
					proposeNextState(WordEntityState.ATTACK);
					triggedObject.GetComponent<Collider2D>().enabled = false;
					if(triggedObject.GetComponent<Rigidbody2D>())
					{
						triggedObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
						triggedObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None; 
						triggedObject.GetComponent<Rigidbody2D>().angularVelocity  = -Mathf.Sign(triggedObject.transform.localScale.x) * 100;
					}
				}
			
				else
				{
					// Here the spin depends on which side of the hole the object is on: left of it
					// gets -100, otherwise 100. The body is also made non-kinematic so it can
					// fall.
					if(triggedObject.tag == "WordEntity" || triggedObject.tag == "Npc")
					{
						proposeNextState(WordEntityState.ATTACK);
						if(triggedObject.GetComponent<CircleCollider2D>())
							triggedObject.GetComponent<CircleCollider2D>().enabled = false;	
						if(triggedObject.GetComponent<Rigidbody2D>())
						{
							triggedObject.GetComponent<Rigidbody2D>().isKinematic = false;
							triggedObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
							triggedObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None; 
							if (triggedObject.transform.position.x < transform.position.x)
							{
								triggedObject.GetComponent<Rigidbody2D>().angularVelocity = -100;
							}
							else
							{
								triggedObject.GetComponent<Rigidbody2D>().angularVelocity = 100;
							}
						}
						// If a PlayerMadeleineFSM is found among the object's parents, it also
						// starts its trap fall.
						PlayerMadeleineFSM madeleinePlayer = triggedObject.GetComponentInParent<PlayerMadeleineFSM>();
						if(madeleinePlayer != null)
						{
							madeleinePlayer.startTrapFall();
						}

					}
				}
			}
		}
		public override void initialize()
		{
			// Sets the flag and proposes IDLE directly, without the base initialize.
			_initialized = true;
			proposeNextState(WordEntityState.IDLE);
		}
		public virtual void restart()
		{
			// Read before finalize so it can be re-proposed. DYING and DEAD become ATTACK, one of
			// the only two states HoleFSM accepts from NONE.
			WordEntityState lastState = _statesMachine.currentState;
			if (lastState == WordEntityState.DYING || lastState == WordEntityState.DEAD)
			{
				lastState = WordEntityState.ATTACK;
			}

			finalize();

			_initialized = true;
			_animations.initialize();

			proposeNextState(lastState);
		}
	}
}
