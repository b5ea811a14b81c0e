/*
 * Any collider entering the trigger starts a conversation and then the conversationBlock
 * coroutine, which pushes the player back once the conversation is over.
 */
using UnityEngine;
using System.Collections;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
	public class PicturesBlock : MonoBehaviour
	{

		private Player _playerComponent;
		private GameController _gameController;
		public  ConversationController conversation;

		void Start ()
		{
			_gameController = GameController.instance;
			_playerComponent = _gameController.playerComponent;
		}

		void OnTriggerEnter2D (Collider2D other)
		{
			conversation.canShowConversationEvent = true;
			conversation.showConversation (string.Empty);
			StartCoroutine (conversationBlock ());


		}

		/// <summary>
		/// Waits until the conversation gives control back, then takes it again, flips the player,
		/// and walks them 100 units left at 150 units per second, about 0.67 s. It then restores
		/// control with jumping disabled.
		/// </summary>
		IEnumerator conversationBlock ()
		{
			while(!_playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}
			conversation.canShowConversationEvent = false;
			_playerComponent.setCanMove (false);
			_playerComponent.setFlip ();
			float initposWitter = _playerComponent.transform.position.x;
			float distWitter = 0;
			_playerComponent.animationManager.play ("Walk");
			while (_playerComponent.transform.position.x>initposWitter-100) {
				distWitter = _playerComponent.transform.position.x + (-150 * Time.deltaTime);
				_playerComponent.transform.position = new Vector3 (distWitter, _playerComponent.transform.position.y, _playerComponent.transform.position.z);
				yield return new WaitForEndOfFrame ();
			}


			_playerComponent.animationManager.play ("Idle");
			_playerComponent.setCanMove (true);
			_playerComponent.canJump = false;
		}

	}
}
