/*
 * Shows this object's own ConversationController on request, fetching it at each call, and at
 * Start validates the optional player's skin.
 */
using UnityEngine;


namespace LorriFen.Galdano
{
	public class ConversationSameObject : MonoBehaviour
	{
		
		ConversationController conversation; 
		public GameObject player;
		
		public void showConversation(){
			
			
			conversation = GetComponent<ConversationController>();
			conversation.canShowConversationEvent = true;
			conversation.showConversation(string.Empty);
		}
		
		// Use this for initialization
		void Start () {
			
			if(player != null){
				
				player.GetComponentInChildren<SkinManager>().changeValidate(true);
				
			}
			
		}
		
	}
}
