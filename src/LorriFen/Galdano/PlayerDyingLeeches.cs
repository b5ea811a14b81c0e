/*
 * Plays the leech death animation with flipping turned off, then finishes through completedDying.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerDyingLeeches : PlayerDying
	{
		

		protected override void showAnimDying()
		{
			_player.activeFlip(false);
			_player.animationManager.play("Haimrik_LeechesDeath", completedDying);
		}
	}
}
