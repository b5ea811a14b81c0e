/*
 * Shows, hides and tilts a stairs object depending on which trigger (idCol) the player touches and
 * on the player's vertical input, cached from the Player every frame. _isEnter acts as a latch:
 * once a trigger acts, it waits for the player to leave before acting again. Tilts use fixed
 * rotations of +37 or -37 degrees around z.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class DetectPlayerToStairs : MonoBehaviour
	{

		private bool _isUp;

		public Transform componetStairs;

		public BoxCollider2D floorHide;

		private Quaternion _upStair;

		private Quaternion _downStair;

		/// <summary>
		/// Selects the trigger's role: 1 toggles the stairs on each entry, 2 flips the tilt on
		/// entry, and 3 and 4 react to vertical input while the player stays inside.
		/// </summary>
		public int idCol;

		private float _inputX;

		private float _inputY;
		private bool _isEnter = true;
		private Player _playerTown;
		public bool canRotate;
		private bool _upCan;

		public bool isUp {
			get {
				return _isUp;
			}
			set {
				_isUp = value; 
			}
		}

		void Start ()
		{
			_playerTown = FindObjectOfType<Player> ();
			_upStair=Quaternion.Euler(0,0,37);
			_downStair=Quaternion.Euler(0,0,-37);
		}

		void OnTriggerEnter2D (Collider2D col)
		{
			
			
			if (col.gameObject.name == "Player" && idCol == 2 && _isEnter) {

				// Checks the quaternion's z component, which is positive for the +37 degree up
				// tilt. So an up-tilted stairs is switched to down, and any other tilt to up with
				// the hidden floor collider turned off.
				if (componetStairs.localRotation.z > 0) {
					componetStairs.localRotation = _downStair;
					componetStairs.gameObject.SetActive (true);
					_isEnter = false;
				} else{
					componetStairs.localRotation = _upStair;
					componetStairs.gameObject.SetActive (true);
					floorHide.enabled = false;
					_isEnter = false;
				}
				

			
			} else if (idCol == 1 && _isEnter) {
				// _upCan starts false, so the first entry shows the stairs, the next hides them,
				// and so on.
				componetStairs.gameObject.SetActive (!_upCan);


				_upCan = !_upCan;
				_isEnter = false;
			} else {
				// A rejected entry re-arms the latch, so the next entry can act.
				_isEnter = true;
			}
		}

		void OnTriggerExit2D (Collider2D col)
		{
			if (col.gameObject.name == "Player" && idCol == 2 && !_isEnter) {
				_isEnter = true;

			}

			if (col.gameObject.name == "Player" && idCol == 1 && !_isEnter) {
				_isEnter = true;
			}
		}

		void OnTriggerStay2D (Collider2D col)
		{
			if (col.gameObject.name == "Player" && _isEnter == true) {
				switch (idCol) {
				case 1:

					break;
				case 2:

					break;
				case 3:

					// Down input while inside tilts the stairs up, shows them and disables
					// floorHide. Otherwise the stairs stay hidden and the floor collider stays on.
					if (_inputY < 0) {
						componetStairs.localRotation = _upStair;
						componetStairs.gameObject.SetActive (true);
						floorHide.enabled = false;
						_isEnter = false;
					} else {
						componetStairs.gameObject.SetActive (false);
						floorHide.enabled = true;
					}
				
					break;

				case 4:
					if (_inputY > 0) {
						componetStairs.gameObject.SetActive (true);
						_isEnter = false;
					} else {
						componetStairs.gameObject.SetActive (false);
					}
				
					break;
				}
			}
		}

		void Update ()
		{
			_inputX = _playerTown.inputX;
			_inputY = _playerTown.inputY;

		}
	}
}
