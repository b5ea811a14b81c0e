/*
 * A 3D flame flying forward at 3000 units/s along its local z axis. Hitting defense3D damages the
 * player; a Shield-tagged collider gets damageShield. Either hit stops the particle and
 * deactivates the object.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class FireFar : MonoBehaviour {

	ParticleSystem _particle;
	bool _canMove;
	float _speed = 3000;

	void Start () {
		_particle = GetComponentInChildren<ParticleSystem> ();
		var audioController = GetComponent<IndependentSound> ();
		audioController.initSound ();
	}

	void OnEnable () {
		_canMove = true;
	}

	void Update () {
		// Moves every frame while active; _canMove is not checked here.
		transform.Translate (Vector3.forward * Time.deltaTime * _speed);
	}

	void OnTriggerEnter (Collider col){
		if(col.name == "defense3D"){
			col.transform.root.GetComponent<Player> ().showDamage (WordEntity.Element.FIRE, 1, true);
			_particle.Stop ();
			gameObject.SetActive (false);
			_canMove = false;
		}
		if(col.tag == "Shield"){
			col.GetComponent<ShieldSummon>().damageShield();
			_particle.Stop ();
			// Nothing in this class re-enables the capsule, so it stays disabled on later
			// activations.
			GetComponent<CapsuleCollider>().enabled = false;
			gameObject.SetActive (false);
			_canMove = false;
		}
	}
}}
