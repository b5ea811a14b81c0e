/*
 * Starts the final town sequence through finalEvent as soon as the player enters this trigger. It
 * also has a hold path: while _canCatch is true and nothing was caught, holding button 4 plays a
 * 1.5-second square progress animation, and when that completes, takeObject does the same hiding
 * and start. Unpausing or losing _canCatch cancels a hold that has not finished.
 */
using UnityEngine;


namespace LorriFen.Galdano{
public class EventKillCooper:MonoBehaviour{

	public InitFinalTown finalEvent;

	public GameObject tutorialCol;

	public GameObject limitCol;

	private GameObject _playerTown;

	private GameController _gameController;

	private Player _playerComponent;

	private System.Action _actionHoldButton;

	private Control _control;

	private ProcessButtons _processButtons;

	private bool _isProccess;

	private bool _isInCollider;

	private bool _canCatch;

	private bool _wasCatch;


	void Start(){
		_control=new Control();
		_gameController=GameController.instance;
		_playerComponent=_gameController.playerComponent;
		_processButtons=_playerComponent.processButtons;

		// Paired with the unsubscribe in OnDestroy, so the static event keeps no reference to a
		// destroyed component.
		MenuActions.PauseEvent +=activePause;
	}

	void OnDestroy(){
		MenuActions.PauseEvent -=activePause;
	}

	private void activePause(bool value){
		// Acts only when the pause turns off; a hold in progress is dropped rather than resumed.
		if(!value && _isProccess){
			cancelButton(string.Empty);
		}
	}

	private void cancelButton(string message){
		_isProccess=false;
		_processButtons.cancelAnimations();
	}

	void Update(){
		if(_canCatch && !_wasCatch){
			_control.detectButtonDown(4,holdButton,false);
			_control.detectButtonUp(4,cancelButton);
		}

		if(!_canCatch && _isProccess && !_wasCatch){
			cancelButton(string.Empty);
		}
	}

	void OnTriggerEnter2D(Collider2D col){
		if(col.tag=="Player"){
			if(tutorialCol!=null){
				tutorialCol.SetActive(false);
				limitCol.SetActive(false);
				_playerComponent.tutorialDetector.tutorial.gameObject.SetActive(false);
			}
			finalEvent.startFinalSequence();
		}
	}

	void OnTriggerExit2D(Collider2D col){
		if(col.tag=="Player"){
			_canCatch=false;
		}
	}

	private void holdButton(string message){
		_isProccess=true;

		_actionHoldButton=takeObject;
		_processButtons.playSquareProcess(1.5f,_actionHoldButton);
	}

	private void takeObject(){
		// Setting _wasCatch stops Update from polling the button or cancelling after the catch.
		_wasCatch=true;

		if(tutorialCol!=null){
			tutorialCol.SetActive(false);
			limitCol.SetActive(false);
			_playerComponent.tutorialDetector.tutorial.gameObject.SetActive(false);
		}

		finalEvent.startFinalSequence();
	}

}

}
