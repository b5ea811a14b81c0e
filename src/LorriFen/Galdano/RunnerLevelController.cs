/*
 * Drives a side-scrolling runner level tied to the WordsLevel on the same object. It subscribes to
 * that level's lifecycle events in Awake and resets the runner and tutorial flags on initialize.
 * While movement is on, it scrolls the floor transforms each frame and wraps each one back by a
 * fixed distance. A shared _timeSpeed factor scales floor motion and, through
 * updateSpeedInElements, the runner and Masamba animation; the speed coroutines ease it toward 0
 * or 1. restartLevel and levelAchieved share one flag, so only the first of them reaches the
 * levels manager per run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public abstract class RunnerLevelController : MonoBehaviour
	{
		[SerializeField] protected PlayerRunner _playerRunner;
		[SerializeField] protected MasambaRunner _masamba;
		[SerializeField] protected float _wordSpeed;
		[SerializeField] protected float _floorReturnPosition;
		[SerializeField] protected float _floorReturnDistance;
		[SerializeField] protected Transform[] _floors;
		[SerializeField] protected float _floorSpeed;
		
		protected Player _mainPlayer;
		protected WordsLevel _level;
		protected bool _movementStarted;
		protected bool _stopedByTutorial;
		protected bool _firstTutorialActivated;
		protected bool _inDodgeTutorial;
		protected bool _inJumpTutorial;
		protected bool _inShotChandelierTutorial;

		private bool _levelFinalActionAssigned;

		protected TransformBackup[] backup;

		/// <summary>
		/// Filled once in Awake with the level's words that are not isNone; it stays empty for
		/// NO_WORDS levels.
		/// </summary>
		protected List<Word> _listColliderWords;
		
		
		public float floorSpeed { get { return _floorSpeed; } }
		public bool stopedByTutorial { get { return _stopedByTutorial; } }

		/// <summary>
		/// Multiplier on the floor speed and the element speeds: 1 is normal pace and 0 is frozen.
		/// </summary>
		protected float _timeSpeed = 1f;
		public float timeSpeed { get { return _timeSpeed; } }

		public bool inJumpTutorial { get { return _inJumpTutorial; } }
		public bool inDodgeTutorial { get { return _inDodgeTutorial; } }

		public bool movementStarted { get { return _movementStarted; } }
		public PlayerRunner playerRunner { get { return _playerRunner; } }

		public MasambaRunner masamba { get { return _masamba; } }

		public bool inShotChandelierTutorial { get { return _inShotChandelierTutorial; } }


		[System.Serializable]
		public class WordlinesRepeat
		{
			public Transform line;
			public Transform endLineIndicator;
			public bool movementEnabled{ get; set; }
			
		}

		/// <summary>
		/// GetComponent means WordsLevel must sit on the same GameObject, or the subscriptions
		/// below throw.
		/// </summary>
		protected void Awake()
		{
			_level = GetComponent<WordsLevel>();
			_level.initializeEvent += initialize;
			_level.finalizeEvent += finalize;
			_level.levelAchievedEvent += levelAchieved;
			_level.entitiesCreatedEvent += setExternalReferences;

			_listColliderWords = new List<Word>();
			if(_level.wordsLevelType != WordsLevel.WordsLevelType.NO_WORDS)
			{
				for(int i = 0; i < _level.wordList.Count; i ++)
				{
					if(!_level.wordList[i].isNone())
					{
						_listColliderWords.Add(_level.wordList[i]);
					}
				}
			}
		}

		protected void setExternalReferences(WordsLevel level)
		{
			_level.entitiesCreatedEvent -= setExternalReferences;
		}

		/// <summary>
		/// Unlike the public parameterless overload, this event handler drops the initialize,
		/// finalize and achieved subscriptions, so the controller stops reacting once the level is
		/// done.
		/// </summary>
		void levelAchieved(WordsLevel level)
		{
			_level.showEventHandlers();

			_level.initializeEvent -= initialize;
			_level.finalizeEvent -= finalize;
			_level.levelAchievedEvent -= levelAchieved;

		}

		protected virtual void initialize(WordsLevel level)
		{
			_playerRunner.initialize(this);
			_mainPlayer = _level.levelsManager.player;
			_mainPlayer.gameObject.SetActive(false);
			_movementStarted = false;
			_stopedByTutorial = false;
			_timeSpeed = 1f;
			_firstTutorialActivated = false;
			_inDodgeTutorial = false;
			_inJumpTutorial = false;
			// Cleared here so the next run can again call restartLevel or levelAchieved once.
			_levelFinalActionAssigned = false;
		}		
		protected virtual void finalize(WordsLevel level)
		{
			_movementStarted = false;
			_playerRunner.finalize();
			_masamba.finalize();

			// Restores speed 1 in the runner and the Masamba animator, since a tutorial slowdown
			// may have left it near 0.
			updateSpeedInElements(1f);
			CancelInvoke();
			StopAllCoroutines();
		}

		protected void Update()
		{
			if(!_movementStarted) return;

			for(int i = 0; i < _floors.Length; i ++)
			{
				// With _timeSpeed 0.5 and _floorSpeed -10, the floor moves 5 units per second
				// along its local x.
				_floors[i].Translate(_floorSpeed * _timeSpeed * Time.deltaTime, 0, 0);

				// A floor past the return point is shifted by _floorReturnDistance in one step, so
				// the floors loop endlessly; subclasses hear about it through floorTranslated.
				if(_floors[i].position.x < _floorReturnPosition)
				{
					_floors[i].Translate(_floorReturnDistance, 0, 0);
					floorTranslated(i);
				}
			}
		}
		#region virtual Methods
		protected virtual void floorTranslated(int floorIndex)
		{

		}

		#endregion

		protected void updateColliderWords()
		{
			for(int i = 0; i < _listColliderWords.Count; i ++)
			{
				if(_listColliderWords[i].gameObject.activeInHierarchy)
				{
					_listColliderWords[i].setToInitialLocalPosition();
				}
			}
		}
		#region TIME CONTROL
		
		protected IEnumerator speedDownTimeCoroutine()
		{
			if(_stopedByTutorial) yield return null;
			_stopedByTutorial = true;
			WaitForSeconds waitTime = new WaitForSeconds(.1f);
			// Each step eases a fraction deltaTime*15 toward 0 and then waits 0.1 s; with
			// deltaTime 0.02, speed goes 1, 0.7, 0.49 and so on until it is no longer above 0.01,
			// and then it is snapped to 0.
			while(_timeSpeed > .01f)
			{
				_timeSpeed = Mathf.Lerp(_timeSpeed, 0f, Time.deltaTime * 15);
				updateSpeedInElements(_timeSpeed);
				yield return waitTime;
			}
			_timeSpeed = 0f;
			updateSpeedInElements(_timeSpeed);
		}
		protected IEnumerator speedUpTimeCoroutine()
		{
			if(!_stopedByTutorial) yield return null;
			_stopedByTutorial = false;
			WaitForSeconds waitTime = new WaitForSeconds(.1f);
			// Same easing toward 1 with factor deltaTime*10, stopping at 0.99 and snapping to
			// exactly 1.
			while(_timeSpeed < .99f)
			{
				_timeSpeed = Mathf.Lerp(_timeSpeed, 1f, Time.deltaTime * 10);
				updateSpeedInElements(_timeSpeed);
				yield return waitTime;
			}
			_timeSpeed = 1f;
			updateSpeedInElements(_timeSpeed);
		}
		
		protected virtual void updateSpeedInElements(float timeSpeed)
		{
			_playerRunner.setLevelTimerSpeed(timeSpeed);
			_masamba.animator.speed = timeSpeed;
		}
		#endregion
		
		public void startMoving()
		{
			Debug.Log("start moving");
			_movementStarted = true;
			_masamba.startRunning();
		}

		/// <summary>
		/// The shared _levelFinalActionAssigned flag makes restart and next-level mutually
		/// exclusive: whichever is called first wins until initialize clears the flag.
		/// </summary>
		public virtual void restartLevel()
		{
			if(_levelFinalActionAssigned) return;
			_levelFinalActionAssigned = true;	
			_level.levelsManager.restartLevel();
		}
		
		public void levelAchieved()
		{
			if(_levelFinalActionAssigned) return;
			_levelFinalActionAssigned = true;
			_level.levelsManager.activeNextLevel();
		}
		
		public void enablePlayerSniperMode(bool enable)
		{
			_playerRunner.enableSniperMode(enable);
		}
		public virtual void restartLevelByFalling()
		{
		}
	}

}
