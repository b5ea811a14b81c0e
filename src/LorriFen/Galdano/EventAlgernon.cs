/*
 * Plays the procession that carries Algernon away. callAnim sets walking animations on the
 * executioner, Algernon, both soldiers and the snake, plays a sound and starts a camera zoom whose
 * callback locks the player. allObjects then moves right 550 units, the conversation opens, the
 * sound plays again, and the group continues to 900 units while the player is kept locked. Finally
 * the whole group is deactivated.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    public class EventAlgernon : MonoBehaviour {
    
		private Player _playerComponent;
		private float _initPos;
		private float _dis;
		private MoveCamereTown _cameraTown;
		private Animator _executonerAnim;
		private Animator _algernonAnim;
		private Animator _soldierFAnim;
		private Animator _soldierSAnim;
		
		public float velToMove;
		public GameObject allObjects;
		public GameObject executoner;
		public GameObject algernon;
		public GameObject soldierFirst;
		public GameObject soldierSecond;
		public ConversationController _conversation;
		public Animator snake;
    
		// Use this for initialization
		void Start () {
			_playerComponent= FindObjectOfType<Player>();
			
			// Baseline captured at Start; the 550 and 900 thresholds are offsets from it.
			_initPos = allObjects.transform.position.x;
			
			// Initialises the TownNPC on the conversation object with a null argument.
			_conversation.GetComponent<TownNPC>().init(null);
			
			_cameraTown = Camera.main.GetComponent<MoveCamereTown>();
			
			_executonerAnim = executoner.GetComponentInChildren<Animator>();
			_algernonAnim = algernon.GetComponentInChildren<Animator>();
			_soldierFAnim = soldierFirst.GetComponentInChildren<Animator>();
			_soldierSAnim = soldierSecond.GetComponentInChildren<Animator>();
		}
	
		
		public void callAnim(){
			
			StartCoroutine(moveToWord());
			
		}
		
		
		
		private IEnumerator moveToWord(){
			
			_executonerAnim.Play("Executoner_walk");
			_algernonAnim.Play("Algernon_Unconscious");
			_soldierFAnim.Play("SoldierReal_walkBack");
			_soldierSAnim.Play("SoldierReal_walkBack");
			snake.Play("Leofrick_walkHood");
			
			GetComponent<GenericAudioController>().playSound(0);
			
			_cameraTown.zoomToPointEffect(new Vector3(11500,0,0),_cameraTown.transform.position, 2,3.2f,2,true,false,true,afterZoom);
			
			while(allObjects.transform.position.x < _initPos+550){
				// Speed is velToMove times 2.7 per second; with velToMove 100 that is 270 units
				// per second, so the first 550 units take about 2 seconds.
				_dis = allObjects.transform.position.x + velToMove*2.7f*Time.deltaTime;
				
				// Assigning a Vector2 sets z to 0.
				allObjects.transform.position = new Vector2(_dis,allObjects.transform.position.y);
				
				
				yield return new WaitForEndOfFrame();
			}
			
			_conversation.canShowConversationEvent = true;
			
			_conversation.showConversation(string.Empty);

            GetComponent<GenericAudioController>().playSound(0);



            while (allObjects.transform.position.x < _initPos+900){
				
				// Any frame where canMove is true resets it, so the player stays locked until the
				// group disappears.
				if(_playerComponent.canMove){
					_playerComponent.setCanMove(false);
				}
				
				_dis = allObjects.transform.position.x + velToMove*2.7f*Time.deltaTime;
				allObjects.transform.position = new Vector2(_dis,allObjects.transform.position.y);
				
				yield return new WaitForEndOfFrame();
			}
			
			allObjects.SetActive(false);
			
			
		}
		
		
		private void afterZoom(){
			
			_playerComponent.setCanMove(false);
			
		}
	
	}
}
