/*
 * Forwards two conversation-end callbacks to the jester. The first calls startPetMasamba and the
 * second calls endSecondConversation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NPCTownAct3_4 : MonoBehaviour {

	public JesterTown3_4_intro _jester;

	public void conversationFinalized1() {
		Debug.Log("<color=purple>Finaliza conversacion 1.</color>");
		_jester.startPetMasamba();
	}

	public void conversationFinalized2() {
		Debug.Log("<color=purple>Finaliza conversacion 2.</color>");
		_jester.endSecondConversation();
	}
}
