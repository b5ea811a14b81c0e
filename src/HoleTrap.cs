/*
 * Keeps its trigger disabled unless _initActive, and makes any Player-tagged collider entering it
 * fall while counting a death.
 */
using UnityEngine;
using LorriFen.Galdano;

public class HoleTrap : MonoBehaviour {
	public bool _initActive;
	// Use this for initialization
	void Start () {
		GetComponent<BoxCollider2D>().enabled = _initActive;
	}
	void OnTriggerEnter2D(Collider2D col){

	  if (col.tag == "Player"){
	    col.GetComponent<Player>().startTrapFall();
      GameController.instance.gameStatsPlusValueDeath();

	  }
	}

}
