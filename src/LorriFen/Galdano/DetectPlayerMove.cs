/*
 * Fires on the first collision with a Player since the last reset: it enables the hole's
 * BoxCollider2D and moves the player's parent Player to pos. reset rearms it and disables the hole
 * collider again.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class DetectPlayerMove : MonoBehaviour {

		public Vector3 pos;
		public HoleTrap hole;

		private bool _isPlayerPos;

		public void reset()
		{
			_isPlayerPos = false;
			hole.GetComponent<BoxCollider2D>().enabled = false;
		}

		void OnCollisionEnter2D(Collision2D col)
		{
			if(col.gameObject.tag == "Player" && !_isPlayerPos){
				_isPlayerPos = true;
				hole.GetComponent<BoxCollider2D>().enabled = true;

				col.gameObject.GetComponentInParent<Player>().transform.position = pos;
			}
		}
	}
}
