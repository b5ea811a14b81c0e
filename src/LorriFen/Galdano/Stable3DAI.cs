/*
 * Controls a stationary building that fires arrows in volleys once changeCanShoot has armed it.
 * Update calls idleState every frame while shooting is allowed and the building is alive. Each
 * finished rest period starts a coroutine that fires three arrows from three spawn points. If the
 * level's cow is initialized, the coroutine then fires one arrow at the cow and calls
 * showDeathCow. Only fire damages the building, and StableFSM handles its dying state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class Stable3DAI : Archer3DAI
	{
		#region SERIALIZABLE ATTRIBUTES
		[SerializeField]
		private WordEntity _cowPrefab;

		#endregion

		#region BASE IMPLEMENTATION

		protected override void Awake()
		{
			base.Awake ();

			_initColor = GetComponentInChildren<SpriteRenderer> ().color;
		
			// Every effector becomes an arrow spawn point. startAttack uses indices 0 to 2, so at
			// least three effectors are needed.
			_arrowSpotStable = new Transform[_entity.effector.Length];
			for (int i = 0; i < _entity.effector.Length; i++) {
				_arrowSpotStable [i] = _entity.effector [i].transform;
			}

			_arrowSpot = _entity.effector[0].transform;
		
			_camera = Camera.main.GetComponent<CameraWordsLevel>();
		
			_animatorObject = GetComponentInChildren<Animator>().transform;
			_rigidBody = GetComponent<Rigidbody>();
		}

		protected override void initializeFSM()
		{
			_statesMachine = new StableFSM(_entity, this, _animations, _movement, _sounds);
		}

		public void changeCanShoot() {
		
			// Calls made while already armed or after death are ignored, so the build animation
			// and its one-second delay run only once.
			if (_canShoot || _isDeath)
				return;
		
			_sounds.play (WordEntityState.APPEAR, 1);
			_animations.animator.Play ("PreAttack_Build");
		
		
			Invoke ("canShoot", 1);
		}

		void canShoot() {
			_canShoot = true;
		}

		public override void initialize()
		{
			base.initialize();
			_playerTransform = _player.transform;

			_isFalling = false;
			_timeToRestAfterAttack = 3f;
		
			_arrow_Strenght = 1750;
			_max_Innacuracy = 40;
			_isDeath = false;
			// After each initialize, shooting stays off until changeCanShoot runs and its delay
			// passes.
			_canShoot  = false;

			if (fireHurt != null) {
				fireHurt.SetActive (false);
			}
		
			getCowInstance ();
		}

		private void getCowInstance() {
		
			//traigo la instancia del unico mob que existe en el nivel.
			List<WordEntity> targets = _entity.level.levelsManager.getEntityReferencesByPrefab (_cowPrefab);
			// Takes the first instance of the cow prefab in the level, so at least one must exist
			// when initialize runs.
			_cowEntity = targets[0];
			_cowAi = _cowEntity.GetComponent<CowAI> ();
		}

		protected override void idleState()
		{
			if (restTimeCompleted ()) {
			
				// The rest time is reset right after the volley starts; otherwise the next frame
				// would still find it completed and start another coroutine.
				StartCoroutine(startAttack());
				setAttackRestTime ();
			}
		}


		IEnumerator startAttack() {
		
			int contShoot = 0;
		
			while (contShoot < 3) {
			
				// _tempIndex tells trowArrow which spawn point to use: 0, 1 and 2 for the three
				// shots, fired half a second apart.
				_tempIndex = contShoot;
				trowArrow ();
			
				contShoot++;
				yield return new WaitForSeconds (.5f);
			}
		
			if (_cowAi.initialized) {
				trowArrowCow ();
			
				yield return new WaitForSeconds (1f);
			
				// The cow arrow is destroyed one second after launch, whether or not it hit.
				_cowAi.showDeathCow ();
				UnityEngine.Object.Destroy (_cowArrow);
			}
		}

		void trowArrowCow() {
			// Uses the same height offset as trowArrow, still computed from the distance to the
			// player, with a fixed force of 1650 and always the first spawn point.
			Vector3 aimCenter = _cowAi.transform.position + (Vector3.up * (0.4f * _perception.distanceToTarget.magnitude - 100));
			Vector3 direction = aimCenter - _arrowSpotStable[0].position;
			direction.Normalize();
		
		
			//lanzo el proyectil
			GameObject arrow = Object.Instantiate(_projectilePrefab.gameObject);
			arrow.transform.position = _arrowSpotStable[0].position;
			arrow.transform.forward = direction;
			arrow.transform.GetChild (0).gameObject.layer = LayerMask.NameToLayer ("EntityAttack");

			arrow.GetComponent<Rigidbody>().AddForce(1650 * direction, ForceMode.Impulse);
			_cowArrow = arrow;
			_sounds.play (WordEntityState.ATTACK);
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			if (_isDeath)
				return;

			// Only fire damages the building. Any other element, and every hit after death, is
			// ignored.
			if (element != WordEntity.Element.FIRE) {
				return;
			}
		
			if (_entity.hitPoints - points > 0) {
				if (proposeNextState(WordEntityState.HURT))
				{
					if (_changeColorWord != null) {
						_changeColorWord.updateDamageMobWord (points);
					}
				
					_entity.modifyHitPoints(-points);
				}
			}
			else {
				if (proposeNextState(WordEntityState.DYING))
				{
					if (fireHurt != null) {
						fireHurt.SetActive (true);
					}

					_animations.animator.Play ("Dying_Build");
					// Setting _isDeath stops Update from shooting and makes changeCanShoot refuse
					// to rearm.
					_isDeath = true;

					_entity.modifyHitPoints(-points);
					if (_changeColorWord != null) {
						_changeColorWord.updateDamageMobWord (points);
					}
				}
			}
		}


		protected override void trowArrow()
		{
			/* Obtiene el punto donde apuntara la flecha
			 * 		- La posicion del jugador más un 40% de la altura del mismo.
			 * 		- La altura del jugador se mide desde la cabeza hasta el suelo o hasta que
			 * 			pise plataforma.
			 * 		- El `altura del jugador se obtuvo mediante pruebas haciendo lanzamientos
			 * 			de diferentes distancias y evaluando el punto mes conveniente para apuntar.*/
			Vector3 aimCenter = _playerTransform.position + (Vector3.up * (0.4f * _perception.distanceToTarget.magnitude - 100));
			Vector3 deviation = new Vector3(Random.Range(-_max_Innacuracy, _max_Innacuracy), Random.Range(-_max_Innacuracy, _max_Innacuracy), Random.Range(-_max_Innacuracy, _max_Innacuracy));
		
			//Obtengo la dirección en la que se lanzara el proyectil
			Vector3 direction = aimCenter - _arrowSpotStable[_tempIndex].position;
			// Worked example for the aim height: at a target distance of 1000 the aim point sits
			// 0.4*1000-100 = 300 units above the player, and below a distance of 250 it drops
			// under the player. The direction is normalized so that selectForce alone sets the
			// launch speed.
			direction.Normalize();

			Debug.Log ("distanceToPlayer: " + _perception.distanceToTarget.magnitude);
		
			//lanzo el proyectil
			GameObject arrow = Object.Instantiate(_projectilePrefab.gameObject) as GameObject;
			arrow.transform.position = _arrowSpotStable[_tempIndex].position;
			arrow.transform.forward = direction;
			arrow.transform.GetChild (0).gameObject.layer = LayerMask.NameToLayer ("EntityAttack");

			arrow.GetComponent<Rigidbody>().AddForce(selectForce() * direction, ForceMode.Impulse);
			_sounds.play (WordEntityState.ATTACK);
		}

		private float selectForce() {
		
			switch (_player.currentLine) {
			case 0:
				return 1850;

			case 1:
				return 1750;

			case 2:
				return 1650;

			case 3:
				return 1550;

			default:
				return 2000;
			}
		}

		void Update() {
			if (_isDeath || !_canShoot)
				return;

			idleState ();
		}

		protected override void animationCompletedEvent(string animationName)
		{
			_animationCompletedName = animationName;
			// Every case only breaks, so this class never proposes a next state when an animation
			// finishes.
			switch (animationName)
			{
			case "appear":
				break;
			case "hurt":
			case "attack":
			case "turn":
			case "teleport":
			case "taunt":
				break;
			case "dying":
				break;
			}
		}



		#endregion

		#region ATTRIBUTES

		private WordEntity _cowEntity;

		protected bool _isDeath;

		protected bool _canShoot;

		protected int _tempIndex;

		protected Transform[] _arrowSpotStable;

		private Color _initColor;

		private CowAI _cowAi;

		/// <summary>
		/// Arrow fired at the cow, kept so that startAttack can destroy it.
		/// </summary>
		private GameObject _cowArrow;

		/// <summary>
		/// Fire effect object: hidden in initialize and shown on death.
		/// </summary>
		public GameObject fireHurt;

		#endregion
	}

}
