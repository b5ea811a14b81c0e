/*
 * Runs the dragon's far-away phase. Start builds six fireball emitters under a separate group,
 * marks them for forward flight, then deactivates the dragon until init is called. attackSeceunce
 * flies to appearEndPoint and fires six fireballs one second apart, aimed 200 units above the
 * player. It then grows the dragon while moving it through middlePoint to dissapearPoint, where
 * becomeNear clears Dragon.cameFar. Projectile hits call Dragon's damage and death methods and
 * fade the wings from red. reset stops all coroutines and rewinds the fireball index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano{
public class DragonFar : MonoBehaviour {

	public Transform appearEndPoint;
	public Transform dissapearPoint;
	public Transform middlePoints;
	public Transform middlePoint;
	public GameObject emitter;
	public Dragon dragon;
	public GameObject wings;

	GameObject _flameGroup;
	/// <summary>
	/// Six slots, one for each flame() call in attackSeceunce; _indFireBall picks the next slot.
	/// </summary>
	GameObject[] _flameGO = new GameObject[6];
	ParticleSystem[] _flamesParticle = new ParticleSystem[3];
	BoxCollider _boxCollider;
	Animator _animator;

	/// <summary>
	/// Growth per frame is SCALE_INCREMENT * deltaTime * 50 on x and y only; at 60 fps that is
	/// about 0.0000417 per frame.
	/// </summary>
	const float SCALE_INCREMENT = 0.00005f;
	Vector3 _initScale;
	bool _startIncrement;
	Vector3 _startPos;
	GameObject _player;
	bool _isDead;
	Color _initColorWings;
	Color _currentColorWings;
	Color _redWings = new Color(1,0.4980392f,0.4980392f);
	SkinnedMeshRenderer[] _wingsRender;
	int _indFireBall;

	Vector3 _initScaleFire = new Vector3 (1, 1, 1);
	/// <summary>
	/// The fireball's child grows by 50 per second on each axis until its x scale reaches 100.
	/// </summary>
	Vector3 _scaleIncrementFire = new Vector3 (50, 50, 50);


	void Start () {
		_wingsRender = wings.GetComponentsInChildren<SkinnedMeshRenderer> ();
		// The first wing renderer's emission color becomes the color every wing fades back to.
		_initColorWings = _wingsRender [0].material.GetColor ("_EmissionColor");
		_currentColorWings = _initColorWings;
		_player = GameObject.Find ("Player");
		_initScale = transform.localScale;
		_startPos = transform.position;
		_boxCollider = GetComponent<BoxCollider> ();
		_animator = GetComponent<Animator> ();
		_flameGroup = new GameObject ("FireBallsFar");
		// The group shares the dragon's parent, so the fireballs are not moved or scaled with the
		// dragon.
		_flameGroup.transform.parent = transform.parent;
		_flameGroup.transform.localPosition = Vector3.zero;
		for (int i = 0; i < 6; i++) {
			_flameGO[i] = Instantiate (emitter);
			_flameGO[i].transform.parent = _flameGroup.transform;
			_flameGO[i].transform.localPosition = new Vector3 (0, 0, 0);
			_flameGO[i].GetComponent<FireBallShotForward> ().setFireFar();
			_flameGO[i].SetActive(false);
		}
		_flameGroup.SetActive (true);
		// Start runs once, on first activation, and hides the dragon; init must be called to show
		// it.
		gameObject.SetActive (false);
	}

	public void init (){
		gameObject.SetActive (true);
		_animator.Play ("Dragon_dropIdle");
		_boxCollider.enabled = false;
		transform.position = _startPos;
		transform.localScale = _initScale;
		// Coroutines stop when the object is deactivated, so becomeNear ends this sequence too.
		StartCoroutine (attackSeceunce());
	}

	public void reset (){
		transform.position = _startPos;
		transform.localScale = _initScale;
		for (int i = 0; i < _flameGO.Length; i++) {
			_flameGO[i].SetActive(false);
		}
		StopAllCoroutines ();
		_indFireBall = 0;
	}

	IEnumerator attackSeceunce () {
		becomeFar ();
		// The movement runs alongside this sequence; the five-second wait does not depend on
		// arrival.
		StartCoroutine (movement (transform, appearEndPoint.position, null));
		yield return new WaitForSeconds (5f);
		//disparo
		_animator.Play ("Dragon_dropAttack", 0, 0);
		dragon.soundAttackFront ();
		flame ();
		//disparo
		yield return new WaitForSeconds (1f);
		_animator.Play ("Dragon_dropAttack", 0, 0);
		dragon.soundAttackFront ();
		flame ();
		//disparo
		yield return new WaitForSeconds (1f);
		_animator.Play ("Dragon_dropAttack", 0, 0);
		dragon.soundAttackFront ();
		flame ();
		//disparo
		yield return new WaitForSeconds (1f);
		_animator.Play ("Dragon_dropAttack", 0, 0);
		dragon.soundAttackFront ();
		flame ();
		//disparo
		yield return new WaitForSeconds (1f);
		_animator.Play ("Dragon_dropAttack", 0, 0);
		dragon.soundAttackFront ();
		flame ();
		//disparo
		yield return new WaitForSeconds (1f);
		_animator.Play ("Dragon_dropAttack", 0, 0);
		dragon.soundAttackFront ();
		flame ();
		// Rewinding after the sixth shot lets the next run start at slot 0 again.
		_indFireBall = 0;
		yield return new WaitForSeconds (1f);
		_animator.Play ("Dragon_dropIdle");
		StartCoroutine (increaseScale ());

		// Two legs chained: 500 steps to middlePoint, then 200 steps to dissapearPoint, after
		// which becomeNear hides the dragon.
		StartCoroutine (movement (transform, middlePoint.position, (() => {
			StartCoroutine (movement (transform, dissapearPoint.position, becomeNear, 200));
		}),500));
		// This is the only place the collider is enabled, so after one hit the far dragon cannot
		// be hit again during this run.
		_boxCollider.enabled = true;

		yield return new WaitForSeconds (9);
		// Stops increaseScale, which began growing the dragon 1.5 s after its start.
		_startIncrement = false;

	}

	void becomeFar () {
		dragon.cameFar = true;
	}
	void becomeNear () {
		dragon.cameFar = false;
		gameObject.SetActive (false);
	}

	void flame () {
		// Child 0 starts at the dragon's own initial scale before changeFireBallSize grows it.
		_flameGO [_indFireBall].transform.GetChild (0).localScale = _initScale;
		_flameGO [_indFireBall].SetActive (true);
		// Spawned 150 units above the dragon and aimed 200 units above the player's position.
		_flameGO [_indFireBall].transform.position = transform.position + new Vector3 (0, 150, 0);
		_flameGO [_indFireBall].transform.LookAt (new Vector3 (_player.transform.position.x, _player.transform.position.y + 200, _player.transform.position.z));
		StartCoroutine (changeFireBallSize (_flameGO[_indFireBall].transform));
		_indFireBall++;
	}

	IEnumerator changeFireBallSize (Transform fireBall) {
		var wait = new WaitForEndOfFrame ();
		// Growth ends once the ball is destroyed or deactivated, or once its x scale reaches 100.
		while(fireBall != null && fireBall.gameObject.activeSelf && fireBall.GetChild(0).localScale.x < 100){
			fireBall.GetChild(0).localScale += _scaleIncrementFire * Time.deltaTime;
			yield return wait;
		}
	}

	IEnumerator increaseScale () {
		var waitEndOfFrame = new WaitForEndOfFrame ();
		yield return new WaitForSeconds (1.5f);
		_startIncrement = true;
		while (_startIncrement) {
			yield return waitEndOfFrame;
			transform.localScale += new Vector3 (SCALE_INCREMENT * Time.deltaTime * 50,SCALE_INCREMENT * Time.deltaTime * 50, 0);
		}
	}

	void OnTriggerEnter(Collider col){
		if (col.tag == "Projectile") {
			if(dragon.secondTime&&dragon.isThird&&col.name == "attack collider"){
				return;
			}
			dragon.showDamage ();
			StartCoroutine(colorNormalWings());
			col.gameObject.SetActive (false);
			//Aqui va la comprobacion de si ha matado al Dragon
			if (dragon.currentLife <= 0 && !_isDead) {
				Debug.Log("Die far");
				_isDead = true;
				dragon.soundDamage ();
				dragon.setDieFar ();
				_animator.Play ("Dragon_dropDamage");
				_boxCollider.enabled = false;
			} else {
				_animator.Play ("Dragon_dropDamage");
				_boxCollider.enabled = false;
			}
		}
	}

	IEnumerator colorNormalWings(){
		float progress = 0;
		// About 1/35, so the fade takes 35 steps of 0.02 s, roughly 0.7 s.
		float increment = 0.028571429f;
		while(progress < 1f){
			_currentColorWings =  Color.Lerp(_redWings,_initColorWings,progress);
			foreach (SkinnedMeshRenderer i in _wingsRender) {
				i.material.SetColor ("_EmissionColor",_currentColorWings);
			}
			progress += increment;
			yield return new WaitForSeconds(0.02f);
		}
	}

	IEnumerator movement (Transform obj,Vector3 endPos,System.Action afterMove,int numSteps = 300) {
		var waitEndOfFrame = new WaitForEndOfFrame ();
		// The path is split into numSteps parts; scaling by deltaTime * 50 makes one part per
		// frame at 50 fps, so 300 steps take about 6 s at any frame rate.
		Vector3 deltaDistance = (endPos - obj.position) / numSteps;
		float rest = Vector3.SqrMagnitude (endPos-obj.position);
		float prevRest = rest;
		// The loop continues while the squared distance does not grow by more than 10 over the
		// previous frame. It ends once the object passes the target and starts moving away.
		while(prevRest + 10 >= rest)
		{
			prevRest = rest;
			obj.Translate (deltaDistance * Time.deltaTime * 50);
			yield return waitEndOfFrame;
			// While paused, the distance is not refreshed, so the loop keeps waiting instead of
			// ending.
			if(Time.timeScale != 0)
				rest = Vector3.SqrMagnitude (endPos - obj.position);
		}
		if(afterMove != null)
			afterMove ();
	}

	void animChangeCanAttack(){
		_animator.Play ("Dragon_dropIdle");
	}
}}
