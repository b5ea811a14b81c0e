/*
 * Controls an ice wall. Animation completions move it from APPEAR or HURT to IDLE, from DYING to
 * DEAD, and deactivate it after the dead animation. The steam particles start hidden and appear
 * only when IcebergFSM enters DYING.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class IcebergAI : WallAI
	{
		[SerializeField]			
		ParticleSystem _steam;

		// *********************************************************************
		// MÉTODOS DE INSTANCIA
		// *********************************************************************

		protected override void Awake()
		{
			base.Awake();
			_animations.setAnimationEventsHandlers(animationCompletedEvent, null);
			_statesMachine = new IcebergFSM(_entity, this, _animations);
			_steam.gameObject.SetActive(false);
		}

		protected override void animationCompletedEvent(string animationName)
		{
			switch(animationName)
			{
				case "appear":
					proposeNextState(WordEntityState.IDLE);
					break;

				case "dying":
					proposeNextState(WordEntityState.DEAD);
					break;

				case "hurt":
					proposeNextState(WordEntityState.IDLE);		
					break;

				case "dead":
					gameObject.SetActive(false);
					break;
			}
		}

		public override void initialize()
		{
			_initialized = true;
			_entity.enableAllColliders(true);
			proposeNextState(WordEntityState.APPEAR);
			_steam.gameObject.SetActive(false);
		}

		public void showSteamParticles()
		{
			_steam.gameObject.SetActive(true);
			_steam.Play();
		}

		public override void finalize()
		{
			// Both FSM states are then forced to NONE, so the next initialize can propose APPEAR.
			base.finalize();
			((IcebergFSM)_statesMachine).setStatesToNone();
		}
	}
}
