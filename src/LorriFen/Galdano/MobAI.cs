/*
 * Drives a melee mob each frame from sensor flags. Awake builds the movement, the perception and a
 * MobFSM. initialize wires trigger handlers onto the entity's sensors and effector and points the
 * perception at the level player. After that, Update runs the per-state method for the FSM's
 * current state, and those methods propose transitions that the FSM may reject. The sensor
 * handlers write the perception flags, the effector handler fills _detectedPlayers for the
 * attack-frame damage, and the FSM calls setAttackRestTime when the mob leaves ATTACK.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class MobAI : FSMBasedAI 
	{
		/// <summary>
		/// Distance from the base x at which the mob counts as home. Beyond it, an idle mob with no
		/// player near heads back.
		/// </summary>
		protected float _maxDistanceToBase = 20;
		protected float _timeToRestAfterAttack = 0.5f;
		/// <summary>
		/// Range from base within which a returning mob turns to face a player behind it.
		/// </summary>
		protected float _distanceToBack = 250;

		protected List<Player> _detectedPlayers;
		protected Player _player;
		protected EntityPerception _perception;
		protected MobMovement _movement;

		protected float _restTime;
		/// <summary>
		/// Leash on chasing, set to 500 in Awake. Beyond this base offset, chasing gives way to
		/// BACK_TO_BASE.
		/// </summary>
		protected float _maxBaseSeparation;

		protected int _currentLine;
		public int currentLine
		{
			get{ return _currentLine;}
		}

		protected override void Awake()
		{
			base.Awake();

			_maxBaseSeparation = 500f;
			_movement = GetComponent<MobMovement>();
			_perception = new EntityPerception(transform);
			_detectedPlayers = new List<Player>();

			initializeFSM();
		}

		protected override void initializeFSM()
		{
			_statesMachine = new MobFSM(_entity, this, _animations, _movement, _sounds);
		}

		protected virtual void initializeCollidersEventHandlers()
		{
			// Sensor 0 is proximity, sensor 1 is the attack range and effector 0 is the hit area.
			// Subclasses can rewire these by overriding.
			_entity.sensor[0].triggerEventHandler = proximitySensorEvent;
			_entity.sensor[1].triggerEventHandler = attackSensorEvent;
			_entity.effector[0].triggerEventHandler = attackEffectorEvent;
		}

		protected virtual void proximitySensorEvent (bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "Player")
			{
				_perception.playerIsNear = onEnter;
			}
		}

		protected virtual void attackSensorEvent (bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "Player")
			{
				_perception.playerInAttackZone = onEnter;
			}
		}

		protected virtual void attackEffectorEvent (bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if(objectDetected.tag == "Player")
			{
				_player = objectDetected.GetComponentInParent<Player>();
				if(_player == null)
				{
					return;
				}

				if(onEnter)
				{
					// The Contains check keeps each player in the list once, so extra colliders on
					// the same player don't multiply damage.
					if(!_detectedPlayers.Contains(_player))
					{
						_detectedPlayers.Add(_player);
					}
				}
				else
				{
					_detectedPlayers.Remove(_player);
				}
			}
		}

		protected override void animationCompletedEvent(string animationName)
		{
			_animationCompletedName = animationName;
			// Clips listed here return the mob to IDLE, and "dying" leads to DEAD. Any other name
			// does nothing.
			switch(animationName)
			{
			case "appear":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				
				if(_lifeBar != null)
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
				proposeNextState(WordEntityState.DEAD, currentSubStateId);
				break;
			}
		}

		protected override void animationTriggerEvent(string animationName, int triggerIndex)
		{
			switch(animationName)
			{
			case "attack":
				registerDamageToTargets();
				break;
			}
		}

		protected override void registerDamageToTargets()
		{
			for(int i = 0; i < _detectedPlayers.Count; ++i)
			{
				// Each player in the effector gets the first elemental strength and the damage
				// rounded to an int, for example 7.6 becomes 8.
				_detectedPlayers[i].showDamage(_entity.elementalAttackStrength[0], Mathf.RoundToInt(_entity.ToAutonomousEntity().damage), true);
			}
		}

		public override void initialize ()
		{
			base.initialize();

			initializeCollidersEventHandlers();
			if(_movement != null)
			{
				_movement.initialize();
			}
			// _entity is dereferenced here, so initialize needs a live entity.
			_player = _entity.word.level.levelsManager.player;

			_perception.setTargetTransform(_player.transform);
			_perception.restartPerception();
			_perception.basePosition = _entity.ToAutonomousEntity().appearPosition;

			if(_lifeBar != null)
			{
				_lifeBar.init();
			}

			_currentLine = _entity != null? _entity.word.lineIndex : 0;

			// Clearing the list stops players left from a previous run from taking damage.
			_detectedPlayers.Clear();
		}

		/// <summary>
		/// Same wiring as the parameterless overload, but the life bar starts hidden until "appear"
		/// completes. It leaves _currentLine and _detectedPlayers untouched.
		/// </summary>
		public override void initialize (WordEntityState initialState, int initialSubstate)
		{
			Debug.Log("<color=blue>MobAI.initialize() 2</color>");
			base.initialize(initialState, initialSubstate);

			initializeCollidersEventHandlers();

			if(_movement != null)
			{
				_movement.initialize();
			}
			_player = _entity.word.level.levelsManager.player;

			_perception.setTargetTransform(_player.transform);
			_perception.restartPerception();
			_perception.basePosition = _entity.ToAutonomousEntity().appearPosition;

			if(_lifeBar != null)
			{
				_lifeBar.init();
				_lifeBar.show(false);
			}
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			// Hit points change only if the FSM accepts the new state, so a hit during TURN, which
			// accepts only IDLE, is ignored. With 10 HP, 4 points gives HURT and 6 HP left, while
			// 10 points gives DYING.
			if(_entity.hitPoints - points > 0)
			{
				if(proposeNextState(WordEntityState.HURT, 0))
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
				if(proposeNextState(WordEntityState.DYING, 0))
				{
					_entity.modifyHitPoints(-points);
					if(_lifeBar != null)
					{
						_lifeBar.cropSprite(points);
					}
				}
			}
		}

		private void Update()
		{
			if(_initialized)
			{
				processCurrentState();
			}
		}

		protected virtual void processCurrentState()
		{
			// States with no per-frame logic simply break.
			switch (_statesMachine.currentState)
			{
			case WordEntityState.NONE:
				break;
			case WordEntityState.APPEAR:
				appearState();
				break;
			case WordEntityState.IDLE:
				idleState();
				break;
			case WordEntityState.CHASE:
				chaseState();
				break;
			case WordEntityState.TURN:
				turnState();
				break;
			case WordEntityState.ATTACK:
				attackState();
				break;
			case WordEntityState.HURT:
				hurtState();
				break;
			case WordEntityState.BACK_TO_BASE:
				backToBaseState();
				break;
			case WordEntityState.TELEPORT:
				teleportState();
				break;
			case WordEntityState.DYING:
				dyingState();
				break;
			case WordEntityState.DEAD:
				deadState();
				break;
			case WordEntityState.TRANSFORM:
				showTransform();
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
				showDefaultStateMessage<MobAI>();
				break;
			}
		}

		protected virtual void appearState()
		{
		}

		protected virtual void idleState()
		{
			// Checks run in priority order: attack when in range and rested, then turn to face the
			// player, chase within the 500 leash, otherwise return. With no player near, a mob
			// more than 20 from base returns home.
			if (_entity.level.levelsManager.player.inDyingProcess)
				return;

			if(_perception.playerIsNear)
			{
				if(_perception.playerInAttackZone)
				{
					if(restTimeCompleted())
					{
						proposeNextState(WordEntityState.ATTACK, 0);
					}
				}
				else if(!_perception.isTargetInfront)
				{
					proposeNextState(WordEntityState.TURN, 0);
				}
				else if(Mathf.Abs(_perception.distanceToBase.x) <= _maxBaseSeparation)
				{
					proposeNextState(WordEntityState.CHASE, 0);
				}
				else
				{
					proposeNextState(WordEntityState.BACK_TO_BASE, 0);
				}
			}
			else if(Mathf.Abs(_perception.distanceToBase.x) > _maxDistanceToBase)
			{
				proposeNextState(WordEntityState.BACK_TO_BASE, 0);
			}
		}

		protected virtual void chaseState()
		{
			// && binds tighter than ||, so this returns home either when the player is gone and
			// the mob is over 20 from base, or when it is over 500 from base at all.
			if(!_perception.playerIsNear && Mathf.Abs(_perception.distanceToBase.x) > _maxDistanceToBase || Mathf.Abs(_perception.distanceToBase.x) > _maxBaseSeparation) //en contra el mob
			{
				proposeNextState(WordEntityState.BACK_TO_BASE, 0);
			}
			else if(_perception.playerInAttackZone)
			{
				proposeNextState(WordEntityState.ATTACK, 0);
			}
		}

		protected virtual void turnState()
		{
			proposeNextState(WordEntityState.IDLE, currentSubStateId);
		}

		protected virtual void showTransform()
		{
		}

		protected virtual void attackState()
		{
		}

		protected virtual void hurtState()
		{
			// Replays the hurt clip only once the animator's layer 0 is back in its Idle state.
			if(_animations.animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				_animations.showHurt(currentSubStateId);
			}
		}

		protected virtual void backToBaseState()
		{
			// BACK_TO_BASE can only leave through TURN, whose handler proposes IDLE on the next
			// frame. First, a player behind the mob at a base offset from 20 up to 250 makes it
			// turn and re-engage.
			if(_perception.playerIsNear && !_perception.isTargetInfront) // a favor del mob
			{
				if(Mathf.Abs(_perception.distanceToBase.x) < _distanceToBack) //zona para reaccion mob
				{
					if(Mathf.Abs(_perception.distanceToBase.x) >= _maxDistanceToBase)
					{
						Debug.Log("<color=blue>" + name + " Back to base if 1 </color>"); 
						proposeNextState(WordEntityState.TURN, 0);
						return;
					}
				}
			}
			// Within 20 of base the mob has arrived, and turning drops it to IDLE.
			if(Mathf.Abs(_perception.distanceToBase.x) <= _maxDistanceToBase)
			{
				Debug.Log("<color=blue>" + name + " Back to base if 2 </color>"); 
				proposeNextState(WordEntityState.TURN, 0);
			}
			else if(!_perception.baseInfront)
			{
				// The base is behind the mob; it turns only if more than 8 away, so small
				// overshoots are left alone.
				if(Mathf.Abs(_perception.distanceToBase.x) > 8)
				{
					Debug.Log("<color=blue>" + name + " Back to base if 3 </color>"); 
					proposeNextState(WordEntityState.TURN, 0);
				}
			}
		}

		protected virtual void teleportState()
		{
		}

		protected virtual void dyingState()
		{
		}

		protected virtual void deadState()
		{
		}

		public void setAttackRestTime()
		{
			Debug.Log("<color=red>setAttackRestTime</color>");
			// At Time.time 12.0 the rest ends at 12.5, and restTimeCompleted is true only strictly
			// after that.
			_restTime = Time.time + _timeToRestAfterAttack;
		}

		protected bool restTimeCompleted()
		{
			return Time.time > _restTime;
		}
	}
}
