using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Soldier guarding a base position that chases, turns and returns within set distances of it.
	/// </summary>
	public class SoldierRealAI : MobAI
	{

		#region BASE IMPLEMENTATION

		public override void initialize ()
		{
			Debug.Log ("<color=blue>MobAI.initialize()</color>");

			base.initialize ();

			initializeCollidersEventHandlers ();

			if (_movement != null) {
				_movement.initialize ();
			}
		
			_player = _entity.word.level.levelsManager.player;
			_playerSkin = _player.GetComponent<PlayerLeechesSkin> ();

			_perception.setTargetTransform (_player.transform);
			_perception.restartPerception ();
		
			//La posicion se almacena en la clase AutonomousEntity
			_perception.basePosition = _entity.ToAutonomousEntity ().appearPosition;

			if (_lifeBar != null) {
				_lifeBar.init ();
			}
		
			_currentLine = _entity != null ? _entity.word.lineIndex : 0;
		}

		protected override void idleState ()
		{
			// No behaviour runs while the player's skin is changing.
			if (_playerSkin.skinManager.changed) {
				return;
			}

			if (_entity.level.levelsManager.player.inDyingProcess) {
				return;
			}

			if (_perception.playerIsNear) {
				if (_perception.playerInAttackZone) {
					if (restTimeCompleted ()) {
						proposeNextState (WordEntityState.ATTACK);
					}
					return;
				} else {
				
					if (!_perception.isTargetInfront) {
						proposeNextState (WordEntityState.TURN);
						return;
					} else if (Mathf.Abs (_perception.distanceToBase.x) <= _maxBaseSeparation) {
						proposeNextState (WordEntityState.CHASE);
					} else {
						proposeNextState (WordEntityState.BACK_TO_BASE);
					}
				}
			} else if (Mathf.Abs (_perception.distanceToBase.x) > _maxDistanceToBase) {
				proposeNextState (WordEntityState.BACK_TO_BASE);
				return;
			}

			// cuando el perso de leeches llega a la base y esta en esa posicion sigue en en estado idle pero hacemos
			// hacemos que chechque de nuevo si nesesita girar lo de este hacia su base

			if (Mathf.Abs (_perception.distanceToBase.x) < 5) {
				if (transform.localScale.x < 0) {
					proposeNextState (WordEntityState.TURN);
				}
			}
		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			if (currentState != WordEntityState.IDLE) {
				// Outside IDLE every hit deals a fixed 5 points, whatever its strength.
				points = 5;
			}


			// Hits are ignored while the player holds nothing.
			if (_player.currentHandItem == null) {	// si no el no puede hacer nada.
				return;
			}

			if (_entity.hitPoints - points > 0) {
				if (proposeNextState (WordEntityState.HURT)) {

					_entity.modifyHitPoints (-points);
					if (_lifeBar != null) {
						_lifeBar.cropSprite (points);
					}
				}
			} else if (proposeNextState (WordEntityState.DYING)) {
				_entity.modifyHitPoints (-points);
				if (_lifeBar != null) {
					_lifeBar.cropSprite (points);
				}
			}
		}


		#endregion

		#region ATTRIBUTES
		private PlayerLeechesSkin _playerSkin;

		#endregion
	}
}
