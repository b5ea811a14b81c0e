/*
 * Marks a checkpoint used once: when a collider tagged Player enters its trigger (the object then
 * deactivates), or when a data load finds the player within 200 units of it on x.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class CheckPoint : MonoBehaviour
	{
		private bool _isSaved;

		private void Awake()
		{
			DataController.afterLoad += detectPlayer;
		}

		private void OnTriggerEnter2D(Collider2D col)
		{
			if (_isSaved)
			{
				Debug.Log("CheckPoint already used");
				return;
			}

			if (col.tag == "Player" && GameController.instance != null)
			{
				_isSaved = true;
				Debug.Log("<color=lime>------------ Enter CheckPoint ---------------</color>");
				gameObject.SetActive(false);
			}
		}

		private void detectPlayer()
		{
			// Unsubscribes first so each subscription runs once; Unity's overloaded == makes a
			// destroyed checkpoint compare equal to null here.
			DataController.afterLoad -= detectPlayer;
			if (this == null)
			{
				return;
			}

			Debug.Log("player PosX: " + GameController.instance.player.transform.position.x);
			Debug.Log("checkPoint PosX: " + transform.position.x);
			// Both bounds are strict: for a checkpoint at x 1000, the player must be strictly
			// between 800 and 1200.
			if (GameController.instance.player.transform.position.x < transform.position.x + 200)
			{
				if (GameController.instance.player.transform.position.x > transform.position.x - 200)
				{
					_isSaved = true;
				}
			}
		}
	}
}
