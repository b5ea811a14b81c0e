/*
 * Runs a scripted final cutscene in a town scene as a chain of coroutines. Each step positions
 * objects, plays animations and sounds, and moves the camera with iTween. Start caches the camera,
 * the player and the sound components that every sequence uses, so it must run before any public
 * entry point. InitTown starts the portal sequence. savePlayer, startSequenceDaga and
 * startFinalSequence each stop all running coroutines and start the next stage, so calling one
 * cancels whatever stage is still playing. The chain ends either by reloading the current level or
 * by loading another scene by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano {
	public class InitFinalTown: MonoBehaviour {

		protected Player _playerComponent;
		protected GameController _gameController;
		protected Fade _fade;
		protected SkinManager _skin;
		protected MoveCamereTown _moveCamera;
		protected Transform _cameraTransform;
		/// <summary>
		/// Parent transforms of the two Cooper animators. The whole body object is moved,
		/// reparented or hidden rather than only the animated child.
		/// </summary>
		protected Transform _cooperBody;
		protected Transform _cooperBodySecond;
		/// <summary>
		/// Set by startSequenceDaga and read by sequenceGetDaga. There is one slot, so a second
		/// call replaces the platform the running sequence slides.
		/// </summary>
		protected Transform _daggerTemp;
		public Transform masamba;
		public Transform snakeBone;
		public Animator snake;
		public Animator witter;
		public Animator portal1;
		public Animator portal2;
		public Animator cooper;
		public Animator cooperSecond;
		public Animator maskCooper;
		public Animator bookCooper;
		public Animator dagaCooper;
		public GameObject dagaCooperSecond;
		public GameObject eventFinal;
		public GameObject NpcKingsWalk;
		public GameObject generalMsg;
		public Transform kingCrown;
		/// <summary>
		/// Indexed 0 to 3 in sequenceFinal, so it needs at least four animators in that order.
		/// </summary>
		public List<Animator> listAnimWalkFinal;
		protected Transform _playerTransform;
		protected Animator _masambaAnim;
		protected ConversationController _conversation;
		public ConversationController firstConversation;
		public ConversationController secondConversation;
		public ConversationController thirdConversation;
		public ConversationController finalConversation;
		protected WordEntitySounds _soundController;
		protected WordEntitySounds _soundControllerBook;
		public MusicEventController eventsMusicController;

		/// <summary>
		/// Camera.main must carry Fade and MoveCamereTown, and the player must have a SkinManager
		/// in its children, or later calls fail with null references.
		/// </summary>
		protected virtual void Start() {
			_fade = Camera.main.GetComponent<Fade>();
			_cameraTransform = _fade.transform;
			_gameController = GameController.instance;
			_playerComponent = _gameController.playerComponent;
			_playerTransform = _playerComponent.transform;
			_moveCamera = _fade.GetComponent<MoveCamereTown>();
			_skin = _playerComponent.GetComponentInChildren<SkinManager>();
			_skin.changeValidate(true);
			_masambaAnim = masamba.GetComponentInChildren<Animator>();
			_cooperBody = cooper.transform.parent;
			_cooperBodySecond = cooperSecond.transform.parent;
			_conversation = gameObject.GetComponent<ConversationController>();
			_soundController = witter.GetComponent<WordEntitySounds>();
			_soundControllerBook = bookCooper.GetComponent<WordEntitySounds> ();
		}
		public virtual void InitTown() {
			// Puts the camera at x 1090 before the portal sequence. The save sequence tweens back
			// to this same x after Cooper is pulled out of the snake.
			_cameraTransform.position = new Vector3(1090, 0, 0);
			_playerComponent.setCanMove(false);
			StartCoroutine(sequencePortal());
		}
		protected virtual IEnumerator sequencePortal() {
			yield return new WaitForEndOfFrame();
			eventFinal.SetActive(false);
			_playerComponent.GetComponent<PlayerTownCrawl>().showNormalAnim = false;
			yield return new WaitForSeconds(2f);
			// Player and Masamba start at the same point, but Masamba gets the larger impulse
			// (1420,760 against 900,500), so it lands further right. Both velocities are zeroed
			// one second later to stop the fall.
			_playerComponent.transform.position = new Vector3( 416, -151, _playerComponent.transform.position.z );
			masamba.position = new Vector3( 416, -151, masamba.position.z );
			_masambaAnim.Play("Masamba_portalOut");
			_playerComponent.animationManager.play("Haimrik_portalFall",null);
			_playerComponent.rigibody.AddForce(new Vector2(900f,500f),ForceMode2D.Impulse);
			masamba.GetComponent<Rigidbody2D>().AddForce(new Vector2(1420f,760f),ForceMode2D.Impulse);
			yield return new WaitForSeconds(1f);
			_playerComponent.animationManager.play("Haimrik_dragIdle",null);
			_playerComponent.rigibody.velocity = Vector2.zero;
			masamba.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			yield return new WaitForSeconds(0.5f);
			eventFinal.SetActive(true);
			// Reparents Cooper's body onto the snake bone with a fixed local offset, so the body
			// follows the snake head's animation.
			_cooperBody.parent = snakeBone;
			_cooperBody.localPosition = new Vector3(-0.1015f,0.92444f,0);
			snake.transform.parent.gameObject.SetActive(true);
			cooper.Play("Copper_idleMasambaTown");
			yield return new WaitForSeconds(0.01f);
			snake.Play("SnakeHead_appearPortal");
			// Gives the player five seconds to walk at speed 150 without jumping. If savePlayer is
			// not triggered in that window, the snake attacks and the fade below reloads the
			// level.
			_playerComponent.speed = 150f;
			_playerComponent.setCanMove(true);
			_playerComponent.canJump = false;
			yield return new WaitForSeconds(5f);
			snake.Play("SnakeHead_attackHurt");
			_playerComponent.setCanMove(false);
			yield return new WaitForSeconds(0.5f);
			// changeSc runs as the fade callback, so the reload happens only once the fade has
			// finished.
			_fade.startFade(false, 20, 0, changeSc);
		}
		protected virtual void changeSc() {
			// Reloads the level currently loaded, which restarts the whole scene from the
			// beginning.
			Application.LoadLevel(Application.loadedLevel);
		}
		public virtual void savePlayer() {
			// Cancels sequencePortal while it is still waiting, which prevents its attack and the
			// level reload.
			StopAllCoroutines();
			_playerComponent.setCanMove(false);
			StartCoroutine(sequenceSavePlayer());
		}
		protected virtual IEnumerator sequenceSavePlayer() {
			yield return new WaitForEndOfFrame();

			snake.Play("SnakeHead_attackHurt");
			yield return new WaitForSeconds(0.5f);
			Vector3 tempVector = new Vector3( 350, 0, 0);
			// Both MoveTo calls target the same point (350,0,0). The second starts after the
			// first's 0.25 second time has passed.
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash(
				"position",tempVector,
				"time",0.25f,
				"easetype",iTween.EaseType.easeInSine
			));
			yield return new WaitForSeconds(0.25f);
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash(
				"position",tempVector,
				"time",0.25f,
				"easetype",iTween.EaseType.easeInSine
			));

			// Slides Witter's parent 300 units right of where it stands now over half a second,
			// while the attack animation starts.
			tempVector = new Vector3( witter.transform.parent.position.x + 300, witter.transform.parent.position.y, witter.transform.parent.position.z);
			iTween.MoveTo(witter.transform.parent.gameObject, iTween.Hash(
				"position",tempVector,
				"time",0.5f,
				"easetype",iTween.EaseType.easeOutSine
			));
			witter.Play("Witter_habookenAttack");
			_soundController.play(WordEntityState.TURN);
			yield return new WaitForSeconds(1f);
			_soundController.play(WordEntityState.ATTACK);
			iTween.ShakePosition( _cameraTransform.gameObject, new Vector3(5,5,5), 1);
			snake.Play("SnakeHead_resist");
			cooper.Play("Copper_resistSerpent");
			portal1.Play("PortalBook_idle_Yellow");
			yield return new WaitForSeconds(1f);

			// Opens the conversation, then waits by polling canMove every frame. Movement was
			// disabled on entry, so the loop holds until something sets canMove back to true.
			// Disabling it again right after keeps the player still for the rest of the cutscene.
			firstConversation.canShowConversationEvent = true;
			firstConversation.showConversation(string.Empty);
			while(!_playerComponent.canMove) {
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.setCanMove(false);

			iTween.ShakePosition( _cameraTransform.gameObject, new Vector3(5,5,5), 1.5f);
			yield return new WaitForSeconds(1.5f);
			snake.Play("SnakeHead_suction");
			yield return new WaitForSeconds(0.5f);
			// Moves Cooper's body from the snake bone to the bone's fourth ancestor and clears the
			// rotation it inherited from the bone. This happens before the snake object is
			// deactivated on the next lines.
			_cooperBody.parent = snakeBone.parent.parent.parent.parent;
			_cooperBody.rotation = Quaternion.identity;
			snake.transform.parent.gameObject.SetActive(false);
			tempVector = new Vector3( 1090, 0, 0);
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash(
				"position",tempVector,
				"time",0.45f,
				"easetype",iTween.EaseType.easeOutSine
			));
			cooper.Play("Copper_rolling");
			portal1.Play("PortalBook_close");
			_soundController.stopSound();
			witter.Play("Witter_habookenAfter");
			yield return new WaitForSeconds(0.8f);
			// Swaps the first Cooper object for the second, crashed one and shows the mask and the
			// rolling dagger in its place.
			maskCooper.transform.parent.gameObject.SetActive(true);
			cooper.transform.parent.gameObject.SetActive(false);
			cooperSecond.transform.parent.gameObject.SetActive(true);
			cooperSecond.Play("Copper_crashed");
			dagaCooper.gameObject.SetActive(true);
			dagaCooper.Play("CopperKnife_Roll");
			iTween.ShakePosition( _cameraTransform.gameObject, new Vector3(5,5,5), 1);
			yield return new WaitForSeconds(1f);
			dagaCooperSecond.SetActive(true);

			yield return new WaitForSeconds(2f);
			tempVector = new Vector3( 350, 0, 0);
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash(
				"position",tempVector,
				"time",1f,
				"easetype",iTween.EaseType.easeInSine
			));
			yield return new WaitForSeconds(1f);
			witter.Play("Witter_habookenReAttack");
			_soundController.play(WordEntityState.TURN);
			yield return new WaitForSeconds(1f);
			_soundController.play(WordEntityState.ATTACK);
			iTween.ShakePosition( _cameraTransform.gameObject, new Vector3(5,5,5), 5);

			// Drags the second Cooper left at 50 units per second, scaled by deltaTime, until it
			// is 250 units from its start. That takes about five seconds whatever the frame rate.
			float initposCooper = _cooperBodySecond.position.x;
			float distCooper = 0;
			cooperSecond.Play("Copper_dragging");

			while(_cooperBodySecond.position.x > initposCooper-250) {
				distCooper = _cooperBodySecond.position.x - 50 *Time.deltaTime;
				_cooperBodySecond.position = new Vector3( distCooper ,_cooperBodySecond.position.y, _cooperBodySecond.position.z);
				yield return new WaitForEndOfFrame();
			}

			cooperSecond.Play("Copper_resistance");
			// Plays the IDLE sound with an extra argument of 1, unlike the single-argument play
			// calls elsewhere.
			cooperSecond.GetComponent<WordEntitySounds>().play(WordEntityState.IDLE, 1);
			secondConversation.canShowConversationEvent = true;
			secondConversation.showConversation(string.Empty);
			while(!_playerComponent.canMove) {
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.setCanMove(false);
			// Restores the normal crawl animation that was switched off at the start of
			// sequencePortal.
			_playerComponent.GetComponent<PlayerTownCrawl>().showNormalAnim = true;
			_playerComponent.animationManager.play("Idle",null);


			yield return new WaitForSeconds(1f);
			tempVector = new Vector3( 1000, 0, 0);
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash(
				"position",tempVector,
				"time",1f,
				"easetype",iTween.EaseType.easeInSine
				));
			yield return new WaitForSeconds(1f);
			
			// Hands control back without jumping. The next stage starts only when
			// startSequenceDaga or startFinalSequence is called.
			_playerComponent.setCanMove(true);
			_playerComponent.canJump = false;
		}
		/// <summary>
		/// Stops any remaining save-sequence coroutine. setFlip runs only when the player is not
		/// facing left, so the player always ends up facing left.
		/// </summary>
		public virtual void startSequenceDaga(Transform platform) {
			StopAllCoroutines();
			if(!_playerComponent.isLeft){
				_playerComponent.setFlip();
			}

			dagaCooper.gameObject.SetActive(false);

			_playerComponent.setCanMove(false);
			_playerComponent.canJump = false;
			_playerComponent.GetComponent<PlayerTownCrawl>().showNormalAnim = false;
			_playerComponent.GetComponent<PlayerTownCrawl>().showDagaAnim = true;
			_daggerTemp = platform;
			StartCoroutine(sequenceGetDaga());
		}
		protected virtual IEnumerator sequenceGetDaga() {
			yield return new WaitForEndOfFrame();
			float initposCooper = _daggerTemp.position.x;
			float distCooper = 0;
			// Slides the platform left at 500 units per second until it has moved 150 units, about
			// 0.3 seconds. It then hides the platform and restores movement at speed 100.
			while(_daggerTemp.position.x > initposCooper-150) {
				distCooper = _daggerTemp.position.x - 500 *Time.deltaTime;
				_daggerTemp.position = new Vector3( distCooper ,_daggerTemp.position.y, _daggerTemp.position.z);
				yield return new WaitForEndOfFrame();
			}
			_daggerTemp.gameObject.SetActive(false);
			_playerComponent.setCanMove(true);
			_playerComponent.canJump = false;
			_playerComponent.speed = 100f;
		}
		/// <summary>
		/// Like the other entry points, this cancels every running coroutine first, including an
		/// unfinished dagger slide.
		/// </summary>
		public virtual void startFinalSequence() {
			StopAllCoroutines();
			_playerComponent.setCanMove(false);
			_playerComponent.canJump = false;
			StartCoroutine(sequenceFinal());
		}
		protected virtual IEnumerator sequenceFinal() {
			yield return new WaitForEndOfFrame();
			_playerComponent.animationManager.play("Haimrik_knifeFinal",null);
			yield return new WaitForSeconds(1.5f);
			_playerComponent.animationManager.play("Haimrik_idleAngry",null);
			// The conversation used here is the ConversationController on this same object, cached
			// in Start.
			cooperSecond.Play("Copper_resistanceKnife");
			_conversation.canShowConversationEvent = true;
			_conversation.showConversation(string.Empty);
			while(!_playerComponent.canMove) {
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.setCanMove(false);
			_playerComponent.animationManager.play("Haimrik_knifeFinalBack",null);
			yield return new WaitForSeconds(1f);
			_playerComponent.animationManager.play("Haimrik_idleKnife",null);
			cooperSecond.Play("Copper_absorved");

			// Tweens Cooper toward portal1 over 0.5 seconds but hides it after 0.4 seconds, so it
			// vanishes just before arriving.
			iTween.MoveTo(cooperSecond.transform.parent.gameObject, iTween.Hash(
				"position",portal1.transform.position,
				"time",0.5f,
				"easetype",iTween.EaseType.easeInSine
				));
			yield return new WaitForSeconds(0.4f);

			cooperSecond.transform.parent.gameObject.SetActive(false);
			maskCooper.GetComponent<WordEntitySounds> ().play(WordEntityState.IDLE);
			yield return new WaitForSeconds(0.1f);
			bookCooper.Play("PortalBook_close");
			portal1.Play("PortalBook_close");
			portal2.Play("Portal_disappear");
			witter.Play("Witter_habookenAfter");
			Vector3 tempVector = new Vector3( 350, 0, 0);
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash(
				"position",tempVector,
				"time",1f,
				"easetype",iTween.EaseType.easeInSine
				));
			yield return new WaitForSeconds(3f);
			thirdConversation.canShowConversationEvent = true;
			thirdConversation.showConversation(string.Empty);
			while(!_playerComponent.canMove) {
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.setCanMove(false);
			// Fades out over two seconds and waits three. The camera and player are then
			// teleported to x 6612 and 6784 while the screen is dark.
			_fade.startFade(false,2f,0f);
			yield return new WaitForSeconds(3f);
			_cameraTransform.position = new Vector3( 6612, _cameraTransform.position.y, _cameraTransform.position.z);
			_playerComponent.transform.position = new Vector3( 6784, -320, _playerComponent.transform.position.z );
			// Turns off the dagger crawl animation set in startSequenceDaga and restores the
			// normal one. setFlip toggles the facing that startSequenceDaga forced to the left.
			_playerComponent.GetComponent<PlayerTownCrawl>().showDagaAnim = false;
			_playerComponent.GetComponent<PlayerTownCrawl>().showNormalAnim = true;
			_playerComponent.animationManager.play("Idle",null);
			_playerComponent.setFlip();
			yield return new WaitForSeconds(1f);
			
			_fade.startFade(true,5f,0f);
			_playerComponent.animationManager.play("Walk",null);
			listAnimWalkFinal[0].Play("villager_run");
			listAnimWalkFinal[1].Play("JalennaAngryWalk");
			listAnimWalkFinal[2].Play("Masamba_walk");
			listAnimWalkFinal[3].Play("Witter_walkA");
			// Camera, NpcKingsWalk and the player each tween 500 units right over the same two
			// seconds with the same easing, so they keep their spacing during the walk.
			tempVector = new Vector3( _cameraTransform.position.x + 500, _cameraTransform.position.y, _cameraTransform.position.z);
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash(
				"position",tempVector,
				"time",2f,
				"easetype",iTween.EaseType.easeInSine
				));
			tempVector = new Vector3(NpcKingsWalk.transform.position.x + 500, NpcKingsWalk.transform.position.y, NpcKingsWalk.transform.position.z);
			iTween.MoveTo(NpcKingsWalk, iTween.Hash(
				"position",tempVector,
				"time",2f,
				"easetype",iTween.EaseType.easeInSine
				));
			tempVector = new Vector3( _playerComponent.transform.position.x + 500, _playerComponent.transform.position.y, _playerComponent.transform.position.z);
			iTween.MoveTo(_playerComponent.gameObject, iTween.Hash(
				"position",tempVector,
				"time",2f,
				"easetype",iTween.EaseType.easeInSine
				));
			yield return new WaitForSeconds(1.5f);
			// A second fade-out covers the jump to the coronation position. There the field of
			// view, position and a scale of 80 are set before the fade back in.
			_fade.startFade(false,10f,0f);
			yield return new WaitForSeconds(1f);
			Camera.main.fieldOfView = 51;
			_cameraTransform.position = new Vector3( 10980, 190, _cameraTransform.position.z);
			_playerComponent.transform.position = new Vector3( 10400, 169, _playerComponent.transform.position.z );
			_playerComponent.transform.localScale = new Vector3(80, 80, 80);
			_fade.startFade(true,10f,0f);
			_playerComponent.rigibody.simulated = true;
			tempVector = new Vector3(_playerComponent.transform.position.x+300, _playerComponent.transform.position.y, _playerComponent.transform.position.z );
			iTween.MoveTo(_playerComponent.gameObject, iTween.Hash(
				"position",tempVector,
				"time",3f,
				"easetype",iTween.EaseType.easeInSine
			
				));
			yield return new WaitForSeconds(3f);
			// After the three-second walk, velocity is zeroed so the physics body does not keep
			// moving once the tween ends.
			_playerComponent.rigibody.simulated = true;
			_playerComponent.rigibody.velocity = Vector2.zero;
			_playerComponent.animationManager.play("Haimrik_itemCatch",null);
			yield return new WaitForSeconds(0.5f);
			// Parents the crown to the player's hand at zero local offset, so it follows the hand
			// from the catch animation onward.
			kingCrown.parent = _playerComponent.hand.transform;
			kingCrown.transform.localPosition = Vector3.zero;
			yield return new WaitForSeconds(1f);
			_playerComponent.animationManager.play("Idle",null);
			// changeScCredits runs as the callback of this last fade, so the next scene loads only
			// once the screen has faded out.
			_fade.startFade(false,5f,0f,changeScCredits);
		}
		protected virtual void changeScCredits() {
			// Loads the next scene by name asynchronously, replacing the current scene when
			// loading completes.
			SceneManager.LoadSceneAsync("Town_Act3_9");
		}
	}
}
