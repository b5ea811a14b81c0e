/*
 * Runs one scripted world event, chosen by typeEvent, when the player enters this object's 2D
 * trigger or when forceEvent is called. Both entry points fetch the GameController singleton and
 * the Player component before doEvent dispatches, so every event method relies on _playerComponent
 * being set first. Most events start a coroutine that flickers lights and toggles objects on short
 * fixed waits. Several of them freeze player movement first and give it back when the sequence
 * ends. The inspector fields are shared by all event types, and each event reads only the ones it
 * uses; for example, the room and conversation events need listLigth to hold at least two lights.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace LorriFen.Galdano{
	public class EventsWordsTown : MonoBehaviour {
		
		/// <summary>
		/// Set on the first player entry when isLoop is false; after that OnTriggerEnter2D ignores
		/// the player. forceEvent never reads or sets it.
		/// </summary>
		protected bool 			_startedEvent;	
		protected GameController		_gameController;
		protected Player				_playerComponent;


		/// <summary>
		/// When true, every player entry fires the event again, so effects such as the speed cut in
		/// lessMoveEvent stack on each entry.
		/// </summary>
		public bool 					isLoop;
		public eventsWords				typeEvent;
		public GameObject 				generalObject;
		public List<GameObject> 		lisToHide;
		public List<GameObject> 		lisToShow;
		public Light					generalLigth;
		public Light					secondLigth;
		public List<Light> 				listLigth;
		public float 					intensityLight;
		public Transform				objectMove;

		/// <summary>
		/// In this class only FLASH, LIGHT_CHANGE, LESS_MOVE, CONVERSATION_MOM, CHANGE_STATE_ROOM
		/// and CHANGE_SCENE reach an event method; every other value falls to the default branch of
		/// doEvent and does nothing.
		/// </summary>
		public enum eventsWords {
			NONE,FLASH, LIGHT_CHANGE, LESS_MOVE, CONVERSATION_MOM, CHANGE_STATE_ROOM,CHANGE_SCENE, CHANGE_ROOM, INIT_TOWN, 
			HEAD_BALDWIN,MOM_DEATH,INIT_SECONDTOWN
		};

		private void Start(){
			
		}

		/// <summary>
		/// Skips both the tag check and the _startedEvent guard, so it can run the same event any
		/// number of times, even with isLoop false.
		/// </summary>
		public virtual void forceEvent(){
			_gameController				= GameController.instance;
			_playerComponent 			= _gameController.player.GetComponent<Player>();
			doEvent();
		}

		private void OnTriggerEnter2D (Collider2D other)
		{
			// The player's object must carry exactly the "Player" tag. Once _startedEvent is set,
			// later entries are dropped.
			if (other.tag == "Player" && !_startedEvent)
			{	
				// The flag is set before doEvent runs, so re-entering while a coroutine is still
				// playing does not start a second copy.
				if(!isLoop){
					_startedEvent = true;
				}
				_gameController				= GameController.instance;
				_playerComponent 			= _gameController.player.GetComponent<Player>();
				Debug.Log("Entro al evento!!!");
				doEvent();
				
				}
		}

		protected virtual void doEvent(){
			switch(typeEvent){
				case eventsWords.FLASH:
					flashEvent();
					break;
				case eventsWords.LIGHT_CHANGE:
					lightChangeEvent();
					break;
				case eventsWords.LESS_MOVE:
					lessMoveEvent();
					break;
				case eventsWords.CONVERSATION_MOM:
					momConversationEvent();
					break;
				case eventsWords.CHANGE_STATE_ROOM:
					changeRoomLigthEvent();
					break;
				case eventsWords.CHANGE_SCENE:
					changeSceneEvent();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Movement is locked here and only unlocked at the end of flashWall, so stopping the
		/// coroutine early leaves the player frozen.
		/// </summary>
		protected virtual void flashEvent(){

			_playerComponent.setCanMove(false);
			StartCoroutine(flashWall());
		}

		/// <summary>
		/// After a 0.5 s delay the light alternates dim (0.2) and full (1) three times, with 0.1 s
		/// between steps, about 1.0 s in total. It ends at full intensity with lisToShow hidden and
		/// lisToHide active. Movement is then restored, and canJump is set to false.
		/// </summary>
		protected virtual IEnumerator flashWall(){
			yield return new WaitForSeconds(0.5f);
			generalLigth.intensity = 0.2f;
			Debug.Log("Event Flash");
			GetComponent<WordEntitySounds>().play(WordEntityState.CELEBRATE,0);
			flashHideShowObject(lisToHide,lisToShow);
			yield return new WaitForSeconds(0.1f);
			generalLigth.intensity = 1f;
			flashHideShowObject(lisToShow,lisToHide);
			yield return new WaitForSeconds(0.1f);
			generalLigth.intensity = 0.2f;
			flashHideShowObject(lisToHide,lisToShow);
			yield return new WaitForSeconds(0.1f);
			generalLigth.intensity = 1f;
			flashHideShowObject(lisToShow,lisToHide);
			yield return new WaitForSeconds(0.1f);
			generalLigth.intensity = 0.2f;
			flashHideShowObject(lisToHide,lisToShow);
			yield return new WaitForSeconds(0.1f);
			generalLigth.intensity = 1f;
			flashHideShowObject(lisToShow,lisToHide);
			_playerComponent.setCanMove(true);
			_playerComponent.canJump = false;
		}

		/// <summary>
		/// Hides everything in the first list, then shows everything in the second. An object that
		/// appears in both lists ends up active, because the show loop runs last.
		/// </summary>
		protected virtual void flashHideShowObject(List<GameObject> tempListHide , List<GameObject> tempListShow){
			for(int a = 0 ; a < tempListHide.Count ; a++){
				tempListHide[a].SetActive(false);
			}
			for(int a = 0 ; a < tempListShow.Count ; a++){
				tempListShow[a].SetActive(true);
			}
		}

		/// <summary>
		/// Unlike flashEvent, this never locks player movement.
		/// </summary>
		protected virtual void lightChangeEvent(){
			StartCoroutine(lightChangeWall());
		}

		/// <summary>
		/// After 0.5 s there are seven toggles 0.075 s apart, so the sequence ends about 0.95 s
		/// after it starts. It finishes dim (0.2) with lisToShow visible and lisToHide hidden,
		/// which is the opposite end state to flashWall.
		/// </summary>
		protected virtual IEnumerator lightChangeWall(){
			yield return new WaitForSeconds(0.5f);
			generalLigth.intensity = 0.2f;
			flashHideShowObject(lisToHide,lisToShow);
			Debug.Log("Event Flash");
			GetComponent<WordEntitySounds>().play(WordEntityState.CELEBRATE,0);

			yield return new WaitForSeconds(0.075f);
			generalLigth.intensity = 1f;
			flashHideShowObject(lisToShow,lisToHide);
			yield return new WaitForSeconds(0.075f);
			generalLigth.intensity = 0.2f;
			flashHideShowObject(lisToHide,lisToShow);
			yield return new WaitForSeconds(0.075f);
			generalLigth.intensity = 1f;
			flashHideShowObject(lisToShow,lisToHide);
			yield return new WaitForSeconds(0.075f);
			generalLigth.intensity = 0.2f;
			flashHideShowObject(lisToHide,lisToShow);
			yield return new WaitForSeconds(0.075f);
			generalLigth.intensity = 1f;
			flashHideShowObject(lisToShow,lisToHide);
			yield return new WaitForSeconds(0.075f);
			generalLigth.intensity = 0.2f;
			flashHideShowObject(lisToHide,lisToShow);
		}

		protected virtual void lessMoveEvent(){

			generalLigth.intensity = 0;
			// Each run divides the current speed by 3 and never restores it, so a looping trigger
			// shrinks it again on every entry. The general light is turned fully off as well.
			_playerComponent.speed = _playerComponent.speed / 3;
		}

		protected virtual void changeRoomLigthEvent(){
			_playerComponent.setCanMove(false);
			generalLigth.intensity = 0;
			// Parenting secondLigth to the player at local offset (0.5, 1, -1) makes the light
			// follow the player for the rest of the scene.
			secondLigth.transform.parent = _playerComponent.transform;
			secondLigth.transform.localPosition = new Vector3(0.5f,1,-1);;
			StartCoroutine(changeRoomLigth());

		}
		/// <summary>
		/// Waits one frame, then blinks listLigth[0], listLigth[1] and secondLigth off and on every
		/// 0.05 s, ending with all three off.
		/// </summary>
		protected virtual IEnumerator changeRoomLigth(){
			
			yield return new WaitForEndOfFrame();
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;

			Debug.Log("Event Flash");
			GetComponent<WordEntitySounds>().play(WordEntityState.CELEBRATE,0);
			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 1;
			listLigth[1].intensity = 1;
			secondLigth.intensity = 1;

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 1;
			listLigth[1].intensity = 1;
			secondLigth.intensity = 1;

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 1;
			listLigth[1].intensity = 1;
			secondLigth.intensity = 1;

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;
			// The ramp adds 0.025 per frame from 0, so reaching 4 takes about 160 frames, roughly
			// 2.7 s at 60 fps. Movement returns only after the ramp.
			while(secondLigth.intensity < 4f){
				secondLigth.intensity +=0.025f;
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.setCanMove(true);
			_playerComponent.canJump = false;
		}

		/// <summary>
		/// Same light setup as changeRoomLigthEvent. generalObject must have a
		/// ConversationController on itself and an Animator among its children.
		/// </summary>
		protected virtual void momConversationEvent(){
			_playerComponent.setCanMove(false);
			generalLigth.intensity = 0;
			secondLigth.transform.parent = _playerComponent.transform;
			secondLigth.transform.localPosition = new Vector3(0.5f,1,-1);
			StartCoroutine(momConversation());
			
		}

		protected virtual IEnumerator momConversation(){
			// Taken before the first yield so the same controller is used throughout, even while
			// generalObject is switched on and off.
			ConversationController tempConversation = generalObject.GetComponent<ConversationController>();
			yield return new WaitForEndOfFrame();
			GetComponent<WordEntitySounds>().play(WordEntityState.CELEBRATE,0);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;
			generalObject.SetActive(false);

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 1;
			listLigth[1].intensity = 1;
			secondLigth.intensity = 4f;
			generalObject.SetActive(true);
			// Play is called after every reactivation so the child Animator starts from the named
			// state each time the object reappears.
			generalObject.GetComponentInChildren<Animator>().Play("MadeleinZombie_idle");

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;
			generalObject.SetActive(false);

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 1;
			listLigth[1].intensity = 1;
			secondLigth.intensity = 4f;
			generalObject.SetActive(true);
			generalObject.GetComponentInChildren<Animator>().Play("MadeleinZombie_idle");


			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;
			generalObject.SetActive(false);

			yield return new WaitForSeconds(0.05f);
			// On this last flash before the conversation, listLigth stays dark and only
			// secondLigth lights the figure.
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 4f;
			generalObject.SetActive(true);
			generalObject.GetComponentInChildren<Animator>().Play("MadeleinZombie_idle");

			// The flag is raised before showConversation and lowered once the wait below ends, so
			// the conversation can only show during this window.
			tempConversation.canShowConversationEvent = true;
			tempConversation.showConversation(string.Empty);


			// Polls every frame until some other code sets the player's canMove back to true.
			// Nothing in this class does that, so the sequence waits there until it happens.
			while(!_playerComponent.canMove){
				yield return new WaitForEndOfFrame();
			}
			tempConversation.canShowConversationEvent = false;
			// Movement is locked again for the closing flicker, which ends with the lights and
			// generalObject hidden before the secondLigth ramp.
			_playerComponent.setCanMove(false);
			GetComponent<WordEntitySounds>().play(WordEntityState.CELEBRATE,0);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;
			generalObject.SetActive(false);

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 1;
			listLigth[1].intensity = 1;
			secondLigth.intensity = 4f;
			generalObject.SetActive(true);
			generalObject.GetComponentInChildren<Animator>().Play("MadeleinZombie_idle");

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;
			generalObject.SetActive(false);

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 1;
			listLigth[1].intensity = 1;
			secondLigth.intensity = 4f;
			generalObject.SetActive(true);
			generalObject.GetComponentInChildren<Animator>().Play("MadeleinZombie_idle");

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;
			generalObject.SetActive(false);

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 1;
			listLigth[1].intensity = 1;
			secondLigth.intensity = 4f;
			generalObject.SetActive(true);
			generalObject.GetComponentInChildren<Animator>().Play("MadeleinZombie_idle");

			yield return new WaitForSeconds(0.05f);
			listLigth[0].intensity = 0;
			listLigth[1].intensity = 0;
			secondLigth.intensity = 0;
			generalObject.SetActive(false);

			while(secondLigth.intensity < 4f){
				secondLigth.intensity +=0.025f;
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.setCanMove(true);
			_playerComponent.canJump = false;
		}

		protected virtual void changeSceneEvent(){
			_playerComponent.setCanMove(false);
			StartCoroutine(changeSceneWall());
		}

		/// <summary>
		/// Sets the wall sprite's alpha to 0, then eases it toward 1 each frame by lerping with
		/// factor 20 × deltaTime. At 60 fps the factor is about 0.33, so the remaining gap shrinks
		/// to about two thirds each frame and falls below 0.01 after about 12 frames. At deltaTime
		/// 0.05 s or more the factor reaches 1, Lerp clamps it, and alpha hits 1 in one frame. The
		/// player stays locked because the scene is replaced.
		/// </summary>
		protected virtual IEnumerator changeSceneWall(){
			float initAlpha = 0;
			float endAlpha = 1;
			SpriteRenderer tempWall =  generalObject.GetComponent<SpriteRenderer>();
			Color tempColor = tempWall.color;
			tempColor.a = initAlpha;

			tempWall.color = tempColor;
			while(Mathf.Abs(tempWall.color.a- endAlpha) > 0.01f){
				float tempAlpha = Mathf.Lerp(tempWall.color.a, endAlpha, 20 * Time.deltaTime);
				tempColor.a = tempAlpha;
				tempWall.color = tempColor;

				yield return new WaitForEndOfFrame();
			}
			// Loads only after the alpha is within 0.01 of 1.
			Application.LoadLevel("WordStage_IntroSnake_Mom");
		}
	}	
}
