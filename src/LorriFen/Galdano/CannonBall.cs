/*
 * Slows the scene object named Player to speed 300 while an item is held and restores 500
 * afterwards. It does this through HandEquipment start and finish events and by polling each frame
 * for a held item named CannonBallTest(Clone).
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class CannonBall : MonoBehaviour
	{
		private Player _player;
		private bool _change;

		void Awake()
		{
			_player = GameObject.Find ("Player").GetComponent<Player> ();
			GetComponent<HandEquipment> ().initializedEvent += playerSlow;
			GetComponent<HandEquipment> ().finalizedEvent += resetPlayer;
		}

		private void playerSlow(WordEntity word)
		{
			_player.speed = 300;
		}

		private void resetPlayer(WordEntity word)
		{
			_player.speed = 500;
		}

		void Update() 
		{
			if (_change) 
			{
				if (_player.currentHandItem == null || _player.currentHandItem.name != "CannonBallTest(Clone)") 
				{
					_player.speed = 500;
					_change = false;
					return;
				}
			}
			// _change makes each speed change happen once per transition instead of every frame.
			if ( !_change && _player.currentHandItem != null && _player.currentHandItem.name == "CannonBallTest(Clone)") 
			{
				_player.speed = 300;
				_change = true;
			}
		}
	}
}
