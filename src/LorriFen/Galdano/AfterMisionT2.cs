/*
 * Delays a skin change and a follow-up conversation until the player is no longer free to move.
 * changeClothes schedules invokeChange five seconds later, and invokeChange starts the change
 * coroutine. Start must have run first, because it caches the Player, its child SkinManager and
 * this object's ConversationController, which the coroutine uses.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class AfterMisionT2 : MonoBehaviour
	{
        Player _player;
        SkinManager _skin;
        ConversationController _conversation;

        void Start()
        {
            _player = FindObjectOfType<Player>();
            _skin = _player.GetComponentInChildren<SkinManager>();
            _conversation = GetComponent<ConversationController>();
            Debug.Log("-----nombre: "+gameObject.name);
        }

        System.Collections.IEnumerator change()
        {
            // Polls once per frame for as long as canMove stays true, so the skin changes only
            // after other code locks the player.
            while (_player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _skin.changeValidate(true);
            _conversation.canShowConversationEvent = true;
            _conversation.showConversation(string.Empty);
        }

        public void changeClothes()
        {
            Invoke("invokeChange", 5);
        }

        void invokeChange()
        {
            StartCoroutine(change());
        }
    }
}
