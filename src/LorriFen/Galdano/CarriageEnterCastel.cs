/*
 * Scripts the carriage ride into the castle once initCarriage is called. startWalk seats the
 * player on newParentPlayer and trots the carriage right, then opens a conversation and waits for
 * it to hand control back. It then walks the carriage onward and triggers a single camera zoom
 * plus field-of-view change partway along. The zoom's callback chain runs goToCastel and then
 * afterFadeCastel, which undo the seating and place the player and camera inside the castle. The
 * player and camera are shared with other scripts through GameController and Camera.main.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
	public class CarriageEnterCastel : MonoBehaviour
	{
		private GameController _gameController;

		private Transform _playerTransform;

		private Player _player;

		public Transform newParentPlayer;

		private Transform _carriage;

		private Animator _animCarriage;

		private MoveCamereTown _cameraTown;

		public ConversationController conversation;

		public Animator _doorAnim;

		private Fade _fade;

		private WordEntitySounds _carriageSound;

		public MusicEventController musicEvent;

		public Light castleLight;

		private bool _wasCall;


		/// <summary>
		/// Entry point: every cached reference is filled here, so startWalk and the fade callbacks
		/// depend on this being called first.
		/// </summary>
		public void initCarriage ()
		{

			_gameController = GameController.instance;
			_player = _gameController.player.GetComponent<Player> ();
			_playerTransform = _player.transform;
			_carriage=transform;
			_animCarriage=GetComponentInChildren<Animator>();


			_cameraTown=Camera.main.GetComponent<MoveCamereTown>();
			_fade=Camera.main.GetComponent<Fade>();
			_carriageSound=_animCarriage.GetComponent<WordEntitySounds>();
            StartCoroutine (startWalk ());
		}

		IEnumerator startWalk ()
		{
			float _vel = 400;
			float _dis = 0;
			float _initPosX = _carriage.position.x;

			// Turns the player to face right by negating the x scale, so the seated pose matches
			// the carriage's direction of travel.
			if(_player.isLeft){
				Vector3 locScale=_player.transform.localScale;
				locScale.x*=-1;
				_player.transform.localScale=locScale;
				_player.isLeft=false;
			}

			_player.setCanMove (false);
			// Making the body kinematic and parenting it to newParentPlayer lets the player ride
			// along with the carriage instead of being moved by physics.
			_player.rigibody.isKinematic = true;
			_player.animationManager.play ("Haimrik_seatedIdle");
			_playerTransform.parent = newParentPlayer;
			_playerTransform.localPosition = new Vector2 (1.33f, 0.68f);

			_carriageSound.play (WordEntityState.CHASE, 0);
			_animCarriage.Play ("Carruage_trot");
			// First leg: 5971 units at 400 units per second, which is about 15 seconds of movement
			// independent of frame rate.
			while (_carriage.position.x<_initPosX+5971) {
				_dis = _carriage.position.x + _vel * Time.deltaTime;
				_carriage.position = new Vector3 (_dis, _carriage.position.y, _carriage.position.z);
				yield return new WaitForEndOfFrame ();
			}
			conversation.canShowConversationEvent = true;
			conversation.showConversation (string.Empty);


			_carriageSound.stopSound();
			_animCarriage.Play ("Carruage_idle");
			// The conversation is expected to take control away and then return it; until canMove
			// becomes true, any fallback to Idle is replaced with the seated pose so the player
			// does not appear standing in the carriage.
			while (!_player.canMove) {
				if(_player.animationManager.currentAnimation=="Idle"){
					_player.animationManager.play("Haimrik_seatedIdle");
				}
				yield return new WaitForEndOfFrame ();
			}
			_doorAnim.Play ("CastleGateOpening");


			// Control is taken back right after the conversation ends, because the player is still
			// parented to the carriage for the second leg.
			_player.setCanMove(false);
			_player.animationManager.play("Haimrik_seatedIdle");
		
			_initPosX=_carriage.position.x;
			_carriageSound.play (WordEntityState.CHASE, 1);
			_animCarriage.Play ("Carruage_walk");
			_vel=250;
			// Second leg: 5000 units at 250 units per second, about 20 seconds.
			while (_carriage.position.x<_initPosX+5000) {
				_dis = _carriage.position.x + _vel * Time.deltaTime;
				_carriage.position = new Vector3 (_dis, _carriage.position.y, _carriage.position.z);

				// After 3000 of the 5000 units, the zoom and field-of-view change start; _wasCall
				// makes sure this happens only once even though the check runs every frame.
				if (_carriage.position.x>_initPosX+3000 && !_wasCall) {
					_cameraTown.isHorizontal = false;

					StartCoroutine(changeSize(80));
					// goToCastel runs as the zoom's continuation callback, so the fade to the
					// castle begins from the zoomed view.
					_cameraTown.zoomToZ (new Vector3 (_cameraTown.transform.position.x, 155, 0), 1.5f, 2f, 1.5f, true, goToCastel , changeSizeOut);
					_wasCall = true;
				}



				yield return new WaitForEndOfFrame ();
			}

			yield return new WaitForEndOfFrame ();
		}

		void changeSizeOut(){
		}

		/// <summary>
		/// Moves the main camera's field of view by 0.2 per frame toward finalSize; shrinking first
		/// waits 1.5 s. For example, rising from 64 to 80 takes about 80 frames. The loop stops at
		/// the first value past the target, so it can overshoot by up to 0.2.
		/// </summary>
		IEnumerator changeSize(float finalSize){
			if (Camera.main.fieldOfView>finalSize) {
				yield return new WaitForSeconds(1.5f);

				while (Camera.main.fieldOfView>finalSize) {
					
					Camera.main.fieldOfView-=0.2f;
					
					yield return new WaitForEndOfFrame ();
				}
			} else{
				while (Camera.main.fieldOfView<finalSize) {
					
					Camera.main.fieldOfView+=0.2f;
					
					yield return new WaitForEndOfFrame ();
				}
			}
			
		}




		void goToCastel ()
		{
			_fade.startFade (false, 3, 0.1f, afterFadeCastel);
		


		}

		/// <summary>
		/// Runs when the screen is fully faded out: switches music and ambience, resets the camera
		/// for the castle area, and gives the player back physics and control before fading in.
		/// </summary>
		void afterFadeCastel ()
		{
			if (musicEvent != null) {
				musicEvent.changeAmbient ("Banquete");
				musicEvent.changeMusic ("Banquete");
			}


			_cameraTown.cancelAll ();
			_cameraTown.isHorizontal = true;
			_cameraTown.leftLimit = 23200;
			_cameraTown.nextIndex ();
			_player.setCanMove (true);
			_player.rigibody.isKinematic = false;
			// The player is unparented before repositioning, so the world position below is not
			// affected by the carriage transform.
			_playerTransform.parent =null;
			_playerTransform.position = new Vector3 (22464, -380, 900);
           
            castleLight.intensity = 0.5f;
			_fade.startFade (true, 3, 0.1f, null);
			// Deactivating this object also stops any coroutine still running on it, such as
			// startWalk or changeSize.
			gameObject.SetActive (false);
			_cameraTown.transform.position = new Vector3 (23200, 0, 0);
            Camera.main.fieldOfView=  64;

            _player.currentTypeOfStep = typeOfStep.Concrete;
            
		}

	}
}
