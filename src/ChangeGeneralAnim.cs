/*
 * Plays the configured state on a child Animator at Start, and again on each later enable once the
 * Animator is cached.
 */
using UnityEngine;

public class ChangeGeneralAnim : MonoBehaviour {
	
	private Animator _anim;
	public string nameAnimation;
	// Use this for initialization
	void Start () {
		
		_anim = gameObject.GetComponentInChildren<Animator>();
		
		_anim.Play(nameAnimation);
		
	}
	
	void OnEnable () {
		
		if(_anim != null ){
			
			_anim.Play(nameAnimation);
			
		}
		
	}
	
	
	
}
