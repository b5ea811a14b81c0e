/*
 * Plays an intro scene with Jelena, an ogre, an exploding barrel and an anvil entity on a words
 * level. Awake wires four colliders to handlers that stop, snap or destroy the anvil and start the
 * player's climb, and it caches the starting positions of the camera, Jelena, the ogre and the
 * barrel. initialize splits the level's first four wordlines into a normal pair and a dark pair
 * and fetches the leverage and anvil AIs. startEventExplotion starts a chain of fades: changePos
 * moves the camera and runs moveNpcs, which ends in the explosion and fades into restartPos.
 * restartPos enables the climb collider, so touching it runs climbPlayer and then activates the
 * next level. finalice puts the cached state back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class ControllerIntroSnakeJelena : MonoBehaviour
	{
	//*******************************************************************
	// FIELDS
	//*******************************************************************
	
		private List<Wordline> _wordsLinesDarks;
		private List<Wordline> _wordsLinesNormal;
		private WordsLevel _level;
		private WordsLevelsManager _levelManager;
		private LeverageAI _leverage;
		private AnvilAI _anvil;
		private PlayerMinecart _tempPlayer;
		private Transform _lightHaimrikParent;
		private WordEntitySounds _barrelSound;
		
		private Vector3 _posInitCamera;
		private Vector3 _posInitJelena;
		private Vector3 _posInitOgre;
		private Vector3 _posInitBarrel;
		/// <summary>
		/// Fixed camera position used while the explosion scene plays.
		/// </summary>
		private Vector3 _posEndCamera = new Vector3(0,-2500,-1500);
		
		private Fade _fade;
		private Transform _ogreTransform;
		private Transform _cameraTransform;
		private CameraWordsLevel _cameraWords;
		/// <summary>
		/// Makes sure Jelena's run animation starts only once per scene; reset in finalice.
		/// </summary>
		private bool _runJelena;

	//*******************************************************************
	// PUBLIC MEMBERS
	//******************************************************************
		public List<ColliderEventsController> colliderEvent;
		public Word _wordLeveRage;
		public Word _wordAnvil;
		
		public List<Word> wordsToEnable;
		public List<Word> wordEffect;
		
		public Light lightHaimrik;
		public Light lightGeneral;
		
		public Animator jelenaAnim;
		public Animator ogreAnim;
		public Animator explotionAnim;
		
		public Transform barrelExplo;
		
		public GameObject ogreFinal;
		public GameObject LimitRigth;
		public GameObject LimitRigthNormal;
		public GameObject trapDoorImg;
		
	
	//*******************************************************************
	// METHODS
	//*******************************************************************
		void Awake()
		{
			_wordsLinesNormal = new List<Wordline>();
			_wordsLinesDarks = new List<Wordline>();
			
			_level = GetComponent<WordsLevel>();
			_levelManager = WordsLevelsManager.getInstance();
			
			_level.initializeEvent += initialize;
			_level.finalizeEvent += finalice;
			
			// The handlers depend on list order: 0 stops the player, 1 (a stay handler) stops the
			// anvil, 2 destroys it, 3 starts the climb.
			colliderEvent[0].triggerEventHandler = stopPlayerEvent;
			colliderEvent[1].stayEventHandler = stopAnvilEvent;
			colliderEvent[2].triggerEventHandler = destroyAnvilEvent;
			colliderEvent[3].triggerEventHandler = playerClimb;
			
			_tempPlayer = _levelManager.player.GetComponent<PlayerMinecart>();
			_cameraTransform = Camera.main.transform;
			_posInitCamera = _cameraTransform.position;
			_fade = Camera.main.GetComponent<Fade>();
			_ogreTransform = ogreAnim.transform.parent;
			
			_cameraWords = _cameraTransform.GetComponent<CameraWordsLevel>();
			
			_lightHaimrikParent = lightHaimrik.transform.parent;
			
			_posInitJelena = jelenaAnim.transform.position;
			_posInitOgre = _ogreTransform.position;
			_posInitBarrel = barrelExplo.position;
			
		}
		
		private void stopPlayerEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			if(isTrigger && onEnter)
			{
				if(hitObject.tag == "ActiveEvent")
				{
					// Uses _anvil, which is only assigned in initialize.
					_anvil.deactivePlayer();
				}
			}
			
		}
		
		private void stopAnvilEvent(GameObject hitObject, int colliderId)
		{
			if(hitObject.tag == "ActiveEvent")
			{
				_anvil.stopAnvilByCol();
				// After the stop, the anvil is snapped to x = 6.93 so it rests at a fixed spot.
				_anvil.transform.position = new Vector3(6.93f, _anvil.transform.position.y, _anvil.transform.position.z);
			}
		}
		private void destroyAnvilEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			if(isTrigger && onEnter)
			{
				if(hitObject.tag == "ActiveEvent")
				{
					_anvil.GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK);
					_anvil.finaliceAnvilExtern();
				}
			}
		}
		
		private void playerClimb(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			if(isTrigger && onEnter)
			{
				if(hitObject.tag == "Player")
				{
					Debug.Log("--------->Entro a chocar con el palyer en el evento playerClimb<---------");
					
					// Picks up the player from the object that hit, through its parent chain.
					_tempPlayer = hitObject.GetComponentInParent<PlayerMinecart>();
					_tempPlayer.rigibody.velocity = Vector2.zero;
					// Zero velocity, gravity and mass let climbPlayer move the player vertically
					// by hand; finalice restores gravity 200 and mass 1.
					_tempPlayer.rigibody.gravityScale = 0.0f;
					_tempPlayer.rigibody.mass = 0.0f;
					_tempPlayer.canFlip = false;
					_tempPlayer.activeMovement(false);
					_tempPlayer.activeFlip(false);
					_tempPlayer.activeJump(false);
					_tempPlayer.activeDash(false);
					_tempPlayer.activeDown(false);
					_tempPlayer.activeAttack(false);
					_tempPlayer.animationManager.play("Haimrik_HangingIdle");
					
					StartCoroutine("climbPlayer");
				}
			}
		}
		
		
		public void initialize(WordsLevel level)
		{
			// Requires at least four wordlines: 0 and 1 become the normal pair, 2 and 3 the dark
			// pair.
			_wordsLinesNormal.Add(_level.wordlines[0]);
			_wordsLinesNormal.Add(_level.wordlines[1]);
			
			_wordsLinesDarks.Add(_level.wordlines[2]);
			_wordsLinesDarks.Add(_level.wordlines[3]);
			
			// Each AI is read from the first entity of its word.
			_leverage = _wordLeveRage.entitiesData[0].entity.GetComponent<LeverageAI>();
			_anvil = _wordAnvil.entitiesData[0].entity.GetComponent<AnvilAI>();
			
			for(int i = 0; i < wordEffect.Count; i++)
			{
				wordEffect[i].effects.showGlowingEffect(true, 0);
			}
			lightHaimrik.transform.parent = _tempPlayer.transform;
			lightHaimrik.transform.localPosition = new Vector3(0.5f, 0.5f, -1.0f);
			
			changeNormalWord();
		}
		
		public void finalice(WordsLevel level)
		{
			_tempPlayer.rigibody.gravityScale = 200.0f;
			_tempPlayer.rigibody.mass = 1.0f;
			trapDoorImg.SetActive(false);
			lightHaimrik.transform.parent = _lightHaimrikParent;
			changeNormalWord();
			lightGeneral.intensity = 1.0f;
			
			StopAllCoroutines();
			jelenaAnim.transform.position = _posInitJelena;
			_ogreTransform.position = _posInitOgre;
			barrelExplo.position = _posInitBarrel;
			ogreFinal.SetActive(false);
			activeAllColliders();
			// The climb collider stays off until restartPos, so the climb is only possible after
			// the explosion.
			colliderEvent[3].gameObject.SetActive(false);
			_runJelena = false;
			
			for(int i = 0; i < wordsToEnable.Count; i++)
			{
				// Reverses the enableActivation(false) done in restartPos.
				wordsToEnable[i].enableActivation(true);
			}
			
			_tempPlayer.overWord = null;
			_ogreTransform.gameObject.SetActive(true);
			explotionAnim.gameObject.SetActive(false);
			barrelExplo.gameObject.SetActive(true);
		}
		
		public void changeDarkWord()
		{
			// Indexes the dark list with the normal count, so both lists must have the same
			// length.
			for(int i = 0; i < _wordsLinesNormal.Count; i++)
			{
				_wordsLinesDarks[i].gameObject.SetActive(true);
				_wordsLinesNormal[i].gameObject.SetActive(false);
			}
			
			lightHaimrik.gameObject.SetActive(true);
		}
		
		public void changeNormalWord()
		{
			for(int i = 0; i < _wordsLinesNormal.Count; i++)
			{
				_wordsLinesDarks[i].gameObject.SetActive(false);
				_wordsLinesNormal[i].gameObject.SetActive(true);
			}
			
			lightHaimrik.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Deactivates every collider object except index 1, leaving only the anvil-stop handler
		/// live.
		/// </summary>
		public void enableAllColliders()
		{
			//DESACTIVAR TODOS LOS COLLIDER
			for(int i = 0; i < colliderEvent.Count; i++)
			{
				if(i != 1)
					colliderEvent[i].gameObject.SetActive(false);
			}
		}
		
		public void activeAllColliders()
		{
			for(int i = 0; i < colliderEvent.Count; i++)
			{
				colliderEvent[i].gameObject.SetActive(true);
			}
		}
		
		public void startEventExplotion(WordEntitySounds barrelSound)
		{
			// changePos runs as the callback when this fade completes.
			_fade.startFade(false, 10.0f, 0.1f, changePos, null);
			_barrelSound = barrelSound;
		}
		
		private void changePos()
		{
			// Camera movement is switched off so the manual position is not overridden.
			_cameraWords.movementEnabled = false;
			_cameraTransform.position = _posEndCamera;
			_fade.startFade(true, 5.0f, 0.5f, null, null);
			StartCoroutine(moveNpcs());
		}
		
		private IEnumerator moveNpcs()
		{
			yield return new WaitForEndOfFrame();
			float _initPos = ogreAnim.transform.position.x;
			float _distOgre = 0;
			float _distJelena = 0;
			float _distBarrel = 0;
			ogreAnim.Play("Run");
			jelenaAnim.Play("JalennaAngryIdle");
			barrelExplo.GetComponentInChildren<Animator>().Play("BarrelPuzzle_fireRot");
			// The ogre moves right at 297/s until it is 1000 past its start, about 3.37 s. Past
			// 600 (about 2.02 s), Jelena moves left at 405/s, roughly 546 units, while the barrel
			// rises at 1485/s, about 5000 units in total.
			while(ogreAnim.transform.position.x < (_initPos + 1000.0f))
			{
				_distOgre = _ogreTransform.position.x + 297.0f * Time.deltaTime;
				_ogreTransform.position = new Vector2(_distOgre, _ogreTransform.position.y );
				
				
				if(ogreAnim.transform.position.x > (_initPos + 600.0f))
				{
					_distJelena = jelenaAnim.transform.position.x - 405.0f * Time.deltaTime;
					jelenaAnim.transform.position = new Vector2(_distJelena, jelenaAnim.transform.position.y);
					if(!_runJelena)
					{
						_runJelena = true;
						jelenaAnim.Play("JalennaHurryRun");
					}
				}
				
				_distBarrel = barrelExplo.position.y + 1485.0f * Time.deltaTime;
				barrelExplo.position = new Vector2(barrelExplo.position.x, _distBarrel);
				yield return new WaitForEndOfFrame();
			}
			// The explosion appears where the barrel stopped rising.
			explotionAnim.transform.position = barrelExplo.position;
			explotionAnim.gameObject.SetActive(true);
			explotionAnim.Play("AttackTown");
			_barrelSound.play(WordEntityState.ATTACK);
			_cameraWords.changePos = false;
			_cameraWords.startEartquakeEffect(8.0f, 8.0f, 1.0f, 0.1f);
			// Jelena slides 400 units left over 1 s while the fainting animation plays.
			Vector3 PosTempDoor = new Vector3(jelenaAnim.transform.position.x - 400.0f,jelenaAnim.transform.position.y, jelenaAnim.transform.position.z);
			iTween.MoveTo(jelenaAnim.gameObject, iTween.Hash("position", PosTempDoor, "time", 1.0f, "easetype", iTween.EaseType.linear));
			jelenaAnim.Play("JalennaFainting");
			yield return new WaitForSeconds(0.2f);
			
			ogreFinal.SetActive(true);
			_ogreTransform.gameObject.SetActive(false);
			barrelExplo.gameObject.SetActive(false);
			
			_fade.startFade(false, 10.0f, 1.5f, restartPos, null);
			
		}
		
		/// <summary>
		/// Runs after the second fade. It restores the camera and its movement, ends the anvil,
		/// blocks word activation, enables the climb collider and hides LimitRigth.
		/// </summary>
		private void restartPos()
		{
			_cameraWords.movementEnabled = true;
			_cameraWords.changePos = false;
			_cameraTransform.position = _posInitCamera;
			_fade.startFade(true, 5.0f, 0.5f, null, null);
			_anvil.finaliceAnvilExtern();
			for(int i = 0; i < wordsToEnable.Count; i++)
			{
				wordsToEnable[i].enableActivation(false);
			}
			colliderEvent[3].gameObject.SetActive(true);
			LimitRigth.SetActive(false);
		}
		
		/// <summary>
		/// After 0.5 s the player rises at 135/s until 400 above the start, about 2.96 s, and is
		/// re-frozen whenever movement comes back on. If the dying component turns on,
		/// StopAllCoroutines ends this coroutine at its next yield, so activeNextLevel is not
		/// reached.
		/// </summary>
		private IEnumerator climbPlayer()
		{
			yield return new WaitForSeconds(0.5f);
			float _initPos = _tempPlayer.transform.position.y;
			float _distPlayer = 0.0f;
			trapDoorImg.SetActive(true);
			_tempPlayer.animationManager.play("Haimrik_ogreClimb");
			PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
			Debug.Log("<color=blue> Entro al climbPlayer corrutina </color>");
			while(_tempPlayer.transform.position.y < (_initPos + 400.0f))
			{
				Debug.Log("<color=blue> Entro al climbPlayer corrutina _tempPlayer.playerDying </color>" + _tempPlayer.playerDying);
				if(_tempPlayer.playerDying.enabled)
				{
					StopAllCoroutines();
				}
				Debug.Log("<color=blue> Entro al climbPlayer corrutina despues de _tempPlayer.playerDying</color>");
				_distPlayer = _tempPlayer.transform.position.y + 135.0f * Time.deltaTime;
				_tempPlayer.transform.position = new Vector2(_tempPlayer.transform.position.x, _distPlayer);
				if(_playerMovement.enabled)
				{
					_tempPlayer.rigibody.velocity = Vector2.zero;
					_tempPlayer.rigibody.gravityScale = 0.0f;
					_tempPlayer.rigibody.mass = 0.0f;
					_tempPlayer.canFlip = false;
					_tempPlayer.activeMovement(false);
					_tempPlayer.activeFlip(false);
					_tempPlayer.activeJump(false);
					_tempPlayer.activeDash(false);
					_tempPlayer.activeDown(false);
				}
				yield return new WaitForEndOfFrame();
			}
			_tempPlayer.animationManager.play("Idle");
			_levelManager.activeNextLevel();
		}
	}
}
