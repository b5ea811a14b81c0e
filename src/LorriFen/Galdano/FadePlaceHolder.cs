/*
 * Runs scene-specific player moments from public methods. Three of them play a capture animation
 * and show an item sprite in the player's hand; the others fade the camera and load another scene.
 * Start caches the GameController, the Player and the Fade on the main camera. The item methods
 * re-read the player from the controller, while the fade methods use the cached references. Steps
 * are chained with Invoke by method name and with Fade completion callbacks, and the held item
 * lives in _itemBone until takeOffItem destroys it.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

namespace LorriFen.Galdano{
public class FadePlaceHolder : MonoBehaviour {
	private GameController _gameController;
	private Player 			_player;
	private Fade			_fadeComponent;
	private string			_nextScene;
	/// <summary>
	/// Each entry is re-enabled in finalFade once the fade-in completes.
	/// </summary>
	public ConversationController[] _conversation;
	private GameObject _itemBone;
	public Sprite petSprite;
	public Sprite blacksmithSprite;
	public Sprite jelenaSprite;
	public GameObject wall;
	// Use this for initialization
	void Start () {
		_gameController 			= GameController.instance;
		_player						= Object.FindObjectOfType<Player>();
		_fadeComponent 				= Camera.main.GetComponent<Fade>();
	}
	

	/// <summary>
	/// Both branches end by reading the player from the controller; the null branch first fills
	/// _gameController if Start has not set it. afterAnim is passed as the animation callback and
	/// gives movement back.
	/// </summary>
	public void getPetStore(){
		Debug.Log("------getPetStore---Haimrik_captureItem----");
		if(_gameController == null){
			_gameController 			= GameController.instance;
			_player						= _gameController.player.GetComponent<Player>();
		}
		else{
			_player						= _gameController.player.GetComponent<Player>();
		}
		_player.setCanMove(false);
		_player.animationManager.play("Haimrik_captureItem", afterAnim);
		// Invoke finds the method by its string name, so renaming petStoreItem without changing
		// this string stops the item from appearing.
		Invoke("petStoreItem",0.48f);

	}

	/// <summary>
	/// Creates a bare GameObject under the player's hand, 0.5 units along local x at unit local
	/// scale, with a SpriteRenderer on the FirstPlane sorting layer. It appears 0.48 s into the
	/// animation and is removed 1.6 s later, about 2.08 s after getPetStore.
	/// </summary>
	private void petStoreItem(){
		_itemBone=  new GameObject("itemBook");
		_itemBone.transform.parent = _player.hand.transform;
		_itemBone.transform.localPosition = Vector3.zero;
		_itemBone.transform.localPosition += new Vector3(0.5f,0f,0f);
		_itemBone.transform.localScale = Vector3.one;
		SpriteRenderer sprite = _itemBone.AddComponent<SpriteRenderer>();
		sprite.sprite = petSprite;
		sprite.sortingLayerName = "FirstPlane";

		Debug.Log("petStoreItem");

		Invoke("takeOffItem",1.6f);
	}

	public void getBlackSmith(){
		Debug.Log("------getBlackSmith-------");
		if(_gameController == null){
			_gameController 			= GameController.instance;
			_player						= _gameController.player.GetComponent<Player>();
		}
		else{
			_player						= _gameController.player.GetComponent<Player>();
		}
		_player.setCanMove(false);
		_player.animationManager.play("Haimrik_captureItem", afterAnim);
		Invoke("blacksmithItem",0.48f);
	}

	private void blacksmithItem(){
		_itemBone=  new GameObject("itemBook");
		_itemBone.transform.parent = _player.hand.transform;
		_itemBone.transform.localPosition = Vector3.zero;
		_itemBone.transform.localPosition += new Vector3(0.5f,0f,0f);
		_itemBone.transform.localScale = Vector3.one;
		SpriteRenderer sprite = _itemBone.AddComponent<SpriteRenderer>();
		sprite.sprite = blacksmithSprite;
		sprite.sortingLayerName = "FirstPlane";


		Debug.Log("blacksmithItem");

		Invoke("takeOffItem",1.6f);
	}

	public void getJalena(){
		Debug.Log("------getJalena-------");
		if(_gameController == null){
			_gameController 			= GameController.instance;
			_player						= _gameController.player.GetComponent<Player>();
		}
		else{
			_player						= _gameController.player.GetComponent<Player>();
		}
		_player.setCanMove(false);
		_player.animationManager.play("Haimrik_captureItem", afterAnim);
		Invoke("jalenaItem",0.48f);
	}

	private void jalenaItem(){
		_itemBone=  new GameObject("itemBook");
		_itemBone.transform.parent = _player.hand.transform;
		_itemBone.transform.localPosition = Vector3.zero;
		_itemBone.transform.localPosition += new Vector3(0.5f,0f,0f);
		_itemBone.transform.localScale = Vector3.one;
		SpriteRenderer sprite = _itemBone.AddComponent<SpriteRenderer>();
		sprite.sprite = jelenaSprite;
		sprite.sortingLayerName = "FirstPlane";


		Debug.Log("jalenaItem");

		Invoke("takeOffItem",1.6f);
	}


	/// <summary>
	/// Destroys whatever _itemBone points to when it runs.
	/// </summary>
	private void takeOffItem(){
		
		Destroy(_itemBone);
		
	}

	/// <summary>
	/// The message argument is ignored; only movement and the Idle animation are restored.
	/// </summary>
	private void afterAnim(string msg){
		_player.setCanMove(true);
		_player.animationManager.play("Idle");
	}

	/// <summary>
	/// Uses _player and _fadeComponent cached in Start, so it must not run before Start. The scene
	/// loads only from the fade's completion callback.
	/// </summary>
	public void changeScenePetStore(){
		Debug.Log("<color=green>showNormalFade</color>");
		_player.setCanMove(false);
		_fadeComponent.startFade(false, 5f,0.5f,gotoWordsPetStore);
	}

	private void gotoWordsPetStore(){
		Application.LoadLevel("WordStage_5_PetStore");
	}

	public void changeSceneBlackSmith(){
		Debug.Log("<color=green>showNormalFade</color>");
		_player.setCanMove(false);
		_fadeComponent.startFade(false, 5f,0.5f,gotoWordsBlackSmith);
	}

	private void gotoWordsBlackSmith(){
		Application.LoadLevel("WordStage_6_BlackSmith");
	}

	public void changeSceneJalena(){
		Debug.Log("<color=green>showNormalFade</color>");
		_player.setCanMove(false);
		_fadeComponent.startFade(false, 5f,0.5f,gotoWordsJalena);
	}

	private void gotoWordsJalena(){
		Application.LoadLevel("WordStage_7_Jelena");
	}




	/// <summary>
	/// Starts a fade with the flag set to true and hides wall at once, not when the fade ends.
	/// finalFade then returns control.
	/// </summary>
	private void waitTime(){
		_fadeComponent.startFade(true, 5f,0.5f,finalFade);
		wall.SetActive(false);
	}

	private void finalFade(){
		_player.setCanMove(true);
		for(int i=0; i < _conversation.Length; i++){
			_conversation[i].enabled = true;
		}
	}

	/// <summary>
	/// _nextScene has to survive the fade plus the 2 s wait; a second call before then replaces the
	/// target scene.
	/// </summary>
	public void showChangeSceneFade(string nextScene){
		Debug.Log("<color=green>showChangeSceneFade - name: "+name+"</color>");
		_nextScene = nextScene;
		_player.setCanMove(false);
		_fadeComponent.startFade(false, 5f,0.5f,afterFadeChangeScene);
	}

	/// <summary>
	/// Adds a 2 s pause after the fade completes before loading begins.
	/// </summary>
	private void afterFadeChangeScene(){
		Invoke("waitTimeChangeScene",2f);
	}

	private void waitTimeChangeScene(){
		Debug.Log("GameController.skipStartTown: " + GameController.skipStartTown);
		// The load is asynchronous, so wall is hidden in the same call while the new scene is
		// still loading.
		SceneManager.LoadSceneAsync(_nextScene);
		wall.SetActive(false);
	}

	private void finalFadeChangeScene(){
		Application.LoadLevel("Town_Act1_3");
		
	}
}
}
