/*
 * Drives an anvil artifact that a minecart player pushes. Use is refused while the anvil rises,
 * and movement input switches it between run and idle animations while in USE_START. Finishing the
 * use completes or fails the FSM and returns to idle after 0.5 s. Separate helpers lock the
 * player's minecart controls and later restore them before the entity is finalized with a short
 * delay.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class AnvilAI : MinecartLvl1AI {
		// variables
		private bool _isWalk;
		private Rigidbody2D _rigi;
		private PlayerMinecart _playerMine;
		private bool _isStand = true;
		private GameController _gameController;

		/// <summary>
		/// Restores the walk/stand pair to standing so the first input in a use triggers showRun.
		/// </summary>
		public override void initialize() {
			base.initialize();
			_isWalk = false;
			_isStand = true;
			_rigi = GetComponent<Rigidbody2D>();
			_entity.enableSensors(true);
			_gameController = GameController.instance;
		}
		
		#region ARTIFACT REQUIREMENTS

		/// <summary>
		/// Unlike the base class, player completion starts artifact manipulation rather than
		/// finalizing the use right away.
		/// </summary>
		public override void playerProcessingCompleted() {
		_playerCompletedUse = true;
		_entity.ToArtifact().startArtifactManipulation();
		}

		public override bool canUse(int useIndex){
			return _statesMachine.validateStateTransition(WordEntityState.USE_START);
		}

		public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null){
            Debug.Log("------startUse artifact cow------"+ _rigi.velocity.y);
            // A positive vertical velocity means the anvil is moving up, so use is rejected before
            // the player is even stored.
            if (_rigi.velocity.y > 0){
                return false;
            }
			_player = user;
			if(_statesMachine.validateStateTransition(WordEntityState.USE_START)) {
				_currentUseIndex = useIndex;
				proposeNextState(WordEntityState.USE_START);
				Debug.Log("<color=red>AI: _currentUseIndex: </color>" + _currentUseIndex);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Physics is re-enabled before the state check, so it happens even when the call is
		/// ignored. On success, _usingEndedHandler is called without a null check, so it must be
		/// registered first. Either branch schedules the return to idle 0.5 s later.
		/// </summary>
		public override void startUseFinalized() {
			Debug.Log("use start completed: " + currentState);
			_rigi.isKinematic = false;
			if(currentState != WordEntityState.USE_START) {
				return;
			}
			
			if(_playerCompletedUse) {
				// Player-to-anvil offset captured at completion for the inherited minecart logic.
				_distanceOffset = (_player.transform.position - transform.position);
				proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
				_usingEndedHandler(_currentUseIndex);
			} else {
				proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
			}
			_playerCompletedUse = false;
			Invoke("proposeIdleAfterUsing", 0.5f);
		}

		protected virtual void proposeIdleAfterUsing() {
			proposeNextState(WordEntityState.IDLE, currentSubStateId);
		}
		#endregion

 		#region STARTUSE_EVENTS

		/// <summary>
		/// The _isWalk/_isStand pair makes showRun fire once per stand-to-walk change instead of on
		/// every input call.
		/// </summary>
		public override void setInputPosition(Vector3 position, int displacementSign){
			if(_statesMachine.currentState != WordEntityState.USE_START){
				return;
			}
			if (_isStand){
                Debug.Log("<color=yellow> ---Entro a llamas el walk </color>");
                _isWalk = true;
                _isStand = false;
                _animations.showRun(0);
            }
		}

		public override void artifactStand(){
			if(_statesMachine.currentState != WordEntityState.USE_START){
				return;
			}
			if (_isWalk){
                Debug.Log("<color=blue> ---Entro a llamas el stop </color>");
                _isWalk = false;
                _isStand = true;
                _animations.showIdle(0);
            }
		}
		#endregion

		/// <summary>
		/// Restores the player at 0.5 s and finalizes the entity at 0.6 s, so controls come back
		/// just before the entity goes away.
		/// </summary>
		public void finaliceAnvilExtern(){
			Invoke("resetPlayer",0.5f);
            Invoke("finalizeAnvil", 0.6f);
			
		}
        private void finalizeAnvil(){
            _entity.finalize();
        }
		/// <summary>
		/// With activePlayer false the entity is finalized at once and the player's controls are
		/// left as they are.
		/// </summary>
		public void finaliceAnvil(bool activePlayer) {
			if(activePlayer){
				Debug.Log("------------>Entro a resetar el player");
				Invoke("resetPlayer", 0.5f);
				Invoke("finalizeAnvil", 0.6f);
				return;
			}
			_entity.finalize();
		}


		/// <summary>
		/// Does not call the base finalize. It cancels every pending Invoke on this component, such
		/// as resetPlayer, finalizeAnvil or proposeIdleAfterUsing, stops coroutines, zeroes
		/// rotation and deactivates the object.
		/// </summary>
		public override void finalize() {
			_initialized = false;
			_animations.finalize();
			_statesMachine.finalize();
			
			CancelInvoke();
			StopAllCoroutines();
			
			transform.eulerAngles = Vector3.zero;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// A minecart player moving left (inputX &lt; 0) is stopped in place before the use
		/// completes. A minecart with inputX of 0 or more makes the method return with no state
		/// change. A non-minecart player goes straight to USE_COMPLETED, then IDLE.
		/// </summary>
		public void stopAnvilByCol(){
			PlayerMinecart minecart = _player.toPlayerMineCart();
            if (minecart != null){
                if(minecart.inputX < 0){
                    minecart.stopPlayerMinecartInPosition(true);
                }else{
                    return;
                }
            }
			proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
			proposeNextState(WordEntityState.IDLE, currentSubStateId);
			
		}

		/// <summary>
		/// Falls back to the GameController player when no user has started a use yet, then locks
		/// movement, flip, jump, dash and down and clears the action zone.
		/// </summary>
		public void deactivePlayer(){
			if(_player == null){
				_playerMine = _gameController.player.GetComponent<PlayerMinecart>();
			}else{
				_playerMine = _player.GetComponent<PlayerMinecart>();
			}
			_playerMine.activeMovement(false);
			_playerMine.currentActionZone = ActionZones.NONE;
			_playerMine.canFlip = false;
			_playerMine.activeFlip(false);
			_playerMine.activeJump(false);
			_playerMine.activeDash(false);
			_playerMine.activeDown(false);
			_playerMine.stopPlayerMinecartInPosition(false);
			_playerMine.showIdle();
		}
		/// <summary>
		/// Re-enables the same controls that deactivePlayer locked, but leaves currentActionZone at
		/// NONE.
		/// </summary>
		private void resetPlayer(){
			if(_player == null){
				_playerMine = _gameController.player.GetComponent<PlayerMinecart>();
			}else{
				_playerMine = _player.GetComponent<PlayerMinecart>();
			}
			_playerMine.activeMovement(true);
			_playerMine.canFlip = true;
			_playerMine.activeFlip(true);
			_playerMine.activeJump(true);
			_playerMine.activeDash(true);
			_playerMine.activeDown(true);
		}
	}
}
