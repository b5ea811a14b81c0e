/*
 * Abstract state machine shared by entity AIs. It keeps the current and previous state with their
 * substate ids, and subclasses supply transition validation plus exit and entry actions.
 * processNextState accepts a transition only when validateNextState allows it, while
 * forceNextState skips that check. Both move current into previous and then run exit and entry, in
 * that order. finalize returns everything to NONE and zero.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public abstract class WordEntityFSM
	{
		public WordEntityState currentState { get; protected set; }
		public int currentSubStateId { get; protected set; }
		public WordEntityState previousState { get; protected set; }
		public int previousSubtateId { get; protected set; }

		protected WordEntity _entity;
		protected WordEntityAI _ai;
		protected WordEntityAnimations _animations;
		protected WordEntitySounds _sounds;

		public WordEntityFSM(WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds sound)
		{
			_entity = entity;
			_ai = ai;
			_animations = animations;
			_sounds = sound;
		}

		public bool processNextState(WordEntityState nextState, int nextSubstateIndex)
		{ 
			if(!validateNextState(nextState,nextSubstateIndex)) 	
			{
				Debug.Log( "<b>" + _entity.name + "- (AI)</b><color=red> rechaza transicion de estado: </color>" + currentState + ", " + currentSubStateId
					+ "<color=red> a </color>" + nextState + ", " +  nextSubstateIndex);
				return false;
			}
			Debug.Log( "<b>" + _entity.name + "- (AI)</b><color=green> acepta transicion de estado: </color>" + currentState + ", " + currentSubStateId
				+ "<color=green> a </color>" + nextState + ", " +  nextSubstateIndex);
			// States shift before exitStateProcessing runs, so exit code must read previousState
			// to know which state is being left, while entry code reads currentState.
			previousState = currentState;
			previousSubtateId = currentSubStateId;
			currentState = nextState;
			currentSubStateId = nextSubstateIndex;
			exitStateProcessing();
			enterStateProcessing();
			return true;
		}

		protected abstract bool validateNextState(WordEntityState newState, int nextSubstateIndex);

		protected void showDefaultStateMessage<T>()
		{
			Debug.LogError("Estado de FSM no manejado por: "+typeof(T).FullName);
		}

		public virtual void finalize()
		{
			currentState = previousState = WordEntityState.NONE;
			currentSubStateId = previousSubtateId = 0;
		}

		protected abstract void exitStateProcessing();

		protected abstract void enterStateProcessing();

		protected bool validateAnimationCompleted(string animationName)
		{
			// Compares with the name the AI last stored from an animation-completed event, so
			// validators can require that an animation has finished.
			return _ai.animationCompletedName == animationName;
		}

		public bool validateStateTransition(WordEntityState newState, int nextSubstateIndex = 0)
		{
			// Checks whether a transition would be accepted without changing state.
			return validateNextState(newState, nextSubstateIndex);
		}

		public bool forceNextState(WordEntityState nextState, int nextSubstateIndex)
		{
			Debug.Log( "<b>" + _entity.name + "- (AI)</b><color=green> acepta transicion FORZADA de estado: </color>" 
				+ currentState + ", " + currentSubStateId + "<color=green> a </color>" + nextState + ", " +  nextSubstateIndex);
			previousState = currentState;
			previousSubtateId = currentSubStateId;
			currentState = nextState;
			currentSubStateId = nextSubstateIndex;
			exitStateProcessing();
			enterStateProcessing();
			return true;
		}
	}
}
