/*
 * On every enable, fetches the WordEntitySounds on this object and plays its IDLE state at
 * sub-state 0.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano{
	public class MusicEventControllerInit : MonoBehaviour {

		private WordEntitySounds  _SoundController;

		void OnEnable () {
			_SoundController = GetComponent<WordEntitySounds>();
			_SoundController.play (WordEntityState.IDLE, 0);
		}
	}
}
