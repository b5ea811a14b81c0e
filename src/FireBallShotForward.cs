/*
 * A pooled 3D fireball that resets its state each time it is enabled. It flies along its local z
 * axis and, once it crosses world z = 0, moves its sprite and particles from the TownBack sorting
 * layer to the Player layer. It deactivates itself after five seconds. A hit on the player's
 * defense3D collider or on a Shield-tagged collider deals damage, stops the particles, disables
 * the capsule and plays the explosion, then deactivates the object 0.8 s later. setFireFar
 * switches it from backward flight at 2500 units/s to forward flight at 3000 units/s.
 */
using UnityEngine;
using LorriFen.Galdano;


public class FireBallShotForward : MonoBehaviour {
	ParticleSystem[] _particles;
	WordEntitySounds _soundController;
	CapsuleCollider _capsule;
	Animator _anim;
	bool _canMove;
	bool _fireFar;

	SpriteRenderer _spriteBall;
	bool _changeLayer;
	Renderer[] _particlesRenderer;

	void Awake() {
		_particles = GetComponentsInChildren<ParticleSystem> ();
		_soundController = GetComponent <WordEntitySounds>();
		_capsule = GetComponent<CapsuleCollider>();
		_anim = GetComponentInChildren<Animator> ();
		// GetChild(1) needs at least two children under the Animator's transform; the sprite is
		// the second one.
		_spriteBall = _anim.transform.GetChild (1).GetComponent<SpriteRenderer> ();

		// Renderers are cached in the same order as _particles, so the sorting-layer loops need no
		// lookups.
		_particlesRenderer = new Renderer[_particles.Length];
		for (int i = 0; i < _particles.Length; i++) {
			_particlesRenderer[i] = _particles [i].GetComponent<Renderer> ();
		}
	}

	void OnEnable() {
		_canMove = true;
		_capsule.enabled = true;
		_anim.Play ("FireBall");
		_changeLayer = false;
		_spriteBall.sortingLayerName = "TownBack";
		for (int i = 0; i < _particlesRenderer.Length; i++) {
			_particlesRenderer[i].sortingLayerName = "TownBack";
		}
		// Five-second lifetime timer; stopParticles cancels it and schedules a shorter one.
		Invoke ("life", 5f);
	}

	void life () {
		gameObject.SetActive (false);
	}

	void Update () {
		if(_canMove){
			if (_fireFar) {
				transform.Translate (Vector3.forward * Time.deltaTime * 3000);
			}else
				transform.Translate (0,0,Time.deltaTime*-2500);
			// The layer switch happens once per activation; OnEnable clears _changeLayer again.
			if (!_changeLayer) {
				if (transform.position.z < 0) {
					changeLayer ();
				}
			}
		}
	}

	void changeLayer () {
		_changeLayer = true;
		_spriteBall.sortingLayerName = "Player";
		for (int i = 0; i < _particlesRenderer.Length; i++) {
			_particlesRenderer[i].sortingLayerName = "Player";
		}
	}
	void OnTriggerEnter (Collider col){
		if(col.name == "defense3D"){
			col.transform.root.GetComponent<Player> ().showDamage (WordEntity.Element.FIRE, 1, true);
			stopParticles ();
			_capsule.enabled = false;
			_anim.Play ("FireBall_explotion");
		}
		if(col.tag == "Shield"){
			if(col.GetComponent<ShieldSummon>() != null){
				col.GetComponent<ShieldSummon>().damageShield();
			}
			stopParticles ();
			_capsule.enabled = false;
			_anim.Play ("FireBall_explotion");
		}
	}

	void stopParticles () {
		for(int i = 0;i<_particles.Length;i++){
			_particles[i].Stop();
		}
		// Clears the pending five-second life call so the object stays visible for the 0.8 s
		// explosion instead.
		CancelInvoke ();
		_canMove = false;
		Invoke ("life", 0.8f);
	}

	public void soundAppear () {
		// Fetches the controller here if Awake has not set it yet.
		if (_soundController == null) {
			_soundController = GetComponent <WordEntitySounds>();
		}
		_soundController.play(WordEntityState.APPEAR, 0);
	}

	public void setFireFar(){
		_fireFar = true;
	}
}
