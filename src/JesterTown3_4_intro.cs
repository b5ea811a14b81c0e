/*
 * Plays the jester's scripted intro in a fixed order. initJester opens the first conversation
 * after one second. startPetMasamba shakes the camera, plays an attack sound and opens the second
 * conversation after 2.5 seconds. endSecondConversation starts a five-second fade after one second
 * and then loads the next stage. NPCTownAct3_4 calls the last two methods when the corresponding
 * conversations finish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using LorriFen.Galdano;

public class JesterTown3_4_intro : MonoBehaviour {

	public ConversationController _conversationController1;
	public ConversationController _conversationController2;
	public PlayerIngame _player;

	private Animator _animator;

	#region Unity Methods
	private void Start() {
		_animator = GetComponentInChildren<Animator>();
		_player.setCanMove(false);
		// Passes true to the player's SkinManager as soon as the scene starts.
		_player.GetComponentInChildren<SkinManager>().changeValidate(true);
	}
	#endregion

	public void initJester() {
		_player.setCanMove(false);
		showIdle();
		Debug.Log("<color=purple>initJester</color>");
		// The coroutine is started by its string name, so the name must match the method exactly.
		StartCoroutine("startConversation1");
	}

	private IEnumerator startConversation1() {
		yield return new WaitForSeconds(1);
		Debug.Log("<color=purple>startConversation1</color>");
		_conversationController1.canShowConversationEvent = true;
		_conversationController1.showConversation(string.Empty);

		// The wait only polls canMove once per frame. Nothing follows the loop, so the coroutine
		// simply ends when something else makes the player movable.
		while (_player.canMove==false) {
			yield return new WaitForEndOfFrame();
		}	
	}

	public void startPetMasamba() {
		Debug.Log("<color=purple>Jester comienza a acariciar a masamba.</color>");
		_player.setCanMove(false);
		StartCoroutine("startConversation2");
	}

	private IEnumerator startConversation2() {
		// The shake lasts 2 seconds and the wait lasts 2.5, so the second conversation opens half
		// a second after the shaking stops.
		iTween.ShakePosition(Camera.main.gameObject, new Vector3(2.5f, 2.5f, 2.5f), 2f);
		GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK);
		yield return new WaitForSeconds(2.5f);	
		Debug.Log("<color=purple>startConversation2</color>");		
		_conversationController2.canShowConversationEvent = true;
		_conversationController2.showConversation(string.Empty);
	}

	public void endSecondConversation() {
		Debug.Log("<color=red>JesterTown3_4_intro.endSecondConversation</color>");
		_player.setCanMove(false);
		Invoke("changeToNextScene", 1.0f);
	}		

	#region Movement Methods
	private void showIdle() {
		_animator.Play("JesterIdle");
	}

	private void showFollow() {
		_animator.Play("JesterWalk");
	}

    private void changeToNextScene()
    {
		// changeSc is handed to the fade as its callback, so the scene load is chained to the
		// fade.
		Camera.main.GetComponent<Fade>().startFade(false, 5.0f, 0f, ()=> { changeSc(); });
    }

	private void changeSc()
    {
		SceneManager.LoadSceneAsync("WordStage_X_WitterMadeleine_the_scape");
    }
	#endregion
}
