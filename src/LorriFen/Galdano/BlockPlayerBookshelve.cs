/*
 * A temporary blocking zone: activateBlock shows it and schedules pushPlayer 2.7 seconds later,
 * the trigger callbacks track whether the player is inside, and reset cancels a pending push.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class BlockPlayerBookshelve : MonoBehaviour 
	{
		private bool _playerEnter;
		private Player _player;

		public void reset()
		{
			// Cancelling first keeps a push scheduled before the reset from firing afterwards.
			CancelInvoke ();
			_playerEnter = false;
			this.gameObject.SetActive (false);
		}

		public void activateBlock()
		{
			this.gameObject.SetActive (true);
			Invoke ("pushPlayer", 2.7f);
		}

		private void pushPlayer()
		{
			if (_playerEnter) 
			{   
				Debug.Log ("pushPlayer");
				// The player is pushed away from the block: +1000 horizontally if to its right,
				// −1000 if to its left or level, with 500 upward either way.
				if (transform.position.x < _player.transform.position.x) 
					_player.GetComponent<Rigidbody2D> ().AddRelativeForce (new Vector2 (1000f, 500f), ForceMode2D.Impulse);
				else
					_player.GetComponent<Rigidbody2D> ().AddRelativeForce (new Vector2 (-1000f, 500f), ForceMode2D.Impulse);
				_player.showDamage (LorriFen.Galdano.WordEntity.Element.NEUTRAL, 2, true);
				_player.isJump = true;
			}
			// The block hides after the push check whether or not the player was inside.
			this.gameObject.SetActive (false);
		}

		void OnTriggerEnter2D(Collider2D col) 
		{
			if (col.tag == "Player")
			{
				_playerEnter = true;
				_player = col.GetComponentInParent<Player> ();
			}
		}

		void OnTriggerExit2D(Collider2D col)
		{
			if (col.tag == "Player")
			{
				_playerEnter = false;
			}
		}
	}
}
