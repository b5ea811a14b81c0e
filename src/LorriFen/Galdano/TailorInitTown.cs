/*
 * When initTailor is called, changeClothes runs a short scripted scene. The player is frozen and
 * the skin flagged through changeValidate; after 2 s they walk 500 units left at 100 units per
 * second, about 5 s. The object's sound is played and achievement 14 unlocked. Finally the player
 * idles while this object's own ConversationController opens.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
	public class TailorInitTown : MonoBehaviour
	{

		private ConversationController _conversation;

		private GameController _gameController;

		private Player _player;

		private Transform _playerTransform;

		private SkinManager _skin;

		/// <summary>
		/// Fills every reference first, because changeClothes uses them all.
		/// </summary>
		public void initTailor ()
		{
			
			_gameController = GameController.instance;
			_player = _gameController.player.GetComponent<Player> ();
			_playerTransform = _player.transform;
			_conversation = GetComponent<ConversationController> ();
			_skin = _player.GetComponentInChildren<SkinManager> ();
	
			StartCoroutine (changeClothes ());
		}

		IEnumerator changeClothes ()
		{

          
			_skin.changeValidate (true);
			_player.setCanMove (false);
			Debug.Log ("Aca se cambia de ropa falta definir que se hara");

			yield return new WaitForSeconds (2f);

			float _vel = 100;

			float _dis = 0;

			float _initPosX = _playerTransform.position.x;

			_player.animationManager.play ("Walk");

			while (_playerTransform.position.x>_initPosX-500) {
				_dis = _playerTransform.position.x - _vel * Time.deltaTime;
				_playerTransform.position = new Vector3 (_dis, _playerTransform.position.y, _playerTransform.position.z);
				yield return new WaitForEndOfFrame ();
			}

               GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR);
              // Unlocks the achievement only if it is not yet unlocked, so repeat visits do not
              // unlock it again.
              if(!GameController.instance.achievementsManager.isAchievementUnlocked(14))
              {
                     GameController.instance.achievementsManager.unlockAchievement(14);

              }
			_player.animationManager.play ("Idle");
			// The player is left unable to move here; the conversation that starts next is
			// expected to hand control back.
			_conversation.canShowConversationEvent = true;
			_conversation.showConversation (string.Empty);

			
			yield return new WaitForEndOfFrame ();

		}
           
	}
}
