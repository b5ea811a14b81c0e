/*
 * Runs Witter's conversation once initConversation is called. Start does nothing, so
 * initConversation caches the fade, camera and skin components that everything else uses. With
 * isSecond false, the end of the conversation leads to a fade and a scene load. With isSecond
 * true, the player is shown chained, Witter faxes and a second conversation follows. A chain of
 * fade and zoom callbacks then moves the camera to a past scene where young Witter walks off
 * before another scene loads. Each stage continues only after canMove turns true following a
 * conversation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
	public class WitterConversation : MonoBehaviour
	{
		public Player _playerComponent;
		public Animator witterAnim;
		public ConversationController conversation;
		public ConversationController secondConversation;
		public GameObject msg;
		public GameObject textMom;
		public Renderer wallToPast;
		public bool isSecond;

		public Animator chains;
		public Transform bodyHaimrik;
		private Vector3 targetZoom = new Vector3(0,-272.0f, 392.0f);
		public Animator witterPast, kingPast;
		public ConversationController firstConversationPast;
		private Transform _witterPastRun;
		private MoveCamereTown _moveCamera;
		public GameObject pjsPresentPast;
		private Fade _fade;
		private MoveCamereTown _zoomCamera;
		private SkinManager _skin;
		private Renderer _originalWallFade;
		public GameObject cristalPast;
		private WordEntitySounds _sound;
		public Animator witterCam;
		public MusicEventController eventsMusicController;

		void Start() {

		}

		public void initConversation()
		{
			_fade = Camera.main.GetComponent<Fade>();
			_zoomCamera = Camera.main.GetComponent<MoveCamereTown>();
			_skin = _playerComponent.GetComponentInChildren<SkinManager>();

			wallToPast.gameObject.SetActive(false);
			// The wall is hidden and reset to local y -6 here; changeToPast later activates it as
			// the fade overlay.
			wallToPast.transform.localPosition = new Vector3(wallToPast.transform.localPosition.x,-6,wallToPast.transform.localPosition.z);
			
			// _fade belongs to Camera.main's object, so this is the same component as _zoomCamera.
			_moveCamera = _fade.GetComponent<MoveCamereTown>();

			if(!isSecond)
			{
				witterAnim.Play("Witter_activeBookIdle");
			}
			else
			{
				witterAnim.Play("Witter_idleB");
				Debug.Log("_skin: " + _skin);
				_skin.changeValidate(true);
				_playerComponent.animationManager.play("Haimrik_chained");
				// Reparents the chains' parent onto the player's body at a fixed local offset, so
				// the chains follow it.
				chains.transform.parent.parent = bodyHaimrik;
				chains.transform.parent.localPosition = new Vector3(0.048f,-0.45f,0);
			}

			conversation.canShowConversationEvent = true;
			conversation.showConversation(string.Empty);
			StartCoroutine(conversationHaimrik());
			// _sound is used only by fade callbacks, which come after several yields in
			// conversationHaimrik, so setting it last still precedes its first use.
			_sound = GetComponent<WordEntitySounds>();
		}

		private IEnumerator conversationHaimrik()
		{
			while (!_playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.setCanMove(false);
			if(isSecond)
			{
				witterAnim.Play("Witter_fax");
				yield return new WaitForSeconds(0.5f);
				textMom.SetActive(true);
				yield return new WaitForSeconds(4f);
				witterAnim.Play("Witter_faxBack");
				textMom.SetActive(false);
				
				secondConversation.canShowConversationEvent = true;
				secondConversation.showConversation(string.Empty);

				while (!_playerComponent.canMove)
				{
					yield return new WaitForEndOfFrame();
				}

				_playerComponent.setCanMove(false);

				witterAnim.Play("Witter_activeBook");
				changeToPast();
			}
			else
			{
				_fade.startFade(false,5,0.1f, null);
				yield return new WaitForSeconds(1);
				msg.SetActive(true);
				Invoke("changeScene",2f);
			}
		}

		private void changeScene()
		{		
			SceneManager.LoadSceneAsync("Town_Act2_5");
		}

		private void changeToPast()
		{
			// Swaps the fade's overlay renderer to wallToPast and keeps the previous one in
			// _originalWallFade. The wall is parented to the fade object so it moves with it.
			_originalWallFade = _fade.blackFade;
			_fade.blackFade = wallToPast;
			wallToPast.transform.parent = _fade.transform;
			wallToPast.gameObject.SetActive(true);
			// Callback chain: afterFadePast switches to the past and fades back in, then calls
			// moveCamera, whose zoom calls startPast.
			_fade.startFade(false,2f,1f,afterFadePast, playSoundFalshBack);
		}

		
		private void afterFadePast()
		{
			eventsMusicController.changeMusic("FlashBack");
			// Moves the fade's object, the main camera, to x 6000; moveCamera then zooms to x
			// 6150.
			_fade.transform.position = new Vector3(6000, 0,0);
			witterPast.Play("WitterYoung_idle");
			kingPast.Play("KingYoung_idle");
			pjsPresentPast.SetActive(true);
			witterCam.Play("WitterBackside_Idle");
			_fade.startFade(true,2f,0.1f,moveCamera, null);
		}

		private void moveCamera()
		{
			Vector3 TargetPos = new Vector3(6150, 0, _fade.transform.position.z);
			_moveCamera.zoomToZ(TargetPos, 2,0,0,false,startPast, null);
		}
		
		private void startPast()
		{
			StartCoroutine(pastEvenet());
		}

		private IEnumerator pastEvenet()
		{

			_witterPastRun = witterPast.transform.parent;
			yield return new WaitForSeconds(1);
			firstConversationPast.canShowConversationEvent = true;
			firstConversationPast.showConversation(string.Empty);
		
			while (!_playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}
			
			kingPast.Play("KingYoung_cupBroke");
			yield return new WaitForSeconds(2f);
			cristalPast.SetActive(true);
			float initposWitter = _witterPastRun.position.x;
			float distWitter = 0, distWitterY = 0;
			witterPast.Play("WitterYoung_walk");
			_fade.startFade(false, 2f, 1.5f, null, playSoundFalshBack);
			// The first stage walks 200 units at 150 units per second, about 1.3 s. The second
			// moves 100 more at 100 per second while rising 90 per second, about 90 units up in 1
			// s.
			while (_witterPastRun.position.x < initposWitter +200)
			{
				distWitter = _witterPastRun.position.x +150 *Time.deltaTime;
				_witterPastRun.position = new Vector3(distWitter, _witterPastRun.position.y, _witterPastRun.position.z);
				yield return new WaitForEndOfFrame();
			}

			while (_witterPastRun.position.x < initposWitter +300)
			{			
				distWitter = _witterPastRun.position.x +100 *Time.deltaTime;
				distWitterY = _witterPastRun.position.y +90*Time.deltaTime;
				_witterPastRun.position = new Vector3(distWitter, distWitterY, _witterPastRun.position.z);
				yield return new WaitForEndOfFrame();
			}
			

			SceneManager.LoadSceneAsync("WordStage_X_WitterRunes");
		}

		private void playSoundFalshBack()
		{
			_sound.play(WordEntityState.APPEAR);
		}
		
	}
}
