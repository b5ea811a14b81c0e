/*
 * Word function that hands the player the item the level's ControllerWitterMadeleineVampire is
 * currently sending. initialize must run first, because it caches the player's PlayerBase and the
 * controller. On activation the item is shown as obtained and put in the player's hand, the
 * controller's current sent is set to 2, and the word's glow and blink effects are turned off.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ReceivedWordsWitterMadeleine : WordFunction
	{
		private PlayerBase _playerBase;

		private ControllerWitterMadeleineVampire _controllerWitterMadeleine;

		public ReceivedWordsWitterMadeleine()
		{
		}

		public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
		{
			base.initialize(word, level, levelsManager);
			this._playerBase = levelsManager.player.GetComponent<PlayerBase>();
			this._controllerWitterMadeleine = level.GetComponent<ControllerWitterMadeleineVampire>();
		}

		public override void activateFunction(WordEntity referencedEntity)
		{
			// With no current item nothing happens, and the word keeps its glow and blink.
			HandEquipment currentSent = this._controllerWitterMadeleine.getCurrentSent();
			if (currentSent != null)
			{
				currentSent.initialize(string.Empty);
				this._playerBase.playItemObtained(currentSent.miniImage, currentSent.colorMiniImg, currentSent.horizontalMiniImg);
				this._playerBase.putItemInHand(currentSent);
				this._controllerWitterMadeleine.setCurrentSent(2);
				base.GetComponent<Word>().effects.showGlowingEffect(false, 0f);
				base.GetComponent<Word>().effects.showBlinkingEffect(false, 0f);
			}
		}
	}
}
