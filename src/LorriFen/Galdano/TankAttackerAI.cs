/*
 * Runs a mob with its own TankAttackerFSM and sets a 900-unit base separation after the base
 * initialize. A non-fatal hit never changes state: hit points, word color, life bar, red tint,
 * blood splash and the hurt sound are all applied at once, so the tank keeps its current action. A
 * fatal hit counts only if DYING is accepted.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class TankAttackerAI : MobAI
	{
		#region BASE IMPLEMENTATION

		public override void initialize()
		{
			base.initialize();
			_maxBaseSeparation = 900f;
		}

		protected override void initializeFSM()
		{
			_statesMachine = new TankAttackerFSM(_entity, this, _animations, _movement, _sounds);
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			// This path matches TankAttackerFSM, which accepts no HURT transition from any state.
			if (_entity.hitPoints - points > 0)
			{
				//DEBUG
				Debug.Log("<color=red>El enemigo recibe daño: </color>" + points);
				//DEBUG

				if (_changeColorWord != null) {
					_changeColorWord.updateDamageMobWord (points);
				}
			
				if (_lifeBar != null)
				{
					_lifeBar.cropSprite(points);
				}

				_entity.modifyHitPoints(-points);
				_animations.putRedColor();
				_animations.effects.showBloodSplash();

				_sounds.play(WordEntityState.HURT);

			}
			else if (proposeNextState(WordEntityState.DYING))
			{
				_entity.modifyHitPoints(-points);

				if (_changeColorWord != null) {
					_changeColorWord.updateDamageMobWord (points);
				}
			
				if (_lifeBar != null)
				{
					_lifeBar.cropSprite(points);
				}
			}
		}



		#endregion
	}
}
