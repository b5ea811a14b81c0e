/*
 * When the player collides with this object, it fades out unless place is 2 or a fade is already
 * running. afterFade puts the player at restarPoint (place 0) or restarPoint2 (place 1), restores
 * control, grab state and gravity, and resets every listed FallPlatform before fading back in.
 * completeFade runs 0.2 s later and calls the one-shot callback, which RestarLevelCave sets so its
 * piranha animations reset on restart.
 */
using UnityEngine;
using LorriFen.Galdano;
using Rewired;

namespace LorriFen.Galdano
{
public class RestarLevel : MonoBehaviour {
	private Player _playerComponent;
	private PlayerGrab _playerGrab;
	private Fade _fade;
    public GameObject restarPoint;
	public GameObject restarPoint2;
	public FallPlatform[] fallRocks;
	public int place;
	public System.Action callback;
	// Use this for initialization
	void Start () {
		_playerComponent = FindObjectOfType<Player> ();
		_playerGrab = FindObjectOfType<PlayerGrab> ();
		_fade = Camera.main.GetComponent<Fade> ();
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		// The isInFade check keeps a second restart from starting while one is in progress.
		if (col.gameObject.tag == "Player" && place != 2 && !_fade.isInFade) {
			_fade.startFade (false, 5, 0.1f,afterFade);
		}
	}

	void afterFade()
	{
		Debug.Log("After Fade");
		if (place == 0) {
			_playerComponent.transform.position = restarPoint.transform.position;
		} else if (place == 1) {
			_playerComponent.transform.position = restarPoint2.transform.position;
		}
		_playerComponent.finalizeDoingAction ();
		_playerComponent.showIdle ();
		_playerComponent.setCanMove (true);
		_playerGrab.isGrab = false;
		_playerComponent.rigibody.gravityScale = 200;

		for (int i = 0; i < fallRocks.Length; i++) {
			fallRocks [i].resetRocks ();
		}
		Invoke ("completeFade", 0.2f);
		_fade.startFade (true, 5, 0.1f);
	}

	void completeFade()
	{
		if(callback != null){
			callback();
		}
		// Clearing the callback means it runs once per assignment.
		callback = null;
	}
}
}
