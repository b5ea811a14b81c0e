/*
 * A town room that holds its doors, camera mode, audio and the player rules that Door applies on
 * entry. init wires each door to this room and runs every child TownNPC's init coroutine, one
 * after another. changePosRoom sets MoveCamereTown for the room's camera mode and places the
 * camera relative to the player. data writes the room's NPCs as a JSON-style fragment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

namespace LorriFen.Galdano{
	public class Room1 : MonoBehaviour {

		public enum RoomType{
			Indoor,
			Outdoor
		}
		public enum RoomId{
			GaldanoHouse,
			TownStreets,
			BarFirstFloor,
			BarBasement,
			TownCave,
			ClothesStore,
			Jewelry,
			Library
		}

		public RoomType roomType;
		public RoomId roomId;

		public List<Door> listDoor;
		public CameraRoomType cameraType;
		public bool BlockChangePlayer;
		public bool blockPlayer;
		public bool playerCanJump;
		public AudioClip soundRoom;
		public AudioClip ambientSoundRoom;
		public AudioSource audioSourceAmbient;
		public bool soundLoop;
		/// <summary>
		/// Copied into the camera's indexLimitRight whenever the room is entered.
		/// </summary>
		public int indexRightLimit;
		public typeOfStep roomStep;

		private TownNPC[] _townNPC;

		private MoveCamereTown _camera;

		/// <summary>
		/// The room is activated for the NPC setup because Unity cannot start coroutines on an
		/// inactive GameObject. Its original active state is restored afterwards. The true argument
		/// also collects inactive NPCs.
		/// </summary>
		public IEnumerator init(WorldController worldController){
			_camera = Camera.main.GetComponent<MoveCamereTown> ();
			for (int a = 0; a < listDoor.Count; a++) {
				listDoor[a].init (this, worldController);
			}
			_townNPC = GetComponentsInChildren<TownNPC> (true);
			bool enabled = gameObject.activeSelf;
			gameObject.SetActive (true);
			foreach(TownNPC itemTownNPC in _townNPC){
				yield return StartCoroutine(itemTownNPC.init(this));
			}
			gameObject.SetActive (enabled);
		}

		public enum CameraRoomType{
			STATIC,
			VERTICAL,
			DYNAMIC,
			HORIZONTAL
		};

		/// <summary>
		/// Must run after the player has been moved into the room, because the HORIZONTAL and
		/// VERTICAL cases read the player's position.
		/// </summary>
		public void changePosRoom(GameObject player){
			_camera.indexLimitRight = indexRightLimit;

			switch (cameraType) {
			case CameraRoomType.DYNAMIC:
				_camera.isHorizontal = true;
				_camera.isVertical = true;
				break;
			case CameraRoomType.STATIC:
				_camera.isHorizontal = false;
				_camera.isVertical = false;
				_camera.transform.position = Vector3.zero;
				break;
			case CameraRoomType.HORIZONTAL:
				_camera.isHorizontal = true;
				_camera.isVertical = false;
				Vector3 temPos = new Vector3 ();
				temPos.y = 0;
				// The player's x plus 570 is compared with each camera limit plus 300. For
				// example, with leftLimit 0, right limit 2000 and player x 500: 1070 lies between
				// 300 and 2300, so the camera x becomes 500. At player x 2000, 2570 exceeds 2300,
				// so the camera x becomes 1430.
				if (player.transform.position.x + 570f > _camera.leftLimit + 300f) {
					if (player.transform.position.x + 570f < _camera.getRightLimit () + 300f) {
						temPos.x = player.transform.position.x;
						_camera.transform.position = temPos;
					} else {
						if (player.transform.position.x + 570f > _camera.getRightLimit () + 300f) {
							temPos.x = player.transform.position.x - 570f;
							_camera.transform.position = temPos;
						} else {
							temPos.x = player.transform.position.x + 570f;
							_camera.transform.position = temPos;
						}
					}
				} else {
					if (player.transform.position.x + 570f > _camera.getRightLimit () + 300f) {
						temPos.x = player.transform.position.x - 570f;
						_camera.transform.position = temPos;
					} else {
						temPos.x = player.transform.position.x + 570f;
						_camera.transform.position = temPos;
					}
				}
				break;
			case CameraRoomType.VERTICAL:
				_camera.isVertical = true;
				_camera.isHorizontal = false;
				Vector3 temp = new Vector3 ();
				temp.x = 0;
				// The camera follows the player's y above the threshold and is otherwise raised by
				// 570. For example, with downLimit 0 and player y -400, -400 + 570 = 170 is below
				// 300, so the camera y becomes 170.
				if (player.transform.position.y + 570f > _camera.downLimit + 300f) {
					temp.y = player.transform.position.y;
					_camera.transform.position = temp;
				} else {
					temp.y = player.transform.position.y + 570f;
					_camera.transform.position = temp;
				}
				break;
			}
            // The tutorial prompt is hidden on every room entry.
            player.GetComponent<Player>().tutorialDetector.tutorial.SetActive(false);
        }

		/// <summary>
		/// Produces "name": { npc, npc } with commas only between entries, or "name": {} when there
		/// are no NPCs. It relies on init having filled _townNPC.
		/// </summary>
		public string data(){
			string data = string.Format("\"{0}\": {{", name);
			if (_townNPC.Length != 0) {
				data += _townNPC[0].data();
			}

			if (_townNPC.Length > 1) {
				for (int a = 1; a < _townNPC.Length; a++) {
					data += ",";
					data += _townNPC[a].data();
				}
			}			
			data += "}";
			return data;
		}

		public TownNPC[] getTownNPC(){
			return _townNPC;
		}
	}
}
