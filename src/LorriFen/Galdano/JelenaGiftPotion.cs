/*
 * Runs a one-time scene when the player enters the trigger: a first conversation, then jelena
 * leaves her followers, walks up to the player, plays a bottle animation and opens a second
 * conversation. OnTriggerEnter2D starts WaitFinish, which waits for the first conversation to hand
 * control back before acting.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano{
public class JelenaGiftPotion : MonoBehaviour {

	/// <summary>
	/// Set on the first player entry so the scene never starts twice.
	/// </summary>
	private bool _isEnter;
	private Player _player;
	private GameController _gameController;
	private Animator _animJelena;
	
	public Transform jelena;
	public ConversationController firstConversation;
	public ConversationController secondConversation;
	public FollowPlayer[] tempJelFollow = new FollowPlayer[2];
	
    private void giftPotion(){
    	
	}
    
    void OnTriggerEnter2D(Collider2D other){
    	if(!_isEnter && other.tag =="Player"){
			_isEnter = true;
			firstConversation.canShowConversationEvent = true;
			firstConversation.showConversation(string.Empty);
			StartCoroutine(WaitFinish());
		}
	}
	
	private IEnumerator WaitFinish(){
		yield return new WaitForEndOfFrame();
		_gameController = GameController.instance;
		// References are resolved only here, one frame after the trigger fires.
		_player = _gameController.player.GetComponent<Player>();
		_animJelena = jelena.GetComponentInChildren<Animator>();
		while (!_player.canMove) {
			yield return new WaitForEndOfFrame();
		}
		_player.setCanMove(false);
		float distance = Mathf.Abs(_player.transform.position.x - jelena.position.x);
		// Forces the player to face right by making scale x positive and clearing isLeft.
		if(_player.isLeft){
			_player.transform.localScale = new Vector3(100,100,100);
			_player.isLeft = false;
		}
		//se desactiva el seguir a los personajes, para que pudiera caminar a haimrik
		for (int c = 0; c < tempJelFollow.Length; c++) {
			// Every entry of tempJelFollow must be assigned, because each one is dereferenced.
			tempJelFollow[c].JelenaFollow = false;
		}
		// Reparenting to the grandparent detaches jelena from her current parent, so the moves
		// below shift her alone.
		jelena.parent = jelena.transform.parent.parent;
		_animJelena.Play("JalennaAngryWalk");
    	_animJelena.speed = 0.5f;
    	// Walks jelena toward smaller x at 54 units per second, at half animation speed, until she
    	// is within 150 units of the player. If she already starts within 150, the loop is
    	// skipped.
    	while(distance > 150){
    		yield return new WaitForEndOfFrame();
    		float move = jelena.position.x - 54f * Time.deltaTime;
    		jelena.position = new Vector2(move, jelena.position.y);
    		distance = Mathf.Abs(_player.transform.position.x - jelena.position.x);
    	}	
    	_animJelena.Play("jelena_bottle");
    	yield return new WaitForSeconds(2f);
    	_animJelena.Play("jelena_sad");
    	_animJelena.speed = 1f;
    	secondConversation.canShowConversationEvent = true;
    	secondConversation.showConversation(string.Empty);		
	}		
}
}
