/*
 * Controls a boss rider that follows a bear bone each frame and attacks when word objects reach
 * its detector. wordDetected matches the word against three arrays and starts a horizontal beam,
 * an upward beam or a stalactite attack. Animation triggers then fire the beam components, and
 * clip ends return to running. On death the collider and physics are enabled and the body is
 * thrown; floor contact switches it to a floor-speed drift, and 1.5 s later the level is reported
 * achieved. Update does nothing until initialize sets _initialized.
 */
using UnityEngine;
using LorriFen.Galdano;

[SelectionBase]
public class MurdockRunner : MonoBehaviour
{
    [SerializeField] private IceBearRunner _bear;
    [SerializeField] private Transform _bearBone;
    [SerializeField] private MurdockHorizontalBeam _horizontalBeam;
    [SerializeField] private MurdockVerticalBeam _verticalBeam;
    [SerializeField] private ColliderEventsController _wordDetector;
    [SerializeField] private Word[] _beamWords;
    [SerializeField] private Word[] _icePillarWords;
    [SerializeField] private Word[] _stalactiteWords;
    [SerializeField] private Transform _attackBone;
    [SerializeField] private AudioSource _audioSourceBeam;

    private RunnerLevelController _level;
    private Animator _animator;
    private Rigidbody2D _body;
    private bool _dyingMovementEnabled;
    /// <summary>
    /// Starts at -0.1 and grows by 10% of itself per frame during the death drift: -0.1, -0.11,
    /// -0.121, until clamped at the level's floor speed.
    /// </summary>
    private float _dyingSpeed = -0.1f;
    private enum States
    {
        IDLE,        
        RUN,
        DAMAGE,
        FRONT_ATTACK,
        UP_ATTACK,
        STALACTITE_ATTACK,
        DYING
    }
    private WordEntitySounds _soundController;
    public System.Action verticalBeamAttackHandler;
    private States _state;
    private bool _initialized;
    private Vector3 _localPosition;
    private Collider2D _collider;
    public AnimationEventsController soundBear;
    void Awake()
    {
        _wordDetector.triggerEventHandler = wordDetected;
       _animator = GetComponentInChildren<Animator>();
       // Clip ends and mid-clip triggers come back through animationCompleted and
       // animationEventTriggers.
       GetComponentInChildren<AnimationEventsController>().initialize(animationCompleted, animationEventTriggers);
        _body = GetComponent<Rigidbody2D>();
        _soundController = GetComponent<WordEntitySounds>();
        soundBear.initializeSoundEvents(soundHurt);
        _collider = GetComponent<Collider2D>();
    }

    public void initialize(RunnerLevelController level)
    {
        Debug.Log("<color=blue> --- MurdockRunner.initialize ---</color>");
       
        _level = level;

        _audioSourceBeam.GetComponent<IndependentSound>().initSound();

        _state = States.IDLE;    
        showMurdockRunner(false);
        _verticalBeam.initialize();
        _horizontalBeam.initialize(_level.playerRunner);
        _initialized = true;
        gameObject.SetActive(true);
        // A kinematic body and a disabled collider keep the rider out of physics until startDying
        // turns both on.
        _body.isKinematic = true;
        _dyingMovementEnabled = false;        
        transform.localPosition = _localPosition;
        _collider.enabled = false;
    }

    public void finalize()
    {
        CancelInvoke();
        StopAllCoroutines();
        _horizontalBeam.finalize();
        _verticalBeam.finalize();
        // Clearing _initialized stops Update and makes a pending gotoNextLevel return without
        // ending the level.
        _initialized = false;
        _dyingMovementEnabled = false;
    }

    private void animationCompleted(string animationName)
    {
        if(animationName == "HorizontalAttack" || animationName == "VerticalAttack")
        {
            startRun();
        }
        else if(animationName == "damage")
        {
            startRun();
        }
    }
    private void animationEventTriggers(string animationName, int triggerId)
    {
        // No beam is cast while the player is dead, even if an attack clip is still playing.
        if(!_level.playerRunner.isLive)
        {
            return;
        }
        if(animationName == "HorizontalAttack")
        {
            _horizontalBeam.castRay(_attackBone.position);
            _audioSourceBeam.Play();
        }
        else if(animationName == "VerticalAttack")
        {
            // Both vertical attacks share one clip, so the state set when the attack started
            // decides between castRay and castAscendentRay.
            if (_state == States.UP_ATTACK)
            {
                _verticalBeam.castRay(_attackBone.position);
            }
            else if (_state == States.STALACTITE_ATTACK)
            {
                _verticalBeam.castAscendentRay(_attackBone.position);
            }
            _audioSourceBeam.Play();
        }
    }

    public void showMurdockRunner(bool show)
    {
        _animator.gameObject.SetActive(show);
    }

    private void startIdle()
    {
        _animator.Play("Idle");
        _state = States.IDLE;
        _bear.showIdle();
    }

    private void startRun()
    {
        _animator.Play("Run");
        _state = States.RUN;
        _bear.showRun();
    }

    private void startHorizontalAttack()
    {
        if (_state == States.DAMAGE || _state == States.DYING)
        {
            return;
        }
        // Phases ONE to THREE use the HorizontalAttack clip; any other phase plays the second
        // front attack clip.
        if(_bear.currentFase == IceBearRunner.Fase.ONE || _bear.currentFase == IceBearRunner.Fase.TWO || _bear.currentFase == IceBearRunner.Fase.THREE)
        {
            _animator.Play("HorizontalAttack", 0, 0f);
        }
        else
        {
            _animator.Play("MurdockZombie_frontAttack2",0,0f);
        }
        _soundController.play(WordEntityState.ATTACK, 0);
        _state = States.FRONT_ATTACK;
        _bear.showRun();
    }

    private void startVerticalAttack()
    {
        if (_state == States.DAMAGE || _state == States.DYING)
        {
            return;
        }
        _soundController.play(WordEntityState.ATTACK, 0);
        _animator.Play("VerticalAttack",0,0f);
        _state = States.UP_ATTACK;
        _bear.showRun();
        // Only the ice pillar attack raises verticalBeamAttackHandler; the stalactite attack
        // shares the clip but not the callback.
        if (verticalBeamAttackHandler != null)
        {
            verticalBeamAttackHandler();
        }
    }

    private void startStalactiteAttack()
    {
        if(_state == States.DAMAGE || _state == States.DYING)
        {
            return;
        }
        _soundController.play(WordEntityState.ATTACK, 0);
        _animator.Play("VerticalAttack",0,0f);
        _state = States.STALACTITE_ATTACK;
        _bear.showRun();
    }

    /// <summary>
    /// Plays the hurt clip and sound but sets the state to RUN, not DAMAGE, so the attack guards
    /// that check for DAMAGE don't block later attacks.
    /// </summary>
    public void startDamage()
    {
        _animator.Play("Damage");
        _soundController.play(WordEntityState.HURT, 0);
        _state = States.RUN;
    }

    public void startDying()
    {
        Debug.Log("Muerte de murdock");
        (_level as MurdockRunnerLevelController).tryToAchivement();
        _soundController.play(WordEntityState.DYING, 0);
        _state = States.DYING;
        _animator.Play("MurdockZombie_dying");
        _collider.enabled = true;
        _body.isKinematic = false;
        // A force in the default Force mode, up and to the right, throws the body before it falls
        // back to the floor.
        _body.AddForce(new Vector2(10000,50000));
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The collider this class toggles stays off until startDying, so this floor contact marks
        // the end of the death fall.
        if(collision.gameObject.tag == "Floor")
        {
            startDyingMovement();
        }
    }

    private void startDyingMovement()
    {
        // Made kinematic again so that the drift from Update moves it without gravity or bounces.
        _body.isKinematic = true;
        _dyingMovementEnabled = true;
        Invoke("gotoNextLevel", 1.5f);
    }

    private void gotoNextLevel()
    {
        if(!_initialized)
        {
            return;
        }
        _level.levelAchieved();
    }

    private void Update()
    {
        if(!_initialized)
        {
            return;
        }
        // Outside DYING the position is copied from the bear bone every frame, overwriting any
        // other movement.
        if(_state != States.DYING)
        {
            transform.position = _bearBone.position;
        }
        else if(_dyingMovementEnabled)
        {
            _dyingSpeed += 0.1f * _dyingSpeed;
            if(_dyingSpeed < _level.floorSpeed)
            {
                _dyingSpeed = _level.floorSpeed;
            }
            transform.Translate(_dyingSpeed * Time.deltaTime, 0, 0);
            // Past x -1000 the object is deactivated, which also stops its Update.
            if(transform.position.x < -1000)
            {
                gameObject.SetActive(false);
            }                       
        }
    }
    //word detection
    private void wordDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        // Only entries of Word-tagged objects count, and none while the player is dead.
        if(!onEnter || hitObject.tag != "Word" ||!_level.playerRunner.isLive)
        {
            return;
        }
        Word wordDetected = hitObject.GetComponent<Word>();
        // Checks run in the order beam, pillar, stalactite, so a word listed in several arrays
        // triggers only the first match.
        if(isEqualToWordArray(wordDetected,_beamWords))
        {
            startHorizontalAttack();
        }
        else if(isEqualToWordArray(wordDetected,_icePillarWords))
        {
            startVerticalAttack();
        }
        else if(isEqualToWordArray(wordDetected,_stalactiteWords))
        {
            startStalactiteAttack();
        }
    }

    private bool isEqualToWordArray(Word word, Word[] wordArray)
    {
        // Compares with the == operator of Unity objects; an empty array returns false.
        for (int i = 0; i < wordArray.Length; i++)
        {
            if(word == wordArray[i])
            {
                return true;
            }
        }
        return false;
    }

    public void soundHurt(WordEntityState state)
    {       
        
        // HURT plays both the rider's and the bear's hurt sound, CHASE plays only the bear's, and
        // other states play nothing.
        if(state == WordEntityState.HURT){
             _soundController.play(WordEntityState.HURT, 0);            
            _bear.playSoundByEvent(WordEntityState.HURT); 
        }
        if(state == WordEntityState.CHASE){
            _bear.playSoundByEvent(WordEntityState.CHASE);
        }
    }    
    public Animator animator
    {
        get { return _animator; }
    }
}
