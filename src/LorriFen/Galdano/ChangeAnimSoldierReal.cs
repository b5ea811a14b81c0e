/*
 * Puts a child Animator into "SoldierReal_dead" at Start and again every time the object is
 * re-enabled afterwards.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ChangeAnimSoldierReal : MonoBehaviour {
    
		private Animator _anim;
    
    
		// Use this for initialization
		void Start () {
    
			_anim = gameObject.GetComponentInChildren<Animator>();
    
			_anim.Play("SoldierReal_dead");
    
		}
    
		void OnEnable () {
    
			if(_anim != null ){
    
				_anim.Play("SoldierReal_dead");
    
				}
    
		}
    
	
	}
}
