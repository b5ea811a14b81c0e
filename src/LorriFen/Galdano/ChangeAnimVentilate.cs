/*
 * Plays the state named by nameAnim on a child Animator at Start and, once cached, again whenever
 * the object is re-enabled.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ChangeAnimVentilate : MonoBehaviour {
    
		private Animator _anim;
		public string nameAnim;
    
		// Use this for initialization
		void Start () {
    
			_anim = gameObject.GetComponentInChildren<Animator>();
    
			_anim.Play(nameAnim);
    
		}
    
		void OnEnable () {
    
			if(_anim != null ){
    
				_anim.Play(nameAnim);
    
				}
    
		}
    
    
	
	}
}
