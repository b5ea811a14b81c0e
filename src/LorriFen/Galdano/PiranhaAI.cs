using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Piranha AI.
	/// </summary>
	public class PiranhaAI : TrapAI
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LorriFen.Galdano.PiranhaAI"/> class.
		/// </summary>
		public PiranhaAI ()
		{
		}

		/// <summary>
		/// Initializes the finite states machine.
		/// </summary>
		protected override void initializeFSM ()
		{
			// The state machine takes the same entity, animations and sounds as this AI, so state
			// entries drive these components directly.
			_statesMachine = new PiranhaFSM (_entity, this, _animations, _sounds);
		}

		/// <summary>
		/// Hits the by using event handler.
		/// </summary>
		/// <param name="tool">Tool hit with</param>
		protected override void hitByUsing (WordEntity tool)
		{
			Debug.Log ("<color=yellow>----------------- USING ARROW_FISH --------------------</color>");
			// Any tool use kills the piranha outright, taking substate 1 of the dying animation.
			proposeNextState (WordEntityState.DYING, 1);
		}
	}

	/// <summary>
	/// Piranha FSM.
	/// </summary>
	public class PiranhaFSM : TrapFSM
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LorriFen.Galdano.PiranhaFSM"/> class.
		/// </summary>
		/// <param name="entity">Piranha entity</param>
		/// <param name="ai">AI.</param>
		/// <param name="animations">Animations.</param>
		/// <param name="soundController">Sound controller.</param>
		public PiranhaFSM (WordEntity entity, WordEntityAI ai, WordEntityAnimations animations, WordEntitySounds soundController) : base (entity, ai, animations, soundController)
		{
		}

		/// <summary>
		/// Processes the validation for state transition.
		/// </summary>
		/// <returns>true, if next state is valid, false otherwise.</returns>
		protected override bool validateNextState (WordEntityState newState, int nextSubstateIndex)
		{
			// Allowed transitions; DEAD accepts nothing, so a dead piranha stays dead until
			// something resets the machine.
			switch (currentState) {
			case WordEntityState.NONE:
				if (newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE) {
					return true;
				}
				break;

			case WordEntityState.APPEAR:
				if (newState == WordEntityState.IDLE) {
					return true;
				}
				break;

			case WordEntityState.IDLE:
				if (newState == WordEntityState.IDLE || newState == WordEntityState.ATTACK || newState == WordEntityState.DYING) {
					return true;
				}
				break;

			case WordEntityState.ATTACK:
				// HURT is only reachable from ATTACK.
				if (newState == WordEntityState.IDLE || newState == WordEntityState.HURT || newState == WordEntityState.DYING) {
					return true;
				}
				break;

			case WordEntityState.HURT:
				if (newState == WordEntityState.IDLE || newState == WordEntityState.DYING) {
					return true;
				}
				break;

			case WordEntityState.DYING:
				if (newState == WordEntityState.DEAD) {
					return true;
				}
				break;

			case WordEntityState.DEAD:
				break;

			default:
				showDefaultStateMessage<TrapFSM> ();
				break;
			}

			return false;
		}

		/// <summary>
		/// Processes entry to new state.
		/// </summary>
		protected override void enterStateProcessing ()
		{
			switch (currentState) {
			case WordEntityState.NONE:
				break;

			case WordEntityState.APPEAR:
				_entity.enableAllColliders (true);
				_animations.showAppear ();
				_sounds.play (currentState, currentSubStateId);
				break;

			case WordEntityState.IDLE:
				_animations.showIdle ();
				_sounds.play (currentState, currentSubStateId);
				break;

			case WordEntityState.HURT:
				_animations.showHurt ();
				_sounds.play (currentState, currentSubStateId);
				break;

			case WordEntityState.ATTACK:
				_animations.showAttack ();
				_sounds.play (currentState, currentSubStateId);
				break;

			// Colliders go off before the dying handler runs, so the fading piranha can no longer
			// hit or be hit.
			case WordEntityState.DYING:
				_animations.showDying (currentSubStateId);
				_sounds.play (currentState, currentSubStateId);

				_entity.enableAllColliders (false);
				_entity.ToAutonomousEntity ().entityDyingHandler ();
				break;

			case WordEntityState.DEAD:
				_sounds.play (currentState, currentSubStateId);
				_entity.ToAutonomousEntity ().entityDeadHandler ();
				break;

			default:
				showDefaultStateMessage<PiranhaFSM> ();
				break;
			}
		}
	}
}
