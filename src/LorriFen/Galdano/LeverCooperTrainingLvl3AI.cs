/*
 * Lever artifact that, when a player's use completes, damages every initialized instance of each
 * prefab listed in _entitiesToKill. initialize puts it in IDLE substate 0. startUseFinalized only
 * acts in USE_START: it proposes USE_COMPLETED or USE_FAILED according to _playerCompletedUse,
 * then clears that flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano{
	public class LeverCooperTrainingLvl3AI : ArtifactAI {

		#region INSPECTOR VARS
		/// <summary>
		/// Prefabs whose live instances are looked up through the levels manager when the lever
		/// succeeds.
		/// </summary>
		[SerializeField]
		private WordEntity[] _entitiesToKill;
		#endregion


		#region CONSTRUCTOR METHODS
		/// <summary>
		/// Initializes a new instance of the <see cref="LeverCooperTrainingLvl3AI"/> class.
		/// </summary>
		public LeverCooperTrainingLvl3AI () {

		}
		#endregion


		#region OVERRIDE METHODS
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void initialize(){
			base.initialize();
			proposeNextState(WordEntityState.IDLE, 0);
		}

		public override void startUseFinalized(){

			Debug.Log ("Start Use Finalized: " + currentState + " - _playerCompletedUse: " + _playerCompletedUse);

			if (currentState != WordEntityState.USE_START){
				return;
			}

			// On success, the ended handler gets the current use index before the targets are hit.
			if (_playerCompletedUse){
				proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
				_usingEndedHandler(_currentUseIndex);
				killReferencedEntities();
			}else{
				proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
			}

			// The flag is cleared on both outcomes, so the next use starts uncompleted.
			_playerCompletedUse = false;
		}
		#endregion

		#region AUXILIAR METHODS
		private void killReferencedEntities(){

			Debug.Log ("<color=red>killReferencedEntities</color>");

			for (int i = 0; i < _entitiesToKill.Length; i++) {

				List<WordEntity> entitiesReferences = _entity.level.levelsManager.getEntityReferencesByPrefab(_entitiesToKill[i]);

				for (int j = 0; j < entitiesReferences.Count; j++) {
										
					// References that are not yet initialized are skipped rather than hit.
					if (!entitiesReferences [j].initialized) {
						continue;
					}
					// Each target takes a fixed 1000 points of the first element in its own
					// weakness list, with this lever as the source.
					entitiesReferences [j].ToAutonomousEntity().hitWithElement (1000f, 
						entitiesReferences [j].ToAutonomousEntity().elementalDefenseWeakness [0],
						_entity);

				}
			}
		}
		#endregion
	}
}
