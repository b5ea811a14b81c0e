/*
 * A trigger doorway that moves the player from its own room to a destination room. Touching an
 * isToOut door starts the move at once. Any other door lets Update poll button 4, which runs a
 * 1.5-second hold animation that calls gotoRoom when it completes; releasing the button or leaving
 * the trigger cancels it. processNewRoom starts a fade, places and activates the destination room,
 * moves the player to doorDestiny and hides the own room, and completeFade then restores movement
 * and sets the room audio. init must run before any trigger or Update uses the cached references.
 */
using UnityEngine;
using System.Collections;
using LorriFen.Galdano;

namespace LorriFen.Galdano{

	/// <summary>
	/// The required BoxCollider2D provides the trigger that drives OnTriggerEnter2D and
	/// OnTriggerExit2D.
	/// </summary>
	[RequireComponent (typeof (BoxCollider2D))]
	public class Door : MonoBehaviour {

		public bool saveInThisDoor = true;
		/// <summary>
		/// Room that is activated and made current; its fields decide player movement, jumping,
		/// step type and audio after the move.
		/// </summary>
		public Room1 destiny;
		/// <summary>
		/// Door whose position the player lands on and whose isLeft sets the player's facing on
		/// arrival.
		/// </summary>
		public Door doorDestiny;
		public bool isToOut;
		public bool blockFlip; 
		public bool isLeft;
		/// <summary>
		/// A value of 0 makes processNewRoom pass 0.1 as the fade time.
		/// </summary>
		public float timeFade;
		public bool haveAchivement;
		public int idAchivment;

		private QuestController _questController;
		private Fade _fade;
		private Room1 _ownRoom;
		private GameController _gameController;
		private DetectCollision _detectCollision;
		private GameObject _playerTown;
		private Player _playerComponent;
		private Vector3 _initialPosRoom;
		/// <summary>
		/// Set only by non-isToOut doors while the player is inside the trigger; it gates button
		/// polling in Update.
		/// </summary>
		protected  bool _canChangeRoom;
		/// <summary>
		/// True while a hold animation is running, so leaving the trigger or pausing can cancel it.
		/// </summary>
		private bool _isProccess;
		protected bool _isInCollider;
		private System.Action _actionHoldButton;
		private AudioSource _audioSource;
		private AudioSource _doorSound;
		private SoundController _soundController;
		private Control _control;
		private ManagerController _managerController;
		private WorldController _worldController;
		private ProcessButtons _processButtons;

		/// <summary>
		/// Caches singletons, the player and its helper components, and the camera's music
		/// AudioSource and Fade. It stores the room's current position so processNewRoom can put
		/// the room back there after leaving it.
		/// </summary>
		public virtual void init(Room1 ownRoom, WorldController worldController) {
			_managerController = ManagerController.instance;
			_control = new Control ();
			_audioSource = Camera.main.GetComponent<AudioSource> ();
			_doorSound = GetComponent<AudioSource> ();
			_soundController = SoundController.Instance;
			_ownRoom = ownRoom;
			_initialPosRoom = _ownRoom.transform.position;
			_gameController = GameController.instance;
			_playerTown = _gameController.player;
			_playerComponent = _playerTown.GetComponent<Player> ();
			_processButtons = _playerComponent.processButtons;
			_questController = QuestController.instance ();
			_detectCollision = _playerComponent.detectCollision;
			_fade = Camera.main.GetComponent<Fade> ();
			_worldController = worldController;
		}

		/// <summary>
		/// Called with false while a hold is running, it cancels the hold; any other call does
		/// nothing.
		/// </summary>
		private void activePause(bool value){
			if (!value && _isProccess) {
				cancelButton (string.Empty);
			}
		}

		/// <summary>
		/// The subscription is removed in OnDisable and OnDestroy, so a disabled or destroyed door
		/// gets no pause callbacks.
		/// </summary>
		private void OnEnable() {
			MenuActions.PauseEvent += new MenuActions.PauseMenuEvent(changeVolume);
		}

		private void OnDisable() {
			MenuActions.PauseEvent -= new MenuActions.PauseMenuEvent(changeVolume);
		}

		void OnDestroy() {
			Debug.Log("<color=red>Door OnDestroy </color>");
			MenuActions.PauseEvent -= new MenuActions.PauseMenuEvent(changeVolume);
		}

		/// <summary>
		/// The pause event can arrive before init has set _worldController, so the work is deferred
		/// until it exists.
		/// </summary>
		void changeVolume(bool enter){

			if(_worldController == null){
				StartCoroutine (waitSetWorldControler (enter));
			} else {
				continueChangeVolume (enter);
			}

		}

		/// <summary>
		/// Checks once per end of frame until init assigns the world controller, then applies the
		/// volume change.
		/// </summary>
		IEnumerator waitSetWorldControler(bool enter){
			WaitForEndOfFrame frame = new WaitForEndOfFrame ();
			while(_worldController == null){
				yield return frame;
			}
			continueChangeVolume (enter);
		}
		/// <summary>
		/// Sets the current room's ambient volume to the effect volume. On entering the pause menu
		/// the destination door's sound is paused; on leaving it resumes with the current effect
		/// volume.
		/// </summary>
		void continueChangeVolume(bool enter){ 
			_worldController.currentRoom.audioSourceAmbient.volume = _soundController.volEffect;
			if (doorDestiny == null || doorDestiny._doorSound == null) {
				return;
			}
			if (enter) {
				doorDestiny._doorSound.Pause ();
			} else {
				doorDestiny._doorSound.UnPause ();
				doorDestiny._doorSound.volume = _soundController.volEffect;
			}
		}

		private void OnTriggerEnter2D(Collider2D col) {
			if (col.tag == "Player") {
				_isInCollider = true;
				// An isToOut door needs no button hold and moves the player the moment they touch
				// it.
				if (isToOut) {
					gotoRoom ();
				} else {
					_canChangeRoom = true;
				}
			}
		}

		/// <summary>
		/// Virtual so subclasses can add exit behaviour; clearing _isInCollider lets Update cancel
		/// a hold that is running.
		/// </summary>
		virtual protected void OnTriggerExit2D(Collider2D col) {
			if (col.tag == "Player") {
				_isInCollider = false;
				_canChangeRoom = false;
			}
		}

		/// <summary>
		/// Fade calls this when the transition finishes. It lifts the movement locks and lets the
		/// player move unless the destination sets BlockChangePlayer or blockPlayer.
		/// </summary>
		void completeFade(){
			_playerComponent.lockLeft = false;
			_playerComponent.lockRight = false;
			_detectCollision.stopMovement = false;
			if(_playerComponent.enabled && !destiny.BlockChangePlayer){
				_playerComponent.setCanMove (!destiny.blockPlayer);	
			} 

			// Music is replaced only when the clip differs, so a shared track keeps playing
			// without a restart.
			if(destiny.soundRoom != null && _audioSource.clip != destiny.soundRoom){
				_audioSource.clip = destiny.soundRoom;
				_audioSource.loop = destiny.soundLoop;
				_audioSource.Play ();
			} 
			// With no ambient clip the ambient source is stopped and cleared, so the previous
			// room's ambience does not carry over.
			if (destiny.ambientSoundRoom != null) {
				destiny.audioSourceAmbient.clip = destiny.ambientSoundRoom;
				destiny.audioSourceAmbient.loop = true;
				destiny.audioSourceAmbient.Play ();
			}else{
				destiny.audioSourceAmbient.Stop ();
				destiny.audioSourceAmbient.clip = null;
			}
			if (destiny.roomType == Room1.RoomType.Outdoor) {
				_playerComponent.canJump = destiny.playerCanJump;
			} else {
				_playerComponent.canJump = destiny.playerCanJump;
			}
			// Flipping is allowed unless this door sets blockFlip.
			_playerComponent.canFlip = !blockFlip;
		}


		/// <summary>
		/// Virtual so subclasses can add steps between the room change and the save hook.
		/// </summary>
		virtual protected void gotoRoom(){
			processNewRoom ();
			saveAdvance ();
		}

		/// <summary>
		/// Movement is switched off first and the fade is started with completeFade as its
		/// callback, so the player cannot move until the fade finishes.
		/// </summary>
		virtual protected void processNewRoom(){
			_playerComponent.setCanMove (false);
			_isProccess = false;
			if (timeFade == 0) {
				_fade.startFade (true, 10, 0.1f, completeFade);
			} else {
				_fade.startFade (true, 10, timeFade, completeFade);
			}
			// A door that also carries a TownNPC reports it to QuestController as an opened-door
			// objective.
			if (GetComponent<TownNPC> () != null) {
					_questController.checkObjetiveOpenDoor (GetComponent<TownNPC> ());
			}

			// The destination is moved to x = 0 and y = 0, keeping its z. The player is then
			// placed on doorDestiny with zero velocity before changePosRoom, because the camera
			// position is worked out from the player's new position.
			destiny.transform.position = new Vector3(0,0,destiny.transform.position.z);
			_playerTown.transform.position = doorDestiny.transform.position;
			_playerComponent.rigibody.velocity = Vector2.zero;
			destiny.changePosRoom (_playerTown);

			destiny.gameObject.SetActive(true);

			// The achievement is unlocked only if it is not already unlocked.
			if (haveAchivement && !GameController.instance.achievementsManager.isAchievementUnlocked(idAchivment)) {
				GameController.instance.achievementsManager.unlockAchievement(idAchivment);
			}
			_playerComponent.currentTypeOfStep = destiny.roomStep;
			if (doorDestiny._doorSound != null) {
				doorDestiny._doorSound.volume = _soundController.volEffect;
				doorDestiny._doorSound.Play();
			}
			// The destination becomes the current room, and this door's room is returned to its
			// stored position and deactivated.
			_worldController.currentRoom = destiny;
			_ownRoom.transform.position = _initialPosRoom;
			_ownRoom.gameObject.SetActive (false);

			// The x scale is negated only when the facing differs. For example, if the player
			// faces right and doorDestiny.isLeft is true, the scale x goes from 1 to -1 and isLeft
			// becomes true. If the player already faces left, nothing changes.
			if(doorDestiny.isLeft){
				if(!_playerComponent.isLeft){
					Vector3 tempScale = _playerTown.transform.localScale;
					tempScale.x *= -1;
					_playerTown.transform.localScale = tempScale;
					_playerComponent.isLeft = true;
				}
			}else{
				if(_playerComponent.isLeft ==true){
					Vector3 tempScale = _playerTown.transform.localScale;
					tempScale.x *= -1;
					_playerTown.transform.localScale = tempScale;
					_playerComponent.isLeft = false;
				}
			}
		}

		/// <summary>
		/// An empty hook that gotoRoom calls after processNewRoom; subclasses override it.
		/// </summary>
		virtual protected void saveAdvance(){}

		/// <summary>
		/// Starts a 1.5-second progress animation that calls gotoRoom when it completes.
		/// </summary>
		private void holdButton(string message){
			_isProccess = true;
			_actionHoldButton = gotoRoom;
            _processButtons.playSquareProcess(1.5f, _actionHoldButton);
		}

		private void cancelButton(string message){
			_isProccess = false;
            _processButtons.cancelAnimations();
		}

		/// <summary>
		/// Button 4 is polled only inside the trigger of a non-isToOut door. A hold that is still
		/// running after the player leaves is cancelled.
		/// </summary>
		private void Update(){
			if (_canChangeRoom) {
				_control.detectButtonDown (4, holdButton);
				_control.detectButtonUp (4, cancelButton);
			}
			if(!_isInCollider && _isProccess){
				cancelButton (string.Empty);
			}

		}

	}
}
