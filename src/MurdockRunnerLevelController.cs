/*
 * Drives a runner level in which strips of words scroll past the player in stages, and short
 * tutorials slow time until the player acts. Awake wires the player, Masamba and detector
 * callbacks, lays out the opening word lines and snapshots key transforms. initialize resets flags
 * and runs a timed intro before movement starts. Update scrolls the active line groups each frame,
 * and each call from the ice bear runner swaps the looping group for the next one. Each tutorial
 * starts the slow-down coroutine on a detector hit and the speed-up coroutine on the matching
 * player action, and finalize restores the snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

public class MurdockRunnerLevelController : RunnerLevelController
{
	/// <summary>
	/// Its position is where new line groups are laid out, and its x decides which line a new group
	/// attaches behind.
	/// </summary>
	[SerializeField]
	private Transform _firstLineIndicator;

	/// <summary>
	/// A line wraps or retires once its end marker's x falls below this marker's x.
	/// </summary>
	[SerializeField]
	private Transform _endOfLineMovement;

	[SerializeField]
	private WordlinesRepeat _firstLine;

	/// <summary>
	/// The second, third and final arrays are indexed directly at 0 and 1, so each needs at least
	/// two entries; each line of a pair takes turns trailing the other.
	/// </summary>
	[SerializeField]
	private WordlinesRepeat[] _secondLines;

    [SerializeField]
    private WordlinesRepeat[] _thirdLines;

    [SerializeField]
	private WordlinesRepeat[] _finalLines;

	[SerializeField]
	private ColliderEventsController _playerWordDetector;

	[SerializeField]
	private ColliderEventsController _enemyWordDetector;

	[SerializeField]
	private ColliderEventsController _entityDetector;

	[SerializeField]
	private Word _crossbowWord;

	[SerializeField]
	private Word _arrowsWord;

	[SerializeField]
	private Word _ignitedWord;

	[SerializeField]
	private Word _beamWord;
    
    [SerializeField]
    private Word _chandeliers;

    [SerializeField]
    private Word _shotChandelier;

    private MurdockRunner 			_murdockRunner;
	private IceBearRunner 			_icebearRunner;
	private MurdockHorizontalBeam   _horizontalBeam;
	private MurdockVerticalBeam     _verticalbeam;

	/// <summary>
	/// Update moves only the groups whose flag is set; initialize restores the first and second
	/// groups to moving and the later ones to idle.
	/// </summary>
	private bool _firstLineMoving  = true;
	private bool _secondLinesMoving = true;
	private bool _secondLinesTransformed;
    private bool _thirdLinesTransformed;

    /// <summary>
    /// While a loop flag is set, the lines of that group wrap behind their partner; once it is
    /// cleared, each line is hidden as it passes the end marker.
    /// </summary>
    private bool _secondLinesLoopEnabled = true;
    private bool _thirdLinesLoopEnabled = true;

    private bool _thirdLinesMoving;
	private bool _finalLinesMoving;

    private bool _tutorialShotChandelier;

    /// <summary>
    /// Counts chandelier uses reported through addChandelierUse; initialize sets it back to zero.
    /// </summary>
    private int _useChandelier;

    protected void Awake()
	{
		base.Awake();

		// These handlers are assigned, not added, so they replace any callback already set on the
		// same object.
		_playerRunner.wordTakenHandler = wordTakenByPlayer;
		_playerRunner.dodgeHandler = playerDodgesBeam;

		_playerRunner.shotChandelierHandler = playerShotChandelier;

		_masamba.jumpHandler = masambaJumpIceberg;

        _murdockRunner = GetComponentInChildren<MurdockRunner>();
        _icebearRunner = GetComponentInChildren<IceBearRunner>();
        _icebearRunner.levelTextTransformationHandler = transformLevelText;
        _horizontalBeam = GetComponentInChildren<MurdockHorizontalBeam>();
		_verticalbeam = GetComponentInChildren<MurdockVerticalBeam>();

		_playerWordDetector.triggerEventHandler = playerWordDetected;
		_enemyWordDetector.triggerEventHandler = enemyWordDetected;
		_entityDetector.triggerEventHandler = entityDetected;

        // The snapshot is taken after the lines are laid out, so finalize returns them to this
        // starting layout.
        allocateInitialWordlines();
        saveTransformData();
    }

	/// <summary>
	/// Chains the first line and the two second lines end to end at the indicator's height: each
	/// line starts at the x of the previous line's end marker. The third and final lines start
	/// hidden.
	/// </summary>
	private void allocateInitialWordlines()
	{
		_firstLine.line.position = _firstLineIndicator.position;
		_firstLine.movementEnabled = true;

		Vector3 secondsLinesPos = _firstLineIndicator.position;
		secondsLinesPos.x = _firstLine.endLineIndicator.position.x;
		_secondLines[0].line.position = secondsLinesPos;
		_secondLines[0].movementEnabled = true;

		secondsLinesPos.x = _secondLines[0].endLineIndicator.position.x;
		_secondLines[1].line.position = secondsLinesPos;
		_secondLines[1].movementEnabled = true;

		_thirdLines[0].line.gameObject.SetActive(false);
		_thirdLines[1].line.gameObject.SetActive(false);

		_finalLines[0].line.gameObject.SetActive(false);
		_finalLines[1].line.gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets all stage and tutorial state so the level can be replayed after finalize; movement
	/// itself waits for showAppearBear.
	/// </summary>
	protected override void initialize(WordsLevel level)
	{
		Debug.Log("<color=purple>MurdockZombieLevelController.initialize</color>");
		base.initialize(level);

		_masamba.initialize(this);
		_masamba.enableInput(false);
		_icebearRunner.initialize(this);
		_murdockRunner.initialize(this);
		_playerRunner.enableSniperMode(false);
		_secondLinesTransformed = false;
		_thirdLinesTransformed = false;

		_firstLineMoving = true;
		_secondLinesMoving = true;
		_thirdLinesMoving = false;
		_finalLinesMoving = false;

		_secondLinesLoopEnabled = true;
		_thirdLinesLoopEnabled = true;

		_stopedByTutorial = false;
		_timeSpeed = 1.0f;
		_firstTutorialActivated = false;
		_tutorialShotChandelier = false;
		_inDodgeTutorial = false;
		_inJumpTutorial = false;
		_inShotChandelierTutorial = false;

		StartCoroutine(showAppearBear());

		_useChandelier = 0;
    }

	/// <summary>
	/// Intro timeline: a 2 s wait, a camera zoom toward a point offset from the bear, the bear 1 s
	/// later, Murdock 1 s after that, then 3.8 s later the lines start moving and Masamba gets
	/// input and physics, about 7.8 s in total.
	/// </summary>
	private IEnumerator showAppearBear()
	{
		yield return new WaitForSeconds(2.0f);

		Camera.main.GetComponent<CameraWordsLevel>().zoomToPointEffect(
			new Vector3(_icebearRunner.transform.position.x + 50.0f, _icebearRunner.transform.position.y, _icebearRunner.transform.position.z - 1700.0f)
			, 3.0f, 2.0f, 3.00f);
		yield return new WaitForSeconds(1.0f);

		_icebearRunner.showIceBearRunner(true);
		_icebearRunner.showAppear();
		yield return new WaitForSeconds(1.0f);
		_murdockRunner.showMurdockRunner(true);

		yield return new WaitForSeconds(3.8f);
		startMoving();
		_masamba.enableInput(true);
        _masamba.GetComponent<Rigidbody2D>().isKinematic = false;
	}

	protected override void finalize(WordsLevel level)
	{
		base.finalize(level);
		_murdockRunner.finalize();
        _icebearRunner.finalize();

		// Third and final lines are not in the snapshot, because enableThirdLines and
		// enableFinalLines recompute their positions each time.
		restartLinesSetup();
        loadTransformData();
	}

	private void restartLinesSetup()
	{
		_firstLine.line.gameObject.SetActive(true);
		_firstLine.movementEnabled = true;

		_secondLines[0].line.gameObject.SetActive(true);
		_secondLines[0].movementEnabled = true;

		_secondLines[1].line.gameObject.SetActive(true);
		_secondLines[1].movementEnabled = true;

		_thirdLines[0].line.gameObject.SetActive(false);
		_thirdLines[0].movementEnabled = true;

		_thirdLines[1].line.gameObject.SetActive(false);
		_thirdLines[1].movementEnabled = true;

		_finalLines[0].line.gameObject.SetActive(false);
		_finalLines[0].movementEnabled = true;

		_finalLines[1].line.gameObject.SetActive(false);
		_finalLines[1].movementEnabled = true;
	}

	protected void Update()
	{
		base.Update();
        // Nothing scrolls until startMoving has run. Each moving line shifts by _wordSpeed *
        // _timeSpeed * Time.deltaTime along x, so a lower _timeSpeed slows the words too.
        if(!_movementStarted)
        {
            return;
        }

		if(_firstLineMoving)
		{
			_firstLine.line.Translate(_wordSpeed * _timeSpeed * Time.deltaTime, 0, 0);
			// The first line never wraps; it is hidden once it passes the end marker.
			if(_firstLine.endLineIndicator.position.x < _endOfLineMovement.position.x)
			{
				_firstLineMoving = false;
				_firstLine.line.gameObject.SetActive(false);
			}
		}

		if(_secondLinesMoving)
		{
			for (int i = 0; i < _secondLines.Length; ++i)
			{
				if(_secondLines[i].movementEnabled)
				{
					_secondLines[i].line.Translate(_wordSpeed * _timeSpeed * Time.deltaTime, 0, 0);
					if(_secondLinesLoopEnabled)
					{
						if(_secondLines[i].endLineIndicator.position.x < _endOfLineMovement.position.x)
						{
							Vector3 newPos = i == 0 ? _secondLines[1].endLineIndicator.position : _secondLines[0].endLineIndicator.position;
							newPos.y = _secondLines[i].line.transform.position.y;
							newPos.z = _secondLines[i].line.transform.position.z;
							_secondLines[i].line.transform.position = newPos;
						}
					}
					else
					{
						if(_secondLines[i].endLineIndicator.position.x < _endOfLineMovement.position.x)
						{
							_secondLines[i].line.gameObject.SetActive(false);
							_secondLines[i].movementEnabled = false;
							// The group is dropped from Update only after both lines have run off.
							if(!_secondLines[0].movementEnabled && !_secondLines[1].movementEnabled)
							{
								_secondLinesMoving = false;
							}
						}
					}
				}
			}
		}

		// Third lines follow the same wrap-then-retire rules as the second lines, switched by
		// _thirdLinesLoopEnabled.
		if(_thirdLinesMoving)
		{
			for (int i = 0; i < _secondLines.Length; ++i)
			{
				if(_thirdLines[i].movementEnabled)
				{
					_thirdLines[i].line.Translate(_wordSpeed * _timeSpeed * Time.deltaTime, 0, 0);
					if(_thirdLinesLoopEnabled)
					{
						if(_thirdLines[i].endLineIndicator.position.x < _endOfLineMovement.position.x)
						{
							Vector3 newPos = i == 0 ? _thirdLines[1].endLineIndicator.position : _thirdLines[0].endLineIndicator.position;
							newPos.y = _thirdLines[i].line.transform.position.y;
							newPos.z = _thirdLines[i].line.transform.position.z;
							_thirdLines[i].line.transform.position = newPos;
						}
					}
					else
					{
						if (_thirdLines[i].endLineIndicator.position.x < _endOfLineMovement.position.x)
						{
							_thirdLines[i].line.gameObject.SetActive(false);
							_thirdLines[i].movementEnabled = false;
							if (!_thirdLines[0].movementEnabled && !_thirdLines[1].movementEnabled)
							{
								_thirdLinesMoving = false;
							}
						}
					}
				}
			}
		}

		if(_finalLinesMoving)
		{
			// Final lines have no loop flag and keep wrapping for as long as the level runs.
			for (int i = 0; i < _finalLines.Length; ++i)
			{
				if(_finalLines[i].movementEnabled)
				{
					_finalLines[i].line.Translate(_wordSpeed * _timeSpeed * Time.deltaTime, 0, 0);
					if(_finalLines[i].endLineIndicator.position.x < _endOfLineMovement.position.x)
					{
						Vector3 newPos = i == 0 ? _finalLines[1].endLineIndicator.position : _finalLines[0].endLineIndicator.position;
						newPos.y = _finalLines[i].line.transform.position.y;
						newPos.z = _finalLines[i].line.transform.position.z;
						_finalLines[i].line.transform.position = newPos;
					}
				}
			}
		}

		updateColliderWords();
	}

	/// <summary>
	/// The first call retires the looping second lines and starts the third group. The second call
	/// does the same for the third group and starts the final lines; later calls change nothing.
	/// </summary>
	private void transformLevelText()
	{
		if(!_secondLinesTransformed)
		{
			_secondLinesLoopEnabled = false;
			enableThirdLines();
		}
		else if(!_thirdLinesTransformed)
		{
			_thirdLinesLoopEnabled = false;
			enableFinalLines();
		}
	}

	private void enableThirdLines()
	{
		int movingLine = _secondLines[0].line.position.x < _secondLines[1].line.position.x ? 0 : 1;
		int staticLine = movingLine == 0 ? 1 : 0;

		int finalLine = staticLine;
		if(_secondLines[movingLine].endLineIndicator.position.x >= _firstLineIndicator.position.x)
		{
			finalLine = movingLine;
			_secondLines[staticLine].line.gameObject.SetActive(false);
			_secondLines[staticLine].movementEnabled = false;
		}

		Vector3 thirdLinesPos = _firstLineIndicator.position;
		thirdLinesPos.x = _secondLines[finalLine].endLineIndicator.position.x;
		_thirdLines[0].line.position = thirdLinesPos;
		_thirdLines[0].movementEnabled = true;
		_thirdLines[0].line.gameObject.SetActive(true);

		thirdLinesPos.x = _thirdLines[0].endLineIndicator.position.x;
		_thirdLines[1].line.position = thirdLinesPos;
		_thirdLines[1].movementEnabled = true;
		_thirdLines[1].line.gameObject.SetActive(true);
		_thirdLinesMoving = true;
		_secondLinesTransformed = true;
    }

	private void enableFinalLines()
	{
		// Same attachment rule as enableThirdLines, applied to the third lines to place the final
		// pair.
		int movingLine = _thirdLines[0].line.position.x < _thirdLines[1].line.position.x ? 0 : 1;
		int staticLine = movingLine == 0 ? 1 : 0;

		int finalLine = staticLine;
		if (_thirdLines[movingLine].endLineIndicator.position.x >= _firstLineIndicator.position.x)
		{
			finalLine = movingLine;
			_thirdLines[staticLine].line.gameObject.SetActive(false);
			_thirdLines[staticLine].movementEnabled = false;
		}

		Vector3 finalLinesPos = _firstLineIndicator.position;
		finalLinesPos.x = _thirdLines[finalLine].endLineIndicator.position.x;
		_finalLines[0].line.position = finalLinesPos;
		_finalLines[0].movementEnabled = true;
		_finalLines[0].line.gameObject.SetActive(true);

		finalLinesPos.x = _finalLines[0].endLineIndicator.position.x;
		_finalLines[1].line.position = finalLinesPos;
		_finalLines[1].movementEnabled = true;
		_finalLines[1].line.gameObject.SetActive(true);
		_finalLinesMoving = true;
		_thirdLinesTransformed = true;
	}

	/// <summary>
	/// Keeps the character, beam and both vertical-beam animators in step with the level's time
	/// scale.
	/// </summary>
	protected override void updateSpeedInElements(float timeSpeed)
	{
		base.updateSpeedInElements(timeSpeed);
		_murdockRunner.animator.speed = timeSpeed;
		_icebearRunner.animator.speed = timeSpeed;
		_horizontalBeam.animator.speed = timeSpeed;
		_verticalbeam.animators[0].speed = _verticalbeam.animators[1].speed = timeSpeed;
	}

	private void playerWordDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{
		// Only entries of objects tagged Word count. Reaching any of the four item words slows
		// time until wordTakenByPlayer sees one of them taken.
		if (!onEnter || hitObject.tag != "Word")
		{
			return;
		}

		Word word = hitObject.GetComponent<Word>();
		if (word == _crossbowWord || word == _arrowsWord || word == _ignitedWord || word == _chandeliers)
		{
			// StopCoroutine with a string only stops coroutines that were started by that name, so
			// every start in this class uses the name.
			StopCoroutine("speedUpTimeCoroutine");
			StartCoroutine("speedDownTimeCoroutine");
		}

        // Runs once per initialize, and blocks the player's down move until playerShotChandelier.
        if(!_tutorialShotChandelier && word == _shotChandelier)
        {
            StopCoroutine("speedUpTimeCoroutine");
            StartCoroutine("speedDownTimeCoroutine");
            _tutorialShotChandelier = true;
            _inShotChandelierTutorial = true;
            _playerRunner.canDown = false;
        }
    }

	private void wordTakenByPlayer(Word wordTaken)
	{
		if (wordTaken == _crossbowWord || wordTaken == _arrowsWord || wordTaken == _ignitedWord || wordTaken == _chandeliers)
		{
			StopCoroutine("speedDownTimeCoroutine");
			StartCoroutine("speedUpTimeCoroutine");
		}
	}

	/// <summary>
	/// Started by the first WordEntity detection; Masamba's defense collider stays off while a jump
	/// is expected.
	/// </summary>
	private void slowTimeInJumpTutorial()
	{
		StopCoroutine("speedUpTimeCoroutine");
		StartCoroutine("speedDownTimeCoroutine");
		_masamba.enableDefenseCollider(false);
		_inJumpTutorial = true;
	}

	private void masambaJumpIceberg()
	{
		// Only a jump made during the jump tutorial counts; the defense collider comes back 2 s
		// later.
		if(!_inJumpTutorial)
		{
			return;
		}

		_inJumpTutorial = false;
		StopCoroutine("speedDownTimeCoroutine");
		StartCoroutine("speedUpTimeCoroutine");

		Invoke("enableMasambaDefenseCollider", 2.0f);
	}

	private void enableMasambaDefenseCollider()
	{
		_masamba.enableDefenseCollider(true);
	}

	private void enemyWordDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{
		if (!onEnter || hitObject.tag != "Word")
		{
			return;
		}

		Word word = hitObject.GetComponent<Word>();
		// The dodge tutorial starts only if the player is not already dodging when the beam word
		// reaches the enemy detector.
		if(word == _beamWord && !_playerRunner.isDodging)
		{
			_inDodgeTutorial = true;
			StopCoroutine("speedUpTimeCoroutine");
			StartCoroutine("speedDownTimeCoroutine");
		}
	}

	private void playerDodgesBeam()
	{
		_inDodgeTutorial = false;
		StopCoroutine("speedDownTimeCoroutine");
		StartCoroutine("speedUpTimeCoroutine");
	}

	/// <summary>
	/// Restores time speed and the down move, and leaves _tutorialShotChandelier set so the
	/// tutorial does not trigger again.
	/// </summary>
	public void playerShotChandelier()
	{
        _tutorialShotChandelier = true;
        _inShotChandelierTutorial = false;
        StopCoroutine("speedDownTimeCoroutine");
        StartCoroutine("speedUpTimeCoroutine");
        _playerRunner.canDown = true;
    }

	private void entityDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{
		// _firstTutorialActivated makes this fire only for the first WordEntity after each
		// initialize.
		if (!onEnter || hitObject.tag != "WordEntity" || _firstTutorialActivated)
		{
			return;
		}
		_firstTutorialActivated = true;
		slowTimeInJumpTutorial();
	}

    /// <summary>
    /// Fills slots in a fixed order: first line, each second line, each floor, then player,
    /// Murdock, Masamba and ice bear. With two second lines and three floors it uses slots 0 to 9
    /// of the 30.
    /// </summary>
    private void saveTransformData()
    {
        int data;
        backup = new LorriFen.Galdano.TransformBackup[30];
        data = 0;
        backup[data] = new LorriFen.Galdano.TransformBackup(_firstLine.line);

        for (int i = 0; i < _secondLines.Length; ++i)
        {
            backup[++data] = new LorriFen.Galdano.TransformBackup(_secondLines[i].line);
        }

        for (int i = 0; i < _floors.Length; ++i)
        {
            backup[++data] = new LorriFen.Galdano.TransformBackup(_floors[i]);
        }

        backup[++data] = new LorriFen.Galdano.TransformBackup(_playerRunner.transform);
        backup[++data] = new LorriFen.Galdano.TransformBackup(_murdockRunner.transform);
        backup[++data] = new LorriFen.Galdano.TransformBackup(_masamba.transform);
        backup[++data] = new LorriFen.Galdano.TransformBackup(_icebearRunner.transform);
    }

    /// <summary>
    /// Reads slots in exactly the order saveTransformData wrote them. Changing one method without
    /// the other pastes transforms onto the wrong objects.
    /// </summary>
    private void loadTransformData()
    {
        int data = 0;
        backup[data].pasteTransformData(_firstLine.line);
        for (int i = 0; i < _secondLines.Length; ++i)
        {
            backup[++data].pasteTransformData(_secondLines[i].line);
        }

        for (int i = 0; i < _floors.Length; ++i)
        {
            backup[++data].pasteTransformData(_floors[i]);
        }

        backup[++data].pasteTransformData(_playerRunner.transform);
        backup[++data].pasteTransformData(_murdockRunner.transform);
        backup[++data].pasteTransformData(_masamba.transform);
        backup[++data].pasteTransformData(_icebearRunner.transform);
    }

    public void tryToAchivement()
    {
        // Achievement 5 needs exactly one recorded chandelier use, while achievement 6 is unlocked
        // on any call that finds it still locked.
        if (!GameController.instance.achievementsManager.isAchievementUnlocked(5) && _useChandelier == 1)
        { 
          GameController.instance.achievementsManager.unlockAchievement(5);
        }

        if(!GameController.instance.achievementsManager.isAchievementUnlocked(6))
        {
            GameController.instance.achievementsManager.unlockAchievement(6);
        }
    }

    public void addChandelierUse()
    {
        _useChandelier = _useChandelier + 1;
        Debug.Log("<color=blue>Añade un uso mas al chandelier </color>" + _useChandelier);
    }
}
