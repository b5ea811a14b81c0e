/*
 * Drives the gryphowl companion in a cooperative level. initialize caches the player, animator,
 * guts hand equipment and soldier AI, and registers itself on that AI; finalize, hooked to the
 * level's finalize event, stops Update and hides the object. Each frame Update either starts the
 * dive attack once the soldier AI reports it cannot attack, or follows the player while they hold
 * the guts equipment, otherwise hovering. The attack coroutine descends, lunges at the soldier,
 * shakes the camera and kills the soldier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class GryphowlCooperativeController : MonoBehaviour {

		public Word wordGuts;
		public Word wordSoldier;

		/// <summary>
		/// Level reference.
		/// </summary>
		private WordsLevel _level;
		private WordsLevelsManager _levelManager;
		private PlayerBase 	_playerBase;
		private Animator _animator;
		private AnimationEventsController _animationController;
		private HandEquipment _gutsEquipment;

		private SoldierAICooperativeLvl _soilderAI;
		
		private CameraWordsLevel _camera;
		private bool _init;
		private bool _attackSoldier;

		private float _distanceWithPlayer;
		private float _signToMove;
		private float _move;
		private bool _isIdle;
		private int flyState = 0;

		private Vector3 _initialPosition;
		private GenericAudioController _audio;


		/// <summary>
		/// Captured once so every initialize returns the gryphowl to its scene start position.
		/// </summary>
		private void Awake() 
		{
			_initialPosition = transform.position;
		}

		public void initialize (WordsLevel level)
		{
			_init = true;
			_level = level;
			_level.finalizeEvent += finalize;
			_camera = Camera.main.GetComponent<CameraWordsLevel>();
			_attackSoldier = false;
			_levelManager  = _level.levelsManager;
			_playerBase = _levelManager.player.GetComponent<PlayerBase>();
			_animator = GetComponentInChildren<Animator>();
			_animationController = _animator.GetComponent<AnimationEventsController>();
			_animationController.initialize(animationComplete, animationTrigger);
			_animationController.initializeSoundEvents(soundEvents);
			// Update compares the player's hand item against this exact HandEquipment instance to
			// decide whether to follow.
			_gutsEquipment = wordGuts.entitiesData[0].entity.GetComponent<HandEquipment>();
			_soilderAI = wordSoldier.entitiesData[0].entity.GetComponent<SoldierAICooperativeLvl>();
			_soilderAI.gryphowlCooperative = this;
			transform.position = _initialPosition;

			_audio = GetComponent<GenericAudioController>();	
		}

		/// <summary>
		/// Clearing _init stops Update before the object is deactivated.
		/// </summary>
		public void finalize (WordsLevel level)
		{
			transform.localEulerAngles = new Vector3(0,0,0);
			_init = false;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// After "appear", hovers if the soldier can still attack guts, otherwise launches the
		/// attack at once; after "smash" it switches to eating.
		/// </summary>
		private void animationComplete (string animName)
		{
			switch (animName)
			{
					case "appear":
						if(_soilderAI.canAttackGuts)
						{
							_animator.Play ("Gryphowl_idleFly");
						}
						else
						{
							attackSoilder();
						}
						break;
					case "rise":
						break;
					case "smash":
						_animator.Play ("Gryphowl_eating");
						break;
					case "attack":
					case "attack_witter":
						break;
			}
		}

		private void animationTrigger (string animName, int index)
		{
			switch (animName)
			{
				case "attack":
					break;
				case "attack_witter":
					break;
			}
		}
		
		private void soundEvents(WordEntityState state){
			if (state == WordEntityState.CHASE) {
				// Random.Range with ints excludes the upper bound, so clips 1 to 5 are picked;
				// clip 0 plays at the smash.
				int ran = Random.Range(1,6);
				_audio.playSound(ran);
			} 
		}


		public void attackSoilder()
		{
			Debug.Log("<color=blue>Entro a llamar el ataque al soldado</color>");
			_attackSoldier = true;
			StartCoroutine("moveDownGry");
		}

		private IEnumerator moveDownGry()
		{
			yield return new WaitForSeconds(0.5f);
			Debug.Log("<color=blue> Entro y comenzo el movimiento  </color>");
			
			float  distanceToDestination = -31.0f;
			_animator.Play ("Gryphowl_fly");
			// Falls at 400 units per second in world space until the local y drops to -31, then
			// snaps to a fixed local pose tilted -40 degrees.
			while (transform.localPosition.y > distanceToDestination) 
			{
				
				float _dis = transform.position.y + -400.0f* Time.deltaTime;
				transform.position = new Vector3(transform.position.x, _dis, transform.position.z);
				yield return new WaitForEndOfFrame();
			}
			transform.localPosition = new Vector3(33.0f,55.0f,0);
			transform.localEulerAngles = new Vector3(0,0,-40.0f);
			yield return new WaitForSeconds(1.0f);
			_audio.playSound(0);


			Vector3 startPoint = transform.position;
			int cont = 1;
			_animator.Play("Gryphowl_smash1");

			if(Mathf.Sign(transform.localScale.x) < 0)
			{
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
			}
			Vector3 endPoint = new Vector3(_soilderAI.transform.position.x - 110.0f , _soilderAI.transform.position.y, _soilderAI.transform.position.z);
			while (Vector3.Distance(transform.position,endPoint) > 10.0f) 
			{
				
				// While paused by a zero time scale the counter does not advance, so the lunge
				// resumes where it stopped.
				if (Time.timeScale == 0.0f)
				{
					yield return new WaitForEndOfFrame();
				}
				else
				{
				// The Lerp parameter grows by 0.016 per unpaused frame and Lerp clamps it at 1, so
				// after about 63 frames the gryphowl reaches the target; the target is recomputed
				// each frame 100 units left of the soldier, so it tracks a moving soldier until
				// within 10 units.
				transform.position = Vector3.Lerp(startPoint, endPoint, 1* cont* 0.016f);
				cont++;
				endPoint = new Vector3(_soilderAI.transform.position.x - 100.0f , _soilderAI.transform.position.y, _soilderAI.transform.position.z);
				yield return new WaitForEndOfFrame();

				}
			}
			_camera.startEartquakeEffect(5.0f,5.0f,2.0f,0.1f);
			transform.localEulerAngles = new Vector3(0,0,0);
			_animator.Play("Gryphowl_smash2");
			_soilderAI.killSoldier();
			Debug.Log("<color=blue> Termino la moveDownGry  </color>");
		}


		/// <summary>
		/// Faces the player by flipping scale x between 7.1 and -7.1; beyond 300 units it flies
		/// toward them at 540 units per second, within 299 it hovers, and in the band between it
		/// keeps its current state.
		/// </summary>
		private void followPlayer()
		{
			_distanceWithPlayer = _playerBase.transform.position.x - transform.position.x;
			_signToMove = Mathf.Sign(_distanceWithPlayer);
			if (_signToMove > 0.0f)
			{
				transform.localScale = new Vector3(7.1f,7.1f,7.1f);
			}
			else
			{
				transform.localScale = new Vector3(-7.1f,7.1f,7.1f);
			}
			if(Mathf.Abs(_distanceWithPlayer) >= 300.0f)
			{
				if(!_animator.GetCurrentAnimatorStateInfo(0).IsName("Gryphowl_fly"))
				{
					_animator.Play("Gryphowl_fly");
				}
				_isIdle = false;
				_move = transform.position.x + 540.0f* _signToMove * Time.deltaTime;
				transform.position = new Vector3(_move, transform.position.y,transform.position.z);
			}
			else if(Mathf.Abs(_distanceWithPlayer) <= 299.0f )
			{
				tryIdleFly();
			}

		}

		private void tryIdleFly()
		{
			if(!_isIdle)
			{
				_animator.Play("Gryphowl_idleFly");
				_isIdle = true;
			}
		}

		/// <summary>
		/// _attackSoldier stays true from the attack until the next initialize, so neither branch
		/// runs again and the coroutine alone moves the gryphowl meanwhile.
		/// </summary>
		void Update () 
		{
			if (!_init)
			{
				return;
			}
			if (!_soilderAI.getCanAttack() && !_attackSoldier)
			{
				attackSoilder();
				return;
			}
			else if(_playerBase != null && !_attackSoldier)
			{
				if(_playerBase.currentHandItem != null  && _playerBase.currentHandItem == _gutsEquipment)
				{
					followPlayer();
				}
				else
				{
					tryIdleFly();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="GryphowlCooperativeController"/> init.
		/// </summary>
		/// <value><c>true</c> if init; otherwise, <c>false</c>.</value>
		public bool init{
			get { return _init; }
		}
	}
}
