/*
 * Runs a scripted encounter. When the level raises its initialize event, the player is frozen and
 * three conversations are prepared. The first conversation is then shown, a flashing white wall
 * hides a switch to the dark wordlines, and the mom figure starts walking right. If eventHaimrik
 * ran before she reaches local x 19, killMom plays the two final conversations between walking
 * stages and then activates the next level. Otherwise she keeps walking and her child collider can
 * kill the player through killPlayer. finalice stops every coroutine, cancels open conversations
 * and restores lights, position and wordlines. _isInAnim is shared with Update to keep jump and
 * dash off during the cutscene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace LorriFen.Galdano {

	public class ControllerIntroSnakeMom : MonoBehaviour {
		
		/// <summary>
		/// Dark and normal wordlines are kept as parallel lists. changeDarkWord and
		/// changeNormalWord index both lists with the normal list's count, so every add must go to
		/// both lists together.
		/// </summary>
		private List<Wordline> _wordsLinesDarks;
		private List<Wordline> _wordsLinesNormal;
		private WordsLevel _level;
		private WordsLevelsManager _levelManager;
		private PlayerMinecart _tempPlayer;
		
		private ColliderEventsController _eventCollHitHaimrik ;
		/// <summary>
		/// Captured once in Awake, before any walking; finalice moves the mom back here.
		/// </summary>
		private Vector3 _initPosMom;
		private Animator _momAnim;
		/// <summary>
		/// Set by eventHaimrik and read once by eventMom when the mom reaches local x 19, which
		/// chooses between killMom and the plain walk-off; cleared by finalice.
		/// </summary>
		private bool _activatedSpecialWord;
		/// <summary>
		/// True from initialize until the player regains control at the end of eventConversation;
		/// Update uses it to re-disable jump and dash every frame.
		/// </summary>
		private bool _isInAnim;
		/// <summary>
		/// lightHaimrik is moved under the player in initialize; this keeps its original parent so
		/// killMom can put it back.
		/// </summary>
		private Transform _lightHaimrikParent;

		public Transform momTransform;
        public Light lightGeneral;
        public Light lightSecond;
        public Light lightHaimrik;
		public Light lightMom;
		public Material diffuseMaterial;

		public ConversationControllerWorldWord _conversation;
		public ConversationControllerWorldWord _conversationFinal1;
		public ConversationControllerWorldWord _conversationFinal2;

		public GameObject blackWall;
		public GameObject whiteWall;
		public Word sword;

		/// <summary>
		/// Needs a WordsLevel on this object, plus a ColliderEventsController and an Animator
		/// somewhere under momTransform. The white wall is parented to the main camera so it stays
		/// in view.
		/// </summary>
		private void Awake() {

			_wordsLinesNormal = new List<Wordline>();
			_wordsLinesDarks = new List<Wordline>();
			_level = GetComponent<WordsLevel>();
			_levelManager = WordsLevelsManager.getInstance();
			_level.initializeEvent += initialize;
			_level.finalizeEvent += finalice;
			_tempPlayer = _levelManager.player.GetComponent<PlayerMinecart>();
			_eventCollHitHaimrik = momTransform.GetComponentInChildren<ColliderEventsController>();
			_eventCollHitHaimrik.triggerEventHandler = killPlayer;
			_initPosMom = momTransform.position;
			_momAnim = momTransform.GetComponentInChildren<Animator>();
			_lightHaimrikParent = lightHaimrik.transform.parent;
			whiteWall.transform.parent = Camera.main.transform;
		}


		/// <summary>
		/// Subscribed to the level's initialize event in Awake.
		/// </summary>
		public void initialize(WordsLevel level) {

			// Wordline 1 is treated as normal and wordline 0 as dark, so the level must have at
			// least two wordlines.
			_wordsLinesNormal.Add(_level.wordlines[1]);
			_wordsLinesDarks.Add(_level.wordlines[0]);

			// The light follows the player at one unit behind on z; changeNormalWord at the end of
			// this method switches it off until the dark phase.
			lightHaimrik.transform.parent = _tempPlayer.transform;
			lightHaimrik.transform.localPosition = new Vector3(0,0,-1);
			lightHaimrik.intensity = 1;
			
			_isInAnim = true;

			whiteWall.SetActive(false);
			
			//Desactivamos player
			_tempPlayer.activeJump(false);
			_tempPlayer.activeDash(false);
			// ------- CREAMOS EL EVENTO PARA LA CONVERSACIÓN
			StartCoroutine(eventConversation());
			//desactivar menu pausa
			GlobalValues.set(ConstValues.CAN_PAUSE, false);

			changeNormalWord();
       	}

        /// <summary>
        /// Subscribed to the level's finalize event. It returns the encounter to its pre-cutscene
        /// state.
        /// </summary>
        public void finalice(WordsLevel level) {
			Debug.Log("Entro a llamar el finalice");
			
			sword.GetComponent<BoxCollider2D>().enabled = false;
			_isInAnim = false;
			_activatedSpecialWord = false;
			_eventCollHitHaimrik.gameObject.SetActive(true);
			
			// A conversation that is still showing gets its index set to 100 and is advanced with
			// showNextMessage(false). canShowConversationEvent is cleared for each of the three
			// conversations whether or not it was open.
			if( _conversation.conversationUI.currentConversation != null && !_conversation.finaliceConversation) {
				_conversation.conversationUI.currentConversation.indexConversation = 100;
				_conversation.conversationUI.showNextMessage(false);
				Debug.Log("Entrara a eliminar la conversacion!!");
			}
			_conversation.canShowConversationEvent = false;


			
			if( _conversationFinal1.conversationUI.currentConversation != null && !_conversationFinal1.finaliceConversation) {
				_conversationFinal1.conversationUI.currentConversation.indexConversation = 100;
				_conversationFinal1.conversationUI.showNextMessage(false);
				Debug.Log("Entrara a eliminar la conversacion!!");
			}
			_conversationFinal1.canShowConversationEvent = false;
			

			if( _conversationFinal2.conversationUI.currentConversation != null && !_conversationFinal2.finaliceConversation) {
				_conversationFinal2.conversationUI.currentConversation.indexConversation = 100;
				_conversationFinal2.conversationUI.showNextMessage(false);
				Debug.Log("Entrara a eliminar la conversacion!!");
			}
			_conversationFinal2.canShowConversationEvent = false;
			_tempPlayer.overWord = null;
			
			
			
			// Stops every coroutine this component started: intro, mom walk, killMom, Haimrik walk
			// and the light flash. This happens before the mom is repositioned so that a walk loop
			// cannot move her again afterwards.
			StopAllCoroutines();
			momTransform.position = _initPosMom;
			_momAnim.Play("MadeleinZombie_write");
			whiteWall.SetActive(false);
			changeNormalWord();
			
			lightGeneral.gameObject.SetActive(true);
			lightGeneral.intensity = 1;
			
			// The held item from eventHaimrik is finalized only if it was initialized.
			if(_level.independentEntity[0].initialized) {
				_level.independentEntity[0].finalize();
			}
			

		}
        
		private void Update() {
			if(_isInAnim) {
				_tempPlayer.activeJump(false);
				_tempPlayer.activeDash(false);
			}
		}

        /// <summary>
        /// Also turns on lightSecond, which changeNormalWord leaves on.
        /// </summary>
        public void changeDarkWord() {
			for(int i = 0 ;i<_wordsLinesNormal.Count;i++){
				_wordsLinesDarks[i].gameObject.SetActive(true);
				_wordsLinesNormal[i].gameObject.SetActive(false);
			}
			
			lightHaimrik.gameObject.SetActive(true);
			lightMom.gameObject.SetActive(true);
			lightSecond.gameObject.SetActive(true);
        }

        public void changeNormalWord() {
			for(int i = 0 ;i<_wordsLinesNormal.Count;i++){
				Debug.Log("Entro a llamar la obscuridad");
				_wordsLinesDarks[i].gameObject.SetActive(false);
				_wordsLinesNormal[i].gameObject.SetActive(true);
			}
			lightHaimrik.gameObject.SetActive(false);
			lightMom.gameObject.SetActive(false);
        }

       	/// <summary>
       	/// Trigger handler for the collider under the mom. It acts only on trigger enter by an
       	/// object tagged Player, and returns early if the player is already dying so the kill is
       	/// not repeated.
       	/// </summary>
       	public void killPlayer(bool isTrigger, bool onEnter,GameObject hitObject, int colliderId){
			if(isTrigger && onEnter) {
				if(hitObject.tag == "Player") {
					if(_tempPlayer.playerDying.enabled || _tempPlayer.isDying) {
						return;
					}

					// Stopping all coroutines also halts the mom's walk and any scripted Haimrik
					// walk.
					StopAllCoroutines();
					_tempPlayer.activeFlip(false);
					_tempPlayer.playerDamage.killHimself(true);
				}
			}
		}

		/// <summary>
		/// If the player has an enabled rebirth component, this waits 1.35 s first. If the
		/// component is disabled or missing, dash is cut and velocity is zeroed at once.
		/// </summary>
		private IEnumerator eventConversation() {
			if(_tempPlayer.playerRebirth != null) {
				if(_tempPlayer.playerRebirth.enabled) {
					yield return new WaitForSeconds(1.35f);
					Debug.Log("<color=blue> ---------->El player esta en rebirth: </color>");
					
				}else {
					
					_tempPlayer.activeDash(false);
					_tempPlayer.rigibody.velocity = Vector2.zero;
				}
				
			}else{
				
				_tempPlayer.activeDash(false);
				_tempPlayer.rigibody.velocity = Vector2.zero;
			}

			// Each conversation's init runs to completion in turn before any conversation is
			// shown.
			yield return StartCoroutine(_conversation.init(null));
			yield return StartCoroutine(_conversationFinal1.init(null));
			yield return StartCoroutine(_conversationFinal2.init(null));

			
			
			_tempPlayer.rigibody.velocity = Vector2.zero;
			PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
			Flip _playerFlip = _tempPlayer.GetComponent<Flip>();
			
			_conversation.canShowConversationEvent = true;
			_conversation.showConversation(string.Empty);
			// The lock is reapplied every frame until the conversation finishes. If PlayerMovement
			// or Flip becomes enabled again, it is turned off once more and pause stays blocked.
			while (!_conversation.finaliceConversation) {
				_tempPlayer.activeJump(false);
				if(_playerMovement.enabled) {
					_tempPlayer.initZoomCameraEffect();
					_tempPlayer.showIdle();
					_tempPlayer.activeMovement(false);
					_tempPlayer.activeAttack(false);
					_tempPlayer.activeJump(false);
					_tempPlayer.activeDash(false);
					_tempPlayer.rigibody.velocity = Vector2.zero;
					_tempPlayer.activeDown(false);
					_tempPlayer.animationManager.play("Idle", null);
					
					// Forces the player to face left before flipping is locked.
					if(!_tempPlayer.isLeft) {
						_tempPlayer.setFlip();
					}
					_tempPlayer.canFlip = false;
					_tempPlayer.activeFlip(false);
				}

				if(_playerFlip.enabled) {
					_tempPlayer.canFlip = false;
					_tempPlayer.activeFlip(false);
				}
				
				if(GlobalValues.getBool(ConstValues.CAN_PAUSE)){
					GlobalValues.set(ConstValues.CAN_PAUSE, false);
				}

				
				
				
				yield return new WaitForEndOfFrame();
			}

			_conversation.canShowConversationEvent = false;

			_tempPlayer.showIdle();
			_tempPlayer.canFlip = false;
			_tempPlayer.activeMovement(false);
			_tempPlayer.activeAttack(false);
			_tempPlayer.activeFlip(false);
			_tempPlayer.activeJump(false);
			_tempPlayer.activeDash(false);
			_tempPlayer.activeDown(false);
			
			yield return new WaitForSeconds(1f);
			
			
			// Flash sequence: on, off, on, then off, 0.05 s apart. During the second white frame
			// the general light goes to 0, the dark wordlines switch in and the mom jumps to local
			// (-17.2, -20.8), so the change happens while the screen is white.
			whiteWall.SetActive(true);
			yield return new WaitForSeconds(0.05f);
			
			whiteWall.SetActive(false);
			yield return new WaitForSeconds(0.05f);
			
			whiteWall.SetActive(true);
			lightGeneral.intensity = 0;
			changeDarkWord();
			momTransform.localPosition = new Vector3(-17.2f, -20.8f, 0);
			yield return new WaitForSeconds(0.05f);
			
			whiteWall.SetActive(false);
			_momAnim.Play("MadeleinZombie_Scream");
			yield return new WaitForSeconds(1f);
			
			// Returns control, re-enables pause and turns on the sword collider; finalice disables
			// that collider again.
			_isInAnim = false;
			_tempPlayer.canFlip = true;
			_tempPlayer.activeMovement(true);
			_tempPlayer.activeFlip(true);
			_tempPlayer.activeJump(true);
			_tempPlayer.activeDash(true);
			_tempPlayer.activeDown(true);
			_tempPlayer.activeJump(true);
			GlobalValues.set(ConstValues.CAN_PAUSE, true);
			_tempPlayer.finishedZoomCameraEffect();
			sword.GetComponent<BoxCollider2D>().enabled = true;
			startEventMom();
		}
			
		private void startEventMom() {
			StartCoroutine(eventMom());
		}

		/// <summary>
		/// Moves the world x at speed × 2.7 per second but tests local x. That is 54 units/s until
		/// local x passes 12, then 81 units/s; at 60 fps that is about 0.9 and then 1.35 units per
		/// frame.
		/// </summary>
		IEnumerator eventMom() {
			
			yield return new WaitForEndOfFrame();
			float _initMom = momTransform.position.x;
			float _distMom = 0;
			float _speedMom = 20;
			
			_momAnim.Play("MadeleinZombie_walk");
			
			while(momTransform.localPosition.x < 19) {
				_distMom = momTransform.position.x + _speedMom * 2.7f * Time.deltaTime;
				momTransform.position = new Vector2(_distMom,momTransform.position.y);
				if (momTransform.localPosition.x > 12) {
					_speedMom = 30;
				
				}
				yield return new WaitForEndOfFrame();
			}


			// The ending is decided here, once, when local x reaches 19. With the special word
			// active, the kill collider is switched off and killMom takes over.
			if(_activatedSpecialWord) {
				StartCoroutine(killMom());
				_eventCollHitHaimrik.gameObject.SetActive(false);
				
			}else {
				// Without it, the mom continues at 81 units/s to local x 40.
				while(momTransform.localPosition.x < 40) {
					_distMom = momTransform.position.x + _speedMom * 2.7f * Time.deltaTime;
					momTransform.position = new Vector2(_distMom,momTransform.position.y);
					yield return new WaitForEndOfFrame();
				}
			}
		}
		
		/// <summary>
		/// Puts the HandEquipment of independentEntity[0] in the player's hand, makes that entity's
		/// rigidbody kinematic and activates it, while the scripted walk starts.
		/// </summary>
		public void eventHaimrik() {
			_activatedSpecialWord = true;
			StartCoroutine(eventHaimrikCoroutine());
			_tempPlayer.putItemInHand(_level.independentEntity[0].GetComponent<HandEquipment>());
			_level.independentEntity[0].GetComponent<Rigidbody2D>().isKinematic = true;
			_level.independentEntity[0].gameObject.SetActive(true);
			
		}

		/// <summary>
		/// Takes control of the player and walks them right at 94.5 units/s until world x 900, then
		/// plays the knife idle. If the dying component is enabled after the first half second, it
		/// waits another 5 s first.
		/// </summary>
		IEnumerator eventHaimrikCoroutine() {
			
			
			PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
			Flip _playerFlip = _tempPlayer.GetComponent<Flip>();
			
			
			_tempPlayer.activeMovement(false);
			yield return new WaitForSeconds(0.5f);
			
			_tempPlayer.activeMovement(false);
			float _distHaimrik = 0;

			if(_tempPlayer.playerDying.enabled) {
				yield return new WaitForSeconds(5f);
				
			}
			_tempPlayer.animationManager.play("Haimrik_knifeWalk", null);
			
			while(_tempPlayer.transform.position.x < 900) {
				
				if(_playerMovement.enabled) {
					_tempPlayer.activeMovement(false);
					_tempPlayer.animationManager.play("Haimrik_knifeWalk", null);
					// The scale (-120,120,120) forces the facing each frame while PlayerMovement
					// is enabled.
					_tempPlayer.transform.localScale = new Vector3(-120,120,120);
				}
				

				// StopAllCoroutines ends this coroutine too at its next yield, so the current
				// frame's step still runs.
				if(_tempPlayer.isDying) {
					_tempPlayer.activeFlip(false);
					StopAllCoroutines();
				}

				if(_playerFlip.enabled) {
					_tempPlayer.activeFlip(false);
				}
				
				_distHaimrik = _tempPlayer.transform.position.x + 94.5f * Time.deltaTime;
				_tempPlayer.transform.position = new Vector2(_distHaimrik,_tempPlayer.transform.position.y);
				yield return new WaitForEndOfFrame();
			}
			_tempPlayer.animationManager.play("Haimrik_knifeIdle", null);
		}

		/// <summary>
		/// Stages are measured from the mom's x at start, with _finalDistance 250. She walks to
		/// +62.5 at 54/s, then conversation 1 plays. She walks to +125 at 27/s, then conversation 2
		/// plays. Finally she walks to +180 at 13.5/s and the next level is activated.
		/// </summary>
		IEnumerator killMom() {
			yield return new WaitForEndOfFrame();

			PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
			Flip _playerFlip = _tempPlayer.GetComponent<Flip>();
			
			float _initMom = momTransform.position.x;
			float _finalDistance = 250;
			float _distMom = 0;
			float speed = 20;
			_momAnim.Play("MadeleinZombie_walk");
			
			while(momTransform.position.x < _initMom + _finalDistance / 4) {
				
				_distMom = momTransform.position.x + speed * 2.7f * Time.deltaTime;
				momTransform.position = new Vector2(_distMom,momTransform.position.y);
				yield return new WaitForEndOfFrame();
			}
			_conversationFinal1.canShowConversationEvent = true;
			_conversationFinal1.showConversation(string.Empty);
			_momAnim.Play("MadeleinZombie_IdleScream");

			while (!_conversationFinal1.finaliceConversation) {
				
				if(_playerMovement.enabled) {
					
					_tempPlayer.initZoomCameraEffect();
   
					_tempPlayer.transform.localScale = new Vector3(-120,120,120);
				}

				if(_playerFlip.enabled) {
					_tempPlayer.canFlip = false;
					_tempPlayer.activeFlip(false);
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			speed = 10;
			_conversationFinal1.canShowConversationEvent = false;
			_momAnim.Play("MadeleinZombie_walk");

			// 2 × (250 / 4) = 125 units from the start.
			while(momTransform.position.x < _initMom + 2* (_finalDistance / 4)) {
				_distMom = momTransform.position.x + speed * 2.7f * Time.deltaTime;
				momTransform.position = new Vector2(_distMom,momTransform.position.y);
				yield return new WaitForEndOfFrame();
			}

			_conversationFinal1.canShowConversationEvent = false;
			_conversationFinal2.canShowConversationEvent = true;
			_conversationFinal2.showConversation(string.Empty);
			_momAnim.Play("MadeleinZombie_IdleScream");
			
			while (!_conversationFinal2.finaliceConversation) {
					
				if(_playerMovement.enabled) {
					_tempPlayer.initZoomCameraEffect();

					_tempPlayer.transform.localScale = new Vector3(-120,120,120);
				}

				if(_playerFlip.enabled) {
					_tempPlayer.canFlip = false;
					_tempPlayer.activeFlip(false);
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			_conversationFinal2.canShowConversationEvent = false;
			speed = 5;
			float tempDistance = 180;
			bool finalTransition = false;
			
			_momAnim.Play("MadeleinZombie_walk");
			
			// Restarting is turned off for the final walk.
			GlobalValues.set(ConstValues.CAN_RESTART, false);

			while(momTransform.position.x < _initMom + tempDistance) {
				
				_distMom = momTransform.position.x + speed * 2.7f * Time.deltaTime;
				momTransform.position = new Vector2(_distMom,momTransform.position.y);
				
				// The loop stops at +180, so the check against +250 holds on the first iteration
				// and the black flash starts on this walk's first frame; finalTransition prevents
				// a second start.
				if(!finalTransition) {
					if(momTransform.position.x < _initMom + _finalDistance){
						finalTransition = true;
						StartCoroutine(finalEventLigth());
						
						
					}
				}
				
				yield return new WaitForEndOfFrame();
			}
			
			// Leaves the scene dark, returns lightHaimrik to its original parent and drops the
			// held item before moving to the next level.
			lightGeneral.gameObject.SetActive(false);
			lightSecond.gameObject.SetActive(false);
			blackWall.SetActive(true);
			lightHaimrik.transform.parent = _lightHaimrikParent;

			
			_tempPlayer.discardHandItem();
			_tempPlayer.finishedZoomCameraEffect();
			_levelManager.activeNextLevel();
			
		}

		/// <summary>
		/// Four toggles of blackWall 0.05 s apart, ending with it on; killMom also sets it on once
		/// the walk ends.
		/// </summary>
		IEnumerator finalEventLigth() {
			
			blackWall.SetActive(true);
			yield return new WaitForSeconds(0.05f);
			
			blackWall.SetActive(false);
			yield return new WaitForSeconds(0.05f);
			
			blackWall.SetActive(true);
			yield return new WaitForSeconds(0.05f);
			
			blackWall.SetActive(false);
			yield return new WaitForSeconds(0.05f);
			
			blackWall.SetActive(true);
			
		}
    }
    

    
	
}
