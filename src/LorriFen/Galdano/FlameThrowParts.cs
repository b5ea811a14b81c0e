/*
 * Builds three flame groups (left, center, right) of three emitter copies each, and fires them in
 * timed sequences while playing the dragon's attack animations. init must run before any attack,
 * since it creates the groups and finds the Dragon on the animator's object and the player through
 * its levels manager. Each attack moves a group to the chin, shows it and, 0.4 s later, launches
 * one idle emitter from it. flameAttack and flameAttackSecuence shoot left, center, right in
 * order; flameRandomAttack shoots three random groups, never the same one twice in a row.
 */
using UnityEngine;
using System.Collections;
using LorriFen.Galdano;

namespace LorriFen.Galdano {
	public class FlameThrowParts : MonoBehaviour {
		public GameObject emitter;
		public Animator animator;
		public GameObject chin;
		public bool secondDragon;

		/// <summary>
		/// Indexed 0 left, 1 center, 2 right; each group holds the matching row of _flamesParticle.
		/// </summary>
		private GameObject[] _flameGroups = new GameObject[3];
		private GameObject[][] _flamesParticle = new GameObject[3][];
		private float _angleAttackY = 7.5f;
		private Transform _initPos;
		private Dragon _dragon;
		private Player _player;
		private Vector3 _playerPos;
		/// <summary>
		/// Seconds between shots; a full sequence is four waits, 3.2 s, before the idle animation
		/// plays.
		/// </summary>
		private float _timeAttack= 0.8f;
		private SoundControllerPlayer _soundController;
		private float _linePosY;
		[SerializeField]
		private float _posEachFlame;
		[SerializeField]
		private float _angleEachFlame;
		/// <summary>
		/// Starts at 0, so the first random pick is never shifted.
		/// </summary>
		private int _lastRnd;

		public void init () {
			_dragon = animator.gameObject.GetComponent<Dragon> ();
			_player = _dragon.levelsManager.player;

			for (int i = 0; i < 3; i++) {
				_flamesParticle [i] = new GameObject[3];
				_flameGroups [i] = new GameObject ("FlameGroup_" + i);
				// Groups are parented to this object, so the offsets the attacks apply through
				// localPosition are in its space.
				_flameGroups [i].transform.parent = transform;

				//Front Flame
				var go = Instantiate (emitter) as GameObject;
				go.transform.parent = _flameGroups [i].transform; //Front flame in attack animation
				go.transform.eulerAngles = Vector3.zero;
				go.transform.localPosition = new Vector3 (0, 0, 0);
				go.transform.localScale = Vector3.one;
				_flamesParticle [i] [0] = go;

				//Onle Left Flame 
				go = Instantiate (emitter) as GameObject;
				go.transform.parent = _flameGroups [i].transform;
				// _posEachFlame and _angleEachFlame come from the inspector; left and right flames
				// mirror each other with opposite offset and yaw.
				go.transform.localPosition = new Vector3 (-_posEachFlame, 0, 0);
				go.transform.rotation = Quaternion.Euler (new Vector3 (0, _angleEachFlame, 0));
				go.transform.localScale = Vector3.one;
				_flamesParticle [i] [1] = go;

				//Onle Right Flame 
				go = Instantiate (emitter) as GameObject;
				go.transform.parent = _flameGroups [i].transform;
				go.transform.localPosition = new Vector3 (_posEachFlame, 0, 0);
				go.transform.rotation = Quaternion.Euler (new Vector3 (0, -_angleEachFlame, 0));
				go.transform.localScale = Vector3.one;
				_flamesParticle [i] [2] = go;

				// Groups start hidden; each attack method shows its own group.
				_flameGroups [i].SetActive (false);

			}
		}

		public void initialize(SoundControllerPlayer soundController){
			_soundController = soundController;
		}

		public void flameAttack(){
			StartCoroutine(attackSecuence ());
		}

		public void flameRandomAttack(float linePosY){
			_linePosY = linePosY;
			StartCoroutine (waitForAttack ());
		}

		private IEnumerator waitForAttack(){
			yield return new WaitForSeconds (_timeAttack);
			flameRandom ();
			yield return new WaitForSeconds (_timeAttack);
			flameRandom ();
			yield return new WaitForSeconds (_timeAttack);
			flameRandom ();
			yield return new WaitForSeconds (_timeAttack);
			animator.Play("Dragon_idleFront");

		}

		private void flameRandom(){
			// The int overload excludes the maximum, so this yields 1, 2 or 3.
			int ran = Random.Range (1, 4);

			// A repeat is shifted to the next value cyclically, with 3 wrapping to 1; e.g. last 2,
			// rolled 2, gives 3, so after a 1 the next pick is a 2 two times in three.
			if (_lastRnd == ran) {
				switch (ran) {
				case 1:
						ran = 2;
						break;
				case 2:
						ran = 3;
						break;
				case 3:
						ran = 1;
						break;
				}
			}
			_lastRnd = ran;
			switch (ran) {
			case 1: attackLeft ();
				break;
			case 2: attackCenter ();
				break;
			case 3: attackRight ();
				break;
			default : break;
			}

			_dragon.soundAttackFireballSpit ();
		}

		public void flameAttackSecuence(int line, float linePosY){
			_initPos = chin.transform;
			_linePosY = linePosY;
			StartCoroutine(attackSecuence ());

		}

		private IEnumerator attackSecuence(){
			_playerPos = _player.transform.position;
			yield return new WaitForSeconds (_timeAttack);
			attackLeft ();
			_dragon.soundAttackFireballSpit ();
			yield return new WaitForSeconds (_timeAttack);
			attackCenter ();
			_dragon.soundAttackFireballSpit ();
			yield return new WaitForSeconds (_timeAttack);
			attackRight ();
			_dragon.soundAttackFireballSpit ();
			yield return new WaitForSeconds (_timeAttack);
			animator.Play("Dragon_idleFront");
		}
			
		public void attackLeft(){
			// Layer -1 and normalized time 0 restart the clip from its start even if it is already
			// playing.
			animator.Play ("Dragon_leftAttack", -1, 0f);
			_flameGroups [0].transform.position = new Vector3 (chin.transform.position.x, chin.transform.position.y, chin.transform.position.z);
			// The group is first placed on the chin in world space, then shifted 1 left and 0.5
			// down in this object's space; the right attack mirrors the x shift and the yaw.
			_flameGroups [0].transform.localPosition += new Vector3 (-1f, -0.5f, 0f);
			_flameGroups [0].transform.rotation = Quaternion.Euler (new Vector3 (-10.5f, _angleAttackY, 0));
			_flameGroups [0].SetActive (true);
			StartCoroutine (playParticles (0, 0.4f));
		}

		public void attackCenter(){
			animator.Play ("Dragon_frontAttack", -1, 0f);
			_flameGroups [1].transform.position = new Vector3 (chin.transform.position.x, chin.transform.position.y, chin.transform.position.z);
			// The center group stays on the chin with no offset and a steeper -16.5 pitch.
			_flameGroups [1].transform.rotation = Quaternion.Euler(new Vector3(-16.5f, 0.5f, 0));
			_flameGroups [1].SetActive (true);
			StartCoroutine (playParticles (1, 0.4f));
		}

		public void attackRight(){
			animator.Play ("Dragon_rightAttack", -1, 0f);
			_flameGroups [2].transform.position = new Vector3 (chin.transform.position.x, chin.transform.position.y, chin.transform.position.z);
			_flameGroups [2].transform.localPosition += new Vector3 (1f, -0.5f, 0f);
			_flameGroups [2].transform.rotation = Quaternion.Euler (new Vector3 (-10.5f, -_angleAttackY, 0));
			_flameGroups [2].SetActive (true);
			StartCoroutine (playParticles (2, 0.4f));
		}

		public void stopFlameThrower() {
			// Stops both sequences and any pending playParticles on this component; groups already
			// shown stay active.
			StopAllCoroutines ();
		}

		public void deactiveFireBalls () {
			_flameGroups [0].SetActive(false);
			_flameGroups [1].SetActive(false);
			_flameGroups [2].SetActive(false);

		}

		/// <summary>
		/// Launches only the first emitter, in front, left, right order, whose own active flag is
		/// off; if all three are on, nothing fires.
		/// </summary>
		private IEnumerator playParticles(int ind, float time) {
			yield return new WaitForSeconds(time);

			for (int i = 0; i < _flamesParticle [ind].Length; i++) {
				// activeSelf reads the emitter's own flag, not its group's, so hiding a group with
				// deactiveFireBalls does not make its emitters available again.
				if (!_flamesParticle [ind] [i].gameObject.activeSelf) {
					_flamesParticle [ind] [i].transform.localPosition = Vector3.zero;
					_flamesParticle [ind] [i].gameObject.SetActive (true);
					_flamesParticle [ind] [i].GetComponent<FireBallShotForward> ().soundAppear ();

					var particles = _flamesParticle [ind] [i].GetComponentsInChildren<ParticleSystem> ();
					for (int j = 0; j < particles.Length; j++) {
						particles [j].Play ();
					}

					break;
				}

			}
		}

	}

}
