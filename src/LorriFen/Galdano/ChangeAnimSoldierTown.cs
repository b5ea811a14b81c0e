/*
 * Plays "Idle" on a child Animator at Start; OnEnable replays it only after Start has cached the
 * Animator.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ChangeAnimSoldierTown : MonoBehaviour {
    
		private Animator _anim;
    
    
		// Use this for initialization
		void Start () {
    
			_anim = gameObject.GetComponentInChildren<Animator>();
    
			_anim.Play("Idle");
    
		}
    
		void OnEnable () {
    
			if(_anim != null ){
    
				_anim.Play("Idle");
    
				}
    
		}
    
	
	}
}
