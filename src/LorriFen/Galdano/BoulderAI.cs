/*
 * Boulder wall that can only be killed by fire or metal and records the entity that dealt the
 * killing hit. Non-lethal hits of any element propose HURT and deduct points; lethal hits of other
 * elements change nothing.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class BoulderAI : WallAI
	{
		public WordEntity killedByEntity { get; private set; }

		public override void initialize()
		{
			base.initialize();
			killedByEntity = null;
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
		{
			// Example: with 10 hit points, a 4-point hit proposes HURT and leaves 6; a 10-point
			// ice hit does nothing.
			if (_entity.hitPoints - points > 0)
			{
				if (proposeNextState(WordEntityState.HURT))
				{
					if (_changeColorWord != null)
					{
						_changeColorWord.updateDamageMobWord(points);
					}
					_entity.modifyHitPoints(-points);
				}
			}
			else
			{
				if (element == WordEntity.Element.FIRE)
				{
					if (proposeNextState(WordEntityState.DYING))
					{
						_entity.modifyHitPoints(-points);
						if (_changeColorWord != null)
						{
							_changeColorWord.updateDamageMobWord(points);
						}
					}
				}
				else if (element == WordEntity.Element.METAL && proposeNextState(WordEntityState.DYING, 1))
				{
					_entity.modifyHitPoints(-points);
					if (_changeColorWord != null)
					{
						_changeColorWord.updateDamageMobWord(points);
					}
				}
				// This also records the hitter when the boulder was already DYING before this hit.
				if (currentState == WordEntityState.DYING)
				{
					killedByEntity = hitEntity;
				}
			}
		}
	}
}
