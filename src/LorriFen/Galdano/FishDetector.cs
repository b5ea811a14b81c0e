/*
 * Caches the FishMovement from this object or a parent at Start.
 */
using UnityEngine;
namespace LorriFen.Galdano {
	public class FishDetector : MonoBehaviour {
	
		private FishMovement _fishMovement;

		void Start () {
			_fishMovement = GetComponentInParent<FishMovement> ();
		}
	}
}
