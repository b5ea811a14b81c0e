/*
 * Drives a vine ground trap through its substates. Using a tool starts the transform animation
 * (TRANSFORM 0), which ends in IDLE 1, and an EART hit on IDLE 1 grows it into IDLE 2 and turns on
 * its sensors. The first autonomous word entity to enter a sensor then becomes the target and
 * triggers ATTACK. After the attack animation the trap rests in IDLE 3 with its sensors off, and
 * registerDamageToTargets hits the target with 1000 points of its first defence weakness.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoilVineGroundAI : TrapAI
	{
		private AutonomousEntity _targetEntity;
		private bool _attackOk = false;

		public SoilVineGroundAI() : base ()
		{

		}

		/// <summary>
		/// Sensors start off, so nothing is attacked before the EART step turns them on; the target
		/// and flag are cleared for reuse.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
			proposeNextState( WordEntityState.IDLE , 0 );
			_entity.enableSensors( false );
			_targetEntity = null;
			_attackOk = false;
		}

		protected override void initializeCollidersEventHandlers()
		{
			Debug.Log ( "<color=red>Soil - initializeCollidersEventHandlers</color>" );
			for( int i = 0; i < _entity.sensor.Length; ++i )
			{
				Debug.Log ( "<color=red>sensor: " + i + "</color>" );
				_entity.sensor[i].triggerEventHandler = sensorTriggerEvent;
			}
		}

		/// <summary>
		/// Only enter events from objects tagged WordEntity whose parent word is an autonomous
		/// entity count, and the latest such entity replaces any earlier target.
		/// </summary>
		protected override void sensorTriggerEvent ( bool isTrigger , bool onEnter , GameObject hitObject , int colliderIndex )
		{
			if ( !onEnter )
				return;
			
			Debug.Log ( "<color=red>Soil - sensorTriggerEvent</color>" );
			
			if ( hitObject.tag == "WordEntity" ) {

				Debug.Log ( "<color=red>--- 1 ---</color>" );
				WordEntity targetWord = hitObject.GetComponentInParent<WordEntity>();
				if ( targetWord == null || !targetWord.isAutonomousEntity() )
				{
					Debug.Log ( "<color=red>--- 2 ---</color>" );
					return;
				}

				Debug.Log ( "<color=red>--- 3 ---</color>" );
			
				_targetEntity = targetWord.ToAutonomousEntity();
				proposeNextState ( WordEntityState.ATTACK , 0 );
			}
		}

		protected override void hitByUsing( WordEntity tool )
		{
			// Once grown to IDLE 2 the trap ignores tools; in any other substate a tool restarts
			// the transform at TRANSFORM 0.
			if( currentSubStateId == 2 )
				return;
			
			proposeNextState( WordEntityState.TRANSFORM, 0 );
		}
		
		protected override void hitWithElement( float points , WordEntity.Element element , WordEntity hitEntity )
		{
			// IDLE 2 is proposed right after TRANSFORM 1 without waiting for an animation, and
			// animationCompletedEvent moves on from transform only in substate 0.
			if( element == WordEntity.Element.EART && currentSubStateId == 1 )
			{
				proposeNextState( WordEntityState.TRANSFORM, 1 );
				proposeNextState( WordEntityState.IDLE, 2 );
				_entity.enableSensors( true );
			}
		}

		protected override void animationCompletedEvent ( string animationName )
		{
			_animationCompletedName = animationName;

			switch ( animationName )
			{
			case "transform":
							if( currentSubStateId == 0 )
								proposeNextState ( WordEntityState.IDLE , 1 );
							break;

			case "attack":
				proposeNextState ( WordEntityState.IDLE, 3 );
				_entity.enableSensors( false );
							break;
			}
		}

		protected override void registerDamageToTargets()
		{
			// The target is cast to Summon to reach its hitWithElement, and the 1000 points use
			// the target's own first weakness element.
			if ( _targetEntity != null ) {
				((Summon)_targetEntity).hitWithElement( 1000.0f , _targetEntity.elementalDefenseWeakness[0] );
			}
		}
	}
}
