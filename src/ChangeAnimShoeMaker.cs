/*
 * Replays the "Idle_1" state on this object's Animator whenever enabled.
 */
using UnityEngine;

public class ChangeAnimShoeMaker : MonoBehaviour {
	
	private Animator _anim;

	
	void OnEnable () {

		if(_anim == null ){
			_anim = GetComponent<Animator>();
		}
		
		
		_anim.Play("Idle_1");
		
		
	}
	
	
}
