using LorriFen.Galdano;
using UnityEngine;

/// <summary>
/// The jester walks right to _introDestine, talks, then follows the player to the right with
/// hysteresis between two distances.
/// </summary>
public class JesterTown3_3_intro : MonoBehaviour
{
    enum States
    {
        NONE, IDLE, FOLLOW
    }
    [SerializeField]
    private float _introSpeed;
    [SerializeField]
    private float _followSpeed;
    [SerializeField]
    private Transform _introDestine;
    [SerializeField]
    private Transform _followTarget;
    [SerializeField]
    private float _distanceToFollow;

    public ConversationController _conversationController;
    public PlayerIngame _player;

    private Animator _animator;

    private bool _inIntroMovement;
    private bool _inNormalMovement;
    private States _currentState;
    private float _distanceToStop;
    private bool _followingPlayer;

    private void Start()
    {
        _animator = GetComponentInChildren<Animator>();
        _inNormalMovement = false;
        _followingPlayer = false;
        // Following starts once the gap is more than _distanceToFollow and stops once it is 60% of
        // it or less; for example, 100 starts it and 60 stops it, which keeps him from starting
        // and stopping every frame.
        _distanceToStop = _distanceToFollow * 0.6f;
        _player.setCanMove(false);
        // Player physics is turned off until the intro dialogue ends, so he cannot fall or drift.
        _player.rigibody.simulated = false;
        _player.GetComponentInChildren<SkinManager>().changeValidate(true);
    }

    public void initJester()
    {
        startIntroWalk();
        _player.setCanMove(false);
    }

    /// <summary>
    /// The jester walks towards a specific spot, it is different of the normal movement speed
    /// </summary>
    private void startIntroWalk()
    {
        _inIntroMovement = true;
    }

    private void Update()
    {
        // Normal movement comes first; the intro flag is already false by the time normal movement
        // is turned on.
        if(_inNormalMovement)
        {
            normalMovement();
        }
        else if (_inIntroMovement)
        {
            introMovement();
        }
    }

    /// <summary>
    /// Moves the Jester until it reaches a specific spot
    /// </summary>
    private void introMovement()
    {
        if (transform.position.x < _introDestine.position.x)
        {
            transform.Translate(_introSpeed * Time.deltaTime, 0, 0);
            showFollow();
        }
        else
        {
            showIdle();
            _inIntroMovement = false;
            // Started by name, so renaming the coroutine breaks this call without any compile
            // error.
            StartCoroutine("startConversation");
        }
    }

    /// <summary>
    /// Starts the conversation with Galdano
    /// </summary>
    private System.Collections.IEnumerator startConversation()
    {
        _conversationController.canShowConversationEvent = true;
        _conversationController.showConversation(string.Empty);
        // The dialogue is over once the conversation gives the player back control.
        while (!_player.canMove)
        {
            yield return new WaitForEndOfFrame();
        }
        _inNormalMovement = true;
        _player.rigibody.simulated = true;
    }
    
    /// <summary>
    /// Moves the Jester towards the target where the player is following the player inside a specific distance of it
    /// </summary>
    private void normalMovement()
    {
        // Only a target to the right counts; when the player is to the left of the jester, the
        // jester stays idle.
        if (_followTarget.position.x - transform.position.x > _distanceToFollow)
        {
            _followingPlayer = true;
        }
        if (_followingPlayer)
        {
            if (_followTarget.position.x - transform.position.x > _distanceToStop)
            {
                transform.Translate(_followSpeed * Time.deltaTime, 0, 0);
                showFollow();
            }
            else
            {
                _followingPlayer = false;
            }
        }
        else
        {
            showIdle();
        }
    }

    /// <summary>
    /// Shows the idle animation of the jester
    /// </summary>
    private void showIdle()
    {
        // Skipping a repeat Play keeps the animation from restarting from its first frame on every
        // call.
        if (_currentState == States.IDLE)
            return;

        _animator.Play("JesterIdle");
        _currentState = States.IDLE;
    }

    /// <summary>
    /// Shows the walk animation of the jester
    /// </summary>
    private void showFollow()
    {
        if (_currentState == States.FOLLOW)
            return;

        _animator.Play("JesterWalk");
        _currentState = States.FOLLOW;
    }
}
