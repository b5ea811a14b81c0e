using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Static soldier that attacks only when the player is in its attack zone, with a staggered
	/// start.
	/// </summary>
	public class SoldierPersaStaticAI : SoldierAI
	{
		/* Variable que indica si van a esperar o no.  para su
		 * inicialización*/
		private bool _UseTimeWait = true;

		#region BASE IMPLEMENTATION

		public override void initialize ()
		{
			Debug.Log ("se ejecuta FSMBasedAI.initialize");
		
			if (_UseTimeWait) {
				// A random 0.1 to 1 second delay keeps several soldiers from appearing in step.
				float TimeWait =  Random.Range (0.1f,1f);
				Invoke ("initWithTieme", TimeWait);
			} else {
				initWithTieme ();
			}

			// The wait is skipped only once, on the initialize right after a non-light death;
			// later ones wait again.
			_UseTimeWait = true;
		}

		private void initWithTieme ()
		{
			base.initialize ();
			_animations.setAnimationEventsHandlers (animationCompletedEvent, animationTriggerEvent);

			proposeNextState (WordEntityState.APPEAR);
			_animations.initialize ();
		}


		protected override void idleState ()
		{
			// No new attacks while the player is dying.
			if (_entity.level.levelsManager.player.inDyingProcess) {
				return;
			}

			if (_perception.playerInAttackZone) {
				if (restTimeCompleted ()) {
					proposeNextState (WordEntityState.ATTACK);
				
				}
			} 

		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
		
			//como el tiempo de morir es mas largo que el de hit point cuando se ejecuta el sonido de morir
			// yo checo el estado de hit si es que no ha muerto y que no se ejecute el sonido de hit.

			if (_entity.hitPoints - points > 0) {
				if (proposeNextState (WordEntityState.HURT)) {
					if (_changeColorWord != null) {
						_changeColorWord.updateDamageMobWord (points);
					}

					if (_lifeBar != null) {
						_lifeBar.cropSprite (points);
					}

					_entity.modifyHitPoints (-points);
				}
			} else if (element == WordEntity.Element.LIGHT) {
				if (proposeNextState (WordEntityState.DYING, 2)) {
					_entity.modifyHitPoints (-points);
					if (_changeColorWord != null) {
						_changeColorWord.updateDamageMobWord (points);
					}

					if (_lifeBar != null) {
						_lifeBar.cropSprite (points);
					}
				}
			} else {
				// Fire and light deaths use dying substate 2, any other element substate 1.
				if (proposeNextState (WordEntityState.DYING, element == WordEntity.Element.FIRE ? 2 : 1)) {
					_entity.modifyHitPoints (-points);
					if (_changeColorWord != null) {
						_changeColorWord.updateDamageMobWord (points);
					}
					_UseTimeWait = false;

					if (_lifeBar != null) {
						_lifeBar.cropSprite (points);
					}
				}
			}
		}



		#endregion
	}

}
