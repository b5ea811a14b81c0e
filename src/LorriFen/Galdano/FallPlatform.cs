/*
 * Shakes the parent of this object like an earthquake once the player stands on it, then drops the
 * recorded child rocks and later freezes them. A collision while the player is neither hanging nor
 * grabbing schedules fallFirstTouch after 0.1 s. Otherwise isEnterCollider lets OnCollisionStay2D
 * start the quake once the player lets go. startEartquakeEffect stores the parameters and starts
 * earthquakeMovement, and _isEarthquateEffect blocks a second start until resetRocks clears it.
 * RestarLevel calls resetRocks to rebuild the platform for a new attempt.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Rewired;

namespace LorriFen.Galdano
{
public class FallPlatform : MonoBehaviour {

	/// <summary>
	/// Carries the quake parameters from startEartquakeEffect to the coroutine, which reads them
	/// once when it starts.
	/// </summary>
	private class EarthquakeInfo
	{
		public float horizontalMagnitude;		
		public float verticalMagnitude;
		public float duration;
		public float frecuency;
	}

	private bool _isEarthquateEffect;
	private EarthquakeInfo _earquakeInfo;
    public float magnitudeHor;
    public float magnitudeVer;
    public float durationTime;
    public float frecuencyQuake;
	private GameObject[] childRocks;     
	private Vector3[] initPosRocks;
	private Vector3 initPosRockParent;
	private Player _player;
	private PlayerGrab _playerGrab;
	private WordEntitySounds _soundController;
	private bool isEnterCollider;


	/// <summary>
	/// Only the first 15 children are recorded. With fewer than 15, the unused slots stay null, and
	/// the loops over childRocks.Length skip them.
	/// </summary>
	void Start () {
		childRocks = new GameObject[15];
		initPosRocks = new Vector3[15];
		int index = 0;
        initPosRockParent = transform.position;
        foreach (Transform child in transform) {
			if(index < 15)
			{
				childRocks[index] = child.gameObject;
				initPosRocks[index] = child.localPosition;
				index++;
			}
		}
		_soundController = GetComponent<WordEntitySounds> ();
	}

	void OnCollisionEnter2D(Collision2D col)
	{
		if (col.gameObject.tag == "Player") {
			_player = col.gameObject.GetComponent<Player> ();
			_playerGrab = col.gameObject.GetComponent<PlayerGrab> ();
			if (!_playerGrab.isHanging && !_playerGrab.isGrab) {
				// fallFirstTouch rechecks the grab state after the delay and sets isEnterCollider,
				// so if the player grabbed in the meantime, a later stay frame can still start the
				// quake.
				Invoke ("fallFirstTouch", 0.1f);
			} else {
				isEnterCollider = true;
			}
		}
	}

	void fallFirstTouch()
	{
		isEnterCollider = true;
		if (!_playerGrab.isHanging && !_playerGrab.isGrab) {
			startEartquakeEffect (magnitudeHor, magnitudeVer, durationTime, frecuencyQuake);

		}
	}
	void OnCollisionExit2D(Collision2D col)
	{
		if (col.gameObject.tag == "Player") {
			isEnterCollider = false;
		}
	}

	void OnCollisionStay2D(Collision2D col)
	{
		if (col.gameObject.tag == "Player" && isEnterCollider) {
			if (_player == null) {
				_player = col.gameObject.GetComponent<Player> ();
			}
			if (_playerGrab == null) {
				_playerGrab = col.gameObject.GetComponent<PlayerGrab> ();
			}

			if (!_playerGrab.isHanging && !_playerGrab.isGrab) 
			{
				startEartquakeEffect (magnitudeHor, magnitudeVer, durationTime, frecuencyQuake);
				// Clearing the flag stops every following stay frame from calling
				// startEartquakeEffect again.
				isEnterCollider = false;
			}
		}
	}

	public void startEartquakeEffect( float horizontalMagnitude, float verticalMagnitude, float duration, float frecuency)
	{
		if (_isEarthquateEffect) {
			return;
		}

		if (_earquakeInfo == null) {
			_earquakeInfo = new EarthquakeInfo ();
		}
		_earquakeInfo.horizontalMagnitude = horizontalMagnitude;
		_earquakeInfo.verticalMagnitude = verticalMagnitude;
		_earquakeInfo.duration = duration;
		_earquakeInfo.frecuency = frecuency;
		StartCoroutine ("earthquakeMovement");
	}

	private IEnumerator earthquakeMovement() 
	{		
		// Cancels any pending fallFirstTouch or stopRocks invoke on this component, so a queued
		// touch cannot fire during the quake.
		CancelInvoke ();
		_soundController.play (WordEntityState.ATTACK, 0);
		float horizontalMagnitude = _earquakeInfo.horizontalMagnitude;
		float verticalMagnitude = _earquakeInfo.verticalMagnitude;
		float duration = _earquakeInfo.duration;
		float shakePeriod = _earquakeInfo.frecuency;
		// Each loop step waits half the period. The vertical offset flips every step, while the
		// horizontal one flips at most once per period. For example, with frecuency 0.2 the wait
		// is 0.1 s, y flips every 0.1 s, and x flips about every second step.
		var waitForSeconds = new WaitForSeconds(shakePeriod/2);
		// Moves the parent, not this object, so the whole rock group shakes. Offsets are applied
		// to this fixed start point rather than accumulated, so the shake does not drift.
		Vector3 initialPosition = transform.parent.transform.position;
		float endTime = Time.time + duration;
		int directionX = 1;
		int directionY = 1;
		Vector3 translation = Vector3.zero;
		translation.z = initialPosition.z;

		float nextHorizontalShakeTime = 0;
		_isEarthquateEffect = true;
		while (Time.time < endTime)
		{			
			translation.y = initialPosition.y + verticalMagnitude * directionY;
			directionY *= -1;

			if (Time.time > nextHorizontalShakeTime)
			{
				nextHorizontalShakeTime = Time.time + shakePeriod;
				translation.x = initialPosition.x + horizontalMagnitude * directionX;
				directionX *= -1;
			}

			transform.parent.transform.position = translation;
			yield return waitForSeconds; 
		}
		// After the shake, the player's grab state is reset and this collider is turned off, so
		// nothing holds the player up.
		_playerGrab.resetGeneral ();
		GetComponent<Collider2D> ().enabled = false;
		for(int index=0; index < childRocks.Length; index++)
		{	
			if (childRocks[index] == null) continue;
			childRocks[index].GetComponent<Rigidbody2D> ().gravityScale = 60f;
			// Gravity 60, a random sideways impulse from -50 to 49 (the integer Range excludes its
			// maximum) and a downward 30 scatter the rocks.
			childRocks[index].GetComponent<Rigidbody2D> ().AddForce(new Vector2(Random.Range(-50, 50), -30), ForceMode2D.Impulse);
		}

		// After 2.5 s, stopRocks makes the rocks kinematic with no gravity, freezing them where
		// they landed.
		Invoke ("stopRocks", 2.5f);
	}

	void stopRocks()
	{
		for(int index=0; index < childRocks.Length; index++)
		{	
			if (childRocks[index] == null) continue;
			childRocks[index].GetComponent<Rigidbody2D> ().gravityScale = 0;
			childRocks[index].GetComponent<Rigidbody2D> ().isKinematic = true;
		}
	}

	public void resetRocks()
	{
		isEnterCollider = false;
		CancelInvoke ();
		// Restores the position recorded in Start, re-enables the collider and the quake guard,
		// and puts each recorded rock back at its local position with zero velocity, so the
		// platform can fall again.
		transform.position = initPosRockParent;
		for(int index=0; index < childRocks.Length; index++)
		{	
			_isEarthquateEffect = false;
			GetComponent<Collider2D> ().enabled = true;
			if (childRocks[index] == null) continue;
			childRocks[index].GetComponent<Rigidbody2D> ().isKinematic = false;
			childRocks[index].GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
			childRocks[index].GetComponent<Rigidbody2D> ().gravityScale = 0;
			childRocks[index].transform.localPosition = initPosRocks[index];
		}
		Debug.Log ("<color=lime>resetRocks .... childRocks [i].transform.localPosition: </color>" + childRocks[0].transform.localPosition);
	}
}
}
