/*
 * A Door that also hides the village runner NPC when the player goes through. It fires an
 * inspector-set UnityEvent each time the player leaves the trigger.
 */
using UnityEngine;
using LorriFen.Galdano;
using UnityEngine.Events;

namespace LorriFen.Galdano{
	public class DoorHaimrikHome : Door {

		public RunNpc runnerVillage;
		public UnityEvent specialCallback;

		protected override void gotoRoom (){
			processNewRoom ();
			runnerVillage.gameObject.SetActive (false);
			saveAdvance ();
		}

		override protected void OnTriggerExit2D(Collider2D col) {
			if (col.tag == "Player") {
				_isInCollider = false;
				_canChangeRoom = false;
				if (specialCallback != null) {
					specialCallback.Invoke ();
				}
			}
		}

		/// <summary>
		/// Disables the collider and the whole object, so the door can no longer be used.
		/// </summary>
		public void hideObject(){
			GetComponent<BoxCollider2D>().enabled = false;
			this.gameObject.SetActive (false);
		}

	}

}
