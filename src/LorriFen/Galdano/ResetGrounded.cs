using UnityEngine;

namespace LorriFen.Galdano{
	/// <summary>
	/// Any collision with an object tagged Player marks that player as grounded, whatever surface
	/// this component sits on.
	/// </summary>
	public class ResetGrounded : MonoBehaviour {
		
		/// <summary>
		/// Se usa cuando Haimrik cae de una superficie
		/// </summary>
		/// <param name="col">Col.</param>
		private void OnCollisionEnter2D(Collision2D col){
			if (col.gameObject.tag == "Player") {
				col.transform.GetComponent<Player> ().isGrounded = true;
			}
		}
	}

}
