/*
 * Drives a runner character with a 2D rigidbody through a side-scrolling level. Update reads the
 * jump and attack buttons. Floor and obstacle triggers maintain the grounded flag and a push-back
 * offset, and animation callbacks end damage and attack states by returning to running.
 * _masambaStates and _masambaLastState form a small state machine that gates each action, and most
 * state changes are mirrored on _player. initialize must run before Update does anything, since it
 * sets _runnerLevel and _control and enables input either at once or after the appear slide.
 * Health reaching zero, or a snake bite, starts a death clip followed half a second later by a
 * drift driven from Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
public class MasambaRunner : MonoBehaviour
{
    [SerializeField] private int _health;
    [SerializeField] private PlayerRunner _player;
    [SerializeField] private ColliderEventsController _defense2DTrigger;
    [SerializeField] private ColliderEventsController _defense3DTrigger;
    [SerializeField] private ColliderEventsController _floorDetector;
    [SerializeField] private ColliderEventsController _attackEffector;
    [SerializeField] private ColliderEventsController _obstacleDetector;
    private Animator _animator;
    private Rigidbody2D _masambaBody;
    private MasambaStates _masambaStates;
    /// <summary>
    /// State held before the latest change; animationCompleted reads it to decide whether a
    /// finished damage clip resumes the jump pose or running.
    /// </summary>
    private MasambaStates _masambaLastState;
    private float _lastJump;
    private Vector3 _initialPosition;
    private RunnerLevelController _runnerLevel;
    private bool _dyingMovementEnabled;
    private bool _jumpEnabled;
    private bool _inputEnabled;
    private int _initialHealth;
    /// <summary>
    /// Set by the second jump and cleared only on floor contact in OnCollisionEnter2D, so at most
    /// one extra jump happens per airtime.
    /// </summary>
    private bool _inDoubleJump;
    /// <summary>
    /// Time.time of the ground jump; a double jump is refused until 0.1 s after it.
    /// </summary>
    private float _lastJumpTime;
    private enum MasambaStates
    {
        IDLE,
        RUN,
        JUMP,
        DAMAGE,
        DYING,
        ATTACK
    }
    public System.Action jumpHandler;
    /// <summary>
    /// Starts at -10 and grows by 10% of itself per Update once the death drift begins, e.g. -10,
    /// -11, -12.1, until clamped at the level's floor speed.
    /// </summary>
    private float _dyingSpeed = -10.0f;
    private Control _control;

    private bool _canAttack;
    /// <summary>
    /// Obstacles currently overlapping the attack effector; created only by enableAttack when an
    /// effector is assigned, and damaged as a group by registerDamage.
    /// </summary>
    private List<RunnerLevelObstacle> _attackTargets;
    /// <summary>
    /// World x captured in Awake; goFrontByRelease returns the character to it once all obstacles
    /// have left the detector.
    /// </summary>
    private float _initialX;
    /// <summary>
    /// Obstacle objects currently inside the obstacle detector, without duplicates; the push-back
    /// ends only when this list empties.
    /// </summary>
    private List<GameObject> _obstacles;
    /// <summary>
    /// True while goBackByObstacle is the active movement, so further obstacle entries don't
    /// restart it.
    /// </summary>
    private bool _moveBackForObstacle;
    /// <summary>
    /// Floor collider last used to set the tilt; detectFloorInfo re-tilts only when the ray hits a
    /// different one.
    /// </summary>
    private Collider2D _lastFloorDetected;
    private bool _isGrounded = true;
    private float _lastAttack;
    /// <summary>
    /// Set when the attack clip ends; lets a landing in ATTACK state switch to running, and cleared
    /// again by startRunning.
    /// </summary>
    private bool _attackAnimationFinalized;
    private WordEntitySounds _soundController;
    public Animator animMasamba;
    private AnimationEventsController _eventController;
    private void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        // Clip ends and mid-clip triggers of the character's animator come back through
        // animationCompleted and animationTrigger.
        _animator.GetComponent<AnimationEventsController>().initialize(animationCompleted, animationTrigger);
        _masambaBody = GetComponent<Rigidbody2D>();
        // Health and local position are captured once here so that initialize can restore them on
        // every restart.
        _initialHealth = _health;
        _initialPosition = transform.localPosition;
        if (_floorDetector != null)
        {
            _floorDetector.triggerEventHandler = floorDetectorTrigger;
            _floorDetector.stayEventHandler = floorDetectorStay;
        }
        if (_obstacleDetector != null)
        {
            _obstacleDetector.triggerEventHandler = obstacleDetected;
            // Read in world space, unlike _initialPosition, because goFrontByRelease compares it
            // against transform.position.
            _initialX = transform.position.x;
            _obstacles = new List<GameObject>();
        }
 
         _soundController = GetComponent<WordEntitySounds>();
         _eventController = animMasamba.GetComponent<AnimationEventsController>();
         _eventController.initializeSoundEvents(soundWalk);
    }

    /// <summary>
    /// Resets the character for a new run. With showAppear it starts 60 units back and slides in
    /// with input off and the body kinematic; otherwise physics and input start at once. Each call
    /// creates a new Control.
    /// </summary>
    public void initialize(RunnerLevelController runnerLevel, bool showAppear = false)
    {
        _runnerLevel = runnerLevel;
        gameObject.SetActive(true);
        transform.localPosition = _initialPosition;
        _masambaLastState = MasambaStates.IDLE;
        _masambaStates = MasambaStates.IDLE;
        startIdle();
        _inputEnabled = false;
        _jumpEnabled = true;
        // Kinematic here keeps gravity and collisions from moving the body while it is
        // repositioned or sliding in.
        _masambaBody.isKinematic = true;
        _health = _initialHealth;
        _dyingMovementEnabled = false;
        _control = new Control();
        _lastFloorDetected = null;
        _masambaBody.velocity = Vector2.zero;
        if(_obstacleDetector != null)
        {
            _obstacles.Clear();
            _moveBackForObstacle = false;
        }
        setMasambaInclination(SnakeRunnerPlatformInfo.Inclination.PLAIN);
        if (showAppear)
        {
            StartCoroutine("appearMovement");
        }
        else
        {
            _masambaBody.isKinematic = false;
            _inputEnabled = true;
        }
    }

    /// <summary>
    /// Turns attacking on; without this call, button 3 is ignored and the attack effector has no
    /// handler.
    /// </summary>
    public void enableAttack()
    {
        _canAttack = true;
        if(_attackEffector != null)
        {
            _attackEffector.triggerEventHandler = attackEffectorHandler;
            _attackTargets = new List<RunnerLevelObstacle>();
        }
    }

    /// <summary>
    /// Stops obstacle and appear coroutines and any pending startDyingMovement call, and empties
    /// the attack target list when attacking was enabled.
    /// </summary>
    public void finalize()
    {
        StopAllCoroutines();
        CancelInvoke();
        if (_canAttack)
        {
            _attackTargets.Clear();
        }
    }

    private IEnumerator appearMovement()
    {
        Vector3 finalPosition = _initialPosition;
        transform.localPosition += -60 * Vector3.right;
        // Each frame moves by -floorSpeed along local x, which advances right only when floorSpeed
        // is negative; the assignment after the loop snaps any overshoot to the exact start
        // position.
        while (transform.localPosition.x < finalPosition.x)
        {
            transform.Translate(-_runnerLevel.floorSpeed * Time.deltaTime, 0, 0);
            yield return new WaitForEndOfFrame();
        }
        transform.localPosition = finalPosition;
        _masambaBody.isKinematic = false;
        _inputEnabled = true;
    }

    private void Update()
    {
        if (!_inputEnabled)
        {
            return;
        }
        // Button 6 while already in JUMP asks for the double jump; otherwise startJump applies its
        // own ground and state checks.
        if (_control.detectButtonDown(6))
        {            
            if (_jumpEnabled && _masambaStates == MasambaStates.JUMP)
            {
                startDoubleJump();
            }
            else
            {
                startJump();
            }
        }
        // The dying drift is the else branch, so a frame in which an attack press is read skips
        // it; because of the early return above, the drift also needs input enabled.
        if (_canAttack && _control.detectButtonDown(3))
        {
            startAttack();
        }
        else if (_dyingMovementEnabled)
        {
            // Speed grows by 10% of itself per frame and is clamped so it never goes below
            // floorSpeed; e.g. -10 becomes -11, then -12.1.
            _dyingSpeed += 0.1f * _dyingSpeed;
            if (_dyingSpeed < _runnerLevel.floorSpeed)
            {
                _dyingSpeed = _runnerLevel.floorSpeed;
            }
            transform.Translate(_dyingSpeed * Time.deltaTime, 0, 0);
        }
        if (_floorDetector != null)
        {
            detectFloorInfo();
        }
    }

    public void enableDefenseCollider(bool value)
    {
        _defense2DTrigger.gameObject.SetActive(value);
    }

    //animation events
    private void animationCompleted(string animationName)
    {
        // A damage clip that ends in the air shows the jump pose but leaves the state at DAMAGE,
        // so the floor contact in OnCollisionEnter2D is what returns to running.
        if (animationName == "damage")
        {
            if (_masambaLastState == MasambaStates.JUMP)
            {
                _animator.Play("Jump");
            }
            else
            {
                startRunning();
            }
        }
        else if(animationName == "attack")
        {
            Debug.Log("finaliza animacion de ataque");
            // If the clip ends in the air, startRunning returns early and leaves this flag true,
            // which lets the next floor contact finish the attack.
            _attackAnimationFinalized = true;
            startRunning();
        }
    }

    /// <summary>
    /// Registered targets take damage at the attack clip's trigger, so hits follow the animation
    /// timing rather than the button press.
    /// </summary>
    private void animationTrigger(string animationName, int triggerID)
    {
        if(animationName == "attack")
        {
            registerDamage();
        }
    }

    private void startIdle()
    {
        _animator.Play("Idle");
        _player.startIdle();
    }

    /// <summary>
    /// Does nothing while already running. In the air it only shows the jump pose and leaves the
    /// state unchanged, so the call can succeed later on landing.
    /// </summary>
    public void startRunning()
    {
        Debug.Log("startRunning");
        if(_masambaStates == MasambaStates.RUN)
            return;
        if (!_isGrounded)
        {
            Debug.Log("_isGrounded = false -> play jump");
            _animator.Play("Jump");
            _player.startIdleJump();
            return;
        }
        Debug.Log("<color=magenta> --- startRunning --- </color>");
        _player.endJump();
        _animator.Play("Run",0,0f);
        _masambaLastState = _masambaStates;
        _masambaStates = MasambaStates.RUN;
        _attackAnimationFinalized = false;
    }

    private void startJump()
    {
        if (!_jumpEnabled)
        {
            return;
        }
        // A ground jump needs the character grounded and not jumping, hurt or dying; presses in
        // those states fall through here and do nothing.
        if(_inDoubleJump || !_isGrounded || _masambaStates == MasambaStates.JUMP || _masambaStates == MasambaStates.DAMAGE || _masambaStates == MasambaStates.DYING)
        {
            return;
        }
        // While the level is paused by a tutorial, only the jump tutorial lets a jump through.
        if(_runnerLevel.stopedByTutorial && !_runnerLevel.inJumpTutorial)
        {
            return;
        }
        Debug.Log("<color=magenta> --- startJump --- </color>");
        setMasambaInclination(SnakeRunnerPlatformInfo.Inclination.PLAIN);
        _masambaLastState = _masambaStates;
        _masambaStates = MasambaStates.JUMP;
        _lastJumpTime = Time.time;
        _inDoubleJump = false;
        _animator.Play("Jump");
        _player.startIdleJump();
        float jumpStrength = 1500;
        // Zeroing the velocity before the 1500 impulse gives the same jump height whatever the
        // current vertical speed.
        _masambaBody.velocity = Vector3.zero;
        _masambaBody.AddForce(new Vector2(0, jumpStrength), ForceMode2D.Impulse);

        if (_runnerLevel.inJumpTutorial && jumpHandler != null)
        {
            jumpHandler();
        }
    }

    /// <summary>
    /// Second jump with a smaller 1000 impulse; the state stays JUMP. Returns false when it was
    /// already used this airtime or within 0.1 s of the ground jump, e.g. a jump at 3.00 s allows a
    /// double jump from 3.10 s.
    /// </summary>
    private bool startDoubleJump()
    {
        if (_inDoubleJump)
        {
            return false;
        }
        if(Time.time < _lastJumpTime + 0.1f)
        {
            return false;
        }
        setMasambaInclination(SnakeRunnerPlatformInfo.Inclination.PLAIN);
        _inDoubleJump = true;
        _animator.Play("Jump", 0, 0f);
        _player.startIdleJump();
        float jumpStrength = 1000;
        _masambaBody.velocity = Vector3.zero;
        _masambaBody.AddForce(new Vector2(0, jumpStrength), ForceMode2D.Impulse);

        if (_runnerLevel.inJumpTutorial && jumpHandler != null)
        {
            jumpHandler();
        }
        return true;
    }

    public void startDamage(WordEntity.Element element = WordEntity.Element.NEUTRAL)
    {
        // Hits are ignored while already hurt or dying, so overlapping damage sources cost one
        // health point per damage animation.
        if (_masambaStates == MasambaStates.DAMAGE || _masambaStates == MasambaStates.DYING || _player.state == PlayerRunner.PlayerState.DYING)
        {
            return;
        }
        // With an initial health of 3, the first two hits play the damage clip and the third,
        // bringing health to 0, starts dying.
        _health--;
        if(_health > 0)
        {
            _animator.Play("Masamba_damage");
            _player.startDamage();
            _masambaLastState = _masambaStates;
            _masambaStates = MasambaStates.DAMAGE;
        }
        else
        {
            startDying(element);
            _player.startDying();
            _masambaLastState = _masambaStates;
            _masambaStates = MasambaStates.DYING;
        }
    }

    private void startDying(WordEntity.Element element)
    {
        setMasambaInclination(SnakeRunnerPlatformInfo.Inclination.PLAIN);
        // Elements without a case play no death clip, but the drift is still scheduled.
        switch (element)
        {
            case WordEntity.Element.NEUTRAL:
                _animator.Play("Masamba_standardDeath");
                break;
            case WordEntity.Element.ICE:
                _animator.Play("Masamba_icedeath");
                break;
            case WordEntity.Element.FIRE:
                _animator.Play("Masamba_deadBurn");
                break;
        }
        // Invoked by name after 0.5 s; finalize's CancelInvoke drops it if the run ends first.
        Invoke("startDyingMovement", 0.5f);
    }

    private void startDyingMovement()
    {
        _dyingMovementEnabled = true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Floor")
        {
            return;
        }
        // Floor contact ends a jump or damage state by running, and ends an attack only after its
        // clip has finished; IDLE and RUN only refresh grounding.
        _isGrounded = true;
        if (_masambaStates == MasambaStates.JUMP || _masambaStates == MasambaStates.DAMAGE)
        {
            _masambaBody.velocity = Vector3.zero;
            Debug.Log("<color=magenta> --- OnCollisionEnter while JUMP or DAMAGE --- </color>");
            startRunning();
        }
        else if(_masambaStates == MasambaStates.ATTACK && _attackAnimationFinalized)
        {
            _masambaBody.velocity = Vector3.zero;
            Debug.Log("<color=magenta> --- OnCollisionEnter while ATTACK --- </color>");
            startRunning();
        }
        // Any floor contact re-arms the double jump.
        _inDoubleJump = false;
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag != "Floor")
        {
            return;
        }
        // Only a JUMP state replays the jump clip on takeoff; other states keep their animation
        // when they leave the floor.
        if (_masambaStates == MasambaStates.JUMP)
        {
            Debug.Log("<color=magenta> --- OnCollisionExit while Running --- </color>");
            _animator.Play("Jump");
        }
    }

    public void enableInput(bool value)
    {
        _inputEnabled = value;
    }

    public bool isJumping
    {
        get { return _masambaStates == MasambaStates.JUMP; }
    }

    public Animator animator
    {
        get { return _animator; }
    }

    private void floorDetectorTrigger(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if(hitObject.tag != "Floor")
        {
            return;
        }
        // Only exits change the flag here; floorDetectorStay sets it back to true while floor
        // overlaps the detector.
        if (!onEnter)
            _isGrounded = false;
    }

    private void floorDetectorStay(GameObject hitObject, int colliderId)
    {
        if (hitObject.tag != "Floor")
        {
            return;
        }
        _isGrounded = true;
    }

    private void detectFloorInfo()
    {
        // Casts 150 units straight down, against layer 14 only.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.down, 150, 1 << 14);
        // The tilt is recomputed only when the ray reaches a new collider, so standing on one
        // platform doesn't rewrite the rotation every frame.
        if (hit.collider != null && hit.collider != _lastFloorDetected)
        {
            SnakeRunnerPlatformInfo floorInfo = hit.collider.GetComponent<SnakeRunnerPlatformInfo>();
            if(floorInfo != null)
            {
                // Rising at a speed of 40 or more keeps the body level, even over a slope.
                if(_masambaBody.velocity.y >= 40)
                {
                    setMasambaInclination(SnakeRunnerPlatformInfo.Inclination.PLAIN);
                }
                else
                {
                    setMasambaInclination(floorInfo.inclination);
                }
            }
            else
            {
                setMasambaInclination(SnakeRunnerPlatformInfo.Inclination.PLAIN);
            }
            _lastFloorDetected = hit.collider;
        }
        else if (hit.collider == null)
        {
            // With nothing below, the body is levelled every frame.
            setMasambaInclination(SnakeRunnerPlatformInfo.Inclination.PLAIN);
        }
    }

    private void startAttack()
    {
        if(_masambaStates == MasambaStates.JUMP || _masambaStates == MasambaStates.DAMAGE || _masambaStates == MasambaStates.DYING || !_isGrounded)
        {
            return;
        }
        // Cooldown of 0.4 s: an attack at 2.0 s blocks presses until 2.4 s.
        if(Time.time < _lastAttack + 0.4f)
        {
            return;
        }
        // Only RUN starts an attack; a press in IDLE or during an attack does nothing and doesn't
        // reset the cooldown.
        if(_masambaStates == MasambaStates.RUN)
        {
            _animator.Play("Masamba_runAttack");
            _masambaLastState = _masambaStates;
            _masambaStates = MasambaStates.ATTACK;
            _lastAttack = Time.time;
        }
    }

    private void attackEffectorHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        Debug.Log("<color=red>Entra a attackEffectorHandler - onEnter: </color>" + onEnter);
        if (!_canAttack)
        {
            Debug.Log("<color=red>Retorna porque no puede atacar.</color>");
            return;
        }
        Debug.Log("<color=red>hitObject.name: " + hitObject + "</color>");        
        // Targets are looked up from the hit collider upward, so a child collider of an obstacle
        // counts as that obstacle; the Contains checks keep one entry per obstacle.
        RunnerLevelObstacle target = hitObject.GetComponentInParent<RunnerLevelObstacle>();
        if(target == null)
        {
            Debug.Log("<color=red>Retorna porque target es nulo.</color>");
            return;
        }
        if (onEnter)
        {
            if(!_attackTargets.Contains(target))
            {
                _attackTargets.Add(target);
                Debug.Log("<color=red>Agrega target: " + target.name + "</color>");
            }            
        }
        else
        {
            if (_attackTargets.Contains(target))
            {
                _attackTargets.Remove(target);
                Debug.Log("<color=red>retira target: " + target.name + "</color>");
            }
        }
    }

    private void registerDamage()
    {
        // Damages every obstacle overlapping the effector at the trigger moment, not only the
        // first.
        for (int i = 0; i < _attackTargets.Count; i++)
        {
            _attackTargets[i].applyDamage();
        }
    }

    private void obstacleDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if(hitObject.tag != "Obstacle")
        {
            return;
        }
        if (onEnter)
        {
            if(!_obstacles.Contains(hitObject))
            {
                _obstacles.Add(hitObject);
            }
            // Coroutines are started and stopped by name because StopCoroutine with a string stops
            // only coroutines started by name.
            if (!_moveBackForObstacle)
            {
                StopCoroutine("goFrontByRelease");
                StartCoroutine("goBackByObstacle");
                _moveBackForObstacle = true;
            }
        }
        else
        {
            if (_obstacles.Contains(hitObject))
            {
                _obstacles.Remove(hitObject);
                // Moving forward begins only when the last tracked obstacle leaves.
                if(_obstacles.Count == 0)
                {
                    StopCoroutine("goBackByObstacle");
                    StartCoroutine("goFrontByRelease");
                    _moveBackForObstacle = false;
                }
            }
        }
    }

    private IEnumerator goBackByObstacle()
    {
        Debug.Log("<color=green>goBackByObstacle</color>");
        // Drifts with the floor for at most 5 seconds, then stays where it is even if obstacles
        // remain.
        float endTime = Time.time + 5;
        while(Time.time < endTime)
        {
            transform.Translate(_runnerLevel.floorSpeed * Time.deltaTime, 0, 0);
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator goFrontByRelease()
    {
        Debug.Log("<color=green>goFrontByRelease</color>");
        while (transform.position.x < _initialX)
        {
            // Moves at half the floor speed in the opposite direction, and the x is then snapped
            // to _initialX to remove overshoot.
            transform.Translate(-_runnerLevel.floorSpeed * 0.5f * Time.deltaTime, 0, 0);
            yield return new WaitForEndOfFrame();
        }
        transform.position = new Vector3(_initialX, transform.position.y, transform.position.z);
    }

    public void killBySnakeBite()
    {
        Debug.Log("<color=red>MasambaRunner.killBySnakeBite()</color>");
        // Unlike startDamage, this skips health and the DAMAGE check, so it kills from any state
        // except DYING; the previous state isn't recorded.
        if(_masambaStates == MasambaStates.DYING)
        {
            return;
        }
        startDying(WordEntity.Element.NEUTRAL);
        _player.startDying();
        _masambaStates = MasambaStates.DYING;
    }

    public void restartLevelByFalling()
    {
        Debug.Log("<color=red>restartLevelByFalling</color>");
        // Counts a death and starts the player's fade; this character's own state is left
        // unchanged.
        GameController.instance.gameStatsPlusValueDeath();
        _player.startDyingFade();
    }

    private void setMasambaInclination(SnakeRunnerPlatformInfo.Inclination inclination)
    {
        // Tilting is tied to the floor detector, so a character without one never rotates.
        if(_floorDetector == null)
        {
            return;
        }
        if(inclination == SnakeRunnerPlatformInfo.Inclination.PLAIN)
        {
            // Assigns the whole euler rotation, so UP and DOWN set a fixed ±25 degrees around z
            // rather than adding to the current angle.
            transform.eulerAngles = Vector3.zero;
        }
        else if(inclination == SnakeRunnerPlatformInfo.Inclination.UP)
        {
            transform.eulerAngles = new Vector3(0, 0, 25);
        }
        else if (inclination == SnakeRunnerPlatformInfo.Inclination.DOWN)
        {
            transform.eulerAngles = new Vector3(0, 0, -25);
        }
    }
     /// <summary>
     /// Walk sound hook for animation events; the passed state is ignored and the CHASE sound at
     /// index 0 always plays.
     /// </summary>
     public void soundWalk(WordEntityState state)
    {        
        _soundController.play(WordEntityState.CHASE, 0);        
    }
}
}
