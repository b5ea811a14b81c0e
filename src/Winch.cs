/*
 * Winch scenery that the player turns in stages. Entering an "Activator" trigger offers the WINCH
 * action, and each use of playWinchActivation runs the "active" animation until the next step
 * event pauses it. The winch counts as complete after maxSteps steps or when the animation
 * finishes. actionCompleted reports this. initialize and resetWinch both rewind it to idle, and
 * initialize can also hide the object.
 */
using UnityEngine;


public class Winch : LorriFen.Galdano.ScenaryEntity {
 
    public int maxSteps;

    private int _currentStep;
    private bool _winchCompleted;
    private ScenaryElementSoundController _soundController;

    public bool hide;

    protected override void Awake()
    {
        base.Awake();
        _animationEvents.initialize(winchCompletedHandler, winchStep);
        _soundController = GetComponent<ScenaryElementSoundController>();

    }
    public void resetWinch(LorriFen.Galdano.WordsLevel level)
    {
        base.initialize(level);
        _animator.speed = 1f;
        _animator.Play("Winch_idle");
        _currentStep = 0;
        // maxSteps is capped at 4 and otherwise left as set.
        maxSteps = (maxSteps > 4) ? 4 : maxSteps;
        _winchCompleted = false;
        _initialized = true;

    }
    public override void initialize(LorriFen.Galdano.WordsLevel level) {
        base.initialize(level);
        _animator.speed = 1f;
        _animator.Play("Winch_idle", 0, 0f);
        _currentStep = 0;
        maxSteps = (maxSteps > 4) ? 4 : maxSteps;
        _winchCompleted = false;
        _initialized = true;
        // With hide set, the object is deactivated a tenth of a second after initialization rather
        // than during it.
        if (hide)
        {
            Invoke("enableObject", 0.1f);
        }
        
    }

    void enableObject()
    {
        this.gameObject.SetActive(false);
    }

    public override void finalize() {
        base.finalize();
    }

   void OnTriggerEnter2D(Collider2D collider){
        if (collider.tag == "Activator" )
            _player.setActionZone(LorriFen.Galdano.ActionZones.WINCH, playWinchActivation, this);
    }
    void OnTriggerExit2D(Collider2D collider) {
        if (collider.tag == "Activator")
            _player.disableActionZone();
    }

    void winchCompletedHandler(string animName)
    {
        if (animName != "active")
            return;

        _soundController.playUsingCompleted();


        _winchCompleted = true;
    }

    void winchStep(string animName, int eventId)
    {
        if (animName != "active" || _winchCompleted)
            return;

        // The check uses the step recorded by the previous event. If events carry ids 1, 2, 3 and
        // 4 and maxSteps is 4, completion is flagged at the fourth event, after which further
        // events are ignored.
        if (_currentStep == maxSteps - 1) {
            _winchCompleted = true;
        }
            
        _currentStep = eventId;
        // Pausing here makes each activation advance the winch by exactly one step.
        _animator.speed = 0f;
    }

    public bool playWinchActivation()
    {
        if (_winchCompleted)
            return false;
        // After the first step the paused animation is resumed; before it, the active animation is
        // started from the beginning.
        if (_currentStep > 0) {
            _animator.speed = 1f;
        }
        else
            _animator.Play("Winch_active");
        _soundController.playUsing();
        // Returns false once complete, so further activations do nothing.
        return true;
    }

    public override bool actionCompleted()
    {
        return _winchCompleted;
    }
}
