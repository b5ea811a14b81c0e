/*
 * While the player stays in this trigger, it speeds up the boss witter's animation, plays its fast
 * special-down move and, 0.3 s later, asks LevelWitterBoss for a ray at word.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class DetectPlayerRayWord : MonoBehaviour {

		public Transform word;

		private LevelWitterBoss _levelWitter;

		void Start () {
			_levelWitter = base.GetComponentInParent<LevelWitterBoss>();
		}

		public void reset()
		{
			base.GetComponent<BoxCollider2D>().enabled = true;
		}

		void OnTriggerStay2D(Collider2D col)
		{
			if(col.tag == "Player"){
				_levelWitter.witter.changeAnimationSpeed(2);
				_levelWitter.witter.showSpecialDownFast();

				Invoke("showRay",0.3f);
				// Disabling the collider stops further OnTriggerStay2D calls, so the sequence runs
				// once per reset.
				base.GetComponent<BoxCollider2D>().enabled = false;
			}
		}

		void showRay()
		{
			_levelWitter.rayWord(word);
		}
	}
}
