/*
 * Deals one point of fire damage to the root Player when a 2D collider named defense enters this
 * trigger.
 */
using UnityEngine;

namespace LorriFen.Galdano {
public class FlameThrowCollide : MonoBehaviour {
	void Start () {
		
	}
	void Update () {
	
	}

	void OnTriggerEnter2D (Collider2D col){
		if(col.name == "defense"){
			col.transform.root.GetComponent<Player> ().showDamage (WordEntity.Element.FIRE, 1, true);
	}}
}}
