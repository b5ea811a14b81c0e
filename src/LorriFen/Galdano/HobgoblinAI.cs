/*
 * Drives an enemy that normally hunts the player and switches to chasing one particular gold
 * entity, moving faster while it does. initialize looks up the gold and subscribes to the player's
 * throw event and the gold's initialized and finalized events; finalize removes the same handlers,
 * so the two calls must alternate. The idle and chase updates propose TURN, ATTACK, CHASE or IDLE.
 * Against the player they compare lines and horizontal distance; against the gold they compare its
 * vertical offset. External calls fallInPit, fallInBottom and killByFallingRocks push it into
 * falling or dying, and _inBottom then silences the updates and gold handlers.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class HobgoblinAI : VikingAI
	{
		/// <summary>
		/// Used only as a lookup key; the first reference the levels manager returns for it becomes
		/// _gold.
		/// </summary>
		[SerializeField]
		WordEntity _golPrefab;			
		WordEntity _gold;
		/// <summary>
		/// Cached on the first initialize and kept kinematic, except from fallInPit until the
		/// falling animation completes.
		/// </summary>
		Rigidbody2D _body;

		/// <summary>
		/// Set by fallInBottom and cleared by initialize and finalize; while true, idleState,
		/// chaseState and the gold handlers return at once.
		/// </summary>
		bool _inBottom;
		/// <summary>
		/// Guards killByFallingRocks so DYING is proposed only once per initialize.
		/// </summary>
		bool _killByFallingRock;
		/// <summary>
		/// True from the player's throw of the gold until goldFinalized runs; it switches steering
		/// from the player's line to the gold's position.
		/// </summary>
		bool _followingGold;
		/// <summary>
		/// Set by fallInPit and reset by initialize; while true, touching the gold no longer makes
		/// it crouch.
		/// </summary>
		bool _fallingInPit;

		/// <summary>
		/// Each speed is applied as both max speed and acceleration; SPEED_FAST is used while going
		/// for the gold.
		/// </summary>
		const float SPEED_NORMAL = 300.0f;
		const float SPEED_FAST = 400.0f;
	
		// MÉTODOS PÚBLICOS --------------------------------------------------------
		public override void initialize()
		{
			base.initialize();

			// Se obtiene referencia del gold
			_gold = _entity.level.levelsManager.getEntityReferencesByPrefab(_golPrefab)[0];

			// Eventos
			_player.GetComponent<PlayerThrow>().throwEvent += playerThrowObject;
			_gold.initializedEvent += goldInitialized;
			_gold.finalizedEvent += goldFinalized;

			// Sensor 2 reports contact with the gold in entitySensor. Sensor 1 is switched off
			// while the gold is the target.
			_entity.sensor[2].triggerEventHandler = entitySensor;

			// Datos iniciales	
			if (!_body)
			{
				_body = GetComponent<Rigidbody2D>();
			}
			// Kinematic until fallInPit hands the body to physics.
			_body.isKinematic = true;
			_inBottom = false;
			_killByFallingRock = false;
			_followingGold = false;
			_fallingInPit = false;
			_timeToRestAfterAttack = 1.5f;
			_movement.setMaxSpeed(SPEED_NORMAL);
			_movement.setAcceleration(SPEED_NORMAL);
			// Blockers stay on while it hunts the player; they are turned off while it chases gold
			// or falls into a pit.
			_entity.enableBlokers(true);
		}

		// ------------------------------------------------------------------------
		public override void finalize()
		{
			base.finalize();
			_player.GetComponent<PlayerThrow>().throwEvent -= playerThrowObject;
			_gold.initializedEvent -= goldInitialized;
			_gold.finalizedEvent -= goldFinalized;
			_inBottom = false;
		}

		// MÉTODOS PRIVADOS --------------------------------------------------------
		// Se ejecuta siempre que se actualiza el estado IDLE en el FSM
		protected override void idleState()
		{
			// Once at the bottom the FSM is moved only by animation events, starting with the end
			// of the falling animation.
			if(_inBottom)
			{
				return;
			}
			// No new decision is made while the player is dying.
			if(_entity.level.levelsManager.player.inDyingProcess)
			{
				return;
			}

			// Si está siguiendo al gold y llega al límite
			if(_followingGold)
			{
				// The threshold is 150 vertical units. For example, gold at y=400 and self at
				// y=200 gives 200 > 150, so moving in the positive direction means turning.
				if(_gold.transform.position.y - transform.position.y > 150.0f && _movement.currentDirection > 0)
				{
					proposeNextState(WordEntityState.TURN);
					return;
				}
				else
				{
					if(_gold.transform.position.y - transform.position.y < -150.0f && _movement.currentDirection < 0)
					{
						proposeNextState(WordEntityState.TURN);
						return;
					}
				}
			}
			else
			{
				// Verifica si está cerca de atacar
				if(_perception.playerInAttackZone)
				{
					// Verifica si puede atacar
					if(restTimeCompleted())
					{
						proposeNextState(WordEntityState.ATTACK);
					}

					// Returns even while resting, so it waits in IDLE instead of proposing CHASE
					// into the player.
					return;
				}

				// Verifica si necesita girar
				if(_currentLine > _player.currentLine && _movement.currentDirection > 0)
				{
					// A higher line than the player's while moving in the positive direction is
					// the wrong way.
					proposeNextState(WordEntityState.TURN);
					return;
				}
				else
				{
					if(_currentLine < _player.currentLine && _movement.currentDirection < 0)
					{
						proposeNextState(WordEntityState.TURN);
						return;
					}
					else
					{
						// On the same line, the sign of the horizontal distance decides.
						// distanceToTarget.x = -30 while moving in the positive direction proposes
						// TURN.
						if(_currentLine == _player.currentLine)
						{
							if(_perception.distanceToTarget.x < 0.0f && _movement.currentDirection > 0)
							{
								proposeNextState(WordEntityState.TURN);
								return;
							}
							else
							{
								if(_perception.distanceToTarget.x > 0.0f && _movement.currentDirection < 0)
								{
									proposeNextState(WordEntityState.TURN);
									return;
								}
							}
						}
					}
				}
			}
			// Reached when no attack or turn applies, including gold chasing within the ±150
			// vertical band.
			proposeNextState(WordEntityState.CHASE);
		}
		
		// Se ejecuta siempre que se actualiza el estado CHASE en el FSM
		protected override void chaseState()
		{
			if(_inBottom)
			{
				return;
			}
			// Outside the ±150 band the vertical offset picks the direction; inside it the
			// horizontal offset does.
			if(_followingGold)
			{
				// Verifica si tiene que girar para cazar gold
				if(_gold.transform.position.y - transform.position.y > 150.0f && _movement.currentDirection > 0)
				{
					proposeNextState(WordEntityState.TURN);
				}
				else
				{
					if(_gold.transform.position.y - transform.position.y < -150.0f && _movement.currentDirection < 0)
					{
						proposeNextState(WordEntityState.TURN);
					}			
					else
					{
						// Inside the band, for example dy=80 with the gold 50 units lower in x
						// while moving in the positive direction, proposes TURN.
						if((_gold.transform.position.y - transform.position.y) <= 150.0f && (_gold.transform.position.y - transform.position.y) >= -150.0f)
						{
							if((_gold.transform.position.x - transform.position.x < 0.0f && _movement.currentDirection > 0) 
								|| (_gold.transform.position.x - transform.position.x > 0.0f && _movement.currentDirection < 0))
							{
								proposeNextState(WordEntityState.TURN);
							}
						}
					}
				}
			}
			else
			{
				// Verifica si está cerca de atacar
				if(_perception.playerInAttackZone)
				{
					// Verifica si puede atacar	
					if(restTimeCompleted())
					{			
						proposeNextState(WordEntityState.ATTACK);
					}
					else
					{
						// Resting in range drops back to IDLE, whose update proposes ATTACK once
						// restTimeCompleted allows it.
						proposeNextState(WordEntityState.IDLE);
					}

					return;
				}

				// Verifica si necesita girar
				if(_currentLine > _player.currentLine && _movement.currentDirection > 0)
				{
					proposeNextState(WordEntityState.TURN);
				}
				else
				{
					if(_currentLine < _player.currentLine && _movement.currentDirection < 0)
					{
						proposeNextState(WordEntityState.TURN);
					}
					else
					{
						if(_currentLine == _player.currentLine)
						{
							if(_perception.distanceToTarget.x < 0.0f && _movement.currentDirection > 0)
							{
								proposeNextState(WordEntityState.TURN);
							}
							else
							{
								if(_perception.distanceToTarget.x > 0.0f && _movement.currentDirection < 0)
								{
									proposeNextState(WordEntityState.TURN);
								}
							}
						}
					}
				}
			}
		}

		// ------------------------------------------------------------------------
		void playerThrowObject(WordEntity entityThrowed)
		{
			// Only a throw of the tracked gold counts, and only if it is initialized and the enemy
			// is not at the bottom.
			if(entityThrowed == _gold && _gold.initialized && !_inBottom)
			{
				_perception.setTargetTransform(_gold.transform);
				_entity.sensor[1].gameObject.SetActive(false);
				// Retargets perception and clears the attack-zone flag with sensor 1 off, so the
				// player stops being attacked.
				_perception.playerInAttackZone = false;
				_entity.enableBlokers(false);
				_followingGold = true;
				// TAUNT comes first; its animation end returns to IDLE, which then steers toward
				// the gold.
				proposeNextState(WordEntityState.TAUNT);
				_movement.setMaxSpeed(SPEED_FAST);
				_movement.setAcceleration(SPEED_FAST);
			}		
		}
		// ------------------------------------------------------------------------
		void goldInitialized(WordEntity ent)
		{
			if(_inBottom)
			{
				return;
			}

			// Taunts and speeds up on every gold initialization, but leaves _followingGold and the
			// target unchanged; only a throw retargets.
			proposeNextState(WordEntityState.TAUNT);
			_movement.setMaxSpeed(SPEED_FAST);
			_movement.setAcceleration(SPEED_FAST);
		}
		// ------------------------------------------------------------------------
		void goldFinalized(WordEntity ent)
		{
			if(_inBottom)
			{
				return;
			}

			Debug.Log("goldFinalized - ent: " + ent);
			// Only the tracked gold matters; any other finalized entity leaves gold chasing as it
			// is.
			if(ent.ToHandEquipment() != _gold) 
			{
				return;
			}

			// Restores the player-hunting setup that playerThrowObject undid.
			_perception.setTargetTransform(_player.transform);
			_entity.sensor[1].gameObject.SetActive(true);
			_entity.enableBlokers(true);
			_followingGold = false;
			_movement.setMaxSpeed(SPEED_NORMAL);
			_movement.setAcceleration(SPEED_NORMAL);
		}
		// ------------------------------------------------------------------------
		void entitySensor(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			// Only entry contacts with objects tagged WordEntity are considered.
			if(!onEnter || hitObject.tag != "WordEntity")
			{
				return;
			}

			// Reaching the gold while not falling makes it crouch and finalizes the gold. Player
			// hunting is restored in goldFinalized once the gold reports that.
			if(_followingGold && hitObject.GetComponentInParent<WordEntity>() == _gold && !_fallingInPit)
			{
				Debug.Log("<color=magenta>ENCUENTRA EL GOLD y AGACHARSE</color>");
				proposeNextState(WordEntityState.CROUCH);
				_gold.finalize();
				_movement.setMaxSpeed(SPEED_NORMAL);
				_movement.setAcceleration(SPEED_NORMAL);
			}		
		}

		// ------------------------------------------------------------------------
		public void fallInPit()
		{
			Debug.Log("<color=red>fallInPit</color>");
			// Physics now drops the body; the falling animation's completion sets it kinematic
			// again.
			_body.isKinematic = false;
			_fallingInPit = true;
			_entity.enableBlokers(false);
		}
		// ------------------------------------------------------------------------
		public void fallInBottom()
		{		
			// Repeat calls are ignored, so FALLING is proposed only once.
			if(_inBottom)
			{
				return;
			}
			_inBottom = true;
			proposeNextState(WordEntityState.FALLING);
		}
		// ------------------------------------------------------------------------
		public void finalizeGold()
		{
			_gold.finalize();
		}
		// --------------------------------------------------------------------
		public void killByFallingRocks()
		{
			if(_killByFallingRock)
			{
				return;
			}
	
			Debug.Log("<color=red>killByFallingRocks</color>");
			_killByFallingRock = true;
			proposeNextState(WordEntityState.DYING, 1);
		}

		// ------------------------------------------------------------------------
		protected override void animationCompletedEvent(string animationName)
		{
			// Kept so inherited checks can see which animation finished last.
			_animationCompletedName = animationName;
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
					// Every one-shot action returns to IDLE in the same substate.
					proposeNextState(WordEntityState.IDLE, currentSubStateId);
					break;
				case "falling":
					// After falling it idles in substate 1 with the body kinematic again.
					// _inBottom stays set, so the idle update does nothing more.
					proposeNextState(WordEntityState.IDLE, 1);
					_body.isKinematic = true;
					Debug.Log("<color=red>FALLING</color>");
					break;
				case "dying":
					proposeNextState(WordEntityState.DEAD, currentSubStateId);
					break;
			}			
		}
		// --------------------------------------------------------------------
	}
}
