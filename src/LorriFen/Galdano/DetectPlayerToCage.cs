/*
 * While the player stays in this trigger, it forces the boss witter's next word to be CAGE and
 * then disables the trigger until reset turns it back on.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class DetectPlayerToCage : MonoBehaviour {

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
				_levelWitter.witter.forceNextWord(WordsWitter.CAGE);
				base.GetComponent<BoxCollider2D>().enabled = false;
			}
		}
	}
}
