/*
 * While the player is inside this trigger, speed drops to 0.25 and jumping is disabled; leaving
 * restores speed 4 and jumping. The first entry switches the music, and the first exit with player
 * x above 10300 zooms the town camera to a fixed point and stops it following either axis. The
 * flags make both of these one-time actions.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class WalkZone : MonoBehaviour {

		public MusicEventController musicEvent;
		private Player _player;
		private MoveCamereTown _cameraTown;
		private Vector3 _targetPosition;
		bool _wasExit;
		bool enterWalk;

		void Start () {
			_player = FindObjectOfType<Player> ();
			_cameraTown =Camera.main.GetComponent<MoveCamereTown> ();
			_targetPosition= new Vector3 (11382f, 0f, 0);
			enterWalk = false;
		}

		void OnTriggerEnter2D(Collider2D col) {
			
			if(col.tag == "Player") {
				_player.changeSpeed (0.25f);
				_player.canJump = false;
				if (!enterWalk) {
					enterWalk = true;
					musicEvent.changeMusic ("CutTheHead");
				}
			}
		}
		void OnTriggerExit2D(Collider2D col) {

			if(col.tag == "Player") {
				_player.changeSpeed (4f);
				_player.canJump = true;
				if (_player.transform.position.x > 10300f && !_wasExit) {
					_cameraTown.zoomToPointEffect (_targetPosition, _targetPosition, 0.5f, 0.1f, 0.5f, false, false, false);
					_cameraTown.isVertical = _cameraTown.isHorizontal = false;
					_wasExit = true;
				}
			}
		}
	}
}
