/*
 * Runs a scripted sequence when initFunction is called. It freezes the player, shows the first
 * conversation, and checks every frame until the player is allowed to move again. It then freezes
 * the player again and shows the plan animation object and the jester face for 12 seconds. Finally
 * it hides them, initializes the horse event and shows the follow-up conversation.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
public class PlanJester : MonoBehaviour
{
    Player _playerComponet;
    public Animator _animPlan;
    public GameObject _faceJester;
    public ConversationController afterPlanConv;
    public ConversationController firstConversation;
    public AlgernonHorseEvent hoursesEvent;

	// Use this for initialization
	void Start () {
        _playerComponet = FindObjectOfType<Player>();
	}
	
    public void initFunction()
    {
        Debug.Log("Entro a llamar la funcion del plan Jester");
        StartCoroutine(afterInitConversation());
    }

    IEnumerator afterInitConversation()
    {
        _playerComponet.setCanMove(false);
        var WaitFUpdate = new WaitForFixedUpdate();
        firstConversation.canShowConversationEvent = true;
        firstConversation.showConversation(string.Empty);

        // The loop ends only when canMove turns true, and this class never sets it true itself.
        while (!_playerComponet.canMove)
        {
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("afterInitConversation1");

        _playerComponet.setCanMove(false);
        _animPlan.gameObject.SetActive(true);
        _faceJester.SetActive(true);

        yield return new WaitForSeconds(12);
        _faceJester.SetActive(false);
        _animPlan.gameObject.SetActive(false);

        Debug.Log("afterInitConversation2");
        afterPlanConv.canShowConversationEvent = true;
        hoursesEvent.initialize();
        afterPlanConv.showConversation(string.Empty);

    }
}
}
