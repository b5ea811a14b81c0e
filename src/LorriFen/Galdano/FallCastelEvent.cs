/*
 * Plays a one-time fall cutscene when a collider enters its trigger. The laid player is switched
 * back to the normal player and pushed down a slope from pointA toward pointB, with a second
 * camera following. The player is then shoved past pointB and frozen, the camera zooms, Witter
 * turns and a conversation opens. Once the player may move again, Witter walks left, and a fade's
 * callback loads the boss scene two seconds later. Rigidbody, friction and camera settings are
 * changed along the way and set back in a fixed order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
	public class FallCastelEvent : MonoBehaviour 
	{

		private Player _player;
		private PlayerLaid _playerLaid;
		private Vector3 _direction;
		private Camera _principalCamera;
		private MoveCamereTown _cameraTownComponent;
		private Fade _fade;
		private Transform _cameraTransform;

		public Transform pointA, pointB, haimrikAvatar;
		public Camera secondCamera;
		public ConversationController conversationWitter;
		public QuestUI questUi;
		public ChangeCameraTown _thirdCamera;
		public Animator witterAnim,witterScene;
		public Light directionalLigthObj;
		public GameObject msg;
		private bool _wasEnter;
		public GameObject filterObj;
		public GameObject sofaWitter;
		public MusicEventController musicEvent;

		void Start () 
		{
			_player = FindObjectOfType<Player>();
			_playerLaid = _player.GetComponent<PlayerLaid>();
			_principalCamera = Camera.main;
			_cameraTownComponent = _principalCamera.GetComponent<MoveCamereTown>();
			_cameraTransform = _cameraTownComponent.transform;
			_fade = _principalCamera.GetComponent<Fade>();
		}
		
		void OnTriggerEnter2D(Collider2D col)
		{
			// _wasEnter is set first, so any later trigger entry, by any collider, does nothing.
			if(!_wasEnter)
			{
				_wasEnter	= true;
				_playerLaid.enabled = false;
				_player.enabled = true;
				_player.setCanMove(false);
				_player.animationManager.play("Haimrik_CrawlingIdle");
				starMove();
				filterObj.SetActive(false);
			}
		}

		private void starMove()
		{
			// Example: pointA (0,0) and pointB (300,-400) give (300,-400), normalized to
			// (0.6,-0.8), so the impulse in movePlayer has the same size whatever the spacing of
			// the points.
			_direction = pointB.position - pointA.position;
			Debug.Log("el vector sera "+_direction);
			_direction.Normalize();
			Debug.Log(" normalizado sera "+_direction);
			_cameraTownComponent.deltaY = -500;
			_cameraTownComponent.downLimit = -325;
			_cameraTownComponent.isVertical = true;
			StartCoroutine(movePlayer());
		}

		private IEnumerator movePlayer()
		{
			_player.rigibody.AddForce(_direction* 10, ForceMode2D.Impulse);
			// sharedMaterial is the physics material asset itself, so zero friction applies to
			// every collider using it until it is set back to 1 after the slide.
			_player.GetComponent<CircleCollider2D>().sharedMaterial.friction = 0;
			_player.rigibody.mass = 200;
			haimrikAvatar.eulerAngles = new Vector3(0,0, 355);
			Debug.Log("angulos en z "+haimrikAvatar.eulerAngles.z);
			_principalCamera.enabled = false;
			secondCamera.enabled = true;
			secondCamera.transform.parent = _player.transform;
			questUi.getQuestListUI().getQuestObjtv().instanceCurrentObjective.SetActive(false);
			directionalLigthObj.intensity = 1;
			haimrikAvatar.GetComponent<Animator>().applyRootMotion = true;

			// Runs until the player passes pointB on x. Meanwhile the avatar tilts from 355 down
			// to about 320 degrees at 200 degrees per second, roughly 0.18 s of rotation.
			while (pointB.position.x > _player.transform.position.x)
			{
				if(haimrikAvatar.eulerAngles.z > 320)
				{
					haimrikAvatar.eulerAngles = new Vector3(0,0, haimrikAvatar.eulerAngles.z - 200 * Time.deltaTime);
				}
				yield return new WaitForEndOfFrame();
			}

			secondCamera.transform.position = new Vector3(secondCamera.transform.position.x,-860, secondCamera.transform.position.z);
			// Each pass ends by setting z to 359, so this loop exits after at most one frame.
			while (haimrikAvatar.eulerAngles.z < 350)
			{
				haimrikAvatar.eulerAngles = new Vector3(0,0, haimrikAvatar.eulerAngles.z + 200 * Time.deltaTime);
				haimrikAvatar.eulerAngles = new Vector3(0, 0, 359);
				yield return new WaitForEndOfFrame();
			}
			haimrikAvatar.GetComponent<Animator>().applyRootMotion = false;
			_principalCamera.enabled = true;
			secondCamera.enabled = false;
			_cameraTownComponent.isHorizontal = false;
			_cameraTownComponent.isVertical = false;
			// X and y are offsets from the camera's current position, while z is set to the
			// absolute value 300.
			_cameraTransform.position = new Vector3(_cameraTransform.position.x + 1126, _cameraTransform.position.y -300,300);
			
			FindObjectOfType<MusicEventController>().changeAmbient("Libreria");
			
		
			witterAnim.Play("Witter_sofaIdleB");
			
			_player.rigibody.mass = 1000;
			_player.rigibody.AddForce(new Vector2(800, 0),ForceMode2D.Impulse);
			// Waits until the player is 600 units past pointB before freezing the body and
			// restoring its mass and friction.
			while (pointB.position.x +600 > _player.transform.position.x)
			{
				yield return new WaitForEndOfFrame();
			}
			_player.rigibody.isKinematic = true;
			_player.rigibody.simulated = false;
			_player.rigibody.mass = 1;
			_player.GetComponent<CircleCollider2D>().sharedMaterial.friction = 1;
			questUi.getQuestListUI().getQuestObjtv().instanceCurrentObjective.SetActive(false);
			secondCamera.transform.parent = null;
			_cameraTownComponent.zoomToZ(new Vector3(4350,-860,0),2,5,5,false);
			yield return new WaitForSeconds(0.2f);
			StartCoroutine(afterAnim());
			musicEvent.changeMusic("ConoceWitter");
		}

		private void afterZoom()
		{
			witterScene.Play("WitterCinematik");
			_cameraTownComponent.cancelAll();
			Debug.Log("<color=red>finaliza el zoom </color>");
			_thirdCamera.timeInCamera = 2;
			_thirdCamera.changeCamera(true);
			StartCoroutine(afterAnim());
		}

		private IEnumerator afterAnim()
		{
			witterAnim.Play("Witter_sofaTurn");
			yield return new WaitForSeconds(1.5f);
			conversationWitter.canShowConversationEvent = true;
			conversationWitter.showConversation(string.Empty);
			// Only canMove turning true ends this wait; setCanMove(false) then locks the player
			// again for Witter's walk.
			while (!_player.canMove)
			{
				yield return new WaitForEndOfFrame();
			}
			_player.setCanMove(false);
			float _initPosX = witterAnim.transform.position.x;
			float _dis = 0, velWitter = 20;
			sofaWitter.SetActive(true);
			witterAnim.Play("Witter_walkB");
			// 20 times 3 gives 60 units per second, so the 350-unit walk takes about 5.8 s.
			while (witterAnim.transform.position.x > _initPosX - 350)
			{
				_dis = witterAnim.transform.position.x - (velWitter * 3f) * Time.deltaTime;
				witterAnim.transform.position = new Vector3(_dis, witterAnim.transform.position.y, witterAnim.transform.position.z);
				yield return new WaitForEndOfFrame();
			}
			witterAnim.Play("Witter_activeBook");
			yield return new WaitForSeconds(1.5f);
			// showMsg is the fade's completion callback; it loads the scene two seconds later
			// through changeSc.
			_fade.startFade(false, 5,0,showMsg);
		}

		private void showMsg()
		{
			Invoke("changeSc", 2f);
		}

		private void changeSc()
		{
			SceneManager.LoadSceneAsync("WitterBossFight");
		}
	}
}
