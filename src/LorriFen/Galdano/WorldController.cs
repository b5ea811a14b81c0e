/*
 * Sets up the town's rooms, chooses and shows the starting room, and writes the world state as
 * text. The init coroutine must finish before completeLoadedWorld or data, because those read the
 * rooms, the player and the audio sources that init caches. completeLoadedWorld applies the player
 * settings, starts StartTown, and stores and saves the scene index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine.SceneManagement;


namespace LorriFen.Galdano{

	public class WorldController : MonoBehaviour {
		public MainCamera _mainCamera;
		private string _currentRoomName;
		public Room1 currentRoom;

		public enum PlayerFlip{
			RIGHT,
			LEFT
		}

		public PlayerFlip playerFlip;
		public bool activePlayerMovement;
		public bool activePlayerJump;

		private Room1[] _rooms;
		private GameController _gameController;
		private MoveCamereTown _moveCameraTown;
		private TownNPC[] _itemsWorld;
		private Player _player;
		private AudioSource _musicAudioS;
		private AudioSource _ambientAudioS;

		public IEnumerator init(GameController gameController){
			
			QuestController.instance ().worldController = this;
			_gameController = gameController;
			// The true argument includes rooms that start inactive.
			_rooms = GetComponentsInChildren<Room1>(true);
			foreach (Room1 itemRoom in _rooms) {
				yield return StartCoroutine(itemRoom.init(this));
			}
			// Every room is hidden after setup; completeLoadedWorld then shows only the current
			// one.
			foreach (Room1 itemRoom in _rooms) {
				itemRoom.gameObject.SetActive (false);
			}

			if(transform.FindChild("ItemsReferencia") != null){
				_itemsWorld = transform.FindChild("ItemsReferencia").GetComponentsInChildren<TownNPC>();
			}

			_moveCameraTown = _mainCamera.GetComponent<MoveCamereTown> ();
			_musicAudioS = _mainCamera.GetComponent<AudioSource>();
			// Only direct children of the camera are checked; the first one with an AudioSource
			// becomes the ambient source.
			foreach(Transform item in _mainCamera.transform){
				if(item.GetComponent<AudioSource>() != null){
					_ambientAudioS = item.GetComponent<AudioSource>();
					break;
				}
			}

			_player = _gameController.player.GetComponent<Player> ();
			_player.modeTown = true;
		}

		private System.Action _callback;
	
		private IEnumerator InitRooms(){
			foreach(Room1 itemRoom in _rooms){
				itemRoom.init(this);
				itemRoom.gameObject.SetActive(false);
				yield return new WaitForSeconds(0.01667f);
			}
			if(_callback != null){ 
				_callback();
			}
		}

		/// <summary>
		/// In town, the room named by currentRoomName becomes current; otherwise the inspector
		/// value is kept. Jumping is allowed only if activePlayerJump is set and the room allows
		/// it, so activePlayerJump true with a no-jump room gives false.
		/// </summary>
		public void completeLoadedWorld(){
			Debug.Log("<color=yellow>COMPLETED WORLD FUNCTION</color>");
			bool roomForbidsJump = false;
			if (_gameController.isTown) {
				foreach (Room1 itemRoom in _rooms) {
					if (currentRoomName == itemRoom.name) {
						currentRoom = itemRoom;
						if (currentRoom.playerCanJump == false) {
							_player.canJump = false;
							roomForbidsJump = true;
						}

						break;
					}
				}
			}
			// Resets the local x and y to 0, using the world z value.
			currentRoom.transform.localPosition = new Vector3(0,0 ,currentRoom.transform.position.z);
			currentRoom.gameObject.SetActive (true);

			_player.currentTypeOfStep = currentRoom.roomStep;

			if (playerFlip == PlayerFlip.LEFT) {
				_player.setFlip ();
			}
			_player.setCanMove (activePlayerMovement);
			_player.canJump = activePlayerJump && !roomForbidsJump;
			_player.rigibody.bodyType = RigidbodyType2D.Dynamic;

			GetComponent<StartTown> ().init (); 
			QuestController.instance().checkObjetiveChangeScene(GameController.beforeScene);
			GameController.numQuestLevel = 0;

			// The active scene's build index is saved. specialConditionTown2_2 adds one and is
			// then cleared, so it applies once: build index 5 is saved as 6.
			int valueToSave = SceneManager.GetActiveScene ().buildIndex;
			if (GameController.instance.specialConditionTown2_2) {
				Debug.Log ("WorldController specialConditionTown2_2");
				valueToSave++;
				GameController.instance.specialConditionTown2_2 = false;
			}
				
			GlobalValues.set (ConstValues.CURRENT_SCENE, valueToSave); 
			GameController.instance.saveAdvancePlayerAndTown(GameController.instance.completeSaveGeneric);
		}

		public string currentRoomName{
			get {
				return _currentRoomName;
			}
			set {
				_currentRoomName = value;
			}
		}

		/// <summary>
		/// Invariant culture keeps a '.' decimal point whatever the system locale, and the booleans
		/// are lowercased to true or false. A missing music or ambient clip is written as the
		/// string "null". The object opened here stays open for the rooms and items and is closed
		/// at the end.
		/// </summary>
		public string data(){
			string data;
			if (_ambientAudioS.clip != null) {
				data = string.Format (System.Globalization.CultureInfo.InvariantCulture, "\"{0}\": {{\"currentRoom\": \"{1}\", \"cameraHorizontal\": {2}, \"cameraVertical\": {3} , \"cameraPosX\": {4} , \"cameraPosY\": {5}, \"music\": \"{6}\" , \"ambientSound\": \"{7}\" ,", 
					name, currentRoom.name, _moveCameraTown.isHorizontal.ToString().ToLower(), _moveCameraTown.isVertical.ToString().ToLower(), _gameController.mainCamera.transform.position.x, _gameController.mainCamera.transform.position.y, _musicAudioS.clip ==  null ? "null" : _musicAudioS.clip.name, _ambientAudioS.clip.name);
			} else {
				data = string.Format (System.Globalization.CultureInfo.InvariantCulture, "\"{0}\": {{\"currentRoom\": \"{1}\", \"cameraHorizontal\": {2}, \"cameraVertical\": {3} , \"cameraPosX\": {4} , \"cameraPosY\": {5}, \"music\": \"{6}\" , \"ambientSound\": \"{7}\" ,", 
					name, currentRoom.name, _moveCameraTown.isHorizontal.ToString().ToLower(), _moveCameraTown.isVertical.ToString().ToLower(), _gameController.mainCamera.transform.position.x, _gameController.mainCamera.transform.position.y, _musicAudioS.clip ==  null ? "null" : _musicAudioS.clip.name, "null");
			}

			if (_rooms.Length != 0) {
				data += _rooms[0].data();
			}
			
			if (_rooms.Length > 1) {
				for (int a = 1; a < _rooms.Length; a++) {
					data += ",";
					data += _rooms[a].data();
				}
			}

			// Adds a nested ItemsReferencia object that records each item's parent name and local
			// x and y.
			if(_itemsWorld != null && _itemsWorld.Length != 0){
				data += string.Format(System.Globalization.CultureInfo.InvariantCulture, ", \"ItemsReferencia\": {{ \"{0}\": {{ \"parent\": \"{1}\", \"positionX\": {2}, \"positionY\": {3}}}",
					_itemsWorld[0].name, _itemsWorld[0].transform.parent.name, _itemsWorld[0].transform.localPosition.x, _itemsWorld[0].transform.localPosition.y);
				if (_itemsWorld.Length > 1) {
					for (int a = 1; a < _itemsWorld.Length; a++) {
						data += ",";
						data += string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"{0}\": {{ \"parent\": \"{1}\", \"positionX\": {2}, \"positionY\": {3}}}",
					_itemsWorld[a].name, _itemsWorld[a].transform.parent.name, _itemsWorld[a].transform.localPosition.x, _itemsWorld[a].transform.localPosition.y);
					}
				}
				data += "}";
			}

			data += "}";
			return data;
		}

		/// <summary>
		/// Returns the internal array itself, so changes to its elements affect this controller.
		/// </summary>
		public Room1[] getRooms(){
			return _rooms;
		}

		public TownNPC[] getItemsWorld(){
			return _itemsWorld;
		}

		public MoveCamereTown moveCameraTown {
			get {
				return _moveCameraTown;
			}
		}

	}
}
