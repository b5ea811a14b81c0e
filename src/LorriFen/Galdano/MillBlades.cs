/*
 * Shows the particle object when a collider tagged ObjectEnvironment enters this trigger and hides
 * it on exit. With two such colliders inside, the first exit hides it.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class MillBlades : MonoBehaviour
{
    public GameObject particles;

	void OnTriggerEnter2D (Collider2D col) {
		if (col.gameObject.tag == "ObjectEnvironment") {
            particles.SetActive(true);
		}
	}

	void OnTriggerExit2D (Collider2D col) {
		if (col.gameObject.tag == "ObjectEnvironment") {
            particles.SetActive(false);
		}
	}
}
}
