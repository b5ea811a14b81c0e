/*
 * Unlocks achievement 4 if Murdock dies before the torch word is activated in the current attempt.
 * The torch flag is reset on each initialize, set by the word's activation event, and read by the
 * boss's death delegate, which is cleared when the level is achieved.
 */
using UnityEngine;
using LorriFen.Galdano;

public class MurdockLevel3Controller : MonoBehaviour
{
	[SerializeField] private Word _torchWord;
	[SerializeField] private Boss _murdock;

    private WordsLevel _level;
    private bool _torchWordActivated;

    private void Awake()
	{
		this._level = GetComponent<WordsLevel>();

        this._level.initializeEvent += initialized;
		this._level.levelAchievedEvent += achieved;
		this._torchWord.wordActivatedEvent += wordActivated;
        // deathDelegate is assigned rather than added to, so this replaces any handler set on the
        // boss before.
        this._murdock.deathDelegate = murdockKilled;
	}

    private void initialized(WordsLevel level)
    {
        this._torchWordActivated = false;
    }

    private void achieved(WordsLevel level)
	{
		this._level.levelAchievedEvent -= achieved;
		this._torchWord.wordActivatedEvent -= wordActivated;
		this._torchWord.wordActivatedEvent -= wordActivated;
		this._murdock.deathDelegate = null;
	}

	private void wordActivated(Word word)
	{
        this._torchWordActivated = true;
	}

	private void murdockKilled()
	{
		Debug.Log("<color=red>murdockKilled</color>");
		if(!this._torchWordActivated)
		{
            GameController.instance.achievementsManager.unlockAchievement(4);
		}
	}
}
