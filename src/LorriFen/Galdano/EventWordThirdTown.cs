/*
 * Scripts the third town cutscenes chosen by typeEvent. INIT_TOWN locks the player, runs them
 * right, shows the first conversation, walks them further and hands over to secondEvent.
 * HEAD_BALDWIN pans the camera, plays the executioner attack, throws objectMove with physics,
 * moves the lights, walks the snake in, unlocks achievement 23, fades and loads the boss fight
 * scene. Each conversation wait polls until the player's canMove turns true, then locks movement
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano{


public class EventWordThirdTown:EventsWordsTown{

	public List<ConversationController> listConversations;//0-FirstConv;

	public Transform snakeAttack;

	public List<Animator> listAnimators;//0-Villager;1-BaldheadHead;2-Executioner;3-Snake;

	public EventWordThirdTown secondEvent;

	private bool _canRotate;

	private float _speedRotation=100f;

	private bool _changeBounce;

	private Transform _snakeMove;

	private MoveCamereTown _cameraTown;

	private Fade _fade;

	/// <summary>
	/// Only HEAD_BALDWIN fetches the game controller and player here; the INIT_TOWN path uses
	/// _playerComponent as already set.
	/// </summary>
	protected override void doEvent(){
		Debug.Log("Entro al doEvent!!!");
		switch(this.typeEvent){
		case eventsWords.INIT_TOWN:
			_cameraTown=Camera.main.GetComponent<MoveCamereTown>();
			initThirdTownEvent();
			break;
		case eventsWords.HEAD_BALDWIN:
			Debug.Log("Entro al doEvent!!!");
			_cameraTown=Camera.main.GetComponent<MoveCamereTown>();
			_fade=_cameraTown.GetComponent<Fade>();
			this._gameController=GameController.instance;
			this._playerComponent=this._gameController.player.GetComponent<Player>();
			headBaldwinEvent();
			break;
		default:
			break;
		}
	}

	protected virtual void initThirdTownEvent(){
		_playerComponent.setCanMove(false);
		_cameraTown.isHorizontal=true;

		StartCoroutine(initThirdTownCoroutineEvent());
	}

	protected virtual IEnumerator initThirdTownCoroutineEvent(){
		this._playerComponent.setCanMove(false);
		float _initPlayer=this._playerComponent.transform.position.x;
		float _distPlayer=0f;
		float _disBaldwin=0f;

		_playerComponent.animationManager.play("Run");
		// Moves the player right at 500 units per second until x reaches 10300; at 60 fps each
		// step adds about 8.3 units. Assigning a Vector2 keeps y but sets z to 0.
		while(this._playerComponent.transform.position.x<10300){
			_distPlayer=this._playerComponent.transform.position.x+500*Time.deltaTime;
			_playerComponent.transform.position=new Vector2(_distPlayer,_playerComponent.transform.position.y);

			yield return new WaitForEndOfFrame();
		}
		
		_playerComponent.animationManager.play("Idle");
		this.listConversations[0].canShowConversationEvent=true;
		this.listConversations[0].showConversation(string.Empty);
		// Waits for the conversation to finish, seen as canMove turning true, then locks movement
		// again for the walk.
		while(!_playerComponent.canMove){
			yield return new WaitForEndOfFrame();
		}
		
		_playerComponent.setCanMove(false);
		_playerComponent.animationManager.play("Walk");
		while(this._playerComponent.transform.position.x<11100){
			_distPlayer=this._playerComponent.transform.position.x+200*Time.deltaTime;
			_playerComponent.transform.position=new Vector2(_distPlayer,_playerComponent.transform.position.y);

			yield return new WaitForEndOfFrame();
		}

		_playerComponent.setCanMove(false);
		_playerComponent.animationManager.play("Idle");
		// Chains into secondEvent's doEvent, which runs whatever typeEvent that instance holds.
		secondEvent.doEvent();
	}

	protected virtual void headBaldwinEvent(){
		_playerComponent.setCanMove(false);
		// The snake is moved through its animator's parent, so the whole rig travels, not just the
		// animated child.
		this._snakeMove=listAnimators[3].transform.parent;
		StartCoroutine(headBaldwinCoroutineEvent());
	}

	protected virtual IEnumerator headBaldwinCoroutineEvent(){
		yield return new WaitForEndOfFrame();
		this.listConversations[0].canShowConversationEvent=true;
		this.listConversations[0].showConversation(string.Empty);
		while(!_playerComponent.canMove){
			yield return new WaitForEndOfFrame();
		}
		_playerComponent.setCanMove(false);

		_cameraTown.isHorizontal=false;
		// The camera stops following horizontally and eases to x 11367 over 1 second; the
		// 1.2-second wait lets the tween finish.
		Vector3 tempVector=new Vector3(11367,Camera.main.transform.position.y,Camera.main.transform.position.z);
		iTween.MoveTo(Camera.main.gameObject,iTween.Hash("position",tempVector,"time",1.0f
		                                                 ,"easetype",iTween.EaseType.easeInOutQuad));

		yield return new WaitForSeconds(1.2f);
		listAnimators[2].transform.localScale=new Vector3(-1,1,1);
		listAnimators[2].Play("Executoner_attack");
		yield return new WaitForSeconds(1f);

		// objectMove becomes a dynamic body and is kicked up and to the left; Update spins it
		// while _canRotate is true.
		objectMove.gameObject.SetActive(true);
		objectMove.GetComponent<Rigidbody2D>().isKinematic=false;
		objectMove.GetComponent<Rigidbody2D>().AddForce(new Vector3(-400f,400f,0),ForceMode2D.Impulse);
		listAnimators[0].Play("villager_deathanim");

		this._canRotate=true;

		float dist=_playerComponent.transform.position.x -this.objectMove.position.x;
		// Waits until objectMove is within 150 units of the player on x. The first time it is more
		// than 300 away, bounciness on its shared material drops to 0, guarded by _changeBounce;
		// because the material is shared, every collider using it is affected.
		while(Mathf.Abs(dist)>150f){
			dist=_playerComponent.transform.position.x -this.objectMove.position.x;
			if(Mathf.Abs(dist)>300f && !_changeBounce){
				this.objectMove.GetComponent<CircleCollider2D>().sharedMaterial.bounciness=0f;
				_changeBounce=true;
			}
			yield return new WaitForEndOfFrame();
		}
		// Stops the object, then after 0.3 seconds removes it from the physics simulation and ends
		// its spin.
		this.objectMove.GetComponent<Rigidbody2D>().velocity=Vector3.zero;
		yield return new WaitForSeconds(0.3f);
		this.objectMove.GetComponent<Rigidbody2D>().isKinematic=true;
		this.objectMove.GetComponent<Rigidbody2D>().simulated=false;
		_canRotate=false;

		yield return new WaitForSeconds(0.8f);
		listAnimators[1].Play("Baldwinhead_smile");
		yield return new WaitForSeconds(0.5f);

		// Reparents the first light to follow the player and the second to generalObject, then
		// dims the general light.
		this.listLigth[0].transform.parent=this._playerComponent.transform;
		this.listLigth[0].transform.localPosition=new Vector3(0f,0.5f,-1f);

		this.listLigth[1].transform.parent=this.generalObject.transform;
		this.listLigth[1].transform.localPosition=new Vector3(0.139f,0.189f,-0.87f);

		this. generalLigth.intensity=0.2f;

		flashHideShowObject(this.lisToHide,this.lisToShow);

		this.listConversations[1].canShowConversationEvent=true;
		this.listConversations[1].showConversation(string.Empty);
		while(!_playerComponent.canMove){
			yield return new WaitForEndOfFrame();
		}
		_playerComponent.setCanMove(false);

		float distSnake=0f;
		listAnimators[3].Play("Leofrick_hoodWalk");
		// Walks the snake left at 150 units per second until its x is at most 11700.
		while(this._snakeMove.position.x>11700){
			distSnake=this._snakeMove.position.x- 150f*Time.deltaTime;
			this._snakeMove.position=new Vector3(distSnake,this._snakeMove.position.y,this._snakeMove.position.z);

			yield return new WaitForEndOfFrame();
		}

		listAnimators[3].Play("Leofrick_preAttack");
		yield return new WaitForSeconds(0.8f);

		tempVector=new Vector3(11250,80,Camera.main.transform.position.z);
		iTween.MoveTo(Camera.main.gameObject,iTween.Hash("position",tempVector,"time",3f
		                                                 ,"easetype",iTween.EaseType.easeInOutQuad));
		                                                

		yield return new WaitForSeconds(2.1f);

		tempVector=new Vector3(11200,50f,Camera.main.transform.position.z);
		iTween.MoveTo(Camera.main.gameObject,iTween.Hash("position",tempVector,"time",2f
		                                                 ,"easetype",iTween.EaseType.easeInOutQuad));

		if(!GameController.instance.achievementsManager.isAchievementUnlocked(23)){
			GameController.instance.achievementsManager.unlockAchievement(23);
		}
		yield return new WaitForSeconds(1.2f);
		_fade.startFade(false,5.0f,0f);

		yield return new WaitForSeconds(1.0f);
		Application.LoadLevel("WordStage_X_CooperBossFight_2");


	}



	/// <summary>
	/// Spins objectMove around z at 100 degrees per second; only headBaldwinCoroutineEvent switches
	/// _canRotate.
	/// </summary>
	void Update(){
		if(this._canRotate){
			this.objectMove.Rotate(Vector3.forward*_speedRotation*Time.deltaTime);
		}
	}

}

}
