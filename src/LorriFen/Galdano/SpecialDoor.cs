/*
 * Lets the player leave through a door by holding a button inside its trigger. Update polls button
 * 4 through Control, and holdButton starts a 1.5 s square progress on ProcessButtons. When the
 * progress completes, gotoRoom locks the player and fades out, and completeFade loads the Start
 * scene. Leaving the trigger during the hold cancels the progress.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class SpecialDoor : MonoBehaviour {
	
	private Control _control;
    private ProcessButtons _processButtons;
    private GameController _gameController;
    private Player _playerComponent;
    private Fade _fade;
	private bool _isInCollider;
    private bool _isProccess;
    
    void Start () {
     	_control = new Control();
    	_gameController = GameController.instance;
    	_playerComponent = _gameController.player.GetComponent<Player>();    	
    	_processButtons = _playerComponent.processButtons;    
    	_fade = Camera.main.GetComponent<Fade>();	
    }
    
    void OnTriggerEnter2D(Collider2D col){
    	if(col.tag == "Player"){
    		_isInCollider = true;
    	}    	
    }
    
    void OnTriggerExit2D(Collider2D col){
    	if(col.tag == "Player"){
    		_isInCollider = false;
    	}    	
    }
    
    private void holdButton(string message){    	
    	_isProccess = true;    
    	// iniciamos el evento de avance
    	_processButtons.playSquareProcess(1.5f,gotoRoom);
    }
    
    private void gotoRoom(){
    	Debug.Log("<color=lime>------------ Enter Special Door ---------------</color>");
		_playerComponent.setCanMove(false);
		_fade.startFade(false,10f,0.1f,completeFade,null);
    }
    
    private void completeFade(){
    	Application.LoadLevel("Start");
    }
        
    private void cancelButton(string message){
    	_isProccess = false;		
    	_processButtons.cancelAnimations();
    }

    // Update is called once per frame
    void Update () {
   		if(_isInCollider){
	    	_control.detectButtonDown(4,holdButton,false);
		}
    	// _isProccess is cleared only by cancelButton, so the cancel runs once per exit after a
    	// hold has started.
    	if(!_isInCollider && _isProccess){
    		cancelButton(string.Empty);
    	}
    }
}
}
