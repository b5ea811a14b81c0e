/*
 * Handles a mission's end and an item pickup. getAllItem keeps pausing off for five seconds, then
 * fades to the next town scene. getItem moves a carriage and plays the timed capture animation
 * with an item shown in the hand. Start caches the Player and the main camera's Fade. Steps are
 * chained through a coroutine, Invoke by method name, and Fade callbacks.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;

namespace LorriFen.Galdano{
public class FunctionsTiltonMision : MonoBehaviour {

	private Player _player;
	public Sprite itemSprite;
	private GameObject _itemBone;
	private Fade _fadeComponent;
	public GameObject msg;
	public Transform carriage;
	// Use this for initialization
	void Start () {
	_player						= Object.FindObjectOfType<Player>();
	_fadeComponent 				= Camera.main.GetComponent<Fade>();
	}
	
	
	public void getAllItem(){
		StartCoroutine("waitTime");
		GlobalValues.set(ConstValues.CAN_PAUSE,false);
	}


	/// <summary>
	/// For 5 s after the call, each frame clears CAN_PAUSE again if anything has set it to true,
	/// which is about 300 checks at 60 fps.
	/// </summary>
	IEnumerator waitTime (){
		float timeTemp = Time.time + 5;
		while( timeTemp > Time.time ){
				Debug.Log("<color=lime>getAllItem:waitTime --> GlobalValues.getBool(ConstValues.CAN_PAUSE): </color>" +GlobalValues.getBool(ConstValues.CAN_PAUSE));
			if(GlobalValues.getBool(ConstValues.CAN_PAUSE)){
				GlobalValues.set(ConstValues.CAN_PAUSE,false);
			}
			yield return new WaitForEndOfFrame();
		}
		StartFadeNextTown();
	}


	public void StartFadeNextTown(){
		Debug.Log("<color=lime>FunctionsTiltonMision --> GameController.skipStartTown: </color>" + GameController.skipStartTown);
		_player.setCanMove(false);
		_fadeComponent.startFade(false, 5f,1,callNextEscene);
	}

	void callNextEscene(){
		Debug.Log("<---- Aca llamara a la siguiente escena---->");
		// Cleared once more right before the asynchronous load starts.
		GlobalValues.set(ConstValues.CAN_PAUSE,false);
		SceneManager.LoadSceneAsync("Town_Act2_3");
	}
	

	public void getItem(){
		// The fade object is moved to the world origin before anything else happens.
		_fadeComponent.transform.position = Vector3.zero;
		_player.setCanMove(false);
		Debug.Log("<color=red> entro al getItem </color>");
		// Only x is changed, to 11417; y and z are kept.
		carriage.position = new Vector3(11417f,carriage.position.y, carriage.position.z);
		Invoke("generalAnim",1f);
	}

	/// <summary>
	/// msg is shown for 2 s. generalAnim runs when the fade completes, not when msg hides.
	/// </summary>
	private void fadeOut(){
		msg.SetActive(true);
		Invoke("enableMsg",2f);
		_fadeComponent.startFade(true, 5f,2f,generalAnim);	}

	private void enableMsg(){
		msg.SetActive(false);
	}
	private void generalAnim(){
		// Looks the Player up again here instead of relying on the one cached in Start.
		_player						= Object.FindObjectOfType<Player>();
		_player.setCanMove(false);
		_player.animationManager.play("Haimrik_captureItem", afterAnim);
		Invoke("setItem",0.48f);
	}

	private void setItem(){
		generalItem();
		Invoke("takeOffItem",1.6f);
		
	}

	private void takeOffItem(){
		
		Destroy(_itemBone);
		
	}

	/// <summary>
	/// Same placement as the other item pickups: 0.5 units along the hand's local x, on the
	/// FirstPlane sorting layer, destroyed 1.6 s after setItem.
	/// </summary>
	private void generalItem(){
		_itemBone=  new GameObject("itemBook");
		_itemBone.transform.parent = _player.hand.transform;
		_itemBone.transform.localPosition = Vector3.zero;
		_itemBone.transform.localPosition += new Vector3(0.5f,0f,0f);
		_itemBone.transform.localScale = Vector3.one;
		SpriteRenderer sprite = _itemBone.AddComponent<SpriteRenderer>();
		sprite.sprite = itemSprite;
		sprite.sortingLayerName = "FirstPlane";

	}

	private void afterAnim(string msg){
		_player.setCanMove(true);
		_player.animationManager.play("Idle");
	}
}
}
