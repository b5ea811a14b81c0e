/*
 * Slows the player while a cannon ball is held. Hand equipment events set speed to 300 when the
 * item initializes and to 500 when it finalizes. Update does nothing until the first of these
 * events has found the player. From then on it checks the held item's name every frame: it sets
 * speed 300 when the CannonBall clone is held and 500 when it is not, with _change recording which
 * speed was applied last.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class CannonBallController : MonoBehaviour
	{
		private PlayerBase _player;
		private PlayerMovement _playerMove;
		private bool _change;
		void Awake(){
			GetComponent<HandEquipment>().initializedEvent+=playerSlow;
			Debug.Log ("----->Entro a cambiar initializedEvent!!!!");
			GetComponent<HandEquipment>().finalizedEvent+=resetPlayer;
		}
		void getInstance(){
			_player = WordsLevelsManager.getInstance ().player.GetComponent<PlayerBase>();
			_playerMove = _player.GetComponent<PlayerMovement> ();
		}
		void playerSlow(WordEntity word){
			Debug.Log ("----->Entro a cambiar la velocidad!!!!");
			getInstance ();
			_player.speed = 300f;

		}
		void resetPlayer(WordEntity word){
			_player.speed = 500f;
		}
		void Update(){
			if (_player == null)
				return;
			if (_change) {
				if(_player.currentHandItem == null || _player.currentHandItem.name != "CannonBall(Clone)"){
					_player.speed = 500f;
					_change = false;
				} 
			}
			if(!_change)
				if(_player.currentHandItem != null && _player.currentHandItem.name == "CannonBall(Clone)"){
					_player.speed = 300f;
					_change = true;
				}
		}
	}
}
