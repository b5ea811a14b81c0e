/*
 * Trigger helper for a stair hint. With `idZone` 1, `ObjectToShow` is shown while a collider stays
 * inside and hidden on exit; with `idZone` 2, the parent is disabled on entry.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class TutorialForStair : MonoBehaviour {

		public int idZone;
		public GameObject ObjectToShow;

		void OnTriggerStay2D(Collider2D col){
			if (idZone == 1) {
				ObjectToShow.SetActive (true);
			} 
		}

		void OnTriggerExit2D(Collider2D col){
			if (idZone == 1) {
				ObjectToShow.SetActive (false);	
			}
		}

		void OnTriggerEnter2D(Collider2D col){
			if (idZone == 2) {
				transform.parent.gameObject.SetActive (false);
			}
		}

		void Update(){
			// Mirrors `ObjectToShow` to the sign of its root's x scale. `Mathf.Sign` returns 1 for
			// zero, so only negative scales flip it.
			if (Mathf.Sign (ObjectToShow.transform.root.localScale.x) == 1) {
				ObjectToShow.transform.localScale = new Vector2 (1,1);
			}else if (Mathf.Sign (ObjectToShow.transform.root.localScale.x) == -1){
				ObjectToShow.transform.localScale = new Vector2 (-1,1);
			}
		}
	}
}
