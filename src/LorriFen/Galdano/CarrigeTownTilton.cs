/*
 * Runs a scripted carriage sequence in town. functionInit switches music and camera, locks the
 * player, closes the drawbridge and hands this component to jesterEvent. startFinalCoroutine moves
 * the player to a fixed point and starts a fade, and only when the fade calls back does
 * corroutinaInit move the carriage's parent right in two legs. The first leg is a slow walk of
 * 3200 units during which the camera and then the player are attached to it. After a conversation,
 * and once the player can move again, comes a fast run of 10000 units. _isRun marks the run leg
 * for OnEnable and OnDisable.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
	
	public class CarrigeTownTilton : MonoBehaviour {

	
		
		
		private Player _playerComponent;
		private GameObject _carriageParent;
		private MoveCamereTown _moveCamera;
		private ConversationController _conversation;
		/// <summary>
		/// True only during the second, fast leg; OnDisable and OnEnable use it to stop and
		/// reposition a run that was cut off.
		/// </summary>
		private bool _isRun;
		private Fade _fade;

		public Animator carriageAnim;
		public Animator entranceAnim;
		public Transform newParentPlayer;
		public ChangeCameraTown secondCamera;
		public PushJester jesterEvent;
		public bool playerSit;

        public MusicEventController musicEvent;
        public GameObject smokeEffect;

        private WordEntitySounds _carriageSound;
        private WordEntitySounds _doorSound;
        // Use this for initialization
        void Start () {
		
			_playerComponent = FindObjectOfType<Player>();
			// Motion is applied to the Animator's parent, so everything under it, and later the
			// camera and player, moves together.
			_carriageParent = carriageAnim.transform.parent.gameObject;
			_moveCamera = Camera.main.GetComponent<MoveCamereTown>();
			_conversation =  GetComponent<ConversationController>();
			_fade = Camera.main.GetComponent<Fade>();
            _carriageSound = carriageAnim.GetComponent<WordEntitySounds>();
            _doorSound = entranceAnim.GetComponent<WordEntitySounds>();

        }
		
		public void functionInit(){
			Debug.Log("<color=red>---- ---- ---->SkipTown </color>");
            musicEvent.changeMusic("JesterEmpujar");
            _playerComponent.setCanMove(false);
            secondCamera.changeCamera(false);
			Debug.Log ("---->SkipTown "+GameController.skipStartTown);
			entranceAnim.Play("DrawBridge_closedIdle");
			jesterEvent.startAnim(null,this);
		}
		
		
		
		
		public void startFinalCoroutine(){
			_playerComponent.transform.position = new Vector3(125,-409,900);
			// The carriage only starts moving in afterFade, the callback of this fade.
			_fade.startFade(true, 3, 0.1f,afterFade);
			carriageAnim.Play("DrawBridge_closedIdle");
			
			_playerComponent.setCanMove(false);
		}
		
		void afterFade(){
			StartCoroutine(corroutinaInit());
		}
		
		private void OnEnable(){
			if(_isRun){
				// A run interrupted by disabling cannot resume, so the carriage is snapped to x
				// 11417, keeping y and z, and the flag is cleared.
				_carriageParent.transform.position = new Vector3(11417,_carriageParent.transform.position.y,_carriageParent.transform.position.z);
				_isRun = false;
			}

		}

		private void OnDisable(){
			if(_isRun){
				// Only the run leg stops coroutines here; OnEnable then repositions the carriage.
				StopAllCoroutines();
			}
		}

        private void moveCam(){
            // Called through Invoke 0.6 seconds after the walk begins; it activates every child of
            // smokeEffect.
            foreach (Transform child in smokeEffect.transform)
            {
                Debug.Log("<color=yellow>MOVE CAM: "+child.name+"</color>");
                child.gameObject.SetActive(true);
            }

            // Shakes the main camera by up to 2.5 units on x and y for 1 second.
            iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("x", 2.5f, "y", 2.5f,"time",1));

        }

        private IEnumerator corroutinaInit(){

   
			WaitForFixedUpdate waitFixedUpdate = new WaitForFixedUpdate();
			_playerComponent.setCanMove(false );
			float _initPosX =_carriageParent.transform.position.x;
			// Base speed. The walk leg multiplies it by 3 (240 units per second, about 13.3
			// seconds for 3200 units) and the run leg by 10 (800 units per second, 12.5 seconds
			// for 10000 units).
			float _vel = 80;
            carriageAnim.Play("Carruage_walk");

            _carriageSound.play(WordEntityState.CHASE, 0);
            _doorSound.play(WordEntityState.APPEAR, 0);
            entranceAnim.Play("DrawBridge_Opening");

            Invoke("moveCam", 0.6f);

			float _dis;

            while (_carriageParent.transform.position.x < _initPosX+3200){
				_dis = _carriageParent.transform.position.x + _vel *3*Time.deltaTime;
				
				_carriageParent.transform.position = new Vector3(_dis, _carriageParent.transform.position.y,_carriageParent.transform.position.z); 
				
				// Past 1500 units the camera becomes a child of the carriage and follows it; the
				// assignment repeats every frame without effect.
				if(_carriageParent.transform.position.x >_initPosX +1500){
					
					_moveCamera.transform.parent = _carriageParent.transform;
				}
				
				// Past 2350 units, every frame: a left-facing player is flipped, physics is made
				// kinematic, the player is parented to newParentPlayer and, if playerSit, placed
				// at a fixed seat offset.
				if(_carriageParent.transform.position.x >_initPosX +2350){
					
					if(_playerComponent.isLeft){

						_playerComponent.setFlip();
						
						if(!playerSit){
							_playerComponent.animationManager.play("Walk", null);
						}
						
					}
					
					_playerComponent.rigibody.isKinematic =true;
					if(playerSit){
						
						_playerComponent.animationManager.play("Haimrik_seatedIdle", null);
					}
					
					_playerComponent.transform.parent = newParentPlayer;
					if(playerSit){
						_playerComponent.transform.localPosition = new Vector3(1.35f,0.660f,0);
					}
					
					
				}

                // One step per frame; scaling by Time.deltaTime keeps the speed independent of
                // frame rate.
                yield return new WaitForEndOfFrame();
				
				}
			
     
			
			// Detaches the player and restores physics before the conversation, so the player is
			// free when it ends.
			_playerComponent.transform.parent = null;
			_playerComponent.rigibody.isKinematic =false;
			_playerComponent.animationManager.play("Idle", null);
			_carriageSound.stopSound();
			
			carriageAnim.Play("Carruage_idle");

            musicEvent.changeMusic("LuegoEmpujar");
			
			entranceAnim.Play("DrawBridge");
			
			_moveCamera.transform.parent = null;
			
			 _moveCamera.isHorizontal =true;
			
			_conversation.canShowConversationEvent = true;
			_conversation.showConversation(string.Empty);
			
			
			
			
			// Holds the run leg until canMove becomes true again.
			while (!_playerComponent.canMove) {
				yield return new WaitForEndOfFrame();

			}
			
			
			// The run distance is measured from where the walk stopped.
			_initPosX =_carriageParent.transform.position.x;
			
			_isRun = true;
			
			_carriageSound.play(WordEntityState.CHASE, 1);

            carriageAnim.Play("Carruage_run");
			
			while (_carriageParent.transform.position.x < _initPosX+10000){
				_dis = _carriageParent.transform.position.x + _vel *10*Time.deltaTime;
				
				_carriageParent.transform.position = new Vector3(_dis, _carriageParent.transform.position.y,_carriageParent.transform.position.z);
	
	
				yield return new WaitForEndOfFrame();
			}
			// The flag is cleared so a later disable or enable does not stop coroutines or move
			// the carriage.
			_isRun = false;
			carriageAnim.Play("Carruage_idle");
			_carriageSound.stopSound();
		}
	
	}
}
