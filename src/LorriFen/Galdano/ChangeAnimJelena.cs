/*
 * Keeps a child Animator on "JalennaAngryIdle", playing it at Start and on each later re-enable.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ChangeAnimJelena : MonoBehaviour {

	private Animator _anim;
	
	// Use this for initialization
	void Start () {

		_anim = gameObject.GetComponentInChildren<Animator>();

		_anim.Play("JalennaAngryIdle");

	}

	void OnEnable () {

		if(_anim != null ){

			_anim.Play("JalennaAngryIdle");

			}

	}


	
	}
}
