using UnityEngine;

namespace LorriFen.Galdano
{
	public class EndLevel : MonoBehaviour {

		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}

		void OnTriggerEnter2D(Collider2D col){

			// Only a collider whose GameObject is named "defense" ends the level; the comparison
			// is by name, not by tag or layer.
			if (col.name == "defense") {
				Application.LoadLevel ("Test_Selection");
			}
		}
	}
}
