/*
 * Drives a 2D training archer that holds a base facing, turns toward a nearby player, and shoots
 * when the player is in its attack zone and the rest time is over. Its ArcherCooperTrainingFSM
 * calls exitIdleState whenever IDLE is left, which arms a timer. After more than five seconds back
 * in idle, the archer turns once toward its base facing if needed. Arrows are launched on the
 * attack animation's trigger. A non-lethal metal hit from behind kills it with ten times the
 * damage, while other non-lethal hits only hurt.
 */
using UnityEngine;
using System;

namespace LorriFen.Galdano
{
	public class ArcherCooperTrainingLvl3AI : MobAI 
	{
		[SerializeField] private Arrow2D _arrowPRefab;
		[SerializeField] private Transform _projectileSpot;
		[SerializeField] protected float _force2DShoot = 140000;

		/// <summary>
		/// +1 when the instance parameters are exactly "1", otherwise -1. Only its sign is compared
		/// with the movement's current direction.
		/// </summary>
		private int _inBaseDirection;
		private float _timeInIdle;
		/// <summary>
		/// True means no facing check is pending. exitIdleState clears it, and idleState sets it
		/// again after the five-second check.
		/// </summary>
		private bool _correctedBaseDirection;


		protected override void initializeFSM ()
		{
			_statesMachine = new ArcherCooperTrainingFSM(_entity,this,_animations,_movement, _sounds);
		}


		public override void initialize()
		{
			base.initialize();
			if(_entity.instanceParameters == "1")
			{
				_inBaseDirection = 1;
			}
			else
			{
				_inBaseDirection = -1;
			}
			_timeInIdle = 0f;
			_correctedBaseDirection = true;
		}

		#region WordEntityAnimation

		protected override void animationCompletedEvent(string animationName)
		{
			Debug.Log("<color=blue>Finalizada animacion de: </color>"+animationName);
			_animationCompletedName = animationName;

			switch(animationName)
			{
			case "appear": 
				// When the base facing is +1, a TURN is proposed right after IDLE, so the archer
				// turns once on appearing.
				proposeNextState( WordEntityState.IDLE, currentSubStateId );
				if(_lifeBar != null)
				{
					_lifeBar.show(true);
				}
				if(_inBaseDirection == 1)
				{
					proposeNextState( WordEntityState.TURN, currentSubStateId );
				}
				break;

			case "hurt": 
				proposeNextState( WordEntityState.IDLE, currentSubStateId );
				// After being hurt, the archer turns if the target is behind it.
				if(!_perception.isTargetInfront)
				{
					proposeNextState( WordEntityState.TURN, currentSubStateId );
				}
				break;

			case "attack":
			case "turn":
			case "teleport":
			case "taunt":
			case "defy":
			case "crouch":
			case "falling":
				proposeNextState( WordEntityState.IDLE, currentSubStateId );		
				break;

			case "dying": 
				proposeNextState( WordEntityState.DEAD, currentSubStateId );
				break;
			}
		}

		protected override void animationTriggerEvent(string animationName, int triggerIndex)
		{
			Debug.Log("<color=purple>TRIGGER ATTACK EVENT: "+animationName+"</color>");
			switch(animationName)
			{
			case "attack":
				shootProjectile();
				break;
			}
		}

		#endregion
		#region State Handling

		protected override void idleState()
		{

			// Does nothing while the player is dying, so no attacks or facing corrections happen
			// then.
			if(_entity.level.levelsManager.player.inDyingProcess)
			{
				return;
			}

			if(_perception.playerIsNear)
			{
				if(!_perception.isTargetInfront)
				{
					proposeNextState( WordEntityState.TURN, 0 );
					return;
				}
				if(_perception.playerInAttackZone)
				{
					// Inside the attack zone the method returns whether or not the rest time is
					// over, so the facing timer does not advance while the player stays in range.
					if(restTimeCompleted ())
					{
						proposeNextState( WordEntityState.ATTACK, 0 );
					}
					return;
				}
			}
			if(!_correctedBaseDirection)
			{
				_timeInIdle += Time.deltaTime;
				// Example: the archer leaves IDLE for ATTACK and comes back, so the timer starts
				// from 0. Once idle time passes 5 s, the signs are compared, and a direction of -1
				// against a base of +1 proposes TURN. No further check happens until IDLE is left
				// again.
				if(_timeInIdle > 5f)
				{
					if(Mathf.Sign(_movement.currentDirection) != Mathf.Sign(_inBaseDirection))
					{
						proposeNextState( WordEntityState.TURN, 0 );
					}
					_correctedBaseDirection = true;
				}
			}
		}

		private void shootProjectile()
		{
			float _directionX = _movement.currentDirection;

			// (dir*8, 1) normalized. For dir +1 this is about (0.992, 0.124), a shallow upward
			// shot in the facing direction.
			Vector3 direction = (Vector3)new Vector2(_directionX*8f,1f);
			direction.Normalize();

			GameObject arrow = Instantiate(_arrowPRefab.gameObject) as GameObject;
			// Mirrors the arrow's x scale by the facing so the sprite points the way it flies.
			arrow.transform.localScale = new Vector3(_directionX * arrow.transform.localScale.x, arrow.transform.localScale.y, arrow.transform.localScale.z);
			arrow.transform.position = _projectileSpot.position;

			arrow.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("EntityAttack");

			Arrow2D projectile = arrow.GetComponent<Arrow2D>();
			projectile.damageToPlayer = 3;
			projectile.init();
			// Applied as a continuous force rather than an impulse, with the default of 140000
			// scaled by the unit direction.
			projectile.rigidbody2D.AddForce(_force2DShoot * direction);

		}


		#endregion

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			if (_entity.hitPoints - points > 0f) 
			{
				if(element == WordEntity.Element.METAL)
				{
					if(_perception.isTargetInfront)
					{
						if (proposeNextState (WordEntityState.HURT)) 
						{
							_entity.modifyHitPoints(-points);
							if(_lifeBar != null)
							{
								_lifeBar.cropSprite(points);
							}
						}
					}
					else
					{
						if (proposeNextState (WordEntityState.DYING)) 
						{
							// Example: a metal hit of 2 from behind on 5 hit points removes 20,
							// while the life bar is cropped by the unscaled 2.
							_entity.modifyHitPoints(-points*10);
							if(_lifeBar != null)
							{
								_lifeBar.cropSprite(points);
							}
						}
					}
				}
				else
				{
					if (proposeNextState (WordEntityState.HURT)) 
					{
						_entity.modifyHitPoints(-points);
						if(_lifeBar != null)
						{
							_lifeBar.cropSprite(points);
						}
					}
				}
			} 
			else 
			{
				if (proposeNextState (WordEntityState.DYING)) 
				{
					_entity.modifyHitPoints(-points);
					if(_lifeBar != null)
					{
						_lifeBar.cropSprite(points);
					}
				}
			}
		}

		public void exitIdleState()
		{
			_timeInIdle = 0f;
			_correctedBaseDirection = false;
		}
	}
}
