/*
 * A soldier whose hits either hurt or kill, and which records the entity that dealt the killing
 * blow. A hit that leaves hit points above zero proposes HURT; a lethal one proposes DYING with
 * substate 2 for LIGHT or FIRE and 1 for any other element. Damage, word colour and life bar
 * change only when the state machine accepts the proposed state. Fire and other non-light deaths
 * raise every child sprite's sorting order by 20, and initialize lowers orders above 10 by 20,
 * which returns those sprites to their earlier order when the object is reused.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldierAI : MobAI
	{
		/// <summary>
		/// Left null by initialize and set only when a lethal hit leaves the soldier in DYING; it
		/// stays null if that hit came with no entity.
		/// </summary>
		public WordEntity killedByEntity { get; private set; }

		/// <summary>
		/// Public entry to the protected hit logic, so other classes can hit this soldier; passing
		/// a null entity behaves like the default argument.
		/// </summary>
		public void forcedHitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null) {
			if(hitEntity != null) {
				hitWithElement(points, element, hitEntity);
			}
			else {
				hitWithElement(points, element);
			}
		}

		public override void initialize ()
		{
			base.initialize ();

			killedByEntity = null;

			// Walks only the direct children of the animator's transform; a sprite at 25 drops to
			// 5, while one at 8 is left alone.
			foreach ( Transform t in _animations.animator.transform )
			{
				if(t.GetComponent<SpriteRenderer> () != null && t.GetComponent<SpriteRenderer> ().sortingOrder > 10)
				{
					t.GetComponent<SpriteRenderer> ().sortingOrder = t.GetComponent<SpriteRenderer> ().sortingOrder - 20;
				}
			}
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
		{			
			// For example, 10 hit points and a 4 point hit leave 6, so the soldier is hurt; a 10
			// point hit leaves 0 and takes the dying branch.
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
				// LIGHT deaths keep the sprites' sorting order unchanged; only the other two
				// branches raise it.
				if(element == WordEntity.Element.LIGHT)
				{
					if (proposeNextState(WordEntityState.DYING,2))
					{
						_entity.modifyHitPoints(-points);
						if(_changeColorWord!=null) {	_changeColorWord.updateDamageMobWord(points);	}
						if(_lifeBar!=null) {	_lifeBar.cropSprite(points); }
					}
				}
				else
				{
					if(element == WordEntity.Element.FIRE)
					{
						if (proposeNextState(WordEntityState.DYING,2))
						{
							_entity.modifyHitPoints(-points);

							foreach ( Transform t in _animations.animator.transform )
							{
								if(t.GetComponent<SpriteRenderer> () != null) 
								{
									t.GetComponent<SpriteRenderer> ().sortingOrder = t.GetComponent<SpriteRenderer> ().sortingOrder + 20;
								}
							}

							if(_changeColorWord!=null) {	_changeColorWord.updateDamageMobWord(points); 	}
							if(_lifeBar!=null) {	_lifeBar.cropSprite(points); 	}
						}
					}
					else
					{
						if (proposeNextState(WordEntityState.DYING,1))
						{
							_entity.modifyHitPoints(-points);
							foreach ( Transform t in _animations.animator.transform )
							{
								if(t.GetComponent<SpriteRenderer> () != null) 
								{
									t.GetComponent<SpriteRenderer> ().sortingOrder = t.GetComponent<SpriteRenderer> ().sortingOrder + 20;
								}
							}

							if(_changeColorWord!=null) {	_changeColorWord.updateDamageMobWord(points); 	}
							if(_lifeBar!=null) {	_lifeBar.cropSprite(points); 	}
						}
					}
				}

				// Checked after the proposal, so the killer is recorded only if the soldier
				// actually ends up in DYING.
				if(currentState == WordEntityState.DYING) {
					killedByEntity = hitEntity;
				}
			}
		}
	}
}
