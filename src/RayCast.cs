using UnityEngine;

/// <summary>
/// Debug ray that toggles on and off every three seconds and logs what it hits.
/// </summary>
public class RayCast : MonoBehaviour {
	private bool _canShot = true;
	// Use this for initialization
	void Start () {
		// Shooting is on for the first three seconds, then alternates.
		Invoke ("changeShot", 3);
	}

	private void changeShot(){
		_canShot = !_canShot;
		Invoke ("changeShot", 3);
	}

	// Update is called once per frame
	void Update () {
		if (!_canShot) return;
		Vector3 fwd = transform.TransformDirection (Vector3.back);
		RaycastHit hit;
		if (Physics.Raycast (transform.position, fwd, out hit, 3000)) {
				Debug.Log ("Ray Cast hit: " + hit.collider.name);
		}
	}
}
