/*
 * Runs a soldier that targets only objects tagged Npc. Its proximity and attack sensors reuse the
 * player perception flags for NPCs, and its effector keeps a list of BlacksmitherCooperative
 * targets that registerDamageToTargets damages on each attack. After appearing it goes to IDLE
 * and, one second later, is pushed into CHASE, where it only waits for a target to come into
 * attack range.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class SoldierWalkerAI : SoldierAI
	{

		#region BASE IMPLEMENTATION

		protected override void Awake() {
			base.Awake();
			_detectedNPCs = new List<BlacksmitherCooperative>();
			// These values are set after base.Awake, so they replace any that the base assigns.
			_maxDistanceToBase = 2000f;

			_timeToRestAfterAttack = 1.5f;
		}

		protected override void animationCompletedEvent(string animationName)
		{
			_animationCompletedName = animationName;
			switch (animationName)
			{
				case "appear":
				// The delayed call lands after the IDLE proposal below, so the soldier idles for
				// about a second before chasing.
				Invoke("proposeChaseState", 1f);
				proposeNextState(WordEntityState.IDLE, currentSubStateId);

					break;
				case "hurt":
				case "attack":
				case "turn":
				case "teleport":
				case "taunt":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);

				break;
				case "dying":
				proposeNextState(WordEntityState.DEAD, 0);
					break;
			}
		}

		private void proposeChaseState()
		{
			proposeNextState(WordEntityState.CHASE, 0);
		}

		protected override void chaseState() {
			// Chase never returns to IDLE on its own; only a target in attack range moves it on.
			if (_perception.playerInAttackZone) {
				proposeNextState (WordEntityState.ATTACK);
				return;
			}
		}

		protected override void proximitySensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if (objectDetected.tag == "Npc")
			{
				_perception.playerIsNear = onEnter;
			}
		}

		protected override void attackSensorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if (objectDetected.tag == "Npc")
			{
				_perception.playerInAttackZone = onEnter;
			}
		}

		protected override void attackEffectorEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			base.attackEffectorEvent(isTrigger, onEnter, objectDetected, colliderIndex);

			if (objectDetected.tag == "Npc")
			{
				BlacksmitherCooperative targetAutonomousEntity = objectDetected.GetComponentInParent<BlacksmitherCooperative>();
				if (onEnter)
				{
					// The Contains check keeps each NPC in the list only once, so one attack
					// damages it once even if several of its colliders enter.
					if (!_detectedNPCs.Contains(targetAutonomousEntity))
						_detectedNPCs.Add(targetAutonomousEntity);
				}
				else
				{
					_detectedNPCs.Remove(targetAutonomousEntity);
				}
			}
		}

		protected override void registerDamageToTargets()
		{
			base.registerDamageToTargets();

			for (int i = 0; i < _detectedNPCs.Count; i++)
			{
                Debug.Log("_detectedNpcs[" + i + "] = " + _detectedNPCs[i]);
                // Each NPC receives the first elemental strength and the unrounded damage value.
                _detectedNPCs[i].startDamage(_entity.elementalAttackStrength[0], _entity.ToAutonomousEntity().damage);
            }

		}

		#endregion

		#region ATTRIBUTES

		private List<BlacksmitherCooperative> _detectedNPCs;

		#endregion
	}
}
