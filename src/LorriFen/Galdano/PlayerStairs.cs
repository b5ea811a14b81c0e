using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Each stairs trigger has a TypeOfStairs. Entering sets _isEnter, and while it is true, Update
	/// reads the player's input and dispatches to the action for that type. The actions switch the
	/// player between normal and stairs movement through mixMove with vel as the speed, and show or
	/// hide stair objects. Vertical input beyond ±0.5 counts as a deliberate press. Inside that
	/// band, most actions either keep their last state or fall back to normal movement.
	/// </summary>
	public class PlayerStairs : MonoBehaviour
	{

		public enum TypeOfStairs
		{
			UP,
			DONW,
			UP_DOWN,
			DEACTIVE,
			BOTH,
			DOWN_DEACTIVE}
		;

		private float
			_inputX;

		private float
			_inputY;

		private bool
			_isEnter;

		private bool
			_isAction;

		private bool _upCan;

		private Quaternion _upStair;

		private Quaternion _downStair;

		private Player _playerTown;

		/// <summary>
		/// Speed passed to mixMove. BOTH passes it negated for the downward direction.
		/// </summary>
		public float vel=1f;
		public TypeOfStairs typeStair;
		public bool isEnd;
		public Transform componetStairs;
		public Transform componetStairsBothDown;
		public List<GameObject> listStairs;


		public bool isEnter {
			get{
				return _isEnter;

			}
			set{ _isEnter = value; }

		}

		void Start ()
		{
			_playerTown = FindObjectOfType<Player> ();
			_upStair=Quaternion.Euler(0,0,37);
			_downStair=Quaternion.Euler(0,0,-37);
			_isEnter = false;
			
		}

		void OnTriggerEnter2D (Collider2D col)
		{

			if (col.gameObject.tag == "Player") {

				switch (typeStair) {
				case TypeOfStairs.UP:
					// At a non-end UP trigger, the player is put back on normal movement with the
					// stairs hidden. _isAction is cleared so the next up press can start climbing.
					if (!isEnd) {
						_isAction = false;

						componetStairs.gameObject.SetActive (false);
						_playerTown.mixMove (false, vel);
						_isEnter = true;

					}


					break;
				case TypeOfStairs.DONW:
					_isEnter=true;

					break;
				case TypeOfStairs.UP_DOWN:

					_playerTown.mixMove (false, vel);

					_isEnter = true;
					break;
				case TypeOfStairs.DEACTIVE:
					// DEACTIVE only hides every object in listStairs. It leaves _isEnter
					// untouched, and Update has no action for it.
					for(int a=0;a<listStairs.Count;a++){
						listStairs[a].SetActive(false);
					}
					break;
				case TypeOfStairs.BOTH:
					_isEnter=true;
					break;
				case TypeOfStairs.DOWN_DEACTIVE:
					_isEnter=true;
					break;
				}

			

			}



		}

		void OnTriggerExit2D (Collider2D col)
		{
			if (col.gameObject.tag == "Player") {

				switch (typeStair) {
				case TypeOfStairs.UP:
					_isEnter=false;
					break;
				case TypeOfStairs.DONW:
					// Leaving a DONW trigger keeps _isEnter true. DONW has no action in
					// selectStairsAction, so Update only keeps reading input.
					_isEnter=true;

					break;
				case TypeOfStairs.UP_DOWN:
					_isEnter = false;
			
					break;
				case TypeOfStairs.BOTH:
					_isEnter=false;
					break;
				case TypeOfStairs.DOWN_DEACTIVE:
					_isEnter=false;
					break;
				}
				
				
				
			}
		}

		void OnTriggerStay2D (Collider2D col)
		{
		




		}

		void Update ()
		{
			if (_isEnter) {
			

				_inputX = _playerTown.inputX;
				_inputY = _playerTown.inputY;

				selectStairsAction ();
			}
		}

		void selectStairsAction ()
		{
			switch (typeStair) {
			case TypeOfStairs.UP:
				doActionUp ();

				break;
			case TypeOfStairs.DONW:
				
				break;
			case TypeOfStairs.UP_DOWN:
				doActionUpDown ();
				break;
			case TypeOfStairs.BOTH:
				doActionUpDownBoth();
				break;
			case TypeOfStairs.DOWN_DEACTIVE:
				doActionDownDeactive();
				break;
			}


		}

		/// <summary>
		/// Uses hysteresis: input above 0.5 starts climbing and shows the stairs, and input below
		/// -0.5 stops it. Anything in between keeps the current mode.
		/// </summary>
		void doActionUp ()
		{
			if (!_isAction) {

				if (_inputY > 0.5f) {
					_isAction = true;
					componetStairs.gameObject.SetActive (true);
					_playerTown.mixMove (true, vel);

	
				}

			} else {

				if (_inputY < -0.5f) {
					_isAction = false;
					componetStairs.gameObject.SetActive (false);
					_playerTown.mixMove (false,vel);
				}


			}



		}

		void doActionUpDown(){

			// Below -0.5, the player uses stairs movement. Any other input, including none,
			// switches back to normal movement every frame.
			if(_inputY<-0.5){
				_playerTown.mixMove (true, vel);
			} else{
				_playerTown.mixMove (false,vel);
			}



		}

		void doActionUpDownBoth(){
			
			// Down input moves along the lower stairs at -vel and up input along the upper ones at
			// +vel. Input inside ±0.5 changes nothing, so the last chosen stairs stay active.
			if(_inputY<-0.5){
				_playerTown.mixMove (true, -vel);
				componetStairs.gameObject.SetActive(false);
				componetStairsBothDown.gameObject.SetActive(true);
			} else if(_inputY>0.5){
				_playerTown.mixMove (true, vel);
				componetStairsBothDown.gameObject.SetActive(false);
				componetStairs.gameObject.SetActive(true);
			}
			
			
			
		}

		void doActionDownDeactive(){
			
			// Holding down switches to stairs movement and hides every object in listStairs.
			// Releasing restores normal movement and shows them again.
			if(_inputY<-0.5){
				_playerTown.mixMove (true, vel);
				for(int a=0;a<listStairs.Count;a++){
					listStairs[a].SetActive(false);
				}
			} else{
				_playerTown.mixMove (false,vel);
				for(int a=0;a<listStairs.Count;a++){
					listStairs[a].SetActive(true);
				}
			}
			
			
			
		}


	}
}
