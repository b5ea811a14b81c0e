/*
 * Drives a boss enemy that is beaten in two steps. A WATER hit attaches one pooled leech to each
 * transform in parts and starts draining hit points every three seconds. An EART hit while leeches
 * are attached removes 100 hit points, starts dying and throws the leeches off. State changes go
 * through proposeNextState into the JesterFSM built in initializeFSM, and animation callbacks move
 * appear and hurt back to IDLE and dying to DEAD. initialize fetches the leech pool with
 * FindObjectOfType, so it must run before any WATER hit.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class JesterAI : FSMBasedAI
	{
		public LeechesController leechesController;
		public Transform[] parts;
		public int damageLeeche = 2;

		public JesterAI(): base()
		{
		}

		protected override void Awake()
		{
			base.Awake(); 
			_animations.setAnimationEventsHandlers(animationCompletedEvent, animationTriggerEvent);
			initializeFSM();
		}

		protected override void initializeFSM()
		{
			_statesMachine = new JesterFSM(_entity, this, _animations, _sounds);
		}
			

		protected override void animationCompletedEvent(string animationName)
		{
			Debug.Log("<color=green>SE COMPLETO LA ANIMACION: </color>" + animationName + " " + name);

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
			}
		}


		public override void initialize()
		{
			_initialized = true;
			leechesController = FindObjectOfType<LeechesController>();
			proposeNextState(WordEntityState.IDLE);

			if(_lifeBar != null)
			{
				_lifeBar.init();
			}
		}


		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
		{
			if (element == WordEntity.Element.WATER)
			{
				// A child under parts[0] marks the leeches as already attached. Only the first
				// part is checked, so a second WATER hit neither adds leeches nor starts a second
				// drain timer.
				if(parts[0].childCount > 0)
				{
					Debug.Log("<color=blue>Ya tiene las sanguijuelas puestas</color>");
					return;
				}
				
				foreach (Transform part in parts)
				{
					LeechesAI leeche = leechesController.getLeeche();
					leeche.transform.SetParent(part);
					leeche.show(this, null);
					leeche.transform.localPosition = Vector3.zero;
					leeche.transform.localEulerAngles = Vector3.zero;
				}
				// applyDamage first runs after 1 s and then every 3 s. With the default
				// damageLeeche of 2 and 10 hit points, the fifth tick reaches 0.
				InvokeRepeating("applyDamage", 1, 3);
				
				// JesterFSM accepts IDLE from IDLE only with substate 1 or 2.
				proposeNextState(WordEntityState.IDLE, 1);

			}
			else if(parts[0].childCount > 0 &&  element == WordEntity.Element.EART && _entity.hitPoints > 0)
			{
				// Stops the leech drain before the killing blow, so no tick runs during dying.
				CancelInvoke();
				_entity.modifyHitPoints(-100);
				proposeNextState(WordEntityState.DYING, 1);
				killLeeches();
			}
		}

		public bool isLive()
		{
			return _entity.isLive;
		}

		private void reset()
		{
			Debug.Log("<color=red>Restart Level</color>");
			player.killHimself();
		}

		private void killLeeches()
		{
			LeechesAI leeche = null;

			foreach (Transform part in parts)
			{
				leeche = part.GetComponentInChildren<LeechesAI>();
				leeche.kill();
			}
		}

		public override void finalize()
		{
			base.finalize();
			LeechesAI leeche = null;

			foreach (Transform part in parts)
			{
				leeche = part.GetComponentInChildren<LeechesAI>();
				if(leeche != null)
				{
					leeche.finalize();
				}
			}

		}		


		public void applyDamage()
		{
			_entity.modifyHitPoints(-damageLeeche);
			if(_lifeBar != null)
			{
				_lifeBar.cropSprite(damageLeeche);
			}

			// At zero or below the drain stops and dying substate 0 is proposed. One second later
			// reset makes the player kill himself.
			if(_entity.hitPoints <= 0)
			{
				Debug.Log("<color=red>MURIO</color>");
				CancelInvoke();
				proposeNextState(WordEntityState.DYING, 0);
				Invoke("reset", 1);
			}

		}
	}
}
