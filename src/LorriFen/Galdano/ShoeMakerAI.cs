/*
 * Shoemaker wall whose word collider stays off until showGetUp. Its attack animation triggers the
 * player's zoom effect. Its dead animation zooms the camera to zoomPos and then shows the shoe
 * card as an obtained item, once per initialize.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class ShoeMakerAI : WallAI {
		System.Func<WordEntityState, int, bool> _function;
		Coroutine _coroutineShowStateWthDelay;
		public Transform zoomPos;
		public Sprite shoeCard;
		bool _alreadyShowShoeCard;

		public ShoeMakerAI () {}

		protected override void Awake () {
			base.Awake();

			// Holds proposeNextState as a delegate that can be passed to showStateWithDelay.
			this._function = this.proposeNextState;
		}

		protected override void initializeFSM () {
			this._statesMachine = new shoeMakerFSM (this._entity, this, this._animations, this._sounds);
		}

		public override void initialize () {
			base.initialize ();

			this._entity.word.GetComponent<BoxCollider2D> ().enabled = false;
			_alreadyShowShoeCard = false;
		}
		
		protected override void animationTriggerEvent (string animationName, int triggerIndex) {
			switch (animationName) {
			case "attack":
				this.player.initZoomCameraEffect();
				
				break;
			case "dead":
				if (!_alreadyShowShoeCard) {
					Camera.main.GetComponent<CameraWordsLevel> ().zoomToPointEffect (this.zoomPos.position, 2, 0, 2, null, this.showCard); 
					_alreadyShowShoeCard = true;
				}
				break;
			}
		}
		
		void showCard ()
		{
			this.player.playItemObtained(this.shoeCard, Color.white, false);
			this.player.finishedZoomCameraEffect();
		}

		public void showGetUp () {
			if (currentSubStateId == 0) {
				// Only substate 0 of APPEAR or IDLE moves to IDLE substate 1, but the word
				// collider is enabled in every case.
				if (currentState == WordEntityState.APPEAR || currentState == WordEntityState.IDLE) {
					this.proposeNextState (WordEntityState.IDLE, 1);
				}
			}
			this._entity.word.GetComponent<BoxCollider2D> ().enabled = true;
		}
		
		/// <summary>
		/// Waits time seconds, then calls function with state and index, and finally the optional
		/// action.
		/// </summary>
		System.Collections.IEnumerator showStateWithDelay (float time, System.Func<WordEntityState, int, bool> function, WordEntityState state, int index = 0, System.Action action = null) {
			yield return new WaitForSeconds (time);
			
			function (state, index);
			if (action != null) {
				action ();
			}
		}

		void disableWordCollider () {
			this._entity.word.GetComponent<BoxCollider2D> ().enabled = false;
			this.player.overDanger = null;
		}
	}
}
