/*
 * Lets other code switch off this object's box collider for 0.3 seconds. hideTrigger disables it,
 * and an invoke of activeCollider turns it back on.
 */
using UnityEngine;
using Rewired;

namespace LorriFen.Galdano
{
public class GrabObject : MonoBehaviour {
	private bool _isEnter;
	private bool _releaseTrigger;
	private PlayerGrab _playerGrab;

	// Use this for initialization
	void Start () {
		_isEnter = false;
		_playerGrab = FindObjectOfType<PlayerGrab> ();
	}

	public void hideTrigger()
	{
		GetComponent<BoxCollider2D> ().enabled = false;
		Invoke ("activeCollider", 0.3f);
	}
	void activeCollider()
	{
		GetComponent<BoxCollider2D> ().enabled = true;
	}
}
}
