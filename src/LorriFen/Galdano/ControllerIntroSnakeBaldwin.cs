/*
 * Plays an intro sequence on a words level. When the level starts, the player is frozen with a
 * mirrored x scale while a conversation with Baldwin plays, then control is handed back and
 * Baldwin moves along x toward the first special word. Awake subscribes initialize, finalice and
 * achiveLevel to the level's events and wires two collider handlers. eventInit drives the sequence
 * while eventStopPlayer runs beside it, re-disabling abilities each frame as long as stopPlayer is
 * true. deactiveRun pauses the chase at a word and, through Invoke, schedules startNewRun or
 * finalRun, and each of those restarts RunBaldwin with a new speed. finalice resets the position
 * and flags so the sequence can run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class ControllerIntroSnakeBaldwin : MonoBehaviour
	{
	//*******************************************************************
	// FIELDS
	//*******************************************************************
	
		private List<Wordline> _wordsLinesDarks;
		private List<Wordline> _wordsLinesNormal;
		private WordsLevel _level;
		private WordsLevelsManager _levelManager;
		private PlayerMinecart _tempPlayer; 
		private Vector3 _initPosBaldwin;
		private Vector3 _initPosArrowGo;
		private Transform _parentArrowGo;
		/// <summary>
		/// Baldwin's speed in units per second along x, applied each frame in RunBaldwin and set by
		/// eventInit, startNewRun and finalRun.
		/// </summary>
		private float _velBaldwin;
		private Transform _Baldwin;
		/// <summary>
		/// Loop condition of RunBaldwin; clearing it stops Baldwin's movement on the next frame.
		/// </summary>
		private bool _runBaldwin;
		private Transform _itemThrow;
		private Fade _fade;
		private bool _secondWord;
		/// <summary>
		/// Makes sure a run kills the player at most once; reset in finalice.
		/// </summary>
		private bool _killPlayer;
		/// <summary>
		/// Set once the level is achieved or finalized; while true, killPlayer ignores every hit.
		/// </summary>
		private bool _passLevel;
		/// <summary>
		/// False only before the first RunBaldwin of a run has waited out its delay; later runs
		/// play the turn and eat animations first.
		/// </summary>
		private bool diferentToFirst;
		/// <summary>
		/// Loop condition of eventStopPlayer; set in eventInit before the conversation and cleared
		/// once control returns.
		/// </summary>
		private bool stopPlayer;
		private Transform _lightHaimrikParent;

	//*******************************************************************
	// PUBLIC MEMBERS
	//******************************************************************
		public List<Word> listWordSpecial;
		public List<ColliderEventsController> eventCollHitHaimrik;
		public Animator baldwinAnim;
		public Animator arrowGo;
		public ConversationControllerWorldWord conversationBaldwin;
		public ColliderEventsController collFinal;
		public Light lightHaimrik;
		
	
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
			_level.levelAchievedEvent += achiveLevel;
			
			_tempPlayer = _levelManager.player.GetComponent<PlayerMinecart>();
			
			_Baldwin = baldwinAnim.transform.parent;
			_initPosBaldwin = _Baldwin.position;
			
			_initPosArrowGo = arrowGo.transform.position;
			_parentArrowGo = arrowGo.transform.parent;
			
			// Only the first collider in the list is wired to the kill handler.
			eventCollHitHaimrik[0].triggerEventHandler = killPlayer;
			
			_fade = Camera.main.GetComponent<Fade>();
			
			collFinal.colliderEventHandler = eventChangeLevel;
			
			_lightHaimrikParent = lightHaimrik.transform.parent;
			
		}
		
		/// <summary>
		/// A solid, non-trigger contact by the Player on collFinal disables the kill collider, so
		/// Baldwin can no longer reach the player after that point.
		/// </summary>
		private void eventChangeLevel(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			if(!isTrigger && onEnter)
			{
				if(hitObject.tag == "Player")
				{
					eventCollHitHaimrik[0].gameObject.SetActive(false);
					
				}
			}
		}
		
		private void killPlayer(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			if(_passLevel)
				return;
			Debug.Log("-------------->Entro a col con algo.....");
			if(isTrigger && onEnter)
			{
				Debug.Log("-------------->estrigger y entro.....");
				if(hitObject.tag == "Player")
				{
					// Repeated trigger enters during one run do nothing after the first kill.
					if(!_killPlayer)
					{
						Debug.Log("-------------->es player.....");
						_killPlayer = true;
						_runBaldwin = false;
						// The end-of-level object is hidden so a dying player cannot complete the
						// level; initialize shows it again.
						_level.endOfLevel.gameObject.SetActive(false);
						_fade.startFade(false, 10.0f, 0.0f, null, null);
						
						_tempPlayer.killHimself(true);
						
					}
					
				}
			}
		}


		public void initialize(WordsLevel level)
		{
			_runBaldwin = false;
			for(int i = 0;  i < listWordSpecial.Count; i++)
			{
				listWordSpecial[i].effects.showGlowingEffect(true, 0);
			}
			
			Debug.Log("----->initialize<-----");
			baldwinAnim.Play("BaldwinZombie_eat");
			// eventInit reparents the arrow to the player, so it is put back under its original
			// parent and position for a new run.
			arrowGo.transform.parent = _parentArrowGo;
			arrowGo.transform.position = _initPosArrowGo;
			
			StartCoroutine(conversationBaldwin.init(null));
			
			// The light is attached to the player and sits one unit in front of it on z.
			lightHaimrik.transform.parent = _tempPlayer.transform;
			lightHaimrik.transform.localPosition  = new Vector3(0,0,-1);
			lightHaimrik.intensity = 1.0f;
			lightHaimrik.gameObject.SetActive(true);
			
			_passLevel = false;
			
			_level.endOfLevel.gameObject.SetActive(true);
			StartCoroutine(eventInit());
			
		}
		
		public void finalice(WordsLevel level)
		{
		
			// Stops eventInit, eventStopPlayer and RunBaldwin, and CancelInvoke drops any pending
			// startNewRun or finalRun from deactiveRun.
			StopAllCoroutines();
			CancelInvoke();
			_Baldwin.position = _initPosBaldwin;
			_killPlayer = false;
			_secondWord = false;
			diferentToFirst = false;
			_passLevel = true;
			if(conversationBaldwin.conversationUI.currentConversation != null)
			{
				if(!conversationBaldwin.finaliceConversation)
				{
					conversationBaldwin.conversationUI.currentConversation.indexConversation = 100;
					conversationBaldwin.conversationUI.showNextMessage(false);
					Debug.Log("Entrara a eliminar la conversacion!!");
				}
			}
			conversationBaldwin.canShowConversationEvent = false;
			
			
		}
		
		private void achiveLevel(WordsLevel level)
		{
			Debug.Log("-------------->Entro a col con algo.....");
			_passLevel = true;
			
		}
		
		/// <summary>
		/// Every end of frame, while stopPlayer holds, it switches off movement, flip, dash and
		/// jump if their components have been enabled again, for example by respawn or other
		/// scripts.
		/// </summary>
		private IEnumerator eventStopPlayer()
		{
			
			PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
			Flip _playerFlip = _tempPlayer.GetComponent<Flip>();
			PlayerDash _playerDash = _tempPlayer.GetComponent<PlayerDash>();
			PlayerJump _playerJump = _tempPlayer.GetComponent<PlayerJump>();
			
			while(stopPlayer)
			{
				if(_playerMovement.enabled)
				{
					_tempPlayer.activeMovement(false);
				}
				
				if(_playerFlip.enabled)
				{
					_tempPlayer.canFlip = false;
					_tempPlayer.activeFlip(false);
				}
				
				if(_playerDash.enabled)
				{
					_tempPlayer.activeDash(false);
				}
				
				if(_playerJump.enabled)
				{
					_tempPlayer.activeJump(false);
				}
				
				
				yield return new WaitForEndOfFrame();
			}
			
		}
		
		private IEnumerator eventInit()
		{
			// Waits one frame, then until both the dying and rebirth components are disabled, so
			// the freeze is not applied mid-respawn.
			yield return new WaitForEndOfFrame();
			while(_tempPlayer.playerDying.enabled || _tempPlayer.playerRebirth.enabled)
			{
				yield return new WaitForEndOfFrame();
			}
			PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
			Flip _playerFlip = _tempPlayer.GetComponent<Flip>();
			
			_tempPlayer.animationManager.play("Idle");
			
			bool stopCorutine = false;
			float timeCorutine = Time.time;
			// Waits until PlayerMovement becomes enabled or one second has passed, whichever comes
			// first, before disabling the abilities.
			while(!stopCorutine)
			{
				if(_playerMovement.enabled)
				{
					stopCorutine = true;
				}
				
				if(Time.time > timeCorutine + 1.0f)
				{
					stopCorutine = true;
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			
			// A negative x scale mirrors the player; the magnitude 120 matches the value restored
			// later.
			_tempPlayer.transform.localScale = new Vector3(-120, 120, 120);
			_tempPlayer.canFlip = false;
			_tempPlayer.activeMovement(false);
			_tempPlayer.activeFlip(false);
			_tempPlayer.activeDash(false);
			_tempPlayer.activeDown(false);
			_tempPlayer.activeAttack(false);
			_tempPlayer.activeJump(false);
			stopPlayer = true;
			StartCoroutine(eventStopPlayer());
			
			// If the player is dying at this point, five extra seconds are waited. The same check
			// repeats between the later steps.
			if(_tempPlayer.isDying || _tempPlayer.playerDying.enabled)
			{
				yield return new WaitForSeconds(5.0f);
			}
			
			_tempPlayer.animationManager.play("Idle");
			yield return new WaitForSeconds(1.0f);
			baldwinAnim.Play("BaldwinZombie_turnHead");
			yield return new WaitForSeconds(1.2f);
			
			if(_tempPlayer.isDying || _tempPlayer.playerDying.enabled)
			{
				yield return new WaitForSeconds(5.0f);
			}
			
			// Restart is blocked from the reaction until the conversation ends, where it is set
			// true again.
			GlobalValues.set(ConstValues.CAN_RESTART, false);
			_tempPlayer.animationManager.play("Haimrik_HorseReaction");
			yield return new WaitForSeconds(1.5f);
			conversationBaldwin.canShowConversationEvent = true;
			
			if(_tempPlayer.isDying || _tempPlayer.playerDying.enabled)
			{
				yield return new WaitForSeconds(5.0f);
			}
			conversationBaldwin.showConversation(string.Empty);
			_tempPlayer.animationManager.play("Idle");
			_tempPlayer.initZoomCameraEffect();
			// Holds the player frozen until the conversation reports it has finished, and redoes
			// the full freeze and pose whenever movement is re-enabled.
			while(!conversationBaldwin.finaliceConversation)
			{
				_tempPlayer.activeJump(false);
				if(_playerMovement.enabled)
				{
					_tempPlayer.initZoomCameraEffect();
					_tempPlayer.canFlip = false;
					_tempPlayer.activeMovement(false);
					_tempPlayer.activeAttack(false);
					_tempPlayer.activeFlip(false);
					_tempPlayer.activeJump(false);
					_tempPlayer.activeDash(false);
					_tempPlayer.activeDown(false);
					
					_tempPlayer.animationManager.play("Idle");
					_tempPlayer.transform.localScale = new Vector3(-120, 120, 120);
				}
			
				if(_playerFlip.enabled)
				{
					_tempPlayer.canFlip = false;
					_tempPlayer.activeFlip(false);
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			conversationBaldwin.canShowConversationEvent = false;
			baldwinAnim.Play("BaldwinZombie_turnEat");
			
			GlobalValues.set(ConstValues.CAN_RESTART, true);
			yield return new WaitForSeconds(0.2f);
			baldwinAnim.Play("BaldwinZombie_waiting");
			arrowGo.transform.parent = _tempPlayer.transform;
			arrowGo.transform.localPosition = new Vector3(-1.0f, 4.0f, 0.0f);
			arrowGo.transform.localScale = new Vector3(-arrowGo.transform.localScale.x, arrowGo.transform.localScale.y, arrowGo.transform.localScale.z);
			arrowGo.Play("ArrowGo");
			// Clearing the flag ends eventStopPlayer's loop at its next frame.
			stopPlayer = false;
			StopCoroutine(eventStopPlayer());
			_tempPlayer.playerAppear.enabled = false;
			_tempPlayer.animationManager.play("Idle");
			
			_tempPlayer.transform.localScale = new Vector3(120, 120, 120);
			_tempPlayer.activeMovement(true);
			_tempPlayer.activeFlip(true);
			_tempPlayer.activeDash(true);
			_tempPlayer.activeDown(true);
			_tempPlayer.playerDown.isDown(false);
			_tempPlayer.activeAttack(true);
			_tempPlayer.activeJump(true);
			_tempPlayer.finishedZoomCameraEffect();
			
			// Speed is chosen so Baldwin covers his gap to the word plus 70 units in the time the
			// player needs at 500 units per second: a word 1000 ahead of the player gives 2 s, and
			// with Baldwin 930 behind it the speed is (930+70)/2 = 500.
			float distanceH = listWordSpecial[0].transform.position.x - _tempPlayer.transform.position.x;
			float time = distanceH/500.0f;
			float distance = listWordSpecial[0].transform.position.x - _Baldwin.position.x;
			_velBaldwin = (distance + 70.0f)/time;
			_runBaldwin = true;
			StartCoroutine(RunBaldwin());
		}
		/// <summary>
		/// The first run waits 1.75 s. Later runs play turnEat for 0.4 s and eat for 1.55 s, a 1.95
		/// s delay, before switching to the run animation.
		/// </summary>
		private IEnumerator RunBaldwin()
		{
			if(diferentToFirst)
			{
				Debug.Log("<Color=blue> ENTRO CON DIFERENTE TO FIRST WORD!!! </color>");
				baldwinAnim.Play("BaldwinZombie_turnEat");
				yield return new WaitForSeconds(0.4f);
				baldwinAnim.Play("BaldwinZombie_eat");
				yield return new WaitForSeconds(1.55f);
			}
			else
			{
				yield return new WaitForSeconds(1.75f);
			}
			
			diferentToFirst = true;
			baldwinAnim.Play("BaldwinZombie_run");
			
			while(_runBaldwin)
			{
				// Moves by speed times frame time, e.g. 500 × 0.02 = 10 units in a 50 fps frame.
				float _distWord = _Baldwin.position.x + _velBaldwin * Time.deltaTime;
				_Baldwin.position = new Vector3(_distWord, _Baldwin.position.y, _Baldwin.position.z);
				// After the first throw, once the player is past the second special word, the
				// speed rises by 5 every frame, so 500 becomes 800 after 60 frames.
				if(_secondWord)
				{
					float _distSecodnWord = listWordSpecial[1].transform.position.x - _tempPlayer.transform.position.x;
					if(_distSecodnWord < 0.0f)
					{
						_velBaldwin = _velBaldwin + 5.0f;
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}
		/// <summary>
		/// Halts Baldwin in place and ends every coroutine of this component, including any freeze
		/// loop still running.
		/// </summary>
		public void stopBaldwin()
		{
			_runBaldwin = false;
			StopAllCoroutines();
			baldwinAnim.Play("BaldwinZombie_waiting");
		}
		/// <summary>
		/// Pauses the chase and tosses the item to 20 units right of and 100 above Baldwin over 1
		/// s. The item is hidden at 0.8 s, when index 0 resumes toward the second word and any
		/// other index starts the final run. Either way _secondWord turns on the speed-up in
		/// RunBaldwin.
		/// </summary>
		public void deactiveRun(Transform item, int indexWord)
		{
			_runBaldwin = false;
			StopAllCoroutines();
			_itemThrow = item;
			baldwinAnim.Play("BaldwinZombie_waiting");
			_itemThrow.gameObject.SetActive(true);
			
			Vector3 posTemp = new Vector3(_Baldwin.position.x + 20, _Baldwin.position.y + 100, _Baldwin.position.z);
			
			if(indexWord == 0)
			{
				iTween.MoveTo(_itemThrow.gameObject, iTween.Hash("position", posTemp, "time", 1.0f, "easetype", iTween.EaseType.easeInOutCirc));
				Invoke("startNewRun", 0.8f);
			}
			else
			{
				iTween.MoveTo(_itemThrow.gameObject, iTween.Hash("position", posTemp, "time", 1.0f, "easetype", iTween.EaseType.easeInOutCirc));
				Invoke("finalRun", 0.8f);
			}
			_secondWord = true;
		}
		private void startNewRun()
		{
			_itemThrow.gameObject.SetActive(false);
			// Same timing rule as eventInit, measured against the second special word.
			float distanceH = listWordSpecial[1].transform.position.x - _tempPlayer.transform.position.x;
			float time = distanceH/500.0f;
			float distance = listWordSpecial[1].transform.position.x - _Baldwin.position.x;
			_velBaldwin = (distance + 70.0f)/time;
			_runBaldwin = true;
			StartCoroutine(RunBaldwin());
		}
		private void finalRun()
		{
			_itemThrow.gameObject.SetActive(false);
			// The final run uses a fixed speed instead of one derived from a target word.
			_velBaldwin = 510;
			_runBaldwin = true;
			StartCoroutine(RunBaldwin());
		}
	}
}
