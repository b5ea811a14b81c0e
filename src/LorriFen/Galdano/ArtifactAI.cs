/*
 * Base AI for usable artifacts. Awake registers hit handlers with the artifact entity and builds
 * an ArtifactFSM. A use begins in startUse, which validates and proposes USE_START. Then either
 * the end of the "use_start" animation or playerProcessingCompleted calls startUseFinalized. That
 * moves to USE_COMPLETED or USE_FAILED, calls the using-ended handler and tells the player. The
 * completion animation then returns the artifact to IDLE.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ArtifactAI: FSMBasedAI {
		/// <summary>
		/// Set through registerEventsHandler and called without a null check on successful
		/// completion.
		/// </summary>
		protected System.Action<int> _usingEndedHandler;
		/// <summary>
		/// -1 means no use has started; playerProcessingCompleted ignores indexes outside
		/// _usingData.
		/// </summary>
		protected int _currentUseIndex = -1;
		
		protected ArtifactUsingData[] _usingData;
		protected bool _playerCompletedUse;
		protected Player _player;

	#region Unity's Events

		protected override void Awake() {
			base.Awake();
			_entity.ToArtifact().registerEventHandlers(hitWithElement, increaseHitPoints, hitByUsing);
			_usingData = _entity.ToArtifact().usingData;
			initializeFSM();
		}

	#endregion

	#region Initialization

	protected override void initializeFSM() {
		_statesMachine = new ArtifactFSM(_entity, this, _animations, _sounds);
	}

	#endregion
	
	#region Events Handlers

	public void registerEventsHandler(System.Action<int> usingEnded) {
		_usingEndedHandler = usingEnded;
	}

	/// <summary>
	/// For STEPS usage, each accepted start spends one step. With 3 steps, the third start brings
	/// the count to 0 and marks the use completed. Other usage types leave _playerCompletedUse
	/// false until the player reports completion.
	/// </summary>
	public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null) {
		_player = user;
		_playerCompletedUse = false;
		if(_statesMachine.validateStateTransition(WordEntityState.USE_START)) {
			_currentUseIndex = useIndex;
			if(_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS) {
				_usingData[_currentUseIndex].currentUsingSteps--;
				if(_usingData[_currentUseIndex].currentUsingSteps <= 0) {
					_playerCompletedUse = true;
				}
				Debug.Log("ArtifactAI.startUse.currentUsingSteps: " + _usingData[_currentUseIndex].currentUsingSteps);
			}
			proposeNextState(WordEntityState.USE_START);
			return true;
		}
		return false;
	}

	public override void playerProcessingCompleted() {
		if(_currentUseIndex < 0 || _currentUseIndex >= _usingData.Length) {
			return;
		}
		
		_playerCompletedUse = true;
		// Finalizes early only when the steps are used up or the artifact is manipulable.
		// Otherwise the end of the "use_start" animation finalizes it.
		if((_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS && _usingData[_currentUseIndex].currentUsingSteps <= 0) || _entity.ToArtifact().isManipulable) {
			startUseFinalized();
		}
	}

	public override bool canUse(int useIndex) {
		return _statesMachine.validateStateTransition(WordEntityState.USE_START);
	}

	public virtual void startUseFinalized() {
		// This guard makes a second call harmless: after the first call leaves USE_START, both the
		// animation-end path and the player path can reach here.
		if(currentState != WordEntityState.USE_START) {
			return;
		}
		
		if(_playerCompletedUse) {
			proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
			_usingEndedHandler(_currentUseIndex);
			useCompletedStart();
		} else {
			proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
			useFailedStart();
		}
		_playerCompletedUse = false;
	}

	protected virtual void useCompletedStart() {
		_player.currentArtifactUseCompleted();
	}

	protected virtual void useFailedStart() {
		_player.currentArtifactUseFailed();
	}

	public virtual void useCompletedFinalized(int substateInUseCompleted) {
	}

	public virtual void useFailedFinalized(int substateInUseCompleted) {
	}

	#endregion

	#region FSM Events Handling

		/// <summary>
		/// Completion of "appear", "hurt", "use_completed", "use_failed" or "attack" returns to
		/// IDLE with the current substate. "dying" moves on to DEAD.
		/// </summary>
		protected override void animationCompletedEvent(string animationName) {
			switch(animationName) {
				case "appear":
				case "hurt":
				case "use_completed":
				case "use_failed":
				case "attack":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				break;
				case "use_start":
				startUseFinalized();
				break;
				case "dying":
				proposeNextState(WordEntityState.DEAD, currentSubStateId);
				break;
			}
		}

		public int currentUseIndex {
			get {
				return _currentUseIndex;
			}
		}
	#endregion
	}
}
