/*
 * Links a WordEntitySounds on the same object to animation and enable events. With isEvent set,
 * Start routes animation sound events to playSoundByEvent. With isInit set, every enable plays
 * currentState at subStateIndex.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano{
	public class MusicControllerEfectAnim : MonoBehaviour { 

		private WordEntitySounds _SoundController;
		private AnimationEventsController _eventAnim;
		public bool isEvent;
		public bool isInit;
		public WordEntityState currentState;
		public int subStateIndex;

		void Start(){
			_SoundController = GetComponent<WordEntitySounds> ();
			if (isEvent) {
				_eventAnim = GetComponent<AnimationEventsController> ();
				_eventAnim.initializeSoundEvents (_SoundController.playSoundByEvent);
			}
		}

		void OnEnable() {

			// OnEnable can run before Start, so the sound component is fetched here as well.
			if (_SoundController == null) {
				_SoundController = GetComponent<WordEntitySounds> ();
			}
			if (isInit) {
				Debug.Log ("Entro a llamarse al iniciar "+currentState +"   "+subStateIndex);
				_SoundController.play (currentState, subStateIndex);
			}

		}

	}
}
