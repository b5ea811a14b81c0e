/*
 * Handles the down-press that activates the word the player stands over, in the skin variant.
 * After each outcome that changes or rejects the hand item, it calls changeValidate(false) on the
 * leech skin's SkinManager. It also hides every non-leech child of the HaimrikBackHair object, so
 * leeches stay attached. Start fetches the needed references, so Start must run before
 * activateWord.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerDownSkin : PlayerDown
	{
		private PlayerLeechesSkin _playerLeech;
		private GameObject haimrikPart;

		protected override void Start()
		{
			_player = GetComponent<PlayerBase>();
			_animator = GetComponentInChildren<Animator>();
			_move = GetComponent<PlayerMovement>();
			_animationManager = _animator.gameObject.GetComponent<StateManager>();
			_playerLeech = _player.GetComponent<PlayerLeechesSkin>();
			haimrikPart = GameObject.Find("HaimrikBackHair");
		}

		public override void activateWord()
		{
			Debug.Log("Activate Word");
			// Nothing happens without a word underfoot or before the down press has completed.
			if(_player.overWord == null) 
				return;

			if(!_player.downPressCompleted) 
				return;

			GeneralInformation.instance.itemPlayer();
			
			WordEntity receivedEntity = _player.overWord.activateWord(_player.currentHandItem);

			Debug.Log("Collect Entity: " + receivedEntity);
			Debug.Log("Activate Word 2");
			// A provider word that returns nothing, or a function word that is not enabled, counts
			// as a failure. The fail animation plays, the helm is hidden and the down flag is
			// cleared.
			if(_player.overWord.isProvider() && receivedEntity == null)
			{
				_player.animationItem.itemFail();
				discardHandItem();
				_playerLeech.skinManager.changeValidate(false);
				deactiveHelm();
				_isDown = false;
				return;
			}
			else if(_player.overWord.isFunction() && !_player.overWord.activationEnabled)
			{
				_player.animationItem.itemFail();
				_playerLeech.skinManager.changeValidate(false);
				deactiveHelm();
				_isDown = false;
				return;
			}

			if(receivedEntity == null) 
				return;

			if(receivedEntity.isHandEquipment())
			{
				// Receiving the item already held changes nothing.
				if(receivedEntity.ToHandEquipment() == _player.currentHandItem)
					return;
				
				putItemInHand(receivedEntity.ToHandEquipment());
				_playerLeech.skinManager.changeValidate(false);
				deactiveHelm();
				Debug.Log("Activate Word 3");
			}
			else if(receivedEntity.isMagic())
			{
				discardHandItem();
				_player.currentMagic = receivedEntity.ToMagic();
				// Magic is invoked at once and not kept in currentMagic.
				_player.currentMagic.invoke();
				_player.currentMagic = null;
				_playerLeech.skinManager.changeValidate(false);
				deactiveHelm();
			}
			else if(receivedEntity.isMount())
			{
			}
		}
	
		private void deactiveHelm()
		{		
			// Children that carry LeechesAI are skipped, so leeches on the hair stay visible.
			foreach(Transform item in haimrikPart.transform)
			{
				if(!item.GetComponent<LeechesAI>())
				{
					item.gameObject.SetActive(false);
				}
			}
		}
	}
}
