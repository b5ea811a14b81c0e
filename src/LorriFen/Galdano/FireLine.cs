/*
 * Drives a row of child fires. Awake collects and hides every child. startFire shows them one by
 * one 0.06 s apart. After 10 s, dyeFire plays Dying on each, disables the colliders at 0.6 s and
 * hides the fires at 1.5 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace LorriFen.Galdano {
public class FireLine : MonoBehaviour {

	List<GameObject> _fires;

	void Awake () {
		_fires = new List<GameObject> ();
		// The child order in the hierarchy sets the order in which the fires appear.
		foreach (Transform child in this.transform) {
			_fires.Add(child.gameObject);
			child.gameObject.SetActive (false);
		}
	}

	public void startFire (){
		StartCoroutine (appearFire ());
		// Ten seconds from startFire, not from the last fire appearing; with 20 children the
		// appearance takes about 1.14 s of that.
		Invoke ("dyeFire",10);
	}

	IEnumerator appearFire () {
		foreach (GameObject fire in _fires) {
			fire.SetActive (true);
			fire.GetComponentInChildren<Animator> ().Play ("Idle");
			fire.GetComponent<BoxCollider2D> ().enabled = true;
			yield return new WaitForSeconds (0.06f);
		}
	}

	void dyeFire () {
		foreach (GameObject fire in _fires) {
			fire.GetComponentInChildren<Animator> ().Play ("Dying");
		}
		Invoke ("deactiveColliders",0.6f);
		Invoke ("deactiveFire", 1.5f);
	}

	void deactiveColliders () {
		foreach (GameObject fire in _fires) {
			fire.GetComponent<BoxCollider2D> ().enabled = false;
		}
	}
	/// <summary>
	/// Calling this directly hides the fires at once, but any pending Invoke calls still run.
	/// </summary>
	public void deactiveFire () {
		foreach (GameObject fire in _fires) {
			fire.SetActive (false);
		}
	}
}}
