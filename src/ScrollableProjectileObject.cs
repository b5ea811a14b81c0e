/*
 * A reusable physics projectile. initialize activates it, restores the transform saved in Awake
 * and schedules finalize after lifeTime seconds. finalize deactivates it, calls the one-shot
 * finalizeHandler and clears it. Landing on a "Ground" or "Floor" collider reparents it under that
 * collider's parent so it moves with that object.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using LorriFen.Galdano;


public class ScrollableProjectileObject : MonoBehaviour 
{
	public float lifeTime;


	

	// PRIVATE VARIABLES


	private TransformBackup _backup;
	private Rigidbody2D _rigidBody;
	private bool _awaken;
	public Action finalizeHandler;

	private void Awake()
	{		
		_rigidBody = GetComponent<Rigidbody2D>();
		_backup = new TransformBackup(transform, false);
		_awaken = true;

	}

	public void initialize()
	{
		gameObject.SetActive(true);

		// Covers a call to initialize before Awake has set up the body and backup.
		if (!_awaken) Awake();
		_backup.pasteTransformData(transform);

		Invoke("finalize", lifeTime);
	}

	public void finalize()
	{
		// Cancels the lifetime timer when finalize is called early.
		CancelInvoke();
		gameObject.SetActive(false);

		if (finalizeHandler != null) finalizeHandler();
		// Cleared after the call so a later finalize does not run the same handler again.
		finalizeHandler = null;
	}


	private void OnCollisionEnter2D (Collision2D hitObject)
	{		
		if (hitObject.gameObject.tag != "Ground" && hitObject.gameObject.tag != "Floor") return;

		transform.parent = hitObject.transform.parent;
	}



	// ACCESSORS

	public Rigidbody2D rigidBody 	{ get { return _rigidBody; } }
}
