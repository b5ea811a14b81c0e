/*
 * Activates the king and starts its walk on the first trigger entry of any collider.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class WalkKingCol : MonoBehaviour {

		private bool _wasEnter;
		public WalkKing king;
		void OnTriggerEnter2D(Collider2D col)
		{
			if(!_wasEnter)
			{
				_wasEnter = true;
				king.gameObject.SetActive(true);
				king.canWalk = true;
			}
		}
	}
}
