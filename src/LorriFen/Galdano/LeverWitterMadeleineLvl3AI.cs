/*
 * Lever artifact that, on a completed use, opens the level's first-line portcullis and hits a gate
 * entity. initialize caches the level controller component and the first instance found for
 * _witterGatesPrefab. At least one instance must exist when initialize runs, because indexing [0]
 * on an empty list throws.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class LeverWitterMadeleineLvl3AI : ArtifactAI {

		#region INSPECTOR VARS
		[SerializeField]
		private WordEntity _witterGatesPrefab;
		#endregion


		#region PRIVATE VARS
		private LevelWitterMadeleineTheWall _levelController;
		private WordEntity _witterGate;
		#endregion


		#region CONSTRUCTOR METHODS
		/// <summary>
		/// Initializes a new instance of the <see cref="LeverWitterMadeleineLvl3AI"/> class.
		/// </summary>
		public LeverWitterMadeleineLvl3AI () {

		}
		#endregion
	

		#region OVERRIDE METHODS
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize(){
			base.initialize();

			_levelController = _entity.word.level.GetComponent<LevelWitterMadeleineTheWall>();
			_witterGate = _entity.word.level.levelsManager.getEntityReferencesByPrefab(_witterGatesPrefab)[0];

			proposeNextState(WordEntityState.IDLE, 0);
		}

		public override void startUseFinalized(){
			
			Debug.Log ("Start Use Finalized: " + currentState + " - _playerCompletedUse: " + _playerCompletedUse);

			// Calls arriving outside USE_START are ignored, and the completion flag is left
			// untouched.
			if (currentState != WordEntityState.USE_START){
				return;
			}

			if (_playerCompletedUse){
				proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
				_usingEndedHandler(_currentUseIndex);
				killReferencedEntities();
			}else{
				proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
			}

			_playerCompletedUse = false;
		}
		#endregion

		#region AUXILIAR METHODS
		private void killReferencedEntities(){

			Debug.Log ("<color=red>killReferencedEntities</color>");
					
			// The portcullis is activated whether or not the gate is still alive.
			_levelController.activateFirstLinePortcullis();

			// The gate is only hit while it is live, using its first weakness element with no
			// source entity.
			if (_witterGate.isLive) {
				_witterGate.ToSummon().hitWithElement (1000f, 
					_witterGate.elementalDefenseWeakness [0],
					null);
			}
		}
		#endregion
	}
}
