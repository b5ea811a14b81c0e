/*
 * A falling 2D fireball. On enable it resets, plays its idle animation and a sound, then moves
 * down at 1800 units/s until its first collision. Hitting the Player deals fire damage; anything
 * else snaps it to the contact height. It deactivates 1.5 s later.
 */
using UnityEngine;

namespace LorriFen.Galdano {
public class FireBall : MonoBehaviour {
	bool _canMove;
	float _vel = -1800 ;
	GenericAudioController _audioController;
	Animator _anim;

	void Awake() {
		_audioController = GetComponent<GenericAudioController> ();
		_anim = GetComponentInChildren<Animator> ();
	}

	void OnEnable() {
		_canMove = true;
		_anim.Play ("FireFall_idle");
		GetComponent<BoxCollider2D>().enabled = true;
		_audioController.playSound (0);
	}

	void Update () {
		if(_canMove){
			transform.Translate (new Vector3 (0,_vel*Time.deltaTime,0));
		}
	}

	void OnCollisionEnter2D (Collision2D col){
		_canMove = false;
		Invoke ("deactiveFireBall",1.5f);
		if (col.gameObject.tag == "Player") {
			col.transform.root.GetComponent<Player> ().showDamage (WordEntity.Element.FIRE, 1, true);
			_anim.Play ("FireFall_playerExplode");
		}else{
			_anim.Play ("FireFall");
			// Snaps y to the contact point so the ground explosion plays on the surface.
			transform.position = new Vector3 (transform.position.x,col.contacts [0].point.y, transform.position.z);
		}
		_audioController.playSound (1);
		// Disabling the collider stops any further collision calls during the explosion.
		GetComponent<BoxCollider2D>().enabled = false;
	}

	void deactiveFireBall () {
		gameObject.SetActive (false);
		// Also hides the container parent, which frees the pool slot in FireBallManager.
		transform.parent.gameObject.SetActive (false);
	}
}}
