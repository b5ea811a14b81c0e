/*
 * A word function that switches a level between a dark and a normal word look. initialize finds
 * which of three level controller components the level carries and keeps the player.
 * activateFunction then calls that controller and sets the optional light's intensity. When the
 * language is German it also frees the player's movement locks and resets collision flags. The
 * player's overWord is cleared 0.2 seconds after each activation.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class FuctionChangeTypeWord : WordFunction
	{
		ControllerIntroSnakeJelena _controllerLevel;
		ControllerIntroSnakeMom _controllerLevelMom;
		ControllerIntroSnakePreJelena _controllerLevelPreJelena;
		Player _player;

		public bool isDark;
		public bool diferentDark;

		public Light generalLigth;

		//...Game Loading...
		public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
		{
			_word = word;
			_level = level;
			_levelsManager = levelsManager;
			// Controllers are probed in a fixed order and only the first one found is kept; the
			// later fields stay null.
			_controllerLevel = _level.GetComponent<ControllerIntroSnakeJelena>();
			if(_controllerLevel == null){
				_controllerLevelMom = _level.GetComponent<ControllerIntroSnakeMom>();
				if(_controllerLevelMom == null){
					_controllerLevelPreJelena = _level.GetComponent<ControllerIntroSnakePreJelena>();

			}
			}

			_player = _levelsManager.player;
		}
		
		//...WordFunction...
		public override void activateFunction(WordEntity referencedEntity = null)
		{
			if (isDark) {
				Debug.Log ("<color=blue> activateFunction isDark </color>");
				// When neither of the first two controllers was found, the third is called without
				// a null check, so the level must carry one of the three.
				if (_controllerLevel != null){
					_controllerLevel.changeNormalWord ();
				} else if(_controllerLevelMom != null){
					_controllerLevelMom.changeNormalWord();
				} else {
					_controllerLevelPreJelena.changeNormalWord();
				}
				if (generalLigth != null) {
					generalLigth.intensity = 1;
				}
				if (GameController.instance.currentLanguage == GameController.LanguageGame.ger) {
					Debug.Log ("<color=blue> activateFunction isDark idioma aleman </color>");
					if (_levelsManager.player.lockRight) {
						_levelsManager.player.lockRight = false;
					} 

					if (_levelsManager.player.lockLeft) {
						_levelsManager.player.lockLeft = false;
					}

					Debug.Log ("<color=blue> activateFunction isDark idioma aleman isColliding </color>");
					_levelsManager.player.detectCollision.restartCollisionFlags ();
				}
			} else {
				Debug.Log ("<color=yellow> activateFunction !isDark </color>");
				if (_controllerLevel != null){
					_controllerLevel.changeDarkWord ();
				} else if(_controllerLevelMom != null){
					_controllerLevelMom.changeDarkWord();
				} else {
					_controllerLevelPreJelena.changeDarkWord();
				}
				if (generalLigth != null) {
					// Dark intensity is 0.2 by default, or 0 when diferentDark is set; the normal
					// branch restores it to 1.
					if(!diferentDark){
						generalLigth.intensity = 0.2f;
					} else {
						generalLigth.intensity = 0;
					}
				}
				if (GameController.instance.currentLanguage == GameController.LanguageGame.ger) {
					Debug.Log ("<color=blue> activateFunction isDark idioma aleman </color>");
					if (_levelsManager.player.lockRight) {
						_levelsManager.player.lockRight = false;
					} 
					
					if (_levelsManager.player.lockLeft) {
						_levelsManager.player.lockLeft = false;
					}
					
					Debug.Log ("<color=blue> activateFunction isDark idioma aleman isColliding </color>");
					_levelsManager.player.detectCollision.restartCollisionFlags ();
				}
			}

			// Invoke finds cancelOverWord by name, so renaming that method breaks this delay; it
			// clears overWord on the player cached in initialize.
			Invoke ("cancelOverWord", 0.2f);
		}
		
		void cancelOverWord(){
			_player.overWord = null;
		}
	}
}
