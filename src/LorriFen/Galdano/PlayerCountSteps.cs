/*
 * Forwards each countStep call to the GameController step statistic.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class PlayerCountSteps : MonoBehaviour {
		public void countStep(){
			GameController.instance.gameStatNumberSteps ();
		}
	}
}
