/*
 * Resets the parent's local rotation to identity after each frame's updates.
 */
using UnityEngine;

public class StraightLatern : MonoBehaviour {

	void LateUpdate() {
		transform.parent.localRotation = Quaternion.identity;
	}
}
