/*
 * Plays animator states on request: openDoor plays "Closing" and closeDoor plays "Opening".
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class DoorScenary : MonoBehaviour {
		private Animator _anim;
		void Start () {
			_anim = GetComponent<Animator> ();
		}

		public void openDoor()
		{
			_anim.Play ("Closing");
		}

		public void closeDoor()
		{
			_anim.Play ("Opening");
		}
	}
}
