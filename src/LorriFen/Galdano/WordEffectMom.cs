/*
 * A word function for one scene. initialize caches the player's PlayerMinecart and the level's
 * ControllerIntroSnakeMom, and activation turns the player left, starts a camera zoom, darkens the
 * word and general light, and fires the controller's event.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	
	public class WordEffectMom : WordFunction
	{
		private PlayerMinecart _player;
		private ControllerIntroSnakeMom _controller;
		
		public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
		{
			this._word = word;
			this._level = level;
			this._levelsManager = levelsManager;
			
			// With no level, both cached references stay unset.
			if(this._level == null)
				return;
			
			_player = level.levelsManager.player.GetComponent<PlayerMinecart>();
			_controller=level.GetComponent<ControllerIntroSnakeMom>();
		}

		public override void activateFunction(WordEntity referencedEntity = null)
		{
			if(!_player.isLeft)
			{
				_player.setFlip();
			}
			_player.initZoomCameraEffect();
			_controller.changeDarkWord();
			_controller.lightGeneral.intensity=0;
			_controller.eventHaimrik();
		}
	}
}
