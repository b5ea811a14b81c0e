/*
 * A word function that, once activated, adds one to the health of the scene's Player before
 * running the base activation. The player is looked up once, at initialization.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class AirAI : WordFunction {
		private Player _player;
		public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager){
			_player = FindObjectOfType<Player>();

			base.initialize(word,level,levelsManager);


		}
		public override void activateFunction(WordEntity returnEntity){
			Debug.Log ("Add Health");
			_player.health = _player.health + 1;
			base.activateFunction (returnEntity);
		}
	}
}
