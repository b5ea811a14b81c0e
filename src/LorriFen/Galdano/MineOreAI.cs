/*
 * Mine ore artifact that either raises a set of pillars or sets off its line's collapse. startUse
 * counts down STEPS-type uses and enters USE_START, and the "use_start" animation event calls
 * startUseFinalized. useCompletedFinalized then raises the pillars, or starts the collapse when
 * the use index is 1 and no pillars are up. Blowing the ore up through hitWithElement always
 * starts the collapse and plays the pillars' dying animation. killForLineFalling sets
 * _killingByLineFalling, which stops "use_completed" from returning the ore to IDLE.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class MineOreAI : ArtifactAI {

		#region INSPECTOR VARS
		[SerializeField]
		private GameObject _pillars;
		#endregion


		#region PRIVATE VARS
		private MineLvl3Controller _levelController;
		private bool _pillarsActivated;
		private Animator[] _pillarAnimators;
		private bool _killingByLineFalling;
		#endregion


		#region OVERRIDE METHODS
		public override void initialize(){
			base.initialize();			
			proposeNextState(WordEntityState.IDLE, 0);
			_levelController = _entity.word.level.GetComponent<MineLvl3Controller>();
			_pillarsActivated = false;
			_pillars.SetActive(false);
			_entity.enableAllColliders(true);
			// Passing true includes inactive children, which matters because the pillars were
			// deactivated just above.
			_pillarAnimators = _pillars.GetComponentsInChildren<Animator>(true);
			_killingByLineFalling = false;
		}

		public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null){
			_player = user;
			// The completion flag is reset on every attempt and set only when the step count runs
			// out.
			_playerCompletedUse = false;

			// The transition is checked before anything changes, so a rejected start leaves the
			// use index and step count untouched and returns false.
			if (_statesMachine.validateStateTransition(WordEntityState.USE_START, 0)){
				_currentUseIndex = useIndex;

				if (_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS){
					// For example, with currentUsingSteps at 3, the third accepted start brings it
					// to 0 and marks the use completed. Other usage types leave the flag false
					// here.
					_usingData[_currentUseIndex].currentUsingSteps --;
					if (_usingData[_currentUseIndex].currentUsingSteps <= 0){
						_playerCompletedUse = true;
					}
					Debug.Log("ArtifactAI.startUse.currentUsingSteps: " + _usingData[_currentUseIndex].currentUsingSteps);
				}

				proposeNextState(WordEntityState.USE_START, useIndex);
				Debug.Log ("<color=red>AI: _currentUseIndex: </color>" + _currentUseIndex);
				return true;
			}

			return false;
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity){

			// For example, with 10 hit points, a 4-point hit leaves 6 and proposes HURT, while a
			// 10-point hit reaches 0 and proposes DYING. Hit points are only reduced when the
			// proposal is accepted.
			if (_entity.hitPoints - points > 0){
				if (proposeNextState(WordEntityState.HURT, 0)){

					if (_changeColorWord != null){
						_changeColorWord.updateDamageMobWord(points);
					}
				
					_entity.modifyHitPoints(-points);
				}
			}else{

				if (proposeNextState(WordEntityState.DYING, 0)){
					_entity.modifyHitPoints(-points);
					// Only an accepted DYING sets off the explosion effects and the collapse.
					checkForPillarsInExplosion();

					if (_changeColorWord != null){
						_changeColorWord.updateDamageMobWord(points);
					}
				}
			}			
		}

		public override void useCompletedFinalized(int substateInUseCompleted){

			// Use index 1 is the collapse path, and any other index raises the pillars.
			if (_currentUseIndex == 1){
				checkForPillarsInUsing();
			}else {
				activatePillars();
			}
			Debug.Log ("<color=red>_pillarsActivated: </color>" + _pillarsActivated);
		}

		protected override void animationCompletedEvent(string animationName){

			switch (animationName){

			case "appear":
			case "hurt":
			case "attack":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				break;


			case "use_failed":
				proposeNextState(WordEntityState.IDLE, 0);
				break;


			case "use_completed":
				// Once the collapse has claimed the ore, it stays in its completed animation and
				// the player's artifact is not disabled.
				if (!_killingByLineFalling){
					// The IDLE substate reuses the use index, so the idle pose reflects which use
					// was completed.
					proposeNextState(WordEntityState.IDLE, _currentUseIndex);
					Debug.Log("<color=purple>USE COMPLETED - DISABLE ARTIFACT</color>");
					_player.disableArtifact();
				}

				break;


			case "use_start":
				startUseFinalized();
				break;


			case "dying":
				proposeNextState(WordEntityState.DEAD, currentSubStateId);
				break;
			}
		}
		#endregion


		#region AUXILIAR METHODS
		private void activatePillars(){
			_pillarsActivated = true;
			_pillars.SetActive (true);
			_player.discardHandItem();
			playPillarsAnimation("Appear");
		}

		private void checkForPillarsInUsing(){
			// The collapse only starts if the pillars are not up, but the colliders are always
			// switched off.
			if (!_pillarsActivated) {
				_levelController.startOneLineFalling (_entity.word.lineIndex);
				Camera.main.GetComponent<CameraWordsLevel> ().startEartquakeEffect (0f, 10f, 1f, 0.1f);
				_entity.word.level.levelsManager.player.showCover ();
				_entity.word.level.levelsManager.player.GetComponent<Flip> ().enabled = false;
				_entity.word.level.levelsManager.player.activeMovement (false);
			}

			_entity.enableAllColliders (false);
			_player.detectCollision.stopMovement = false;
		}

		private void checkForPillarsInExplosion(){
			_levelController.startOneLineFalling (_entity.word.lineIndex);
			Camera.main.GetComponent<CameraWordsLevel> ().startEartquakeEffect (0f, 10f, 1f, 0.1f);
			_entity.word.level.levelsManager.player.showCover ();
			_entity.word.level.levelsManager.player.GetComponent<Flip> ().enabled = false;
			_entity.word.level.levelsManager.player.activeMovement (false);
			_levelController.explodedExplosives ();
			playPillarsAnimation("Dying");
			// When the pillars were already raised, DYING is proposed again after the collapse has
			// started.
			if (_pillarsActivated) {
				proposeNextState(WordEntityState.DYING, 0);
			}
		}

		private void playPillarsAnimation(string animationName){

			for (int i = 0; i < _pillarAnimators.Length; i++) {
				// Playing at layer 0 from normalized time 0 restarts each pillar's animation from
				// the beginning.
				_pillarAnimators[i].Play(animationName, 0, 0);
				Debug.Log("<color=magenta>_pillarAnimators: " + i + " - " + animationName + "</color> " + _pillarAnimators[i].name);
			}
		}

		public void killForLineFalling(){
			Debug.Log ("<color=magenta>killForLineFalling: " + name + " - currentState: " + currentState + "</color>");
			// Only an ore resting in IDLE substate 0 is forced into the "Use_Completed_1"
			// animation; in every case the pillars play their dying animation and the flag is set.
			if (currentState == WordEntityState.IDLE && currentSubStateId == 0){
				_animations.animator.Play("Use_Completed_1");
			}

			playPillarsAnimation("Dying");

			_killingByLineFalling = true;
		}
		#endregion


		#region GETTERS & SETTERS
		/// <summary>
		/// Lets other code read whether the pillars have been raised.
		/// </summary>
		public bool pillarsActivated{ get {return _pillarsActivated;}}

		/// <summary>
		/// Index of the line the ore's word sits on, as passed to startOneLineFalling.
		/// </summary>
		public int lineIndex{ get { return _entity.word.lineIndex; } }
		#endregion
	}
}
