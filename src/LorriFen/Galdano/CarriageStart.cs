/*
 * Drives the carriage ride through the town. functionInit starts an opening coroutine that moves
 * the carriage, opens the drawbridge and seats the player inside. After that, Update moves the
 * carriage each frame at a speed set by the current StateCarriage, while one button press steps
 * the speed up. Invoke timers step it back down every 3 seconds. Named trigger colliders stop the
 * carriage for a soldier conversation, zoom the camera on the castle, force a slowdown, or end the
 * ride with a fade into the party area.
 */
using UnityEngine;
using System.Collections;



namespace LorriFen.Galdano
{
	public class CarriageStart : MonoBehaviour
	{
		/// <summary>
		/// Speed tiers for the ride; _velHaimrik is set to match each tier and is multiplied by 3
		/// in Update, so WALK at 60 moves 180 units per second.
		/// </summary>
		public enum StateCarriage
		{
			IDLE,
			WALK,
			TROT,
			RUN


		}

		private GameController _gameController;
		private Player _playerComponent;
		private SkinManager _skin;
		private GameObject _carriageParent;
		private Control _control;
		private MoveCamereTown _moveCamera;
		private Fade _fade;

		public Animator carriageAnim;
		public Transform newParent;
		public ConversationController _conversation;
		public GameObject colBlock;
		public Animator cageEnter;
		public Animator entranceAnim;
		public GameObject spriteF;
		public Light ditrectionalLight;
		public GameObject[] filter;

		private bool _haimrikSit;
		/// <summary>
		/// Set when the opening coroutine finishes; Update moves nothing until then.
		/// </summary>
		private bool finishCorrutine;
		private bool hitSoldier;
		private bool isInConversation;
		/// <summary>
		/// Once the party trigger fires, this stops Update from moving the carriage any further.
		/// </summary>
		private bool _isOver;
		/// <summary>
		/// True while the castle zoom runs, so Update does not end the conversation state before
		/// afterZoom does.
		/// </summary>
		private bool _isInZoom;
		private float _velHaimrik;
		private float _disPos;


		private StateCarriage _stateCarriage;

		/// <summary>
		/// Cleared by the EventChangeState trigger, after which button presses no longer speed the
		/// carriage up.
		/// </summary>
		private bool _canChange=true;



		void Start ()
		{
			_gameController = GameController.instance;
			_playerComponent = _gameController.player.GetComponent<Player> ();
			_skin = _gameController.player.GetComponentInChildren<SkinManager> ();
			_carriageParent = carriageAnim.transform.parent.gameObject;

			_control = new Control ();
			_moveCamera = Camera.main.GetComponent<MoveCamereTown> ();
			_fade = Camera.main.GetComponent<Fade> ();



		
		}

		/// <summary>
		/// Starting point of the ride: flags the skin through changeValidate and then runs the
		/// opening coroutine.
		/// </summary>
		public void functionInit ()
		{
			_skin.changeValidate (true);
			StartCoroutine (corroutinaInit ());


		}

		IEnumerator corroutinaInit ()
		{

			_playerComponent.setCanMove (false);



			float _initPosX = _carriageParent.transform.position.x;
			float _vel = 60f;
			carriageAnim.Play("Carruage_walk");

			entranceAnim.Play("DrawBridge_Opening");

			// 3000 units at 60*3 = 180 units per second, about 16.7 s. Past 2250 the player is
			// seated and reparented on every remaining frame, not only once.
			while (_carriageParent.transform.position.x < _initPosX + 3000) {
				var _dis = _carriageParent.transform.position.x + _vel*3 * Time.deltaTime;
				_carriageParent.transform.position = new Vector3 (_dis, _carriageParent.transform.position.y, _carriageParent.transform.position.z);
				if (_carriageParent.transform.position.x > _initPosX + 2250) {
					
					// setFlip is called only when the player faces left, so the player ends up
					// facing the direction the carriage moves.
					if (_playerComponent.isLeft) {
						_playerComponent.setFlip ();
						_moveCamera.isHorizontal = true;
			
					}
					_playerComponent.rigibody.isKinematic = true;
					_playerComponent.animationManager.play ("Haimrik_seatedIdle");
					_haimrikSit = true;
					_playerComponent.transform.parent = newParent;
					_playerComponent.transform.localPosition = new Vector3 (1.35f, .66f, 0);

				}

				yield return new WaitForEndOfFrame ();
			}

			spriteF.SetActive (true);

			// Hands movement over to Update at WALK speed.
			finishCorrutine = true;
			_stateCarriage = StateCarriage.WALK;

			_velHaimrik = 40;

		}

		void OnTriggerEnter2D (Collider2D collider)
		{
			// The soldier stop happens only once; isInConversation makes Update stop moving the
			// carriage until the conversation releases the player.
			if (collider.name == "EventSoldier" && !hitSoldier ) {
				isInConversation = true;
				hitSoldier = true;


				_conversation.canShowConversationEvent = true;
				_conversation.showConversation (string.Empty);
				carriageAnim.Play("Carruage_idle");
				_velHaimrik = 0;
				_stateCarriage = StateCarriage.IDLE;
				cageEnter.Play("CastleGateOpening");

			} else if (collider.name == "EventEnterParty"  ) {
				_isOver = true;
				_stateCarriage = StateCarriage.IDLE;
				_velHaimrik = 0;
				carriageAnim.Play ("Carruage_idle");
				_playerComponent.transform.parent = null;
				// After unparenting, the scale is set directly to 100 on each axis, since the
				// carriage parent's scale no longer applies.
				_playerComponent.transform.localScale=new Vector3(100,100,100);

				_fade.startFade (false, 3, 0.1f, afterFade);


			} else if(collider.name == "EventEnterSeeCastle"){
				isInConversation = true;
				_isInZoom = true;
				_moveCamera.isHorizontal = false;
				_moveCamera.zoomToZ (new Vector3 (21874, 336, -550), 1.5f, 2f, 1.5f, true, afterZoom);

			} else if(collider.name=="EventChangeState"){
				_canChange=false;
				
				previousState();
				Invoke("previousState",2.0f);
				
			}
		}

		void changeStateForce(){
			previousState();
		}

		/// <summary>
		/// Callback of the party fade-out: restores physics and idle, moves the camera and player
		/// to the party area, swaps filter[0] for filter[1], then fades in with walkHaimrik as the
		/// next step.
		/// </summary>
		void afterFade ()
		{


			_playerComponent.rigibody.isKinematic = false;
			_playerComponent.animationManager.play ("Idle");
			_moveCamera.cancelAll ();
			_moveCamera.leftLimit = 24700;

			_moveCamera.transform.position = new Vector3 (24700, 0, 0);

           
           
           _playerComponent.transform.position = new Vector3 (23793, -410, _playerComponent.transform.position.z);

            ditrectionalLight.intensity = 0.9f;
			filter [0].SetActive (false);
			filter [1].SetActive (true);

			_fade.startFade (true, 3, 0.1f, walkHaimrik);
			_moveCamera.isHorizontal = true; 

		}

		/// <summary>
		/// Zoom callback: resumes travel at WALK speed. The trot animation is played here although
		/// the state is WALK.
		/// </summary>
		private void afterZoom ()
		{
			_playerComponent.setCanMove (false);
			isInConversation = false;
			_haimrikSit = false;
			carriageAnim.Play ("Carruage_trot");
			_stateCarriage = StateCarriage.WALK;
			_velHaimrik = 60;
			_moveCamera.isHorizontal = true;

			_isInZoom = false;



		}

		/// <summary>
		/// Final step of the ride: the player walks freely and colBlock is switched on.
		/// </summary>
		void walkHaimrik ()
		{
			_playerComponent.setCanMove (true);
			colBlock.SetActive (true);
		}

		/// <summary>
		/// Steps one tier up from IDLE to RUN, with RUN unchanged, and schedules a step down 3 s
		/// later. CancelInvoke first removes any pending step-down, so repeated calls keep the
		/// carriage fast.
		/// </summary>
		void nextState (string messsage)
		{
			CancelInvoke ();

			switch (_stateCarriage) {
			case StateCarriage.IDLE:
				carriageAnim.Play ("Carruage_walk");
				_stateCarriage = StateCarriage.WALK;
				_velHaimrik = 60;
				break;
			case StateCarriage.WALK:
				carriageAnim.Play ("Carruage_trot");
				_stateCarriage = StateCarriage.TROT;
				_velHaimrik = 90;
				break;
			case StateCarriage.TROT:
				carriageAnim.Play ("Carruage_run");
				_stateCarriage = StateCarriage.RUN;
				_velHaimrik = 180;
				break;
			case StateCarriage.RUN:

				break;
			}
			Invoke ("previousState", 3.0f);
		}

		/// <summary>
		/// Button handler used by Update: steps WALK to TROT and TROT to RUN, leaves IDLE and RUN
		/// unchanged, and restarts the 3 s step-down timer.
		/// </summary>
		void nextStateRun (string messsage)
		{
			CancelInvoke ();
			// The first press hides spriteF and the player's tutorial object.
			if (spriteF.activeInHierarchy) {
				spriteF.SetActive (false);
				_playerComponent.tutorialDetector.tutorial.SetActive (false);
			}
			
			switch (_stateCarriage) {

			case StateCarriage.WALK:
				carriageAnim.Play ("Carruage_trot");
				_stateCarriage = StateCarriage.TROT;
				_velHaimrik = 90;
				break;
			case StateCarriage.TROT:
				carriageAnim.Play ("Carruage_run");
				_stateCarriage = StateCarriage.RUN;
				_velHaimrik = 190;
				break;

			}
			Invoke ("previousState", 3.0f);
		
		}


		/// <summary>
		/// Steps one tier down and reschedules itself every 3 s until WALK is reached. IDLE and
		/// WALK are left as they are, so the chain stops there. For example, RUN becomes TROT, then
		/// WALK 3 s later.
		/// </summary>
		void previousState ()
		{
			CancelInvoke ();
			switch (_stateCarriage) {
			case StateCarriage.IDLE:
			
				break;
			case StateCarriage.WALK:
			

				break;
			case StateCarriage.TROT:
				carriageAnim.Play ("Carruage_walk");

				_stateCarriage = StateCarriage.WALK;
				_velHaimrik = 60;
				Invoke ("previousState", 3.0f);
				break;
			case StateCarriage.RUN:
				carriageAnim.Play ("Carruage_trot");
				_stateCarriage = StateCarriage.TROT;
				_velHaimrik = 90;
				Invoke ("previousState", 3.0f);
				break;

			}
		}




		void Update ()
		{
			if (finishCorrutine && !_isOver) {
				
				if (!isInConversation) {
					if(_canChange){
						_control.detectButtonDown (4, nextStateRun, false);
					}

					// Moves the carriage by _velHaimrik * 3 units per second, scaled by frame
					// time.
					_disPos = _carriageParent.transform.position.x + _velHaimrik*3 * Time.deltaTime;
					_carriageParent.transform.position = new Vector3 (_disPos, _carriageParent.transform.position.y, _carriageParent.transform.position.z);

				} else if (_playerComponent.canMove || (!_conversation.conversationUI.imagenText.activeInHierarchy && !_isInZoom)) {

					_playerComponent.setCanMove (false);
					_playerComponent.animationManager.play ("Haimrik_seatedIdle");

					isInConversation = false;
					carriageAnim.Play ("Carruage_walk");
					_stateCarriage = StateCarriage.WALK;
					_velHaimrik = 60;

				}

			}

		}

	}
}
