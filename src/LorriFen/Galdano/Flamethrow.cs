/*
 * Drives a sweeping flame attack: while attacking, each frame pushes the parent along its local x
 * and swings this object's yaw, while a separate probe object slides ahead and raycasts to hurt
 * the player or a summoned shield. Hits are gated by _canHit, which Invoke turns on 1 s after
 * startAttack and off 1 s after stopAttack.
 */
using UnityEngine;
using System.Collections;
using LorriFen.Galdano;

namespace LorriFen.Galdano {
	public class Flamethrow : MonoBehaviour {
		float _speed = 30f;
		private bool _canHit;
		private ParticleSystem _particlesFlames;
		private bool _isAttack;
		private float _time;
		private Transform _parent;
		private GameObject _rayCastFlame;
		private Vector3 _initPosParent;
		private float _waitTimeHit = 4;
		private float _timeBetwenAttacks = 3;
		private float _timeAttacking = 10;
		private WordEntitySounds _entitySounds;


		void Start () {
			_particlesFlames = GetComponentInChildren<ParticleSystem>();
			_parent = transform.parent;
			// The probe is created under the same parent, on the EntityAttack layer, at the
			// parent's origin.
			_rayCastFlame = new GameObject("RayCastFlame");
			_rayCastFlame.layer = LayerMask.NameToLayer("EntityAttack");
			_rayCastFlame.transform.parent = transform.parent;
			_rayCastFlame.transform.localPosition = Vector3.zero;
			// Captured once; each startAttack moves the parent back here, 0.2 above its starting
			// local position.
			_initPosParent = transform.parent.localPosition + new Vector3 (0, 0.2f, 0);
			_entitySounds = GetComponent<WordEntitySounds> ();
		}

		public void startAttack(){
			if (!_particlesFlames.gameObject.activeSelf) {
				_particlesFlames.gameObject.SetActive (true);
			}
			_entitySounds.play (WordEntityState.CHASE,0);
			// Puts this object back under its original parent in case it was moved elsewhere.
			transform.parent = _parent;
			_isAttack = true;
			_time = 10.5f;
			transform.parent.localPosition = _initPosParent;
			_rayCastFlame.transform.position = new Vector3(_initPosParent.x, transform.parent.position.y, _initPosParent.z);
			// This offset is in the probe's parent space, applied after placing it at the start x
			// and z and the parent's current height.
			_rayCastFlame.transform.localPosition += new Vector3 (-4, -0.6f, 0.5f);
			Invoke ("changeCanHit", 1);
		}

		public void stopAttack(bool reset = false){
			_isAttack = false;
			_particlesFlames.Stop ();
			if (reset) {
				// reset also hides the particle object; startAttack shows it again.
				_particlesFlames.gameObject.SetActive (false);
			}
			Invoke ("changeCanNotHit", 1);
		}

		public void flameThrowerAttack(){
			StartCoroutine (attackSecuence ());
		}

		private IEnumerator attackSecuence(){
			_canHit = false;
			_particlesFlames.Stop();
			yield return new WaitForSeconds (_timeBetwenAttacks);
			_particlesFlames.Play();
			yield return new WaitForSeconds (0.3f);
			_canHit = true;
			yield return new WaitForSeconds (_timeAttacking);
		}


		// Update is called once per frame
		void Update () {
			if (_isAttack) {
				_time += Time.deltaTime;
				transform.parent.Translate (new Vector3 (Time.deltaTime * 900f , 0, 0));
				// _time starts at 10.5 and speed is 30, so PingPong(315, 45) gives 45 and the yaw
				// starts at 15 degrees, then sweeps between -30 and 15.
				transform.rotation = Quaternion.Euler (new Vector3 (transform.eulerAngles.x, Mathf.PingPong (_time * _speed, 45f) - 30, transform.eulerAngles.z));
				_particlesFlames.Play ();
			}
			if (!_canHit) return;
			// The probe moves 2100 units per second along its own x and casts toward its local
			// back for up to 3000 units.
			_rayCastFlame.transform.Translate (new Vector3 (Time.deltaTime * 2100f, 0, 0));
			Vector3 fwd = _rayCastFlame.transform.TransformDirection (Vector3.back);
			RaycastHit hit;
			if (Physics.Raycast (_rayCastFlame.transform.position, fwd, out hit, 3000)) {
				if (hit.collider.gameObject.name == "defense3D" && _canHit) {
					// Damage goes to the Player on the root of the hit object.
					hit.collider.transform.root.GetComponent<Player> ().showDamage (WordEntity.Element.FIRE, 1, true);
				}

				if (hit.collider.gameObject.tag == "Shield") {
					if (hit.collider.GetComponent<ShieldSummon> () != null) {
						hit.collider.GetComponent<ShieldSummon>().damageShield ();
					}
				}
			}
		}

		public void cancelAllInvokes(){
			CancelInvoke ();
		}

		private void changeCanHit(){
			_canHit = true;
		}

		public void changeCanNotHit(){
			_canHit = false;
		}
	}

}
