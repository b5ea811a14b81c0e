/*
 * Handles the crouch on a word with button 13. A press or a hold begun while running calls
 * showDown, and a release calls cancelDown. showDown needs a word under the player and
 * PlayerMachine accepting DOWN. It plays the Down clip, clears downPressCompleted and starts the
 * triangle button process. activateWord uses that word with the held item. Depending on the word
 * and its result, it fails with an animation or sound, equips hand equipment, or invokes magic.
 * completedAnimation, completedFail and forceCancelDown give movement and attack back.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerDown : MonoBehaviour
	{
		protected Animator _animator;
		protected PlayerBase _player;
		protected PlayerMovement _move;
		protected StateManager _animationManager;
		protected bool _isDown;

		protected bool _takeActivatedOnMovement;
		protected bool _takeHoldPressed;

		public PlayerDown ()
		{
		}

		protected virtual void Start ()
		{
			_player = GetComponent<PlayerBase> ();
			_animator = GetComponentInChildren<Animator> ();
			_move = GetComponent<PlayerMovement> ();
			_animationManager = _animator.gameObject.GetComponent<StateManager> ();
		}
		private void Update ()
		{
			_player.control.detectButtonDown (13, downPress);
			_player.control.detectButtonUp (13, downUp);
			_player.control.detectButton (13, downHoldPressed);
		}

		private void downPress(string name){
			showDown (string.Empty);
		}

		private void downHoldPressed (string name){
			// Running is checked only on the first held frame, because _takeHoldPressed then
			// latches. A hold that starts while standing never calls showDown. cancelDown resets
			// both flags on release.
			if (!_takeHoldPressed && _player.playerMovement.isRun) {
				_takeActivatedOnMovement = true;
			}
			_takeHoldPressed = true;
			if (_takeActivatedOnMovement) {
				showDown (string.Empty);
			}
		}

		private void downUp (string name){
			cancelDown (string.Empty);
		}

		public void showDown (string parameter)
		{
			// _isDown turns repeated calls from the press and hold paths into no-ops until the
			// Down clip completes or the down is cancelled.
			if (_isDown)
				return;

			if (_player.overWord != null)
			{
				if (!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.DOWN)) return;

				_isDown = true;
				_player.activeMovement(false);
				_player.activeAttack(false);
				_animationManager.play("Down", completedAnimation);
				_player.soundControllerEntity.play(WordEntityState.WAIT,0);

				// cancelDown cancels only while downPressCompleted is false, and activateWord acts
				// only once it is true.
				_player.downPressCompleted = false;
				_player.processButtons.playTriangleProcess(1);
			}
			else
			{
				Debug.Log ("OVER WORD ES NULO !!!");
			}
		}

		public void isDown(bool value){
			_isDown = value;
			_player.processButtons.cancelAnimations ();
		}
		public void cancelDown (string parameter)
		{
			_takeActivatedOnMovement = false;
			_takeHoldPressed = false;

			if (!_isDown)
				return;
			
			// Releasing before completion while enabled cancels the down and stops its sound.
			// After completion, a release only clears the hold flags.
			if (!_player.downPressCompleted && enabled) {
				Debug.Log ("CancelDown en el !_player.downPressCompleted");
				forceCancelDown ();
				_player.soundControllerEntity.stopSound();
				if (!PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.IDLE)) {
					Debug.Log("Se pasara a idle");
				}
			}
		}
		public void forceCancelDown(){
			_isDown = false;

			_player.activeMovement (true);
			_player.activeAttack (true);
			// The idle clip plays only when the state machine accepts IDLE.
			if (PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.IDLE))
				_move.showAnimIdle(string.Empty);
			_player.processButtons.cancelAnimations ();
		}



		public virtual void activateWord(){
			if (_player.overWord == null) {
				return;
			}
			if (!_player.downPressCompleted)
				return;
            GeneralInformation.instance.itemPlayer();

			WordEntity wordEntity = _player.overWord.activateWord (_player.currentHandItem);
			// Some results count as failures and clear _isDown. A provider word that returns no
			// entity plays a fail animation and item fail effect, and drops the held item unless
			// the word's first entity is a supply. A function word with activation disabled plays
			// a fail sound.
			if (_player.overWord.isProvider () && wordEntity==null) {
				showFailedAnimation (_player.overWord.text);
				_player.animationItem.itemFail ();
				if (_player.overWord.entitiesData != null&&_player.overWord.entitiesData.Length>0 && !_player.overWord.entitiesData [0].entity.isSupply ()) {
					discardHandItem ();
				}
				_isDown = false;
				return;
			} else if (_player.overWord.isFunction () && !_player.overWord.activationEnabled) {
				_player.animationItem.itemFail ();
				_player.soundControllerEntity.play (WordEntityState.USE_FAILED, 0);
				_isDown = false;
				return;
			}

			if (wordEntity == null)
				return;
			
			// Picking up the item already in hand does nothing; any other hand equipment replaces
			// it.
			if (wordEntity.isHandEquipment()) {
				if(wordEntity.ToHandEquipment() == _player.currentHandItem)
					return;
				putItemInHand (wordEntity.ToHandEquipment ());
			} else if (wordEntity.isMagic()) {
				// Magic frees the hand first, then is invoked once and not kept in currentMagic.
				discardHandItem ();

				_player.currentMagic = wordEntity.ToMagic();
				_player.currentMagic.invoke ();
				_player.currentMagic = null;
			} else if (wordEntity.isMount()) {
			}
		}

		private void showFailedAnimation(string wordText){
			// Fail clips play only while the machine is in DOWN. The word text picks FailedMud,
			// FailedGunPower or the generic Failed, and completedFail then restores control and
			// idle.
			if (PlayerMachine.instace.currentState != PlayerMachine.PlayerMachineState.DOWN)
				return;
			Debug.Log ("Show Failed Animation");
			switch (wordText) {
			case "mud":
				_player.animationManager.play ("FailedMud", completedFail);
				break;
			case "gunpower":
				_player.animationManager.play ("FailedGunPower", completedFail);
				break;
			default:
				_player.animationManager.play ("Failed", completedFail);
				break;
			}
		}

		private void completedFail(string name){
			_player.activeJump (true);
			_player.activeMovement (true);
			_player.activeAttack (true);
			_player.showIdle ();
		}

		/*
		 * Resetea las variables para poder llevar un item en la mano. 
		 * HandEquipment handEquipment Arma a poner en la mano
		*/
		public void putItemInHand(HandEquipment handEquipment){
			// The old item is finalized before the new one is parented to the hand. The new item
			// then gets the hand's local scale and sits at the hand's origin.
			discardHandItem ();

			_player.currentHandItem = handEquipment;
			_player.currentHandItem.gameObject.transform.parent = _player.hand.gameObject.transform;
			Vector3 scale =_player.currentHandItem.gameObject.transform.localScale;
			scale.x = 1f;
			_player.currentHandItem.gameObject.transform.localScale = _player.hand.transform.localScale;
			_player.currentHandItem.gameObject.transform.localPosition = Vector3.zero;
			// Sniper mode is on only for a long-range weapon whose canEnableSniperMode is set, and
			// off for every other item.
			if (_player.currentHandItem.isLongRangeWeapon() && _player.currentHandItem.ToLongRangeWeapon().canEnableSniperMode)
				_player.sniperMode.enabled = true;
			else
				_player.sniperMode.enabled = false;

			// wordTakenHandler receives the word the player stands over, not the item.
			if (_player.wordTakenHandler != null)
				_player.wordTakenHandler (_player.overWord);
		}

		public  void discardHandItem(){
			if (_player.currentHandItem != null) {
				_player.currentHandItem.finalize ();
				_player.currentHandItem = null;
			}
		}

		private void completedAnimation(string name){
			// Finishing the Down clip returns movement and attack; jump is left unchanged.
			_isDown = false;
			_player.activeMovement (true);
			_player.activeAttack (true);
		}

		public bool getIsDown{
			get{
				return _isDown;
			}
		}
	}
}
