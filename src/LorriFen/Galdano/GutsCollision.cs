/*
 * On any 3D trigger entry, shows the entering Witter's guts and then deactivates itself.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class GutsCollision : MonoBehaviour {
		

		void OnTriggerEnter(Collider col)
		{
			col.GetComponentInParent<Witter>().showGuts();
			gameObject.SetActive(false);
		}
	}
}
