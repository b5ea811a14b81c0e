/*
 * Keeps an entry flag but does nothing on Start or on trigger entry.
 */
using UnityEngine;


namespace LorriFen.Galdano{
public class EventVentilate:MonoBehaviour{

	private bool _isEnter;

	void Start(){

	}

	void OnTriggerEnter2D(Collider2D col){
		if(!_isEnter){
		}
	}

}

}
