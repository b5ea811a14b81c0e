/*
 * Calls savePlayer on finalTown once, the first time the player enters this 2D trigger.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class EventToSavePlayerSnake:MonoBehaviour{

	public InitFinalTown finalTown;

	private bool _oneTime;

	void OnTriggerEnter2D(Collider2D other){
		if(other.tag=="Player" && !_oneTime){
			_oneTime=true;
			finalTown.savePlayer();
		}
	}

}

}
