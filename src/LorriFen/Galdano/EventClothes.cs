/*
 * takeClothes fades the screen out, and in the fade callback the player's animation is switched
 * back, the tailor is hidden and the change-clothes event is enabled. The clothes are then
 * attached to the player's hand at a fixed offset and the screen fades back in.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class EventClothes : MonoBehaviour {
    
		private GameController _gameController;
		private GameObject _player;
		private PlayerTown _playerTown;
		private GameObject _hand;
		private Fade _fade;
		
		// Use this for initialization
		void Start () {
			_gameController = GameController.instance;
			_playerTown = _gameController.player.GetComponent<PlayerTown>();
			_player = _gameController.player;
			_hand = _playerTown.hand;
			
			_fade = _gameController.mainCamera.GetComponent<Fade>();
			
		}
		
		public GameObject clothesObject;
		public GameObject tailorNpc;
		public GameObject changeClotesEvent;
		
		public void takeClothes(){
			
			
			_fade.startFade(false,3,0.1f,inFade);
			
		}
		
		private void inFade(){
			
			_playerTown.changeAnim(false);
			_playerTown.showIdle();
			
			tailorNpc.SetActive(false);
			
			changeClotesEvent.SetActive(true);
			
			
			// The clothes are parented before the offset is set, so the offset is relative to the
			// hand.
			clothesObject.transform.parent = _hand.transform;
			clothesObject.transform.localPosition = new Vector3(-0.21f,0.11f,0);
			clothesObject.SetActive(true);
			_fade.startFade(true,3,0.1f,null);
		}
	
	}
}
