/*
 * Mob that takes a fixed 300 points only from DARK attacks, or from hits with an entity while it
 * stands left of the player; dyingDrink forces the DYING state.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldierWaterfall : MobAI
	{
		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
		{
			if((transform.position.x < _player.transform.position.x && hitEntity!= null) || element==WordEntity.Element.DARK)
			{
				points=300;
			}
			else
			{
				return;
			}
			base.hitWithElement(points, element, hitEntity);
		}
		public void dyingDrink()
		{
			proposeNextState(WordEntityState.DYING, 1);
		}
	}
}
