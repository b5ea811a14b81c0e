/*
 * Runs a mine machine (crusher, dissolver or polisher) that acts on whatever stands in its
 * detection trigger when used. A detected cart artifact is processed by the machine type;
 * otherwise every detected bandit with a BanditAI is killed. The detector keeps one cart reference
 * and a list of bandits. canUse and the use substates depend on them, and a successful bandit kill
 * sets _useFinalized, which blocks further use until initialize.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano {
	public class ArtifactMineLevel2AI : ArtifactAI {

		/// <summary>
		/// Selects the action in startUseCompleted; NONE completes the use with no machine action.
		/// </summary>
		public enum MachineID {
			NONE,
			CRUSHER,
			DISOLVER,
			POLISHER
		}

		#region Variables Declaration
		[SerializeField] ColliderEventsController _entityDetector;
		[SerializeField] Animator _winchAnimator;
		[SerializeField] MachineID _machineID;

		/// <summary>
		/// Once set by a bandit kill, canUse returns false until initialize clears it.
		/// </summary>
		bool _useFinalized;
		/// <summary>
		/// Only the last artifact that entered is kept; any artifact exiting clears it.
		/// </summary>
		WordEntity _detectedCart;
		List<WordEntity> _detectedBandits;
		#endregion

		protected override void Awake() {
			base.Awake();
			_entityDetector.triggerEventHandler = entityDetectorHandler;
		}

		/// <summary>
		/// The bandit list is reused across initializations rather than reallocated.
		/// </summary>
		public override void initialize() {
			base.initialize();
			proposeNextState(WordEntityState.IDLE);
			_useFinalized = false;
			_detectedCart = null;
			if(_detectedBandits == null) {
				_detectedBandits = new List<WordEntity>();
			}
			else {
				_detectedBandits.Clear();
			}
		}

		/// <summary>
		/// With a cart detected, the cart must have MinecartLvl2AI and accept this machine type. An
		/// artifact without that component makes use impossible.
		/// </summary>
		public override bool canUse(int useIndex) {
			if(_detectedCart && _detectedCart.isArtifact()) {
                MinecartLvl2AI miner = _detectedCart.GetComponent<MinecartLvl2AI>();
                if (miner != null){
                    return _statesMachine.validateStateTransition(WordEntityState.USE_START, useIndex) && !_useFinalized && miner.canBeProcessedBy(_machineID);
                }else{
                    return false;
                }
			} else {
				return _statesMachine.validateStateTransition(WordEntityState.USE_START, useIndex) && !_useFinalized;
			}
		}

		/// <summary>
		/// The winch animation plays even when the use is then rejected. Only the dissolver
		/// deviates from the base flow: it picks USE_START substate 0 when a cart is present and 1
		/// otherwise.
		/// </summary>
		public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null) {
			_winchAnimator.Play("Active");
			if(_machineID != MachineID.DISOLVER) {
				return base.startUse(user, useIndex, activatorID);
			}

			_player = user;
			_playerCompletedUse = false;
			if(_statesMachine.validateStateTransition(WordEntityState.USE_START)) {
				_currentUseIndex = useIndex;
				if(_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS) {
					_usingData[_currentUseIndex].currentUsingSteps--;
					if(_usingData[_currentUseIndex].currentUsingSteps <= 0) {
						_playerCompletedUse = true;
					}
					Debug.Log("ArtifactAI.startUse.currentUsingSteps: " + _usingData[_currentUseIndex].currentUsingSteps);
				}
				int nextSub = (_detectedCart && _detectedCart.isArtifact()) ? 0 : 1;
				proposeNextState(WordEntityState.USE_START, nextSub);
				Debug.Log("<color=red>AI: _currentUseIndex: </color>" + _currentUseIndex);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A failed use shows USE_FAILED and returns to idle after 0.5 s; success runs the machine
		/// before notifying the handler.
		/// </summary>
		public override void startUseFinalized() {
			Debug.Log("use start completed: " + currentState);
			if(currentState != WordEntityState.USE_START) {
				return;
			}

			if(_playerCompletedUse) {
				startUseCompleted();
				_usingEndedHandler(_currentUseIndex);
			} else {
				proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
				Invoke("proposeIdleState", 0.5f);
			}
			_playerCompletedUse = false;
		}

		/// <summary>
		/// Substates: with nothing detected, the use completes on the current substate with no
		/// action. With a cart, it stays at 1 if already 1, otherwise 0. With only bandits, 1. A
		/// cart takes priority over bandits, both here and in each machine action.
		/// </summary>
		void startUseCompleted() {
			if(!_detectedCart && _detectedBandits.Count == 0) {
				proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
				return;
			} else if(_detectedCart) {
				int nextSub = (currentSubStateId == 1) ? 1 : 0;
				proposeNextState(WordEntityState.USE_COMPLETED, nextSub);
			} else if(_detectedBandits.Count > 0) {
				proposeNextState(WordEntityState.USE_COMPLETED, 1);
			}

			switch(_machineID) {
				case MachineID.CRUSHER:
					useCrusher();
					break;
				case MachineID.DISOLVER:
					useDisolver();
					break;
				case MachineID.POLISHER:
					usePolisher();
					break;
			}
		}

		void proposeIdleState() {
			proposeNextState(WordEntityState.IDLE, currentSubStateId);
		}

		/// <summary>
		/// The entity is resolved with GetComponentInParent, while the log reads
		/// transform.parent.name, so a detected collider needs a parent. Entities that are neither
		/// artifacts nor autonomous are ignored.
		/// </summary>
		void entityDetectorHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			if(onEnter) {
				if(hitObject.tag == "WordEntity") {
					Debug.Log("<color=green>Entity Detected: </color>" + hitObject.transform.parent.name);
					WordEntity entity = hitObject.GetComponentInParent<WordEntity>();

					if(entity == null) {
						return;
					}

					if(entity.isArtifact()) {
						Debug.Log("<color=green>Detecta un Artifact</color>");
						_detectedCart = entity;
					} else if(entity.isAutonomousEntity()) {
						Debug.Log("<color=green>Detecta un Autonomous</color>");
						_detectedBandits.Add(entity);
					}
				}
			} else {
				if(hitObject.tag == "WordEntity") {
					Debug.Log("<color=green>Entity Detected: </color>" + hitObject.transform.parent.name);
					WordEntity entity = hitObject.GetComponentInParent<WordEntity>();

					if(entity == null) {
						return;
					}

					if(entity.isArtifact()) {
						Debug.Log("<color=green>Sale un Artifact</color>");
						_detectedCart = null;
					} else if(entity.isAutonomousEntity()) {
						Debug.Log("<color=green>Sale un Autonomous</color>");
						_detectedBandits.Remove(entity);
					}
				}
			}
		}

		/// <summary>
		/// A cart is processed without setting _useFinalized; each bandit with a BanditAI is killed
		/// and sets it.
		/// </summary>
		void useCrusher() {
			if(_detectedCart) {
                MinecartLvl2AI cart = _detectedCart.GetComponent<MinecartLvl2AI>();
				if(cart != null) {
					cart.useWithCrusher();
				}
			} else if(_detectedBandits.Count > 0) {
				BanditAI bandit;
				for(int i = 0; i < _detectedBandits.Count; i++) {
					bandit = _detectedBandits[i].GetComponent<BanditAI>();
					if(bandit != null) {
						bandit.killWithCrusher();
						_useFinalized = true;
					}
				}
			}
		}

		void useDisolver() {
			if(_detectedCart) {
                MinecartLvl2AI cart = _detectedCart.GetComponent<MinecartLvl2AI>();
				if(cart != null) {
					cart.useWithDisolver();
				}
			} else if(_detectedBandits.Count > 0) {
				BanditAI bandit;
				for(int i = 0; i < _detectedBandits.Count; i++) {
					bandit = _detectedBandits[i].GetComponent<BanditAI>();
					if(bandit != null) {
						bandit.killWithDisolver();
						_useFinalized = true;
					}
				}
			}
		}

		/// <summary>
		/// Unlike the other machines, the polisher drops the cart reference after processing, so
		/// the next use needs a fresh enter event.
		/// </summary>
		void usePolisher() {
			Debug.Log("### USE POLISHER ###");

			if(_detectedCart) {
                MinecartLvl2AI cart = _detectedCart.GetComponent<MinecartLvl2AI>();
				if(cart != null) {
					cart.useWithPolisher();
					_detectedCart = null;
				}
			} else if(_detectedBandits.Count > 0) {
				BanditAI bandit;
				for(int i = 0; i < _detectedBandits.Count; i++) {
					bandit = _detectedBandits[i].GetComponent<BanditAI>();
					if(bandit != null) {
						bandit.killWithPolisher();
						_useFinalized = true;
					}
				}
			}
		}
	}
}
