/*
 * Plays the town's closing cutscene as two coroutine overrides of InitFinalTown, scripted as a
 * fixed timeline of waits, animator states, iTween moves and physics impulses. sequencePortal
 * brings the player and masamba through the portal and raises the snake scene. After a
 * conversation it drags the player 200 units and hands off to sequenceSavePlayer. sequenceFinal
 * runs two more conversations, then moves the camera and player twice, for the group walk and the
 * crowning, and ends in a fade whose callback is changeScCredits. Both coroutines pause at each
 * conversation by polling _playerComponent.canMove, so the conversation must set it true before
 * the timeline can continue.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano{
	public class InitFinalTownNoQTE : InitFinalTown {
		
		/// <summary>
		/// The portal is closed and eventFinal hidden first, then the portal is reopened after 1.5
		/// s, so the open animation plays from its start. showNormalAnim is cleared here, and
		/// sequenceFinal sets it back to true.
		/// </summary>
		protected override IEnumerator sequencePortal(){
			yield return new WaitForEndOfFrame();
			portal1.Play("PortalBook_close");
			eventFinal.SetActive(false);
			_playerComponent.GetComponent<PlayerTownCrawl>().showNormalAnim = false;
			yield return new WaitForSeconds(1.5f);
			portal1.gameObject.SetActive(true);
			portal1.Play("PortalBook_open");
			
			yield return new WaitForSeconds(0.5f);
			_playerComponent.soundControllerEntity.play(WordEntityState.FALLING,0);
			bookCooper.GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR,0);
			
			//bajamos a galdano y a manasa
			_playerComponent.transform.position = new Vector3(416, -151, _playerComponent.transform.position.z);
			masamba.position = new Vector3(416, -151, masamba.position.z);
			
			//iniciamos animaciones de masamba y haimrik
			_masambaAnim.Play("Masamba_portalOut");		
			_playerComponent.animationManager.play("Haimrik_portalFall",null);
			// The impulses differ, 900 against 1420 on x, so masamba slides farther than the
			// player. Both keep moving until their velocities are zeroed 1 s later, after the
			// camera shake.
			_playerComponent.rigibody.AddForce(new Vector2(900,0f),ForceMode2D.Impulse);
			masamba.GetComponent<Rigidbody2D>().AddForce(new Vector2(1420,0f),ForceMode2D.Impulse);
			
			yield return new WaitForSeconds(0.5f);
			
			//animamos camara
			iTween.ShakePosition(_cameraTransform.gameObject, new Vector3(10f,10f,10f), 1f);		
			yield return new WaitForSeconds(0.5f);
			portal1.Play("PortalBook_close");
			_playerComponent.animationManager.play("Haimrik_dragIdle",null);
			// Zeroing velocity ends the slide started by the impulses. Without it, both bodies
			// keep whatever speed the impulse left them.
			_playerComponent.rigibody.velocity = Vector2.zero;
			masamba.GetComponent<Rigidbody2D>().velocity = Vector2.zero;		
			yield return new WaitForSeconds(2f);
			portal1.Play("PortalBook_open");
			iTween.ShakePosition(_cameraTransform.gameObject, new Vector3(5f,5f,5f), 1f);
			
			yield return new WaitForSeconds(0.5f);
			//se inicia animacion de malfercius
			eventFinal.SetActive(true);
			
			// Cooper's body is reparented to the snake bone at a fixed local offset, so it follows
			// the snake head animation started below.
			_cooperBody.parent = snakeBone;
			_cooperBody.localPosition = new Vector3(-0.10150f,0.92444f,0f);
			snake.transform.parent.gameObject.SetActive(true);
			snake.transform.parent.GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR,0);
			cooper.Play("Copper_idleMasambaTown");
			snake.Play("SnakeHead_appearPortal");
			// Jumping stays disabled from here on, and nothing in this file turns it back on.
			_playerComponent.canJump = false;
			
			// Together with the next wait, this gives a 4 s pause before the conversation appears.
			yield return new WaitForSeconds(1f);
			
			yield return new WaitForSeconds(3f);
			//se muestra conversacion
			_conversation.canShowConversationEvent = true;
			_conversation.showConversation(string.Empty);
			// Polls every frame until the conversation leaves canMove true. The next line takes
			// movement away again so the player stays under script control during the drag.
			while (!_playerComponent.canMove) {
				yield return new WaitForEndOfFrame();
			}
			
			//movimiento de haimrik
			_playerComponent.setCanMove(false);
			float initposHaimrik = _playerTransform.position.x;			
			float distHaim = 0;
			cooperSecond.Play("Copper_dragging");
			_playerComponent.animationManager.play("Haimrik_draging",null);
			// Moves the player 50 units per second along x until it is 200 units past the start,
			// about 4 s whatever the frame rate. Position is set directly, not through the
			// rigidbody.
			while (_playerTransform.position.x < initposHaimrik + 200f) {
				distHaim = _playerTransform.position.x + 50f * Time.deltaTime;
				_playerTransform.position = new Vector3(distHaim, _playerTransform.position.y, _playerTransform.position.z);
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.animationManager.play("Haimrik_dragIdle",null);
			
			//llamamos a finalizar secuencia
			StartCoroutine (sequenceSavePlayer());
		}
		
		/// <summary>
		/// Runs the ending: a conversation, cooperSecond pulled into the portal, a final
		/// conversation, then two scenes separated by fades (the group walk and the crowning), and
		/// last the fade into the credits.
		/// </summary>
		protected override IEnumerator sequenceFinal(){
			yield return new WaitForEndOfFrame();
			thirdConversation.canShowConversationEvent = true;
			thirdConversation.showConversation(string.Empty);
			while (!_playerComponent.canMove) {
				yield return new WaitForEndOfFrame();
			}
			_playerComponent.setCanMove(false);
			_playerComponent.animationManager.play("Haimrik_knifeFinal",null);
			yield return new WaitForSeconds(0.9f);
			cooperSecond.Play ("Copper_absorved");			
			// Tweens cooperSecond's parent over 0.5 s to a point 50 units right of portal1, in
			// step with the absorbed animation. The parent is hidden 0.7 s later, after waits of
			// 0.2, 0.3 and 0.2 s.
			iTween.MoveTo(cooperSecond.transform.parent.gameObject,iTween.Hash("position",new Vector3(portal1.transform.position.x + 50, portal1.transform.position.y, portal1.transform.position.z),"time",0.5f,"easetype", iTween.EaseType.linear));
			yield return new WaitForSeconds(0.2f);
			_playerComponent.animationManager.play("Haimrik_idleAngry",null);
			yield return new WaitForSeconds(0.3f);
			portal1.Play("PortalBook_open");
			maskCooper.GetComponent<WordEntitySounds>().play(WordEntityState.IDLE,0);
            yield return new WaitForSeconds(0.2f);
			cooperSecond.transform.parent.gameObject.SetActive(false);
			
			//ocultamos libro
			bookCooper.Play("PortalBook_close");
			yield return new WaitForSeconds(0.5f);
			portal1.Play("PortalBook_close");
			portal2.Play("Portal_disappear");
			witter.Play("Witter_habookenAfter");
			Vector3 tempVector =  new Vector3(350, 0f, 0);
			// The camera target has z set to 0, unlike the later camera moves, which keep the
			// camera's current z.
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash("position",tempVector, "time", 1f, "easetype", iTween.EaseType.linear)); 
			yield return new WaitForSeconds(0.8f);
			
			yield return new WaitForSeconds(2f);	
			_soundControllerBook.play(WordEntityState.TURN,0);
			
			//animacion loop libro
			yield return new WaitForSeconds(1f);			
			eventsMusicController.changeMusic("FinalGame");
			
			//se muestra conversacion
			finalConversation.canShowConversationEvent = true;
			finalConversation.showConversation(string.Empty);
			while (!_playerComponent.canMove) {
				yield return new WaitForEndOfFrame();
			}
			// Movement is locked again after the final conversation and stays locked for the rest
			// of this sequence.
			_playerComponent.setCanMove(false);
			// The 3 s wait after this covers the fade, before the camera and player jump to the
			// walk scene at x 6612 and 6784.
			_fade.startFade(false,2f,0f,null,null);
			yield return new WaitForSeconds(3f);
			_soundController.gameObject.SetActive(false);
			bookCooper.gameObject.SetActive(false);
			_cameraTransform.position = new Vector3(6612f, _cameraTransform.position.y, _cameraTransform.position.z);
			_playerComponent.transform.position = new Vector3(6784f, -320f, _playerComponent.transform.position.z);
			_playerComponent.GetComponent<PlayerTownCrawl>().showDagaAnim = false;
			_playerComponent.GetComponent<PlayerTownCrawl>().showNormalAnim = true;
			_playerComponent.animationManager.play("Idle",null);
			_playerComponent.setFlip();
			yield return new WaitForSeconds(1f);
			_fade.startFade(true,5f,0f,null,null);
			_playerComponent.animationManager.play("Walk",null);
			// listAnimWalkFinal must hold at least four animators, since indices 0 to 3 are used
			// directly.
			listAnimWalkFinal[0].Play("villager_run");
			listAnimWalkFinal[1].Play("JalennaAngryWalk");
			listAnimWalkFinal[2].Play("Masamba_walk");
			listAnimWalkFinal[3].Play("Witter_walkA");
			
			tempVector = new Vector3(_cameraTransform.transform.position.x + 600, _cameraTransform.transform.position.y, _cameraTransform.transform.position.z);
			// Camera and player both move 600 units in 7.3 s, about 82 units/s, so the player
			// keeps its place on screen. NpcKingsWalk covers 350 units in 4.5 s and finishes as
			// the 4.5 s wait ends, when two of the walkers switch to idle.
			iTween.MoveTo(_cameraTransform.gameObject, iTween.Hash("position", tempVector, "time", 7.3f, "easetype", iTween.EaseType.linear)); 
			
			tempVector = new Vector3(NpcKingsWalk.transform.position.x + 350, NpcKingsWalk.transform.position.y, NpcKingsWalk.transform.position.z);
			iTween.MoveTo(NpcKingsWalk, iTween.Hash("position", tempVector, "time", 4.5f, "easetype", iTween.EaseType.linear)); 
			
			tempVector = new Vector3(_playerComponent.transform.position.x + 600, _playerComponent.transform.position.y, _playerComponent.transform.position.z);
			iTween.MoveTo(_playerComponent.gameObject, iTween.Hash("position", tempVector, "time", 7.3f, "easetype", iTween.EaseType.linear)); 
			yield return new WaitForSeconds(4.5f);
			listAnimWalkFinal[3].Play("Witter_idleA");
			listAnimWalkFinal[2].Play("Idle");
			yield return new WaitForSeconds(2.5f);
			// This fade starts 7 s into the 7.3 s tweens. The reposition below comes 8 s in, after
			// those tweens have ended.
			_fade.startFade(false,10f,0f,null,null);
			yield return new WaitForSeconds(1f);
			Camera.main.fieldOfView = 51;
			_cameraTransform.position = new Vector3(10980, 190, _cameraTransform.position.z);
			_playerComponent.transform.position = new Vector3(10400, 175, _playerComponent.transform.position.z);
			_playerComponent.transform.localScale = new Vector3(80, 80, 80);
			_fade.startFade(true,10f,0f,null,null);
			// Turning off simulation stops the rigidbody from moving the player while the iTween
			// move drives it. y is pinned to 172 both before and after the move.
			_playerComponent.rigibody.simulated = false;		
			_playerComponent.transform.position = new Vector3(_playerComponent.transform.position.x, 172, _playerComponent.transform.position.z);	
			tempVector = new Vector3(_playerComponent.transform.position.x + 300f, _playerComponent.transform.position.y, _playerComponent.transform.position.z);
			iTween.MoveTo(_playerComponent.gameObject, iTween.Hash("position", tempVector, "time", 4f, "easetype", iTween.EaseType.linear)); 				
			yield return new WaitForSeconds(4f);	
			_playerComponent.rigibody.simulated = false;
			_playerComponent.rigibody.velocity = Vector2.zero;
			_playerComponent.animationManager.play("Haimrik_crown",null);
			_playerComponent.transform.position = new Vector3(_playerComponent.transform.position.x, 172, _playerComponent.transform.position.z);	
			yield return new WaitForSeconds(0.5f);
			// The crown is attached to the player's hand with zeroed local position and rotation,
			// so it follows the crown animation.
			kingCrown.parent = _playerComponent.hand.transform;
			kingCrown.transform.localPosition = Vector3.zero;
			kingCrown.transform.localRotation = Quaternion.identity;
			yield return new WaitForSeconds(1.5f);
			_playerComponent.soundControllerEntity.play(WordEntityState.CELEBRATE,0);
			yield return new WaitForSeconds(1f);
			// changeScCredits is inherited and runs as the completion callback of this last fade.
			_fade.startFade(false,5f,0f,new System.Action(changeScCredits),null);
		}
		
	}
}
