/*
 * When the player enters this trigger, it starts the player's trap fall and turns the player's
 * body into a free-spinning rigidbody. It does nothing if a fall is already running. A word entity
 * entering the trigger gets the same treatment, and its kinematic flag is also cleared. Both cases
 * can switch off the circle collider so the body drops through the ground.
 */
using UnityEngine;
using LorriFen.Galdano;

public class FallActivator : MonoBehaviour {

	public bool deactivatePhysicCollider = true;

	void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag == TagsAndLayers.PLAYER) {
			LorriFen.Galdano.Player player = collider.GetComponentInParent<LorriFen.Galdano.Player> ();
			if (player.isTrapFall) {
				return;
			}
			player.startTrapFall();
			Rigidbody2D rigidBody = collider.GetComponentInParent<Rigidbody2D> ();
			rigidBody.velocity = Vector2.zero;
			rigidBody.constraints = RigidbodyConstraints2D.None;
			// The spin direction comes from the sign of the x scale. A positive x scale gives -100
			// degrees per second here, while the word-entity branch below spins the opposite way.
			rigidBody.angularVelocity = -Mathf.Sign (collider.transform.localScale.x) * 100f;
			if (deactivatePhysicCollider) {
				collider.GetComponentInParent<CircleCollider2D> ().enabled = false;
			}
		}
		else if (collider.tag == TagsAndLayers.WORD_ENTITY) {
			Rigidbody2D rigidBody = collider.GetComponent<Rigidbody2D> ();
			rigidBody.isKinematic = false;
			rigidBody.velocity = Vector2.zero;
			rigidBody.constraints = RigidbodyConstraints2D.None;
			rigidBody.angularVelocity = Mathf.Sign (collider.transform.localScale.x) * 100f;
			if (deactivatePhysicCollider) {
				collider.GetComponent<CircleCollider2D> ().enabled = false;
			}
		}
	}
}
