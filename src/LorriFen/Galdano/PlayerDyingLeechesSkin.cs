/*
 * Chooses the death animation by the last damage element: the leech death for BITE and the plain
 * Dying animation otherwise, with flipping turned off.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerDyingLeechesSkin : PlayerDying
	{
		
		private PlayerDamageLeechesSkin _damageSpecial;

		protected override void showAnimDying()
		{
			
			_player.activeFlip(false);

			// The damage component is looked up once, on the first death.
			if(_damageSpecial == null)
			{
				_damageSpecial = _player.GetComponent<PlayerDamageLeechesSkin>();
			}
			
			if(_damageSpecial.lastDamageType == WordEntity.Element.BITE)
				_player.animationManager.play("Haimrik_LeechesDeath", completedDying);
			else
				_player.animationManager.play("Dying", completedDying);
		}
	}
}
