/*
 * Drives a boss that patrols between fixed word markers, stoops over words to take items, and
 * loses health only when hit while holding the wand. init must be called with the level and the
 * player before anything else. It wires the StateManager completion callback and the sound events,
 * resets health and speeds, faces the first target and plays Appear, and an Invoke enables
 * movement 1.7 seconds later. Each frame Update runs movementAxisX, which walks toward the marker
 * chosen by _index and picks the next marker on arrival. Most other state changes happen in
 * animationCompleted, when Down, Damage, Appear or Dying finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
public class Boss : MonoBehaviour
{
    /// <summary>
    /// Only IDLE, WALK, DOWN_END, DAMAGE and DIE are assigned in this class. _currentAction gates
    /// showDamage and showWalk and feeds isDoingAction.
    /// </summary>
    public enum Actions
    {
        NONE = 0,
        THROW,
        WALK,
        APPEAR,
        IDLE,
        RUN,
        MOVE_FIXED,
        DOWN_START,
        DOWN_END,
        JUMP_START,
        JUMP_END,
        USE,
        DIE,
        SKIN_CHANGED,
        LEVEL_ACHIEVED,
        DAMAGE
    }

    private Actions _currentAction;

    public GameObject hand;
    public Animator animator;
    protected Word _overWord;
    private Word _overDanger;
    private StateManager _animationManager;
    private HandEquipment _currentItem;
    private Magic _currentMagic;
    private BossMovement _moveComponent;

    // Load level manager component attach to level WORDS LEVEL
    private BossLevelManager _bossLevelManager;

    /// <summary>
    /// Passed as the first argument to _changeColorWord.init.
    /// </summary>
    public string nameLocation = "Murdock";

    /// <summary>
    /// Starting health, copied into _currentHealth by init. Each rod hit removes one, and at zero
    /// or below the death sequence starts.
    /// </summary>
    public int healthInit = 3;
    private int _currentHealth;

    private bool _init;
    protected bool _isLeft = false;
    private bool _canMove;
    private bool _isDead;
    protected bool _isDown;
    private bool _isAppear;
    private bool _isDying;
    private bool _isDamage;

    protected int _indexCurrentItem;

    [SerializeField] Transform _icebergWord;
    [SerializeField] Transform _wandWord;
    [SerializeField] Transform _beamsWord;
    [SerializeField] Transform _againWord;
    /// <summary>
    /// Set by init from the level's wordList[0], and used as marker 4.
    /// </summary>
    Transform _firstWordInLine;
    
    /// <summary>
    /// Marker indices for _index and returnWordByIndex. The patrol goes 0, then 1, then alternates
    /// between 2 and 1. A hit sends it to 3, after 3 it targets 4, and after 4 it targets 0 again.
    /// </summary>
    const int ICEBERG = 0;
    const int WAND = 1;
    const int BEAMS = 2;
    const int AGAIN = 3;
    const int FIRST_WORD_IN_LINE = 4;

    public ChangeColorWord _changeColorWord;
    System.Action _fuctionDelegateDie;

    WordsLevel _wordsLevel;
    /// <summary>
    /// The current target marker, from 0 to 4.
    /// </summary>
    int _index;
    /// <summary>
    /// Delay before startMoving after a Down animation, set to 2 - _lessTime at each stop. For
    /// example, after two hits _lessTime is 1, so the boss pauses 1 second.
    /// </summary>
    float timeToWaitAfterDown = 0;
    float _lessTime = 0;

    /// <summary>
    /// While false, movementAxisX does nothing. It is set again by startMoving, by the Damage
    /// completion and, in one case, by setFlip.
    /// </summary>
    private bool _stateIsWalk;
    private bool _stateIsDown;
    /// <summary>
    /// Direction of travel toward the current marker, read by destinationWordReached. Only init and
    /// chooseNextDirection update it.
    /// </summary>
    private bool _isRight;
    /// <summary>
    /// Cleared while the Again animation plays so that showWalk does not replace it.
    /// </summary>
    private bool _canWalk = true;
    
    private Color _fontColor;
    private Player _player;
    private System.Action<Word> _overWordHandler;
    private System.Action<Word> _overDangerHandler;
    private System.Action<Word> _wordTakenHandler;
    private System.Action _takeDamageHandler;
    public Animator animArmBoss;
    private bool _isAgain;

    /// <summary>
    /// Set 0.5 seconds after a hand item is taken. getCurrentEntityRod consumes it, so each
    /// enabling yields a single true.
    /// </summary>
    private bool _enabledDamage;
    private bool _isDownInRod;
    /// <summary>
    /// Set when the boss stoops over the wand word. Only while it is set can showDamage cost
    /// health.
    /// </summary>
    private bool _rodInHand;
    public ParticleSystem puff;
    private WordEntitySounds _soundController;
    private AnimationEventsController _eventsSound;
    /// <summary>
    /// Invoked after the Dying animation completes, once Death has started playing.
    /// </summary>
    public System.Action deathDelegate;
    // -------------------------------------------------------------------
    private void Awake()
    {
        _moveComponent = GetComponent<BossMovement>();
        _soundController = GetComponent<WordEntitySounds>();
    }

    // --------------------------------------------------------------------
    public void init(WordsLevel bossLevel, GameObject player)
    {
        Debug.Log("<color=red>Murdock init</color>");
        _isDamage = false;

        _player = player.GetComponent<Player>();
        _wordsLevel = bossLevel;
        _bossLevelManager = _wordsLevel.GetComponent<BossLevelManager>();
        _firstWordInLine = _wordsLevel.wordList[0].transform;

        _animationManager = animator.gameObject.GetComponent<StateManager>();
        // Registered before any play call, so every completion, including Appear's, reaches
        // animationCompleted.
        _animationManager.animationCompleted = animationCompleted;
        _eventsSound = animator.gameObject.GetComponent<AnimationEventsController>();
        _eventsSound.initializeSoundEvents(_soundController.playSoundByEvent);

        showIdle();
        _canMove = false;

        hand = GameObject.FindGameObjectWithTag("HandBoss");
        hand.GetComponent<SpriteRenderer>().enabled = true;

        _currentHealth = healthInit;
        _lessTime = 0;
        _moveComponent.currentSpeed = _moveComponent.initSpeed;
        _bossLevelManager.speedLineRun = _bossLevelManager.initialSpeedLineRun;
        _bossLevelManager.speedLineBoss = _bossLevelManager.initialSpeedLineRun;
        _stateIsWalk = true;
        _isDown = false;

        Debug.Log("<color=white>Entro init pre if (_isLeft) </color>" + _isLeft);

        // A leftward facing kept from an earlier run is undone first, so the scale sign read below
        // starts from the rightward orientation.
        if (_isLeft)
        { 
            Debug.Log("<color=white>Entro a init if (_isLeft) TRUE </color>");
            setFlip();
        }
        // _isRight is taken from the scale sign, then chooseNextDirection(0) turns the boss toward
        // the iceberg marker if needed.
        _isRight = transform.localScale.x > 0;
        chooseNextDirection(0);

        _fontColor = _wordsLevel.textSetup.fontColor;
        _fuctionDelegateDie = fuctionDie;
        _changeColorWord.FontColor = _fontColor;
        _changeColorWord.init(nameLocation, 3, _fuctionDelegateDie);

        _soundController = GetComponent<WordEntitySounds>();

        animArmBoss.gameObject.SetActive(false);

        // Drops pending Invoke calls, such as startMoving or invokeNextScene from an earlier run,
        // before a new startMoving is scheduled.
        CancelInvoke();
        _animationManager.play("Appear");
        _soundController.play(WordEntityState.APPEAR);
        _moveComponent.canMove = false;
        _isAgain = false;
        // Until this fires, the move component stays disabled. Appear's completion can set
        // _canMove earlier, but the boss still cannot move.
        Invoke("startMoving", 1.7f);
    }

    // -------------------------------------------------------------------
    public void finalize()
    {
        Debug.Log("finalize Murodck");

        // Restores rightward facing so the next init starts from the same orientation. Coroutines
        // stop here, and init cancels any pending Invoke calls.
        if (_isLeft)
        {
            setFlip();
        }

        StopAllCoroutines();

        animArmBoss.gameObject.SetActive(false);
    }

    // ------------------------------
    void fuctionDie()
    {
        print("el boss Murio!!");
    }

    // -------------------------------------------------------------------
    private void Update()
    {
        // Nothing moves until startMoving or Appear's completion sets _canMove.
        if (!_canMove) return;

        // Execute logic movement
        movementAxisX();
    }

    // -------------------------------------------------------------------
    public virtual void setFlip()
    {
        Debug.Log("<color=white>Entro a setFlip del boss </color>");

        // A dying or dead boss keeps its current facing.
        if (_isDead || _isDying) return;
        Debug.Log("<color=white>Entro a setFlip del boss if(_isDead || _isDying) </color>");

        Vector3 scale = gameObject.transform.localScale;
        scale.x *= -1;
        gameObject.transform.localScale = scale;

        // The label reached through _changeColorWord has its own x scale negated in step with the
        // body.
        Vector2 localScaleT = _changeColorWord.gameObject.transform.localScale;
        localScaleT.x *= -1;
        _changeColorWord.gameObject.transform.localScale = localScaleT;

        if (!_isLeft)
            _isLeft = true;
        else
            _isLeft = false;

        

        // chooseNextDirection calls this before it updates _isRight, so the check reads the old
        // direction. Walking resumes when the boss turns toward marker 0 or 1 from a leftward
        // walk.
        if (_index == 0 || _index == 1)
        {
            if (!_isRight)
                _stateIsWalk = true;
        }
    }

    // ----------------------------------------------------------------
    public void startMoving()
    {
        Debug.Log("startMoving");
        _canMove = true;
        _stateIsWalk = true;
        _moveComponent.canMove = true;
    }

    // -------------------------------------------------------------------
    void movementAxisX()
    {
        // Any of these freezes the patrol. showDown sets _isDown and clears _stateIsWalk, and the
        // Down completion clears _isDown again.
        if (_isDying || _isDead || _isDown || !_stateIsWalk)
            return;

        // Arrival is checked each frame against the marker for _index. Each case decides what
        // happens there and which marker comes next.
        if (destinationWordReached(returnWordByIndex(_index)))
        {
            switch (_index)
            {
                case 0:
                    // At marker 0 walking is not stopped here. If no word is under the boss,
                    // showDown does nothing and the boss heads straight on to marker 1.
                    timeToWaitAfterDown = 2f - _lessTime;

                    showDown();
                    chooseNextDirection(1);
                    break;

                case 1:
                    _stateIsWalk = false;

                    timeToWaitAfterDown = 2f - _lessTime;

                    showDown();
                    chooseNextDirection(2);
                    
                    // At the wand and beams markers, the puff plays 1 second into the stoop.
                    Invoke("playPuff", 1f);
                    break;

                case 2:
                    _stateIsWalk = false;

                    timeToWaitAfterDown = 2f - _lessTime;

                    showDown();
                    chooseNextDirection(1);
                    Invoke("playPuff", 1f);
                    break;

                case 3:
                    // Marker 3 is chosen only after a hit. The player is blocked from stooping,
                    // and _isAgain makes the Down completion stop movement instead of scheduling
                    // startMoving. The coroutine then plays Again.
                    _player.canDown = false;
                    _stateIsWalk = false;

                    timeToWaitAfterDown = 2f - _lessTime;

                    _isAgain = true;
                    showDown();
                    StartCoroutine(showAgainAnim());
                    chooseNextDirection(4);
                    break;

                case 4:
                    _stateIsWalk = false;

                    // At marker 4 the boss pauses, then waitNextPos sends it back toward marker 0.
                    StartCoroutine(waitNextPos(0));
                    break;
            }
        }
        else if(_moveComponent.isMovingAnySide)
        {
            // Between markers Walk is requested every frame, and showWalk ignores the repeats.
            showWalk();
        }
    }

    // ------------------------------------------------------------------
    IEnumerator showAgainAnim()
    {
        // Turns around at once, then waits 3.2 seconds. Again then plays for 2.2 seconds with
        // _canWalk cleared so showWalk cannot interrupt it, and Walk follows.
        onlyFlip();
        yield return new WaitForSeconds(3.2f);
        _canWalk = false;
        _animationManager.play("Again");
        _soundController.play(WordEntityState.APPEAR);
        yield return new WaitForSeconds(2.2f);
        _animationManager.play("Walk");
        _canWalk = true;
    }

    // ------------------------------------------------------------------
    private IEnumerator waitNextPos(int index)
    {
        Debug.Log("waitNextPos");
        // After a 1 second pause, the coroutine restarts Walk, targets the given marker and
        // mirrors the body.
        yield return new WaitForSeconds(1f);
        _animationManager.play("Walk");
        chooseNextDirection(index);
        onlyFlip();
    }

    // ------------------------------------------------------------------
    void onlyFlip()
    {
        // Does the same mirroring as setFlip, but also while dying or dead, and it leaves
        // _stateIsWalk alone.
        Debug.Log("<color=white>Entro a onlyFlip del boss </color>");

        Vector3 scale = gameObject.transform.localScale;
        scale.x *= -1;
        gameObject.transform.localScale = scale;

        Vector2 localScaleT = _changeColorWord.gameObject.transform.localScale;
        localScaleT.x *= -1;
        _changeColorWord.gameObject.transform.localScale = localScaleT;

        if (!_isLeft)
            _isLeft = true;
        else
            _isLeft = false;
    }


    // ------------------------------------------------------------------    
    void playPuff()
    {
        puff.Play();
    }

    // ------------------------------------------------------------------
    bool destinationWordReached(Transform targetWord)
    {
        // Passing the marker counts as arriving. For example, moving right with the boss at x 100
        // and the marker at x 90 gives true. Here direction means the last chosen direction, not
        // the actual motion.
        if (_isRight)
        {
            return targetWord.position.x <= transform.position.x;
        }
        else
        {
            return targetWord.position.x >= transform.position.x;
        }
    }

    // ------------------------------------------------------------------
    Transform returnWordByIndex(int index)
    {
        switch (index)
        {
            case ICEBERG: return _icebergWord;
            case WAND: return _wandWord;
            case BEAMS: return _beamsWord;
            case AGAIN: return _againWord;
            case FIRST_WORD_IN_LINE: return _firstWordInLine;
        }

        // Any index outside 0 to 4 gives null, so callers of chooseNextDirection must stay in that
        // range.
        return null;
    }

    // ------------------------------------------------------------------
    void chooseNextDirection(int nextIndex)
    {
        _index = nextIndex;

        // Only the marker's x relative to the boss matters. A marker at exactly the same x counts
        // as being to the left.
        bool nextIsRight = returnWordByIndex(_index).position.x > transform.position.x;
        
        if (_isRight != nextIsRight)
        {
            setFlip();
        }

        _isRight = nextIsRight;
        
        // Exactly one of the two movement flags ends up set.
        _moveComponent.isMovingLeft = !_isRight;
        _moveComponent.isMovingRight = _isRight;
    }

    // ------------------------------------------------------------------
    void invokeNextScene()
    {
        // Scheduled 1 second after showDeath.
        _wordsLevel.levelsManager.activeNextLevel();
    }

    // ------------------------------------------------------------------
    void animationCompleted(string name)
    {
        switch (name)
        {
            // The end of Appear enables the Update-driven logic and returns to Idle.
            case "Appear":
                _init = true;
                _canMove = true;
                showIdle();

                break;

            case "Down":
                Debug.Log("finish down");
                // Clearing _isDown here lets movementAxisX run again once walking is re-enabled.
                _isDown = false;
                _stateIsDown = false;
                if (!_isDying)
                {
                    showIdle();
                }

                // After the marker 3 stoop, movement stays off and _isAgain is consumed. Otherwise
                // walking restarts after timeToWaitAfterDown.
                if(_isAgain)
                {
                    _moveComponent.canMove = false;
                    _isAgain = false;
                }
                else
                {
                    Debug.Log("wait to move");
                    Invoke("startMoving", timeToWaitAfterDown);
                }

                _isDownInRod = false;
                break;

            case "Damage":
                _isDamage = false;

                // At zero health the boss only enters the dying state here. deathSecuence plays
                // Dying, and that animation's completion calls showDeath.
                if (_currentHealth <= 0)
                {
                    _soundController.play(WordEntityState.DYING);
                    _isDying = true;

                    _currentAction = Actions.DIE;

                    _player.setCanMove(false);
                }
                else
                {
                    // Otherwise the held item is dropped, the player may stoop again, and the boss
                    // walks toward marker 3 at its raised speed.
                    _currentItem = null;
                    _player.canDown = true;
                    chooseNextDirection(3);
                    _stateIsWalk = true;
                    _moveComponent.canMove = true;
                }
                break;

            case "Dying":
                showDeath();
                break;
        }
	}

    // --------------------------------------------------------------------
    IEnumerator damageSequence()
    {
        // Zooms the camera on a point above the boss, then updates the label 1.2 seconds later.
        Camera.main.GetComponent<CameraWordsLevel>().zoomToPointEffect(new Vector3(this.transform.position.x, this.transform.position.y + 200, this.transform.position.z - 800), 4f, 0, 4f);
        yield return new WaitForSeconds(1.2f);
        _changeColorWord.updateDamageWord();
    }

    // ------------------------------------------------------------------
    IEnumerator deathSecuence()
    {
        // The same zoom, held longer. After 0.8 seconds the dying sound, label update and Dying
        // animation start.
        Camera.main.GetComponent<CameraWordsLevel>().zoomToPointEffect(new Vector3(this.transform.position.x, this.transform.position.y + 200, this.transform.position.z - 800), 6f, 0, 6f);
        yield return new WaitForSeconds(0.8f);
        _soundController.play(WordEntityState.DYING);
        _changeColorWord.updateDamageWord();
        _animationManager.play("Dying");
    }

    // ------------------------------------------------------------------
    public void appearHand()
    {
        // The arm's parent is placed at a fixed world position before the Arm animation plays.
        animArmBoss.transform.parent.position = new Vector3(-462f,190,-320);
        animArmBoss.gameObject.SetActive(true);
        animArmBoss.Play("Arm");
    }

    // ------------------------------------------------------------------
    void showDeath()
    {
        _isDead = true;
        // The next level is activated 1 second after death.
        Invoke("invokeNextScene", 1f);
        _animationManager.play("Death");

        if (deathDelegate != null)
            deathDelegate();
    }

    // ------------------------------------------------------------------
    public virtual void showIdle()
    {
        _currentAction = Actions.IDLE;
        _animationManager.play("Idle");
    }

    // ------------------------------------------------------------------
    public void showDamage()
    {
        // Ignored while a hit or death is already in progress, so one hit is not counted twice.
        if (_currentAction == Actions.DIE || _currentAction == Actions.DAMAGE)
            return;

        // Only a hit while holding the wand costs health. Without the wand, only the tutorial
        // damage callback below runs.
        if (_rodInHand)
        {
            _player.canDown = false;
            _isDamage = true;
            _isDown = false;
            // Cancels any pending startMoving, playPuff or setEnabledDamage, so the boss stays
            // still during the Damage animation.
            CancelInvoke();
            // With healthInit 3, each hit adds 100 to the boss speed and line speed and 0.5 to
            // _lessTime. The third hit brings health to 0 and starts deathSecuence instead of
            // damageSequence.
            _currentHealth--;
            // _index is set directly here. The Damage completion later calls
            // chooseNextDirection(3) to face that marker and walk to it.
            _index = 3;
            _rodInHand = false;
            _stateIsWalk = false;
            _currentAction = Actions.DAMAGE;
            _animationManager.play("Damage");
            
            _moveComponent.canMove = false;
            _moveComponent.currentSpeed += 100;
            _bossLevelManager.speedLineBoss += 100;
            _lessTime += 0.5f;
            if (_currentItem != null)
            {
                _currentItem.ToHandEquipment().deactivateUse();
            }
            _soundController.play(WordEntityState.HURT);
            hand.GetComponent<SpriteRenderer>().enabled = true;

            if (_currentHealth <= 0)
            {
                // The killing hit turns restarting off through the global value.
                GlobalValues.set(ConstValues.CAN_RESTART, false);
                StartCoroutine(deathSecuence());
            }
            else
            {
                StartCoroutine(damageSequence());
            }

        }

        if (_takeDamageHandler != null)
            _takeDamageHandler();
    }
    
    // ------------------------------------------------------------------
    public void showWalk()
    {
        // Called every frame while walking, so this check keeps the animation from restarting.
        // When _canWalk is false, WALK is still recorded but Walk is not played.
        if (_currentAction == Actions.WALK)
            return;

        _currentAction = Actions.WALK;

        if (_canWalk)
        {
            _animationManager.play("Walk");
        }
    }

	// ------------------------------------------------------------------
	public virtual void showDown ()
	{
	    // Stooping needs a word under the boss. Otherwise only a log line is written, and any
	    // _stateIsWalk change made by the caller stands.
	    if (_overWord != null)
	    {
            _moveComponent.canMove = false;
            _soundController.play(WordEntityState.ATTACK);
	        _isDown = true;
	        _stateIsWalk = false;

	        _currentAction = Actions.DOWN_END;
            _animationManager.play("Down");

            // Stooping over the wand word marks the rod as held, which arms showDamage. Any other
            // word clears _enabledDamage.
            if (_overWord == _wandWord.GetComponent<Word>())
            {
                _isDownInRod = true;
                _rodInHand = true;
            }
            else
            {
                _enabledDamage = false;
            }
        }
	    else
	    {
	        Debug.Log("<color=red>No ahi item por coger</color>");
	    }
    }

	// ------------------------------------------------------------------
	public virtual void takeItem ()
	{
		// Notifies the tutorial callback, then activates the word under the boss with the current
		// item. A null entity ends the call there.
		if (_overWord != null)
		{
            if (_wordTakenHandler != null)
                _wordTakenHandler(_overWord);

			WordEntity wordEntity = _overWord.activateWord (_currentItem, _indexCurrentItem);

            if (wordEntity == null)
				return;
            
			// Item 100% activado, por tanto es posible un cambio inmediato
			if (wordEntity != null && wordEntity.isMagic ())
			{
			    // A magic entity is used at once. The rod is dropped, and any held item is
			    // finalized and the plain hand sprite is shown again.
			    _rodInHand = false;
				_currentMagic = wordEntity.ToMagic ();
				_currentMagic.invoke ();
				_currentMagic = null;

				if (_currentItem != null)
				{
					_currentItem.finalize ();
					_currentItem = null;
                    hand.GetComponent<SpriteRenderer>().enabled = true;
                }

			}
			else if (wordEntity.isHandEquipment ())
			{
				// A hand item hides the hand sprite and is parented to the hand at its local
				// origin with the hand's scale. It can deal damage 0.5 seconds later.
				_currentItem = wordEntity.ToHandEquipment ();
                hand.GetComponent<SpriteRenderer>().enabled = false;

                _currentItem.gameObject.transform.parent = hand.gameObject.transform;

				Vector3 localScale = _currentItem.gameObject.transform.localScale;
                localScale.x = 1;
                _currentItem.gameObject.transform.localScale = hand.transform.localScale;

				_currentItem.gameObject.transform.localPosition = Vector3.zero;
                Invoke("setEnabledDamage", 0.5f);
            }
			else
            {
                hand.GetComponent<SpriteRenderer>().enabled = true;
            }
		}
	}

    // -------------------------------------------------------------------
    void setEnabledDamage()
    {
        _enabledDamage = true;
    }

    // ------------------------------------------------------------------
    public bool getCurrentEntityRod()
    {
        // Returns true only once per enabling. The held item must be the wand word's first entity,
        // and the call consumes _enabledDamage.
        if (_currentItem == null) return false;
        if (_currentItem == _wandWord.GetComponent<Word>().entitiesData[0].entity && _enabledDamage)
        {
            _enabledDamage = false;
            return true;
        }

        return false;
    }

	// ------------------------------------------------------------------
	public Word overWord
	{
		get
		{
			return _overWord;
		}
		set
		{
			// The handler runs on every assignment, including null and the same word again.
			_overWord = value;
			
			if (_overWordHandler != null)
				_overWordHandler (value);
		}
	}
    // ------------------------------------------------------------------
    public Word overDanger
    {
        get
        {
            return _overDanger;
        }
        set
        {
            _overDanger = value;

            if (_overDangerHandler != null)
                _overDangerHandler(value);
        }
    }
    // ------------------------------------------------------------------
    public void setTutorialWordsHandlers (Action <Word> overDangerHandler, Action <Word> overWordHandler, Action <Word> wordTakenHandler, Action takeDamageHandler)
	{
		_overDangerHandler = overDangerHandler;
		_overWordHandler = overWordHandler;
		_wordTakenHandler = wordTakenHandler;
		_takeDamageHandler = takeDamageHandler;
	}

    // ------------------------------------------------------------------
    public bool stateIsWalk
    {
        set { _stateIsWalk = value; }
        get { return _stateIsWalk; }
    }

    // ------------------------------------------------------------------
    public int currentHealth
    {
        get { return _currentHealth; }
        set { _currentHealth = value; }
    }

    // ------------------------------------------------------------------
    public bool isDownInRod
    {
        get { return _isDownInRod; }
        set { _isDownInRod = value; }     
   }
    
    public bool isDamage
    {
        get { return _isDamage; }

    }

    // ------------------------------------------------------------------
    public bool isDoingAction ()
	{
		// Of the actions this class assigns, only WALK gives false.
		return _currentAction == Actions.IDLE || _currentAction == Actions.DOWN_END || _currentAction == Actions.DAMAGE || _currentAction == Actions.DIE;
	}

    // ------------------------------------------------------------------
    public WordEntity currentWordEntity
    {
        get
        {
            return _currentItem;
        }
    }

    // ------------------------------------------------------------------
    public bool isAgain
    {
        set { _isAgain = value; }
    }
    public float lessTime
    {
        set { _lessTime = value; }
    }
}
}
