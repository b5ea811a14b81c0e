/*
 * Holds an Animator frozen at speed 0 from Start until a collider tagged Player enters this
 * object's 2D trigger, then resumes playback at normal speed.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class ActiveAnimation : MonoBehaviour 
{

	public Animator _animator;

	private GameObject _hiddeParticles;

	void Start () 
	{
		_animator.speed = 0;
	}

	void OnTriggerEnter2D (Collider2D other) 
	{
		if(other.tag  == "Player")
		{
			playAnimation();       
		}
	}

	private void playAnimation ()
	{
		_animator.speed = 1;
	}
}
}
