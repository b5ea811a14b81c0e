/*
 * Drives a trap that only water can kill: the AI swaps in a SirensFSM, and a WATER hit proposes
 * the dying state. The nested FSM decides which state changes are allowed and, on entering each
 * state, starts that state's animation and sound. Every animation call is given substate 0, while
 * sounds use the current substate. Entering DYING switches the colliders off and runs the entity's
 * dying handler, and entering DEAD runs its dead handler.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SirensAI : TrapAI
	{

		public SirensAI() : base()
		{

		}

		/// <summary>
		/// Replaces the base FSM with SirensFSM so the transition table and enter actions below
		/// apply to this trap.
		/// </summary>
		protected override void initializeFSM()
		{
			_statesMachine = new SirensFSM( _entity , this , _animations , _sounds );
		}

		public override void finalize()
		{
			base.finalize();
		}

		/// <summary>
		/// Every hit is logged with its element and the current state, but only WATER proposes
		/// DYING, substate 1; other elements change nothing. The table below lists DYING as a next
		/// state only from IDLE or ATTACK.
		/// </summary>
		protected override void hitWithElement( float points , WordEntity.Element element , WordEntity hitEntity = null )
		{
			Debug.Log("<color=red>hitWithElement: element: " + element + " - currentState: " + currentState + "</color>");
			if ( element == WordEntity.Element.WATER)
				proposeNextState ( WordEntityState.DYING , 1 );
		}

		public class SirensFSM : TrapFSM
		{
			public SirensFSM( WordEntity entity , WordEntityAI ai , WordEntityAnimations animations , WordEntitySounds soundController ) :base ( entity , ai , animations , soundController )
			{

			}

			/// <summary>
			/// Transition table: NONE goes to APPEAR or IDLE, APPEAR to IDLE, IDLE to ATTACK, DYING
			/// or itself, ATTACK to IDLE, DYING or HURT, DYING to DEAD, and DEAD to nothing. HURT
			/// has no case, so any request made from HURT reaches the default message and is
			/// refused.
			/// </summary>
			protected override bool validateNextState( WordEntityState newState , int nextSubstateIndex )
			{
				switch( currentState )
				{

					case WordEntityState.NONE:
						if( newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE )
							return true;
						break;

					case WordEntityState.APPEAR:
						if( newState == WordEntityState.IDLE )
							return true;
						break;

					case WordEntityState.IDLE:
						if ( newState == WordEntityState.ATTACK || newState == WordEntityState.DYING || newState == WordEntityState.IDLE)
							return true;
						break;

					case WordEntityState.ATTACK:
						if( newState == WordEntityState.IDLE || newState == WordEntityState.DYING || newState == WordEntityState.HURT  )
							return true;
						break;

					case WordEntityState.DYING:
						if ( newState == WordEntityState.DEAD)
							return true;
						break;

					case WordEntityState.DEAD:
						break;

					default:
						showDefaultStateMessage<SirensFSM>();
						break;
				}

				return false;
			}

			protected override void enterStateProcessing()
			{
				switch( currentState ) {
					
					case WordEntityState.NONE:
						break;
					
					case WordEntityState.APPEAR:
						_entity.enableAllColliders( true );
						_animations.showAppear( 0 );
						_sounds.play( currentState, currentSubStateId );
						break;
					
					case WordEntityState.IDLE:
						_animations.showIdle( 0 );
						_sounds.play( currentState, currentSubStateId );
						break;
					
					case WordEntityState.HURT:
						_animations.showHurt( 0 );
						_sounds.play( currentState, currentSubStateId );
						break;
					
					case WordEntityState.ATTACK:
						_animations.showAttack( 0 );
						_sounds.play( currentState, currentSubStateId );
						break;
					
					// Colliders go off before the dying handler runs, so the dying trap no longer
					// collides while that handler works.
					case WordEntityState.DYING:
						_animations.showDying( 0 );
						_sounds.play( currentState, currentSubStateId );
						_entity.enableAllColliders( false );
						_entity.ToAutonomousEntity().entityDyingHandler();
						break;
					
					case WordEntityState.DEAD:
						_sounds.play( currentState, currentSubStateId );
						_entity.ToAutonomousEntity().entityDeadHandler();
						break;

					default:
						showDefaultStateMessage<SirensFSM>();
						break;
				}
			}
		}
	}
}
