/*
 * Drives a trap soldier that attacks when its sensor sees a live player and damages the player
 * held in its effector zone. When winter is active in the level, a soldier hurt by the water tank,
 * or finishing substate-1 attacks, is frozen into DYING substate 2. Ice hits freeze it directly.
 * Freezing only takes effect in IDLE substate 1, so hurt always leads to that substate first.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class WaterTankSoldierMadeleineAI: TrapAI {

		#region Unity's Events
		private LevelWitterMadeleineTheGarden _levelController;
		private PlayerMadeleine _playerMadeleine;

		#endregion

		#region Initialization / Finalization
		protected override void Awake() {
			base.Awake();
			// Hooks the animation callbacks before initializeFSM builds the state machine.
			_animations.setAnimationEventsHandlers(animationCompletedEvent, animationTriggerEvent);
			initializeFSM();
		}

		public override void initialize() {
			base.initialize();
			this._playerMadeleine = null;
			_levelController = _entity.word.level.GetComponent<LevelWitterMadeleineTheGarden>();
		}
		#endregion

		#region FSM Events Handling

		/// <summary>
		/// "hurt" always lands in IDLE substate 1, the only state where freeze works. The 1 s delay
		/// lets the state change settle before freezing.
		/// </summary>
		protected override void animationCompletedEvent(string animationName) {
			Debug.Log("<color=green>SE COMPLETO LA ANIMACION: </color>" + animationName + " - " + name);
			switch(animationName) {
				case "appear":
				proposeNextState(WordEntityState.IDLE);
				break;
				case "attack":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				// Idle is proposed first so freeze can see IDLE; this works only if that
				// transition was accepted immediately.
				if(currentSubStateId == 1 && _levelController.winterActivated ) {
					freeze();
				}
				break;
				case "dying":
				proposeNextState(WordEntityState.DEAD, currentSubStateId);
				break;
				case "hurt":
				proposeNextState(WordEntityState.IDLE, 1);
				if(_levelController.winterActivated) {
				Invoke("freeze", 1f);
				}
				break;
			}
		}

		protected override void sensorTriggerEvent(bool isTrigger, bool onEnter, GameObject triggedObject, int colliderIndex) {
			if(onEnter && player.isLive) {
				proposeNextState(WordEntityState.ATTACK, currentSubStateId);
			}
		}

		/// <summary>
		/// Holds the player only while inside the effector; registerDamageToTargets and
		/// validateAttackConditions act only on it.
		/// </summary>
		protected override void effectorTriggerEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex) {
			if(hitObject.tag == "Player") {
				if(onEnter) {
					this._playerMadeleine = hitObject.GetComponentInParent<PlayerMadeleine>();
				} else {
					this._playerMadeleine = null;
				}
			}
		}

		protected override void registerDamageToTargets() {
			if(_playerMadeleine != null) {
				_playerMadeleine.registerDamage((int)_entity.ToAutonomousEntity().damage, false);
			}
		}

		#endregion

		#region Events Handlers

		public void hitWithWaterTank() {
		proposeNextState(WordEntityState.HURT, 1);
			if(_levelController.winterActivated) {
				Invoke("freeze", 1f);
			}
		}

		/// <summary>
		/// Only ICE reacts, and only by trying to freeze; other elements cause no damage here.
		/// </summary>
		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity) {
			Debug.Log("<color=blue>WaterTankSoldierMadeleineAI - element: </color>" + element);
			if(element == WordEntity.Element.ICE){
				freeze();
			}
		}

		/// <summary>
		/// Example: hurt leads to IDLE substate 1, then freeze moves to DYING substate 2. In IDLE
		/// substate 0 nothing happens.
		/// </summary>
		private void freeze() {
			if (currentState == WordEntityState.IDLE && currentSubStateId == 1)
			{
					proposeNextState(WordEntityState.DYING, 2);
			}
		}

		public override void validateAttackConditions() {
			if(_playerMadeleine != null) {
				proposeNextState(WordEntityState.ATTACK, 0);
			}
		}
		#endregion
	}
}
