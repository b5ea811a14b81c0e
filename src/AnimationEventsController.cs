/*
 * Relays animation events to callbacks that other components register. initialize sets the
 * completion handler and the optional trigger handler, and initializeSoundEvents sets the sound
 * handler on its own. Each event method passes its argument on only when its handler is set, so
 * events that fire before registration are dropped. Calling initialize again replaces both
 * handlers, and passing null for the trigger handler silences trigger events.
 */
using UnityEngine;
using System;
using LorriFen.Galdano;

public class AnimationEventsController : MonoBehaviour
{
	private Action<string> _animationCompletedHandler;
	private Action<string, int> _animationTriggerHandler;
	private Action< WordEntityState > _soundTriggerHandler;

	// ****************************************************************
	public void initialize (Action<string> animationCompletedHandler, Action<string, int> animationTriggerHandler = null)
	{
		_animationCompletedHandler = animationCompletedHandler;
		_animationTriggerHandler = animationTriggerHandler;
	}

	// ****************************************************************
	public void initializeSoundEvents (Action<WordEntityState> soundTriggerHandler)
	{
		_soundTriggerHandler = soundTriggerHandler;
	}

	// ****************************************************************
	public void eventAnimationCompleted (string animationName)
	{
		if (_animationCompletedHandler != null)
			_animationCompletedHandler (animationName);
	}

	// ****************************************************************
	public void eventAnimationTrigger (AnimationEvent triggerInfo)
	{
		// Only the event's string and int parameters are forwarded, and its other fields are
		// ignored.
		if (_animationTriggerHandler != null)
			_animationTriggerHandler (triggerInfo.stringParameter, triggerInfo.intParameter);
	}

	// ****************************************************************
	public void eventSoundTrigger(WordEntityState triggerInfo)
	{
        if (_soundTriggerHandler != null)
        {
            _soundTriggerHandler(triggerInfo);
        }
	}
}
