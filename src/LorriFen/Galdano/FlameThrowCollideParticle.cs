/*
 * OnParticleCollision has an empty body; changecanHit sets _canHit back to true.
 */
using UnityEngine;

namespace LorriFen.Galdano {
public class FlameThrowCollideParticle : MonoBehaviour {

	bool _canHit = true;
	float _waitTimeHit = 4;
	void Start () {
		
	}
	
	void Update () {
		
	}

	void OnParticleCollision(GameObject col ){
	}

	void changecanHit(){
		_canHit = true;
	}
}}
