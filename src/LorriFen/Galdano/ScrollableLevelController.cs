/*
 * Keeps an actor near a central stand zone by scrolling its floor instead of moving the actor.
 * Each frame, for each configured floor, if the actor strays beyond 90% of _standRadius from
 * _centerOfScrolling, the wordline and its attached entities and objects slide against the actor's
 * walk direction while the player's own speed is zeroed. Inside the zone, the player's speed is
 * restored, or setNPCSpeedToNormal runs for an actor tagged Npc. entitiesCreated records the
 * transform backups that finalize pastes back, and initialize gates Update through _initialized.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class ScrollableLevelController : ControllerCoopBase
	{
		[SerializeField] protected ScrollingFloorInfo[] _floorElements;
		[SerializeField] protected float _centerOfScrolling;
		[SerializeField] protected float _standRadius;
		protected WordsLevel _level;

		protected Player _playerReference;

		public WordsLevel level{ get { return _level; } }

		protected bool _initialized = false;

		protected float _currentPlayerSpeed;

		/// <summary>
		/// Per-floor setup: the line to scroll, the actor it follows, the limits its ends may not
		/// pass, the scroll speed in units per second and the extra things that move with it.
		/// </summary>
		[System.Serializable]
		public class ScrollingFloorInfo
		{
			public Wordline wordline;
			public Transform actor;
			public Transform floorLimitLeft;
			public Transform floorLimitRight;
			public float speed;
			public WordEntity[] entitiesToMove;
			public Transform[] objectsToMove;
			private List<WordEntity> _entityInstancesToMove;
			public List<WordEntity> entityInstancesToMove{get{ return _entityInstancesToMove; } set{ _entityInstancesToMove = value; } }


			public TransformBackup wordlineBackup;
			public TransformBackup[] objectsToMoveBackup;

			public ScrollingFloorInfo()
			{
				_entityInstancesToMove = new List<WordEntity>();
			}
		}

		protected void Awake()
		{
			_level = GetComponent<WordsLevel>();
			_level.initializeEvent += initialize;
			_level.finalizeEvent += finalize;
			_level.levelAchievedEvent += levelAchieved;
			_level.entitiesCreatedEvent += entitiesCreated;
		}

		/// <summary>
		/// Runs once, since it unsubscribes itself. It resolves prefab entries to scene instances
		/// through the levels manager and snapshots the wordline and objectsToMove transforms as
		/// the reset state.
		/// </summary>
		protected virtual void entitiesCreated(WordsLevel level)
		{
			_level.entitiesCreatedEvent -= entitiesCreated;

			for(int i = 0; i < _floorElements.Length; i ++)
			{
				for(int e = 0; e < _floorElements[i].entitiesToMove.Length; e ++)
				{
					_floorElements[i].entityInstancesToMove.AddRange(_level.levelsManager.getEntityReferencesByPrefab(_floorElements[i].entitiesToMove[e]));
				}

				_floorElements[i].wordlineBackup = new TransformBackup(_floorElements[i].wordline.transform, false);
				_floorElements[i].objectsToMoveBackup = new TransformBackup[_floorElements[i].objectsToMove.Length];
				for(int e = 0; e < _floorElements[i].objectsToMove.Length; e ++)
				{
					_floorElements[i].objectsToMoveBackup[e] = new TransformBackup(_floorElements[i].objectsToMove[e].transform, false);
				}
			}
		}
		protected virtual void initialize(WordsLevel level)
		{
			// Normal player speed, also written back in Update whenever the player is inside the
			// stand zone.
			_currentPlayerSpeed = 500f;
			_initialized = true;
		}
		protected virtual void finalize(WordsLevel level)
		{
			_initialized = false;
			loadTransformData();

			CancelInvoke();
			StopAllCoroutines();
		}

		protected virtual void levelAchieved(WordsLevel level)
		{
			_level.initializeEvent -= initialize;
			_level.finalizeEvent -= finalize;
			_level.levelAchievedEvent -= levelAchieved;
		}

		protected void Update()
		{
			if(!_initialized) return;
			for(int i = 0; i < _floorElements.Length; i ++)
			{
				if(isOutsideCenter(_floorElements[i].actor.position.x))
				{
					moveFloor(_floorElements[i]);
				}
				else
				{
					if(_floorElements[i].actor.tag == "Player")
					{
						_playerReference.speed = _currentPlayerSpeed;
					}
					else if(_floorElements[i].actor.tag == "Npc")
					{
						setNPCSpeedToNormal();
					}
				}
			}
		}

		private bool isOutsideCenter(float xPosition)
		{
			// With center 0 and radius 100, an x of 90 or more, or of -90 or less, counts as
			// outside, so scrolling starts slightly before the radius is reached.
			if(xPosition >= _centerOfScrolling + (_standRadius * .9f) || xPosition <= _centerOfScrolling - (_standRadius * .9f) )
				return true; 
			return false;
		}

		protected virtual void moveFloor(ScrollingFloorInfo info)
		{
			if(info.actor.tag == "Player")
			{
				// No scrolling while the player machine is using or attacking; the player's speed
				// is left as it is.
				if(PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.USE ||
					PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.ATTACK)
				{
					return;
				}

				// -1 for left, 1 for right and 0 for neither; left wins if both flags are set.
				int movementDirection = _playerReference.isMovingLeft ? -1 : (_playerReference.isMovingRight ? 1 : 0);

				if(	_playerReference.isMovingLeft && !_playerReference.isAiming && !_playerReference.isThrow && !_playerReference.showingProcessButton &&
					!floorIsLocked(info, movementDirection))
				{
					// Scrolls only when the actor is on the side it walks toward; an actor left of
					// center walking right falls through and walks back on its own.
					if(getMovementSide(info.actor.position.x) == -1)
					{
						// The line moves against the walk direction, and only the player's
						// horizontal velocity is cleared, so jumps and falls go on while
						// scrolling.
						info.wordline.transform.position += (Vector3.right * info.speed * Time.deltaTime);
						_playerReference.speed = 0;
						_playerReference.rigibody.velocity = new Vector2(0f, _playerReference.rigibody.velocity.y);
						moveOtherLineElements(Vector3.right, info);
						return;
					}
				}
				if(_playerReference.isMovingRight && !_playerReference.isAiming && !_playerReference.isThrow && !_playerReference.showingProcessButton && !floorIsLocked(info, movementDirection))
				{
					if(getMovementSide(info.actor.position.x) == 1)
					{
						info.wordline.transform.position += (Vector3.left * info.speed * Time.deltaTime);
						_playerReference.speed = 0;
						_playerReference.rigibody.velocity = new Vector2(0f, _playerReference.rigibody.velocity.y);
						moveOtherLineElements(Vector3.left, info);
						return;
					}
				}
				// Reached when no scroll happened this frame, so the player walks normally again.
				_playerReference.speed = 500f;
			}
		}

		protected int getMovementSide(float xPosition)
		{
			if(xPosition > _centerOfScrolling ) return 1;
			else if(xPosition < _centerOfScrolling) return -1;
			return 0;
		}
		/// <summary>
		/// Walking left pushes the line right, so it locks once the first word's left edge is at or
		/// right of floorLimitLeft; walking right mirrors this with the last word and
		/// floorLimitRight.
		/// </summary>
		protected bool floorIsLocked(ScrollingFloorInfo info, int actorMovementDirection)
		{
			if(actorMovementDirection == 0) return false;

			if(info.wordline.firstWord.leftSidePosition.x >= info.floorLimitLeft.transform.position.x && actorMovementDirection == -1)
				return true;
			if(info.wordline.lastWord.rightSidePosition.x <= info.floorLimitRight.transform.position.x && actorMovementDirection == 1)
				return true;
			return false;
		}
		protected void moveOtherLineElements(Vector3 direction, ScrollingFloorInfo info)
		{
			for(int i = 0; i < info.entityInstancesToMove.Count; i ++)
			{
				info.entityInstancesToMove[i].transform.position += (direction * info.speed * Time.deltaTime);
			}

			for(int i = 0; i < info.objectsToMove.Length; i ++)
			{
				info.objectsToMove[i].transform.position += (direction * info.speed * Time.deltaTime);
			}
		}	
		protected virtual void setNPCSpeedToNormal()
		{
		}	

		protected void loadTransformData()
		{
			for(int i = 0; i < _floorElements.Length; i ++)
			{
				_floorElements[i].wordlineBackup.pasteTransformData(_floorElements[i].wordline.transform);
				for(int e = 0; e < _floorElements[i].objectsToMove.Length; e ++)
				{
					_floorElements[i].objectsToMoveBackup[e].pasteTransformData(_floorElements[i].objectsToMove[e].transform);
				}
			}
		}

		public void restartLevel()
		{
			Debug.Log("<color=magenta>checkForCarbonInsideVolcan</color>");
			_level.levelsManager.restartLevel();
		}

		public void activateNextLevel()
		{
			_level.levelsManager.activeNextLevel();
		}

		/// <summary>
		/// A positive distance moves right and a negative one moves left; unlike moveFloor, this
		/// ignores speed, frame time and limits.
		/// </summary>
		protected virtual void moveFloorFixedDistance(ScrollingFloorInfo info, float distance)
		{
			info.wordline.transform.position += distance * Vector3.right;
			moveOtherLineElementsFixedDistance(distance, info);
		}

		protected virtual void moveOtherLineElementsFixedDistance(float distance, ScrollingFloorInfo info)
		{
			for(int i = 0; i < info.entityInstancesToMove.Count; i ++)
			{
				info.entityInstancesToMove[i].transform.position += distance * Vector3.right;
			}

			for(int i = 0; i < info.objectsToMove.Length; i ++)
			{
				info.objectsToMove[i].transform.position += distance * Vector3.right;
			}

		}
	}
}
