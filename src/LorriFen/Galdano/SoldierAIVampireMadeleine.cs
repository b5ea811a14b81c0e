/*
 * A SoldierAI variant that starts in IDLE at a fixed scale under the word's parent and attacks
 * only when the player is both near and in the attack zone. It does nothing while the level's
 * player is in its dying process. Its hit logic ignores the element: a non-lethal hit proposes
 * HURT, a lethal one proposes DYING with substate 2.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldierAIVampireMadeleine : SoldierAI
	{
		
		public override void initialize()
		{
			Debug.Log("se ejecuta FSMBasedAI.initialize");
			// The SoldierAI initialize runs first, so the sorting order reset and killedByEntity
			// clearing happen before the state and scale are set.
			base.initialize();

			proposeNextState(WordEntityState.IDLE, 0);

			GetComponent<WordEntityMovement>().currentScale = new Vector3(3.5714285f, 3.5714285f, 3.5714285f);

			this.transform.parent = _entity.word.transform.parent;
			this.transform.localScale = Vector3.one * 3.5714285f;
		}

		protected override void idleState()
		{
			// Reads the player through the entity's level and levels manager, so those references
			// must exist whenever idleState runs.
			if (_entity.level.levelsManager.player.inDyingProcess)
				return;

			if(_perception.playerIsNear && _perception.playerInAttackZone) {
				if(restTimeCompleted()) {
					proposeNextState(WordEntityState.ATTACK, 0);
				}

				return;
			}
		}

		/// <summary>
		/// Replaces SoldierAI's version without calling it, so no sorting order change is made and
		/// killedByEntity is never set by this soldier's hits.
		/// </summary>
		protected override void hitWithElement (float points, WordEntity.Element element,WordEntity hitEntity)
		{
			if (_entity.hitPoints - points > 0)
			{
				if (proposeNextState(WordEntityState.HURT,0))
				{
					if(_changeColorWord!=null) {	_changeColorWord.updateDamageMobWord(points); }
					if(_lifeBar!=null) {	_lifeBar.cropSprite(points); 	}

					_entity.modifyHitPoints(-points);
				}
			}
			else
			{
				{
					if (proposeNextState(WordEntityState.DYING,2))
					{
						_entity.modifyHitPoints(-points);
						if(_changeColorWord!=null) {	_changeColorWord.updateDamageMobWord(points);	}
						if(_lifeBar!=null) {	_lifeBar.cropSprite(points); }
					}
				}
			}
		}
	}

}
