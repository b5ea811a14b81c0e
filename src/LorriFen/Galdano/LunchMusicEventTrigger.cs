/*
 * Asks a MusicEventController to play the music named nameEvent when the player enters. Unless
 * eventLoop is set, it fires only once per component instance.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano{
	public class LunchMusicEventTrigger : MonoBehaviour {
		public MusicEventController musicEvent;
		public bool eventLoop;
		public string nameEvent = string.Empty;

		private bool _canSendEvent = true;

		virtual protected void OnTriggerEnter2D(Collider2D col) {
			if (col.gameObject.tag == "Player") {
				if (_canSendEvent) {
					if (!eventLoop) {
						_canSendEvent = false;
					}
					musicEvent.changeMusic (nameEvent);
				}
			}
		}

	}
}
