/*
 * Deals fire damage to the Player both on entering this 2D trigger and on each physics step it
 * stays inside. Update moves the object one unit on x and back each frame.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class FireInLine : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D col) {
		if(col.tag == "Player"){
			col.GetComponentInParent<Player> ().showDamage (WordEntity.Element.FIRE, 1, true);
		}
	}

	void OnTriggerStay2D(Collider2D col) {
		if(col.tag == "Player"){
			col.GetComponentInParent<Player> ().showDamage (WordEntity.Element.FIRE, 1, true);
		}
	}

	void Update () {
		transform.Translate (new Vector3(1,0,0));
		transform.Translate (new Vector3(-1,0,0));
	}
}}
