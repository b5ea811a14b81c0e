/*
 * Initializes the assigned dragon whenever the WordsLevel on the same object raises its initialize
 * event. Both handlers are unsubscribed when the level is achieved, so later initializations no
 * longer reach the dragon.
 */
using UnityEngine;
using LorriFen.Galdano;

public class AlgernonSecondFightLevelController : MonoBehaviour
{
	public Dragon dragon;

	private WordsLevel _level;

	private void Awake()
	{
		this._level = GetComponent<WordsLevel>();
		
		this._level.initializeEvent += initialize;
		this._level.levelAchievedEvent += levelAchieved;
	}

	private void initialize(WordsLevel level)
	{
		this.dragon.initialize ();
	}

	private void levelAchieved(WordsLevel level)
	{
		this._level.initializeEvent -= initialize;
		this._level.levelAchievedEvent -= levelAchieved;
	}
}
