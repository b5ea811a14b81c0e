/*
 * Draws a wire sphere of gizmoSize radius at this object's position as an editor gizmo.
 */
using UnityEngine;

public class Gizmo : MonoBehaviour {
	public float gizmoSize = .75f;
	public Color gizmoColor = Color.yellow;

	void OnDrawGizmos() {
		Gizmos.color = gizmoColor;
		Gizmos.DrawWireSphere(transform.position, gizmoSize);
	}
}
