/*
 * When a collider tagged Grab enters, its grandparent is taken as the player and parented to this
 * object. This body gets a rightward impulse, and a coroutine lowers the player. Once the player's
 * y reaches -400, the player is released from the rope, parented to the bucket, and handed to
 * bucketUpComponent.upBucket. _isEnter blocks re-entry.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
public class SlideRope : MonoBehaviour {
	private bool _isEnter;
	private GameObject _player;
	public BucketUp bucketUpComponent;
	public float vel;

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.gameObject.tag == "Grab" && !_isEnter) {
			_isEnter = true;
			_player = col.transform.parent.transform.parent.gameObject;

			StartCoroutine (moveBucket ());
			GetComponent<Rigidbody2D> ().AddForce (new Vector2 (8, 0), ForceMode2D.Impulse);
			_player.transform.parent = this.gameObject.transform;
		}
	}

	IEnumerator moveBucket()
	{
		Camera.main.GetComponent<MoveCamereTown> ().isVertical = false;
		while (_player.transform.position.y > -400) {
			// Each frame lowers y by vel*deltaTime and pins the player's x and rotation to the
			// rope. For example, vel 300 at 60 fps is 5 units per frame.
			float dis = _player.transform.position.y - (vel * Time.deltaTime);
			_player.transform.position = new Vector2 (transform.position.x, dis);
			_player.transform.rotation = transform.rotation;
			yield return new WaitForEndOfFrame ();
		}
		_player.GetComponent<PlayerGrab> ().fallPlatform (string.Empty);
		_player.GetComponent<Rigidbody2D> ().gravityScale = 20;
		_player.GetComponent<Player> ().setCanMove (false);
		_player.transform.parent = bucketUpComponent.transform;
		this.gameObject.layer = 0;
		_player.transform.rotation = Quaternion.identity;
		bucketUpComponent.upBucket (_player);
	}
}
}
