/*
 * A training soldier that guards a base point and returns there. It builds
 * SoldierCooperTrainingFSM, whose exit from IDLE calls exitIdleState. instanceParameters of "1"
 * sets the base facing to 1, anything else to -1. In idle it turns toward a near player, attacks
 * when in range, and chases or goes back depending on distance from base. After five seconds back
 * in idle it turns once to face the base direction. METAL hits from behind kill at once with
 * tenfold damage.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldierCooperTrainingLvl3AI : MobAI
	{
		private int _inBaseDirection;
		private float _timeInIdle;
		private bool _correctedBaseDirection;

		protected override void initializeFSM()
		{
			// Replaces the base state machine so leaving IDLE calls back into exitIdleState.
			_statesMachine = new SoldierCooperTrainingFSM(_entity, this, _animations, _movement, _sounds);
		}

		public override void initialize()
		{
			base.initialize();

			if(_entity.instanceParameters == "1") {
				_inBaseDirection = 1;	
			}
			else {
				_inBaseDirection = -1;
			}

			_timeInIdle = 0;
			// Starts as corrected, so the five-second facing check stays off until the soldier has
			// left IDLE once.
			_correctedBaseDirection = true;
		}

		protected override void animationCompletedEvent(string animationName)
		{
			Debug.Log("<color=blue>Finalizada animacion de: </color>" + animationName);

			_animationCompletedName = animationName;

			switch(animationName)
			{
				case "appear":
					proposeNextState(WordEntityState.IDLE, currentSubStateId);
					
					if(_lifeBar!=null) {
						_lifeBar.show(true);
					}
					
					// With a base facing of 1, the soldier proposes TURN straight after IDLE when
					// it appears.
					if(_inBaseDirection == 1) {
						proposeNextState(WordEntityState.TURN, currentSubStateId);
					}
					break;
				case "hurt":
					proposeNextState(WordEntityState.IDLE, currentSubStateId);
					
					// After being hurt it turns again if the target is no longer in front.
					if(!_perception.isTargetInfront) {
						proposeNextState(WordEntityState.TURN, currentSubStateId);
					}
					break;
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
			if(_perception.playerIsNear) {
				if(!_perception.isTargetInfront) {
					proposeNextState(WordEntityState.TURN, 0);
					
					return;
				}
				
				if(_perception.playerInAttackZone) {
					if(restTimeCompleted()) {
						proposeNextState(WordEntityState.ATTACK, 0);
					}
					
					return;
				}
				
				// Only the horizontal distance counts: within _maxBaseSeparation it chases, beyond
				// it heads back.
				if(Mathf.Abs(_perception.distanceToBase.x) <= _maxBaseSeparation) {
					proposeNextState(WordEntityState.CHASE, 0);	
				}
				else {
					proposeNextState(WordEntityState.BACK_TO_BASE, 0);
				}
			}
			else if(Mathf.Abs(_perception.distanceToBase.x) > _maxDistanceToBase) {
				proposeNextState(WordEntityState.BACK_TO_BASE, 0);
				
				return;
			}
			
			if(!_correctedBaseDirection) {
				_timeInIdle += Time.deltaTime;
				
				// deltaTime is added on each call, so at 60 frames per second this fires after
				// about 300 frames in idle, and then only once until exitIdleState clears the
				// flag.
				if(_timeInIdle > 5) {
					// Mathf.Sign returns 1 for zero, so a zero direction counts as facing the
					// positive side.
					if(Mathf.Sign(_movement.currentDirection) != Mathf.Sign(_inBaseDirection)) {
						proposeNextState(WordEntityState.TURN, 0);
					}
					
					_correctedBaseDirection = true;
				}
			}
		}

		protected override void backToBaseState()
		{
			if(_perception.playerIsNear && !_perception.isTargetInfront) {
				// Turns toward a player behind it only in the band between _maxDistanceToBase and
				// _distanceToBack; for example, with 2 and 6, a base distance of 4 turns it.
				if(Mathf.Abs(_perception.distanceToBase.x) < _distanceToBack) {
					if(Mathf.Abs(_perception.distanceToBase.x) >= _maxDistanceToBase) {
						proposeNextState(WordEntityState.TURN, 0);						
						
						return;
					}
				}
			}
			
			// On arrival it either turns to match the base direction or settles in IDLE.
			if(Mathf.Abs(_perception.distanceToBase.x) <= _maxDistanceToBase) {
				if(Mathf.Sign(_movement.currentDirection) != Mathf.Sign(_inBaseDirection)) {
					proposeNextState(WordEntityState.TURN, 0);
				}
				else {
					proposeNextState(WordEntityState.IDLE, 0);
				}
				
				return;
			}
			else if(!_perception.baseInfront) {
				// With the base behind and more than 8 units away horizontally, it turns to walk
				// toward it.
				if(Mathf.Abs(_perception.distanceToBase.x) > 8) {
					proposeNextState(WordEntityState.TURN, 0);
					
					return;
				}
			}
		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			if (_entity.hitPoints - points > 0)
			{
				if(element == WordEntity.Element.METAL) {
					if(_perception.isTargetInfront) {
						if(proposeNextState(WordEntityState.HURT,0)){
							_entity.modifyHitPoints(-points);
							
							if(_lifeBar!=null) {	_lifeBar.cropSprite(points);	}
						}
					}					
					else {
						if (proposeNextState(WordEntityState.DYING,4))
						{						
							// The hit points fall by ten times the points, but the life bar is
							// cropped by the plain points: a 3 point hit removes 30 hit points and
							// crops 3.
							_entity.modifyHitPoints(-points *10f);
							
							if(_lifeBar!=null) {	_lifeBar.cropSprite(points); 	}					
						}
					}
				}
				else {
					if(proposeNextState(WordEntityState.HURT,0)){
						_entity.modifyHitPoints(-points);
						
						if(_lifeBar!=null) {	_lifeBar.cropSprite(points);	}
					}
				}
			}
			else {
				// Lethal hits of any element propose dying with substate 0.
				if (proposeNextState(WordEntityState.DYING,0))
				{						
					_entity.modifyHitPoints(-points);
					
					if(_lifeBar!=null) {	_lifeBar.cropSprite(points);	}					
				}
			}
		}

		/// <summary>
		/// Called by SoldierCooperTrainingFSM when leaving IDLE; restarts the five-second facing
		/// check for the next time the soldier is idle.
		/// </summary>
		public void exitIdleState() {
			_timeInIdle = 0;
			_correctedBaseDirection = false;
		}
	}
}
