/*
 * Tracks when the current animator state finishes and fires callbacks at an optional timed point
 * and at the end. AnimationController calls onEnterAnimation on each state entry, which records
 * the state's length, its start on the animator's clock and its name from States.getName. Update
 * then compares elapsed time with the StateEvent time and the length. The play overloads start a
 * state on layer 0 and store a callback for the next non-looping state to complete, and the
 * animationCompleted delegate is invoked then too.
 */
using UnityEngine;
using LorriFen.Galdano;

public class StateManager : MonoBehaviour
{
    private float _time;
    private bool _isLoop;
    private float _timeInit;
    private bool _init;
    private Animator _animator;
    private string _currentAnimation;


    public string currentAnimation
    {
        get
        {
            return _currentAnimation;
        }
        set
        {
            _currentAnimation = value;
        }
    }

    private System.Action<string> _animationCompleted;

    public System.Action<string> animationCompleted
    {
        get => _animationCompleted;
        set => _animationCompleted = value;
    }


    private System.Action<string> _cb;
    private StateEvent _stateEvent;

    /// <summary>
    /// AnimationController may add this component at runtime, and AddComponent runs Awake at once,
    /// so _animator is set before the first onEnterAnimation.
    /// </summary>
    void Awake()
    {
        _animator = GetComponent<Animator>();
        _cb = null;
    }

    public void onEnterAnimation(AnimatorStateInfo stateInfo)
    {
        // Length in seconds as read at entry; a later setSpeedAnimation does not update it.
        _time = stateInfo.length;
        _timeInit = _animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
        _currentAnimation = States.getName(stateInfo.shortNameHash);
        _isLoop = stateInfo.loop;
        // Only non-looping states arm the timer, so a looping state fires neither the callbacks
        // nor the StateEvent. Example: entering a 1.2 s clip when the clock reads 10.0 fires
        // completion on the first Update at or after 11.2.
        _init = _isLoop == false;
    }


    public void play(string name, LorriFen.Galdano.StateEvent stateEvent, System.Action<string> cb = null)
    {
        if (_animator == null) return;
        _cb = cb;
        _stateEvent = stateEvent;
        Debug.Log("<color=lime>Play Animation: " + stateEvent + " -- " + _animator + "</color>");
        // Play on layer 0 at normalized time 0 restarts the state even if it is already playing,
        // so entry runs again and onEnterAnimation resets the timer.
        _animator.Play(name, 0, 0);
    }

    public void play(string name, System.Action<string> cb = null)
    {
        if (_animator == null) return;
        _cb = cb;
        _stateEvent = null;
        _animator.Play(name, 0, 0);
    }

    public void play(string name, bool useTimeScale, System.Action<string> cb = null)
    {
        // Only switches to unscaled time; Update puts the mode back to Normal at completion, and
        // only if _cb or animationCompleted is set.
        if (useTimeScale) _animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        _animator.Play(name, 0, 0);
        _cb = cb;
        _stateEvent = null;
    }

    void Update()
    {
        if (_init) {
            // Uses the same clock as the animator, so unscaled mode keeps advancing while
            // timeScale is 0.
            float time = (_animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time) - _timeInit;

            // The event time is compared in seconds since entry with a strict less-than, so its
            // callback runs once on the first Update after that time, and the event is then
            // dropped.
            if (_stateEvent != null && _stateEvent.frame < time) {
                if (_stateEvent.eventCallback != null) _stateEvent.eventCallback();
                _stateEvent = null;
            }

            // _cb is not cleared after it fires, so it also runs for later non-looping states
            // entered without a new play call.
            if (time >= _time) {
                _init = false;   
                if (_cb != null)  {
                    _animator.updateMode = AnimatorUpdateMode.Normal;
                    _cb(_currentAnimation);
                }
                
                if (_animationCompleted != null){
                    _animator.updateMode = AnimatorUpdateMode.Normal;
                    _animationCompleted(_currentAnimation);
                }
                // Clearing the event here means a StateEvent whose time is past the clip length
                // never fires.
                _stateEvent = null;
            }
        }
    }

    public void setSpeedAnimation(float speed) {
        // Changes playback speed only; the completion timer still uses the length captured at
        // state entry.
        _animator.speed = speed;
    }
}
