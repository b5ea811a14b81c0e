/*
 * Plays the final cliff scene through to the credits. startSecuence caches the camera and starts
 * secuence, which waits 4 seconds, starts every ChangeTextCredits, plays the book exchange and
 * opens a conversation. moveCamera pans the camera down and, when done, fallDrunk drops the drunk
 * and fades with activeEnd. Ten seconds later fadeEnd fades the end sprites, then the dedication
 * fades in and out, and the "Start" scene loads. moveFromTo and moveFromToLocal are the shared
 * tweens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
    public class ConversationFinalCliff : MonoBehaviour {

		public Player player;
		public Animator masamba;
		public Animator jelena;
		public Animator drunk;
		public Animator theEnd;
		public Transform background;
		public TextMesh dedicatoria;
		public Transform endPosBG;


		/// <summary>
		/// Set in startSecuence; moveCamera reads it, so startSecuence must run first.
		/// </summary>
		private Transform _camera;
		/// <summary>
		/// Filled by activeEnd, the fade callback. fadeEnd, started 10 seconds after that fade
		/// begins, reads elements 0 and 1, so the end object needs at least two SpriteRenderers.
		/// </summary>
		private SpriteRenderer[] _spritesEnd;

		void OnEnable(){
			masamba.Play("Masamba_repose");
		}
		public void startSecuence(){
			drunk.Play("DrunkHanging");
			
		
			_camera = Camera.main.transform;
			StartCoroutine(secuence());
			
			
		}
		private IEnumerator secuence(){
			
			yield return new WaitForSeconds(4);
			
			// Every ChangeTextCredits in the scene is started at once.
			ChangeTextCredits[] tempCredits = FindObjectsOfType<ChangeTextCredits>();
			
			for (int a = 0; a < tempCredits.Length; a++)
			{
				tempCredits[a].init();
			}
			
			player.animationManager.play("Haimrik_givingBook", null);
			
			yield return new WaitForSeconds(1f);
			
			jelena.Play("jeleena_book");
			
			yield return new WaitForSeconds(1.5f);
			
			player.animationManager.play("Idle", null);
			
			
			yield return new WaitForSeconds(1f);
			
			conversation();
			
		}
		private void conversation(){
			
			ConversationController conversation = GetComponent<ConversationController>();
			
			conversation.canShowConversationEvent = true;
			
			conversation.showConversation(string.Empty);
			
		}
		public void stopPlayer(){
			
			player.setCanMove(false);
			
			// Negating the x scale mirrors Jelena; each call flips her again.
			jelena.transform.localScale = new Vector3(-1 * jelena.transform.localScale.x , jelena.transform.localScale.y,jelena.transform.localScale.z);
			
		}
		
		public void moveCamera(){
			
			player.setCanMove(false);
			
			drunk.Play("DrunkHanging");
			
			// Moves the camera down 2220 units at 200 units per second, about 11.1 seconds, then
			// calls finishMoveCamera.
			StartCoroutine(moveFromTo(_camera, _camera.position, new Vector3(_camera.position.x, _camera.position.y -2220, _camera.position.z) ,200,finishMoveCamera));
			// Moves the background up 500 units at 50 units per second, about 10 seconds, with no
			// callback.
			StartCoroutine(moveFromToLocal(background, background.position, new Vector3(background.position.x, background.position.y+500, background.position.z), 50));
			
		}
		
		void finishMoveCamera(){
			
			StartCoroutine(fallDrunk());
		}
		
		IEnumerator fallDrunk(){
			
			yield return new WaitForSeconds(3);
			drunk.Play("DrunkFalling");
			
			// Drops the drunk 700 units at 600 units per second, about 1.2 seconds.
			StartCoroutine(moveFromTo(drunk.transform, drunk.transform.position, new Vector3(drunk.transform.position.x, drunk.transform.position.y -700, drunk.transform.position.z) ,600));
			
			yield return new WaitForSeconds(1.5f);
			
			
			Camera.main.GetComponent<Fade>().startFade(false,4,0.5f,activeEnd);
			
			yield return new WaitForSeconds(10);
			
			StartCoroutine(fadeEnd());
			
			
		}
		void activeEnd(){
			
			theEnd.gameObject.SetActive(true);
			
			
			// Unlocks achievement 24 only if it is not unlocked yet.
			if(!GameController.instance.achievementsManager.isAchievementUnlocked(24)){
				
				GameController.instance.achievementsManager.unlockAchievement(24);
			}
			
			
			GameController.instance.gameStatsPlusValueProgress(100);
			
			_spritesEnd = theEnd.transform.GetComponentsInChildren<SpriteRenderer>();
			
		}
		
		IEnumerator fadeEnd(){
			
			while(_spritesEnd[0].color.a > 0.01f){
				
				// Each frame moves the colour a Time.deltaTime fraction toward clear, so alpha
				// decays gradually; below 0.01 the loop stops and both sprites are snapped to
				// clear.
				_spritesEnd[0].color = Color.Lerp(_spritesEnd[0].color,Color.clear,1*Time.deltaTime);
				_spritesEnd[1].color = Color.Lerp(_spritesEnd[1].color,Color.clear,1*Time.deltaTime);
				
				yield return new WaitForEndOfFrame();
				
			}
			
			_spritesEnd[0].color = Color.clear;
			_spritesEnd[1].color = Color.clear;
			
			StartCoroutine(fadeDedicatoria());
		}
		
		
		public IEnumerator fadeDedicatoria(){
			
			// Fades in until alpha reaches 0.8, snaps to white, holds 3 seconds, then fades until
			// alpha falls below 0.2 and snaps to clear.
			while(dedicatoria.color.a < 0.8f){
				
				dedicatoria.color = Color.Lerp(dedicatoria.color,Color.white,1*Time.deltaTime);
				
				yield return new WaitForEndOfFrame();
				
			}
			
			
			dedicatoria.color = Color.white;
			
			
			yield return new WaitForSeconds(3);
			
			while(dedicatoria.color.a > 0.2f){
				
				dedicatoria.color = Color.Lerp(dedicatoria.color,Color.clear,1*Time.deltaTime);
				
				yield return new WaitForEndOfFrame();
				
			}
			
			dedicatoria.color = Color.clear;
			
			yield return new WaitForSeconds(3);
			
			// Loads the "Start" scene asynchronously after a final 3-second pause.
			SceneManager.LoadSceneAsync("Start");
			
		}
		
		IEnumerator moveFromTo(Transform objectMove, Vector3 posStart, Vector3 posEnd, float speed, System.Action endAction = null)
		{
			
			objectMove.position = posStart;
			
			// The step is the fraction of the path per fixed update, computed once. For example,
			// 600 units per second over 700 units with a 0.02 fixed step gives about 0.0171, or
			// about 59 updates. If start and end coincide, the step is infinite and the loop ends
			// after one update.
			var step = (speed / (posStart - posEnd).magnitude) * Time.fixedDeltaTime;
			var t = 0f;
			
			while(t <= 1.0f) {
				t += step;
				
				objectMove.position = Vector3.Lerp(posStart, posEnd, t);
				
				yield return new WaitForFixedUpdate();
			}
			// Lerp clamps t, but the explicit snap guarantees the exact end before endAction runs.
			objectMove.position = posEnd;
			
			if(endAction != null){
				
				endAction();
				
			}
		}
		
		IEnumerator moveFromToLocal(Transform objectMove, Vector3 posStart, Vector3 posEnd, float speed, System.Action endAction = null)
		{
			
			// Same tween as moveFromTo but writes localPosition, so the values are taken relative
			// to the parent.
			objectMove.localPosition = posStart;
			
			var step = (speed / (posStart - posEnd).magnitude) * Time.fixedDeltaTime;
			var t = 0f;
			
			while(t <= 1.0f) {
				t += step;
				
				objectMove.localPosition = Vector3.Lerp(posStart, posEnd, t);
				
				yield return new WaitForFixedUpdate();
			}
			objectMove.localPosition = posEnd;
			
			if(endAction != null){
				
				endAction();
				
			}
		}
		
	}
}
