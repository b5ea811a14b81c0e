/*
 * Prepares a word level for a cut-scene once the sibling WordsLevel raises its initialize event.
 * It unsubscribes at once, lifts the player 100 units, makes every activable word glow, and marks
 * the player as in a cut-scene with jumping and dashing turned off.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
public class InitCutScene : MonoBehaviour {

	private WordsLevel _level;
	private PlayerBase _playerBase;

	private void Awake(){
		_level = GetComponent<WordsLevel>();
		_level.initializeEvent += initialize;

		Debug.Log ("<color=blue> InitCutScene.Awake. </color>");
	}

	private void initialize(WordsLevel level)
	{
		// Unsubscribing first ensures the setup runs only once even if the event fires again.
		_level.initializeEvent -= initialize;

		_level.levelsManager.player.transform.Translate(0f,100f,0f);

		for ( int i =0; i < _level.wordList.Count; i++ )
		{
			if(_level.wordList[i].isActivable() ){
				_level.wordList[i].effects.showGlowingEffect (true, 0f);
			}
		}

		level.levelsManager.player.isCutScene = true;
		level.levelsManager.player.canJump = false;
		level.levelsManager.player.canDash = false;
	}
}
}
