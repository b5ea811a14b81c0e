/*
 * Runs a two-phase runner level against a dragon by sliding groups of word lines along x each
 * frame and retiring or wrapping each line once its end marker passes _endOfLineMovement.
 * initialize switches off both dragon runners and then sets up the current phase. In the first
 * phase the first line and two second lines are laid end to end. gotoNextDragonPhase, called from
 * outside, moves to the second phase: the first and second lines give way to the third and final
 * lines, the camera pans, and the player gets a crossbow if their hand is empty. Per-group flags
 * set in setLevelPhaseSetup decide which groups Update moves. Touching or taking the crossbow word
 * stops one of the named time coroutines and starts the other.
 */
using UnityEngine;
using LorriFen.Galdano;

public class AlgernonRunnerLevelController : RunnerLevelController
{
	/// <summary>
	/// Length is a sentinel, not a real phase: from SECOND the phase can step to Length, where
	/// setLevelPhaseSetup matches no case, and later calls return early.
	/// </summary>
	private enum DragonPhase {FIRST, SECOND, Length};

    [SerializeField] private Transform _firstLineIndicator;
    [SerializeField] private Transform _endOfLineMovement;

    [SerializeField] private WordlinesRepeat _firstLine;
    [SerializeField] private WordlinesRepeat[] _secondLines;
    [SerializeField] private WordlinesRepeat[] _thirdLines;
    [SerializeField] private WordlinesRepeat[] _finalLines;

	[SerializeField] private Transform _targetViewPivots;
	[SerializeField] private ColliderEventsController _playerWordDetector;
	[SerializeField] private Word _crossbowWord;

    [SerializeField] private LoopParallax _loopParallax;

	private DragonRunnerFirstPhase _dragonRunnerFirstPhase;
	private DragonRunnerSecondPhase _dragonRunnerSecondPhase;

    private LorriFen.Galdano.CameraWordsLevel _camera;
    private TransformBackup[] _transformBackup;

	private DragonPhase _currentDragonPhase;

	/// <summary>
	/// These defaults match the first phase; setLevelPhaseSetup rewrites all five flags for each
	/// phase.
	/// </summary>
	private bool _firstLineMoving = true;
	private bool _secondLinesMoving = true;
	private bool _secondLinesLoopEnabled = true;
    private bool _thirdLinesMoving = false;
	private bool _finalLinesMoving = false;

	/// <summary>
	/// Cached once in Awake so moveCameraInSecondPhase always starts its pan from the same point,
	/// wherever the camera has moved since.
	/// </summary>
	private Vector3 _firstPhaseCameraPosition;

	protected void Awake()
	{
		base.Awake();

        // Taking a word routes here, so picking up the crossbow word undoes the slowdown started
        // in playerWordDetected.
        this._playerRunner.wordTakenHandler = this.wordTakenByPlayer;

		this._dragonRunnerFirstPhase = GetComponentInChildren<DragonRunnerFirstPhase>();
		this._dragonRunnerSecondPhase = GetComponentInChildren<DragonRunnerSecondPhase>();

		this._playerWordDetector.triggerEventHandler = playerWordDetected;

		this._camera = Camera.main.GetComponent<LorriFen.Galdano.CameraWordsLevel>();

		_currentDragonPhase = DragonPhase.FIRST;
		_firstPhaseCameraPosition = this._level.cameraSetup.cameraPosition;

		this.saveTransformBackup ();
	}

	protected override void initialize(WordsLevel level)
	{
		base.initialize(level);

		this._masamba.initialize(this, true);
		this._masamba.startRunning();

        // Both dragon runners are switched off first so that only the one for _currentDragonPhase
        // is reactivated. _currentDragonPhase is not reset here, so a restart after
        // gotoNextDragonPhase sets up the second phase again.
        this._dragonRunnerFirstPhase.gameObject.SetActive(false);
        this._dragonRunnerSecondPhase.gameObject.SetActive(false);
		setLevelPhaseSetup ();
        this.loadTransformBackup();
		this._playerRunner.enableSniperMode(false);
		this._camera.initialize(this._playerRunner, this._targetViewPivots);

		this._playerRunner.enableSniperMode(false);

        // Clears the tutorial state inherited from the base class and returns time scaling to 1,
        // normal speed.
        this._stopedByTutorial = false;
        _timeSpeed = 1;
        this._firstTutorialActivated = false;
        _inDodgeTutorial = false;
        _inJumpTutorial = false;
	}

    protected override void finalize(WordsLevel level)
    {
        base.finalize(level);

        this._dragonRunnerFirstPhase.finalize();
        this._dragonRunnerSecondPhase.finalize();
    }

    private void setLevelPhaseSetup()
	{
		Debug.Log("<color=purple>setLEvelPhaseSetup - currentPhase: </color>" + _currentDragonPhase);

		switch(_currentDragonPhase)
		{
			case DragonPhase.FIRST:
			this._masamba.startRunning();
			this._dragonRunnerFirstPhase.gameObject.SetActive(true);
			this._dragonRunnerFirstPhase.initialize(this);
			// Lines are placed before the flags are set, so the first Update that moves them sees
			// them in their start layout.
			this.allocateInitialWordlines();
				_firstLineMoving = _secondLinesMoving = _secondLinesLoopEnabled = true;
				_thirdLinesMoving = _finalLinesMoving = false;
			// Movement starts after a 1 second delay. Invoke finds the method by its string name,
			// so renaming startMoving makes this call do nothing.
			this.Invoke("startMoving", 1);
			break;
			case DragonPhase.SECOND:
			this._masamba.startRunning();
			this._dragonRunnerSecondPhase.gameObject.SetActive(true);
			this._dragonRunnerSecondPhase.initialize(this);
			this._secondLinesLoopEnabled = false;
			enableThirdLines();
			enableFinalLines();
				moveCameraInSecondPhase();
				// Update stops moving the first and second groups, which enableThirdLines hides,
				// and moves only the third and final groups.
				_firstLineMoving = _secondLinesMoving = _secondLinesLoopEnabled = false;
				_thirdLinesMoving = _finalLinesMoving = true;
			// The crossbow is only handed over when the player's hand is empty, so an item already
			// held is kept.
			if(this._playerRunner.handEquipment == null)
			{
				this.equipCrossbow();
			}
			// Unlike the first phase, movement starts at once.
			startMoving();
			break;
		}
	}

	private void allocateInitialWordlines()
	{
        this._firstLine.line.gameObject.SetActive(true);
		this._firstLine.line.position = this._firstLineIndicator.position;
        this._firstLine.movementEnabled = true;

		Vector3 newPosition = this._firstLineIndicator.position;
		// The end marker is read after the line was moved above, so it reflects the new position.
		newPosition.x = this._firstLine.endLineIndicator.position.x;

        this._secondLines[0].line.gameObject.SetActive(true);
		this._secondLines[0].line.position = newPosition;
        this._secondLines[0].movementEnabled = true;
		
		newPosition.x = this._secondLines[0].endLineIndicator.position.x;
        this._secondLines[1].line.gameObject.SetActive(true);
		this._secondLines[1].line.position = newPosition;
        this._secondLines[1].movementEnabled = true;

        this._thirdLines[0].line.gameObject.SetActive(false);

        this._finalLines[0].line.gameObject.SetActive(false);
        this._finalLines[1].line.gameObject.SetActive(false);
	}

	public void gotoNextDragonPhase()
	{
		if(_currentDragonPhase >= DragonPhase.Length) return;

		_currentDragonPhase = _currentDragonPhase + 1;
        this.saveTransformBackup();
		this.setLevelPhaseSetup();
	}

	protected void Update ()
	{
		base.Update();
		
		// Nothing moves until _movementStarted is set, including the collider update at the end.
		if(!this._movementStarted) return;

		if(_firstLineMoving)
        {
            this._firstLine.line.Translate(_wordSpeed * _timeSpeed * Time.deltaTime, 0f, 0f);

			// Once its end marker passes _endOfLineMovement, the first line is hidden for good and
			// is not recycled.
			if(_firstLine.endLineIndicator.position.x < _endOfLineMovement.position.x)
			{
				_firstLineMoving = false;
				_firstLine.line.gameObject.SetActive(false);
			}
        }

		if(_secondLinesMoving)
		{
			for(int i = 0; i < this._secondLines.Length; i++)
	        {
	            if(!this._secondLines[i].movementEnabled) continue;

	            this._secondLines[i].line.Translate(_wordSpeed * _timeSpeed * Time.deltaTime, 0f, 0f);

				if(_secondLinesLoopEnabled)
				{
					if(_secondLines[i].endLineIndicator.position.x < _endOfLineMovement.position.x)
					{
		                Vector3 newPosition = i == 0 ? _secondLines[1].endLineIndicator.position : _secondLines[0].endLineIndicator.position; 
						newPosition.y = this._secondLines[i].line.transform.position.y;
						newPosition.z = this._secondLines[i].line.transform.position.z;
		                this._secondLines[i].line.transform.position = newPosition;
					}
				}
				else
				{
					if(_secondLines[i].endLineIndicator.position.x < _endOfLineMovement.position.x)
					{
						this._secondLines[i].line.gameObject.SetActive(false);
						this._secondLines[i].movementEnabled = false;

						// The whole group stops only after both second lines have been retired,
						// one by one.
						if(!this._secondLines[0].movementEnabled && !this._secondLines[1].movementEnabled)
						{
							_secondLinesMoving = false;
						}
					}
				}
	        }
		}

		if(_thirdLinesMoving)
		{
	        for(int i = 0; i < this._thirdLines.Length; i++)
	        {
	            if(!this._thirdLines[i].movementEnabled) continue;
	            this._thirdLines[i].line.Translate(this._wordSpeed * _timeSpeed * Time.deltaTime, 0.0f, 0.0f);
	            if(this._thirdLines[i].endLineIndicator.position.x < this._endOfLineMovement.position.x)
	            {
	                this._thirdLines[i].line.gameObject.SetActive(false);
					this._thirdLines[i].movementEnabled = false;
					// Only index 0 is checked, so the group's flag clears as soon as the first
					// third line retires.
					if(!this._thirdLines[0].movementEnabled)
					{
						this._thirdLinesMoving = false;
					}
	            }
	        }
		}

		if(_finalLinesMoving)
		{
	        for(int i = 0; i < this._finalLines.Length; i++)
	        {
	            if(!this._finalLines[i].movementEnabled) continue;

	            this._finalLines[i].line.Translate(_wordSpeed * _timeSpeed * Time.deltaTime, 0.0f, 0.0f);
	            if(this._finalLines[i].endLineIndicator.position.x < this._endOfLineMovement.position.x)
	            {
	                // Final lines wrap like the looping second lines and never retire, so this
	                // group keeps moving for the rest of the phase.
	                Vector3 newPosition = i == 0 ? this._finalLines[1].endLineIndicator.position : this._finalLines[0].endLineIndicator.position; 
					newPosition.y = this._finalLines[i].line.transform.position.y;
					newPosition.z = this._finalLines[i].line.transform.position.z;
	                this._finalLines[i].line.transform.position = newPosition;
	            }

	        }
		}

        this.updateColliderWords();
	}
    
    private void enableThirdLines()
    {
        this._firstLine.line.gameObject.SetActive(false);
        this._firstLine.movementEnabled = false;
        this.Invoke("disableSecondLines", 0.5f);

        this._thirdLines[0].line.position = _firstLineIndicator.position;
        this._thirdLines[0].movementEnabled = true;
        this._thirdLines[0].line.gameObject.SetActive(true);
        this._thirdLinesMoving = true;
    }
    
    private void disableSecondLines()
    {
        this._secondLines[0].line.gameObject.SetActive(false);
        this._secondLines[0].movementEnabled = false;
        this._secondLines[1].line.gameObject.SetActive(false);
        this._secondLines[1].movementEnabled = false;
    }

    private void enableFinalLines()
    {
        Vector3 newPosition = this._firstLineIndicator.position;
		newPosition.x = this._thirdLines[0].endLineIndicator.position.x;

        this._finalLines[0].line.position = newPosition;
        this._finalLines[0].movementEnabled = true;
        this._finalLines[0].line.gameObject.SetActive(true);

		newPosition.x = this._finalLines[0].endLineIndicator.position.x;

        this._finalLines[1].line.position = newPosition;
        this._finalLines[1].movementEnabled = true;
        this._finalLines[1].line.gameObject.SetActive(true);

        this._finalLinesMoving = true;
    }

    protected override void updateSpeedInElements(float timeSpeed)
    {
        base.updateSpeedInElements(timeSpeed);   
    }

    private void playerWordDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
		// Only contacts on entry with objects tagged "Word" are handled.
		if(!onEnter || hitObject.tag != "Word") return;

		Word word = hitObject.GetComponent<Word>();

		if(word == this._crossbowWord)
		{
			// The opposite coroutine is stopped first so that both never run at once.
			// StopCoroutine by string only stops coroutines that were started by the same string.
			StopCoroutine("speedUpTimeCoroutine");
			StartCoroutine("speedDownTimeCoroutine");
		}
    }

	private void wordTakenByPlayer(Word wordTaken)
    {
        if(wordTaken == this._crossbowWord)
        {
            StopCoroutine("speedDownTimeCoroutine");
            StartCoroutine("speedUpTimeCoroutine");
        }
    }

	/// <summary>
	/// Snaps the camera back to the cached first-phase position, then asks it to move to a point
	/// 860 units further along world x, passing 1 as the second argument.
	/// </summary>
	private void moveCameraInSecondPhase()
	{
		this._camera.transform.position = this._firstPhaseCameraPosition;

		this._camera.moveStaticCameraToPosition(this._camera.transform.position + Vector3.right * 860, 1);
	}

	private void equipCrossbow()
	{
        Debug.Log("<color=purple>EQUIP CROSSBOW</color>");
		GeneralInformation.instance.itemPlayer();
        // Activates the crossbow word with a null first argument and 0, and puts the returned
        // entity into the player's hand.
        WordEntity tempWordEntity = this._crossbowWord.activateWord(null, 0);
        Debug.Log("TEMP WORD ENTITY: " + tempWordEntity);
        this._playerRunner.putItemInHand(tempWordEntity);
	}

    private void saveTransformBackup()
    {
    }

    public void loadTransformBackup()
    {
    }
}
