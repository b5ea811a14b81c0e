/*
 * Controls a jester that takes a potion from the player in two stages. In NORMAL only use index 0
 * is accepted, and the potion's state decides the outcome; in SLEEP only index 1 is accepted, and
 * it slides the blocker and sensor aside. During a use, the stopPlayer coroutine turns off the
 * player's movement, dash and flip each frame. This lasts until the process button disappears
 * before completion, two seconds pass, or the use resolves. _tempAnimIndex picks the substate for
 * the USE_START, USE_COMPLETED and IDLE animations and advances with completed uses. A wrong
 * potion sets a failure flag, may unlock an achievement, and restarts the level after a fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
public class JesterHelpAI : ArtifactAI
{
	private enum stateJester
	{
		NORMAL,
		SLEEP
	}
	private stateJester _currentState;
	/// <summary>
	/// Seconds between a wrong potion and the start of the killPlayer fade.
	/// </summary>
	private float _timeToRestar=5f;
	/// <summary>
	/// Its local position is saved in Awake, pushed aside by moveColBlock, and restored in
	/// finalize.
	/// </summary>
	public GameObject blockerPlayer;
	private PotionFinal _potion;
	private PlayerBase _playerBase;
	private bool _stopPlayer;
	private Vector3 _initBlockPos;
	private Vector3 _initBlockPosSensor;
	private WordsLevelsManager _wordsManage;
	/// <summary>
	/// One flag per failure kind: index 0 for bilis, 1 for seed, and 2 shared by excessive and
	/// insufficient. tryToDoAchivment unlocks achievement 13 once all three are set.
	/// </summary>
	private bool[] listDeathJester = new bool[3];
	private DoorScenary _door;
	private Fade _fade;
	private Ingredients _ingredients;
	/// <summary>
	/// Substate used for the USE_START, USE_COMPLETED and IDLE animations; it starts at 0 and
	/// finalize resets it to 0.
	/// </summary>
	private int _tempAnimIndex;

	public override void initialize()
	{
		base.initialize();
		_wordsManage = WordsLevelsManager.getInstance();
		_fade					= Camera.main.GetComponent<Fade>();
		// The Ingredients component comes from the level's first independent entity.
		_ingredients			= _entity.word.level.independentEntity[0].GetComponent<Ingredients>();
	}

	protected override void Awake()
	{
		base.Awake();
		// Starting positions are captured here so finalize can undo the shift made by
		// moveColBlock.
		_initBlockPos = blockerPlayer.transform.localPosition;
		_initBlockPosSensor = _entity.sensor[0].transform.localPosition;
	}

	public override void finalize()
	{
		base.finalize();
		_currentState = stateJester.NORMAL; 
		blockerPlayer.transform.localPosition = _initBlockPos;
		_entity.sensor[0].transform.localPosition = _initBlockPosSensor;
		_tempAnimIndex = 0;
	}

	/**
	 * _useIndex: -1 = no using type, 0 = use in level 2, 1 = use in level 3
	 */
	public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null)
	{
		_player = user;
		_playerBase = (PlayerBase)_player;
		_playerCompletedUse = false;

		// Validation uses the current substate, while canUse always checks substate 0, so the two
		// checks can differ once _tempAnimIndex has advanced.
		if(_statesMachine.validateStateTransition(WordEntityState.USE_START, _tempAnimIndex))
		{
			_currentUseIndex = useIndex;

			// Same step countdown as other artifacts: the use counts as completed only when the
			// remaining steps reach zero or below.
			if(_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS)
			{
				_usingData[_currentUseIndex].currentUsingSteps--;
				if(_usingData[_currentUseIndex].currentUsingSteps <= 0)
				{
					_playerCompletedUse = true;
				}
			}
			
			proposeNextState(WordEntityState.USE_START, _tempAnimIndex);

			// Input is turned off on both the Player and its PlayerBase, and the coroutine then
			// keeps it off frame by frame.
			_player.activeMovement(false);
			_playerBase.activeDash(false);
			_playerBase.activeMovement(false);
			_playerBase.activeFlip(false);
			_stopPlayer = true;
			StartCoroutine(stopPlayer());

			// After 2 s, cancelPlayer clears _stopPlayer, which ends the coroutine's loop and
			// restores input at its next check.
			Invoke("cancelPlayer", 2f);
			return true;
		}

		return false;
	}

	void cancelPlayer()
	{
		if(_stopPlayer)
		{
			_stopPlayer = false;
		}
	}

	IEnumerator stopPlayer()
	{
		// If the process button goes away before the use completed, resetPlayer ends the hold
		// early. Otherwise input is turned off again each frame, and restored once the loop exits.
		while(_stopPlayer)
		{
			yield return new WaitForEndOfFrame();

			if(!_player.showingProcessButton && !_playerCompletedUse)
			{
				resetPlayer();
			}

			_playerBase.activeDash(false);
			_playerBase.activeMovement(false);
			_playerBase.activeFlip(false);

		}
		_player.activeMovement(true);
		_playerBase.activeDash(true);
		_playerBase.activeMovement(true);
		_playerBase.activeFlip(true);
	}

	void resetPlayer()
	{
		_stopPlayer = false;
		// StopAllCoroutines also kills the running stopPlayer loop before it can reach its own
		// restore code, so input is restored here instead.
		StopAllCoroutines();
		_player.activeMovement(true);
		_playerBase.activeDash(true);
		_playerBase.activeMovement(true);
		_playerBase.activeFlip(true);
	}


	public override bool canUse(int useIndex)
	{
		// Index 0 is usable only in NORMAL and index 1 only in SLEEP; any other pairing returns
		// false.
		if(_currentState == stateJester.NORMAL && useIndex == 0)
		{
			return _statesMachine.validateStateTransition(WordEntityState.USE_START, 0);
		}
		else if(_currentState == stateJester.SLEEP && useIndex == 1)
		{
			return _statesMachine.validateStateTransition(WordEntityState.USE_START, 0);
		}
		return false;
	}

	// when the use started animation has been completed
	public override void startUseFinalized()
	{
		if(currentState != WordEntityState.USE_START)
		{
			return; // the entity use process was canceled
		}

		if(_playerCompletedUse)
		{
			// The potion is read from the player's hand item. In NORMAL, with a potion past
			// INITPOTION and substate 0, selectAnimation replaces the substate.
			_potion = _player.currentHandItem.GetComponent<PotionFinal>();
			if(_currentState == stateJester.NORMAL && _potion.currentStatePotion != PotionFinal.statePotion.INITPOTION && _tempAnimIndex == 0 )
			{
				
				selectAnimation();
			}

			proposeNextState(WordEntityState.USE_COMPLETED, _tempAnimIndex);

			// Advances 0 to 1 and 1 to 2; values set by selectAnimation stay. For example, a
			// PERFECT potion at substate 0 becomes 1 in selectAnimation, plays USE_COMPLETED with
			// 1, then advances to 2 here.
			if(_tempAnimIndex == 0)
			{
				_tempAnimIndex = 1;
			}
			else if(_tempAnimIndex == 1)
			{
				_tempAnimIndex = 2;
			}


			// NORMAL settles the outcome from the potion. SLEEP moves the blocker away, unlocks
			// the player's directions and discards the hand item.
			if(_currentState == stateJester.NORMAL)
			{
				_player.activeMovement(false);
				_playerBase.activeDash(false);
				_playerBase.activeMovement(false);
				_playerBase.activeFlip(false);
				selectPrize();
			}
			else
			{
				_stopPlayer = false;
				StopAllCoroutines();
				StartCoroutine(moveColBlock());
				_playerBase.lockLeft	= false;
				_playerBase.lockRight	= false;
				_playerBase.canMove	= true;
				_player.activeMovement(true);
				_playerBase.activeDash(true);
				_playerBase.activeMovement(true);
				_playerBase.activeFlip(true);
				_playerBase.discardHandItem();
			}


		}
		else
		{
			// A failed use stops the hold and releases the player, also turning down and attack
			// back on.
			proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
			_stopPlayer = false;
			StopAllCoroutines();
			_playerBase.activeDash(true);
			_playerBase.activeMovement(true);
			_playerBase.activeFlip(true);
			_playerBase.activeDown(true);
			_playerBase.activeAttack(true);
			Debug.Log("Cancelo el uso del artifact");
		}
		_playerCompletedUse = false;

	}


	IEnumerator moveColBlock()
	{
		var tempTrans = blockerPlayer.transform;
		var tempTrans2 = _entity.sensor[0].transform;
		// Moves the blocker and sensor 100 local units per frame until the blocker is at least 200
		// past its start, so from the start position it takes two frames.
		while(tempTrans.localPosition.x < (_initBlockPos.x + 200f))
		{
			yield return new WaitForEndOfFrame();
			tempTrans.localPosition		= new Vector3(tempTrans.localPosition.x + 1 * 100, tempTrans.localPosition.y, tempTrans.localPosition.z);
			tempTrans2.localPosition	= new Vector3(tempTrans2.localPosition.x + 1 * 100, tempTrans2.localPosition.y, tempTrans2.localPosition.z);
		}
	}


	void selectAnimation()
	{
		// Maps potion state to substate: BADBILIS 4, BADSEED 5, EXCESSIVE 3, and INSUFFICIENT and
		// PERFECT 1; any other state keeps the current value.
		switch(_potion.currentStatePotion)
		{
		case PotionFinal.statePotion.BADBILIS:
				_tempAnimIndex = 4;
				break;

			case PotionFinal.statePotion.BADSEED:
				_tempAnimIndex = 5;
				break;

			case PotionFinal.statePotion.EXCESSIVE:
				_tempAnimIndex = 3;
				break;

			case PotionFinal.statePotion.INSUFFICIENT:
				_tempAnimIndex = 1;
				break;

			case PotionFinal.statePotion.PERFECT:
				_tempAnimIndex = 1;
				break;

			default:
				break;

		}
	}

	private void selectPrize()
	{
		// The input hold is stopped first. Only the PERFECT branch turns input back on; the wrong
		// potions schedule killPlayer after _timeToRestar seconds.
		_stopPlayer = false;
		StopAllCoroutines();
		switch(_potion.currentStatePotion)
		{
			case PotionFinal.statePotion.BADBILIS:
				Debug.Log("<color=blue> hizo mal y coloco bilis</color>");
				listDeathJester[0] = true;
				tryToDoAchivment();
				_ingredients.resetImg();
				_playerBase.discardHandItem();
				Invoke ("killPlayer", _timeToRestar);
				break;
		
			case PotionFinal.statePotion.BADSEED:
				Debug.Log("<color=blue> hizo mal y coloco seed</color>");
				listDeathJester[1] = true;
				tryToDoAchivment();
				_ingredients.resetImg();
				_playerBase.discardHandItem();
				Invoke ("killPlayer", _timeToRestar);
				_ingredients.resetImg();
				_playerBase.discardHandItem();
				break;
		
			case PotionFinal.statePotion.EXCESSIVE:
				Debug.Log("<color=blue> hizo mal y coloco exceso</color>");
				listDeathJester[2] = true;
				tryToDoAchivment();
				_ingredients.resetImg();
				_playerBase.discardHandItem();
				Invoke ("killPlayer", _timeToRestar);
				break;
		
			case PotionFinal.statePotion.INSUFFICIENT:
				Debug.Log("<color=blue> hizo mal y coloco insuficente</color>");
				listDeathJester[2] = true;
				tryToDoAchivment();
				_ingredients.resetImg();
				_playerBase.discardHandItem();
				Invoke ("killPlayer", _timeToRestar);
				break;
		
			case PotionFinal.statePotion.PERFECT:
				// PERFECT moves the jester to SLEEP, which makes index 1 the only usable index.
				_currentState = stateJester.SLEEP;
				_player.activeMovement(true);
				_playerBase.activeDash(true);
				_playerBase.activeMovement(true);
				_playerBase.activeFlip(true);
				_playerBase.discardHandItem();
				break;
		
		default:
			break;
		}	
	}

	void tryToDoAchivment()
	{
		int index = 0;
		// index stops at the first unset flag, so it reaches 3 only when all three flags are true.
		for(index = 0; index < listDeathJester.Length; index++)
		{	
			if(!listDeathJester[index])
			{
				break;
			}
		}
		if(index == 3 && !GameController.instance.achievementsManager.isAchievementUnlocked(13))
		{
			GameController.instance.achievementsManager.unlockAchievement(13);
		}
	}

	void killPlayer()
	{
		// Fades out and then calls afterFade, which restarts the level and fades back in;
		// afterResetFade then turns down movement back on.
		_fade.startFade(false, 5f, 0.1f, afterFade);
	}

	void afterFade()
	{
		Debug.Log("reset Jester fail");
		_fade.startFade(true, 2f, 0.5f, afterResetFade);
		_player.GetComponent<PlayerAppear>().showAppear(false);
		// The door is looked up in the scene at reset time and opened.
		_door = GameObject.FindObjectOfType<DoorScenary>();
		_door.openDoor();
		_playerBase.tutorialDetector.tutorial.SetActive(false);
		_playerBase.activeDash(true);
		_player.inActionZone = false;
		_wordsManage.restartLevel();
	}

	void afterResetFade()
	{
		_playerBase.activeDown(true);
	}

	protected override void animationCompletedEvent(string animationName)
	{
		// Returns to IDLE with _tempAnimIndex, so the substate chosen during use carries into
		// idle.
		switch(animationName)
		{
		case "appear":
		case "hurt":
		case "use_completed":
		case "use_failed":
		case "attack":
			proposeNextState(WordEntityState.IDLE, _tempAnimIndex);
			break;

		case "use_start":
			startUseFinalized();
			break;
			
		case "dying":
			proposeNextState(WordEntityState.DEAD, currentSubStateId);
			break;
		}
	}


}
}
