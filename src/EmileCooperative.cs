/*
 * Moves a character horizontally toward three target words in a fixed order (receive, workshop,
 * send) and stops at each one to play a short scripted step. A trigger collider reports each word
 * it reaches, and the event from the player-send word's WordSenderReceiver tells it the player has
 * handed over wood. Timed Invoke calls chain the steps: idle or calling while waiting, down or
 * working at a stop, then running again. Update moves it only after initialize has run and only
 * while a run is active; finalize cancels every pending timed call.
 */
using UnityEngine;
using LorriFen.Galdano;

public class EmileCooperative : MonoBehaviour
{
    /// <summary>
    /// Distance per second; Update scales it by deltaTime, by the sign toward the target and by
    /// _speedMutiplier.
    /// </summary>
    [SerializeField] float _speed;
    [SerializeField] ColliderEventsController _wordDetector;
    [SerializeField] Animator _workshop;

    [Header("Word References")]
    [SerializeField] Word _receiveWord;
    [SerializeField] Word _workshopWord;
    [SerializeField] Word _sendWord;
    [SerializeField] Word _playerSendWord;
    [SerializeField] Word _playerReceiveWord;

    bool _initialized;
    /// <summary>
    /// The level controller sets this to 0 while it scrolls the floor in place of moving the
    /// character, and back to 1 otherwise.
    /// </summary>
    float _speedMutiplier = 1;

    Word _currentTargetWord;
    /// <summary>
    /// Phase counter: 1 targets _receiveWord, 2 _workshopWord, 3 _sendWord, 4 only goes idle.
    /// </summary>
    int _faseCounter;
    bool _isChasingWords;

    CooperativeEntityAnimations _animations;

    bool _waitingToReceiveWood;
    /// <summary>
    /// Set when the player sends wood before the character has arrived, so waitToReceive can take
    /// the wood at once instead of starting the calling loop.
    /// </summary>
    bool _canGetWood;
    bool _woodReceived;
    bool _waitingToSendCage;
    bool _cageSended;

    //================================================
    #region protected and private funcions.

    void Awake() 
    {
        _animations = GetComponent<CooperativeEntityAnimations>();
        // Assignment replaces any handler already set on the detector.
        _wordDetector.triggerEventHandler = wordDetected;
        // The player-send word must carry a WordSenderReceiver, or Awake throws here.
        _playerSendWord.GetComponent<WordSenderReceiver>().entitySendedReceivedEvent += playerSendEntity;

        Debug.Log("animationEvents: " + _animations.animationEvents);
        _animations.animationEvents.initialize(animationCompleted);
    }

    // Update is called once per frame
    void Update()
    {
        if (!_isChasingWords || !_initialized) return;

        // Example: speed 2, deltaTime 0.02, direction -1 and multiplier 1 move the character 0.04
        // units left in that frame.
        transform.position += Vector3.right * _speed * Time.deltaTime * getMovementDirection() * _speedMutiplier;
    }

    void setNextTargetWord()
    {
        // At phase 4 the target stays _sendWord, so setDirection still faces that word.
        _faseCounter++;
        switch (_faseCounter) 
        {
            case 1: _currentTargetWord = _receiveWord; break;
            case 2: _currentTargetWord = _workshopWord; break;
            case 3: _currentTargetWord = _sendWord; break;
            case 4: startIdle(); break;
        }

        setDirection();
    }

    void setDirection()
    {
        float movDirection = getMovementDirection();
        // Facing is the sign of localScale.x; it is negated only when it disagrees with the
        // direction to the target.
        if ((movDirection < 0 && transform.localScale.x > 0) || (movDirection > 0 && transform.localScale.x < 0)) 
        {
            Vector3 newScale = transform.localScale;
            newScale.x *= -1;
            transform.localScale = newScale;
        }
    }

    float getMovementDirection()
    {
        // Mathf.Sign returns 1 for a zero difference, so a character standing exactly on its
        // target counts as facing right.
        return Mathf.Sign(_currentTargetWord.transform.position.x - transform.position.x);
    }

    void wordDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) 
    {
        // Exit events and any event before initialize are ignored.
        if (!onEnter || !_initialized) return;

        if (hitObject.tag != "Word") return;
        Debug.Log("<color=purple>Emile word detected: " + hitObject.name + "</color>");

        Word word = hitObject.GetComponent<Word>();
        if (word == _receiveWord) 
        {
            waitToReceive();
        }
        else if (word == _workshopWord)
        {
            activateWorkshop();
        }
        else if (word == _sendWord)
        {
            waitToSend();
        }
    }

    void playerSendEntity(WordEntity entitySended)
    {
        Debug.Log("<color=magenta>entitySended: " + entitySended + "</color>");

        // The flag is set even when the character is not yet waiting, so a later arrival at the
        // receive word takes the wood at once.
        _canGetWood = true;

        if (_waitingToReceiveWood)
        {
            // The calling loop is cancelled because it reschedules itself and would otherwise keep
            // running.
            Invoke("receiveWood", 1f);
            
            CancelInvoke ("startCalling");
        }

        Debug.Log("effect: " + _receiveWord.effects);
        _receiveWord.effects.showGlowingEffect(true, 2);
    }

    void waitToReceive()
    {
        startIdle();
        _waitingToReceiveWood = true;

        if (_canGetWood)
        {
            Invoke("receiveWood", 1f);
            _canGetWood = false;
            CancelInvoke ("startCalling");
        }
        else
        {
            // The first call comes after 3 seconds; startCalling then repeats every 3 seconds
            // until receiveWood or a player send cancels it.
            Invoke("startCalling", 3f);
        }
    }

    void startCalling()
    {
        _animations.showCalling(0);
        // Rescheduling itself makes this an open-ended loop that only CancelInvoke stops.
        Invoke ("startCalling", 3f);
    }

    void receiveWood()
    {
        CancelInvoke ("startCalling");

        startDown();
        // Advances to the workshop target and turns toward it, but movement resumes only when
        // startRun fires 3 seconds later.
        setNextTargetWord();
        _woodReceived = true;
        _waitingToReceiveWood = false;
        Invoke("startRun", 3f);

        startDown();
    }

    void activateWorkshop()
    {
        startWorking();
        // Targets the send word; the workshop animation plays during the 3-second pause before
        // running.
        setNextTargetWord();
        _workshop.Play("Use_Start");
        Invoke("startRun", 3f);
    }

    void waitToSend()
    {
        startIdle();
        _waitingToSendCage = true;
        Invoke("sendCage", 2f);
        // Clearing the flag means a wood send from an earlier cycle cannot be used after this
        // point.
        _canGetWood = false;
        startDown();
    }

    void sendCage()
    {
        _cageSended = true;
        // Activation of the player-receive word was switched off in initialize and is switched on
        // only here.
        _playerReceiveWord.enableActivation(true);
        _playerReceiveWord.effects.showGlowingEffect(true, 2);
        Invoke("startIdle", 2f);
    }

    void startIdle() 
    {
        _isChasingWords = false;
        _animations.showIdle(0);
    }

    void startRun() 
    {
        // Only this method enables running; every other state method stops movement.
        _isChasingWords = true;
        _animations.showRun(0);
    }

    void startDown() 
    {
        _isChasingWords = false;
        _animations.showDown(0);
    }

    void startWorking() 
    {
        _isChasingWords = false;
        _animations.showAction(0);
    }

    void animationCompleted(string animationName)
    {
        switch (animationName)
        {
            case "down": break;
            case "working": break;
            case "receiving": break;
            case "sending": break;

            // Only a finished calling animation changes state, back to idle; the other listed
            // names and any unknown names do nothing.
            case "calling": _animations.showIdle(0); break;
        }
    }
    #endregion
    //================================================
    #region public funcions.
    public bool isMovingLeft{get{return _isChasingWords && transform.localScale.x < 1;}}
    /// <summary>
    /// Reports rightward movement from the sign of the horizontal scale.
    /// </summary>
    public bool isMovingRight{get{return _isChasingWords && transform.localScale.x > 0;}}

    /// <summary>
    /// Write-only; the level controller sets it each time it moves the floor.
    /// </summary>
    public float speedMultiplier {set{_speedMutiplier = value;}}

    public void initialize()
    {
        // Resetting to 0 makes the following setNextTargetWord pick phase 1, the receive word.
        _faseCounter = 0;
        setNextTargetWord();
        startIdle();
        _playerReceiveWord.enableActivation(false);
        _waitingToReceiveWood = false;
        _canGetWood = false;
        _woodReceived = false;
        _waitingToSendCage = false;
        _cageSended = false;
        _speedMutiplier = 1;
        _workshop.Play("Idle");

        // Update and wordDetected start acting only from here; running begins 2 seconds later.
        _initialized = true;
        Invoke("startRun", 2f);
    }

    public void finalize()
    {
        _initialized = false;
        // Cancels every pending Invoke on this component, including the calling loop and any
        // scheduled run, receive or send.
        CancelInvoke ();
    }
    #endregion
}
