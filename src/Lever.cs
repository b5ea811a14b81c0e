/*
 * A winch lever. When the player's Activator enters its trigger, it offers the player a WINCH
 * action zone bound to playWinchActivation, and leaving removes that zone. Activation plays the
 * winch animation and sound and asks the battering entity's AI to show its attack, then blocks
 * reuse for two seconds. Animation events pause the animator at the "active" trigger and set the
 * completed flag when "active" finishes. initialize must run before any activation, since it
 * resets the animator and looks up the BatteringAI.
 */
using System;
using UnityEngine;
using LorriFen.Galdano;

public class Lever : ScenaryEntity
{
    public Word battering;

    private bool _winchCompleted;
    private ScenaryElementSoundController _soundController;
    private BatteringAI _batteringAI;

    protected override void Awake()
    {
        base.Awake();

        // Routes animation-completed and animation-triggered events to the two handlers below.
        _animationEvents.initialize(leverCompletedHandler, leverTriggerdHandler);
        _soundController = GetComponent<ScenaryElementSoundController>();
    }

    public override void initialize(WordsLevel level)
    {
        base.initialize(level);
        _animator.speed = 1.0f;
        _animator.Play("Winch_idle");

        _winchCompleted = false;

        _initialized = true;

        // Uses only the first entity of the battering word, so that word needs at least one
        // spawned entity.
        _batteringAI = battering.entitiesData[0].entity.GetComponent<BatteringAI>();
    }

    public override void finalize()
    {
        base.finalize();
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Activator")
        {
            _player.setActionZone(ActionZones.WINCH, playWinchActivation, this);
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.tag == "Activator")
        {
            _player.disableActionZone();
        }
    }

    private void leverCompletedHandler(string animName)
    {
        switch (animName)
        {
            case "active":
                _soundController.playUsingCompleted();
                _winchCompleted = true;
                break;
        }
    }

    private void leverTriggerdHandler(string animName, int eventId)
    {
        switch (animName)
        {
            case "active":
                // Freezes the animation on the event frame; playWinchActivation or initialize sets
                // the speed back to 1.
                _animator.speed = 0;
                break;
        }
    }

    public bool playWinchActivation()
    {
        if (_winchCompleted == true)
            return false;
        
        _animator.speed = 1.0f;
        _animator.Play("Winch_active", 0, 0f);
        _soundController.playUsing();
        _batteringAI.showAttack();
        // Set immediately, so activations during the cooldown return false. resetLever clears it
        // two seconds later, which also clears a completion set by the animation end.
        _winchCompleted = true;
        Invoke("resetLever", 2f);
        return true;
    }

    private void resetLever()
    {
        _winchCompleted = false;
    }

    /// <summary>
    /// Reports the action as never completed.
    /// </summary>
    public override bool actionCompleted()
    {
        return false;
    }
}
