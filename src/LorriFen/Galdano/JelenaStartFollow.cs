/*
 * Turns JelenaRunTown's following on when a collider whose parent is tagged Player enters this
 * trigger, and calls its changeState when one leaves.
 */
namespace LorriFen.Galdano
{
	using UnityEngine;

	public class JelenaStartFollow : MonoBehaviour
	{
		public JelenaRunTown jelenaRun;
		private void OnTriggerEnter2D(Collider2D col)
		{
			if (col.transform.parent.tag == "Player")
			{
				this.jelenaRun.followPlayer = true;
			}
		}

		private void OnTriggerExit2D(Collider2D col)
		{
			if (col.transform.parent.tag == "Player")
			{
				this.jelenaRun.changeState();
			}
		}
	}
}
