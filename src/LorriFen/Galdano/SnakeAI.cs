/*
 * Makes a snake trap that keeps attacking while the player stays in its sensor and that dies from
 * an EART hit. Entering the sensor proposes ATTACK and sets _playerIsNear, and leaving clears it.
 * Each finished attack animation returns to IDLE and, if the flag is still set, schedules another
 * attack 0.5 s later.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SnakeAI : TrapAI
	{
		private bool _playerIsNear = false;

		public SnakeAI() : base ()
		{

		}

		/// <summary>
		/// CancelInvoke drops any pending attackAgain, so a finalized snake does not propose ATTACK
		/// afterwards.
		/// </summary>
		public override void finalize()
		{
			base.finalize();
			CancelInvoke ();
			_playerIsNear = false;
		}

		protected override void hitWithElement( float points , WordEntity.Element element , WordEntity hitEntity = null )
		{
			// Hit points are zeroed only when DYING, substate 1, is accepted, so a refused
			// proposal leaves the snake unharmed.
			if ( element == WordEntity.Element.EART )
				if( proposeNextState ( WordEntityState.DYING , 1 ) )
				{
					_entity.setHitPointsToZero();
					// hitEntity defaults to null, so it is only finalized when one is supplied.
					if ( hitEntity != null )
						hitEntity.finalize();
				}
		}
		
		protected override void sensorTriggerEvent ( bool isTrigger , bool onEnter , GameObject hitObject , int colliderIndex )
		{
			if ( onEnter ) {
				proposeNextState ( WordEntityState.ATTACK , 0 );
				_playerIsNear = true;
			} else {
				_playerIsNear = false;
			}
		}

		protected override void animationCompletedEvent ( string animationName )
		{
			_animationCompletedName = animationName;

			switch ( animationName )
			{
				case "appear":
				case "hurt":
							proposeNextState ( WordEntityState.IDLE , 0 );
						break;
				case "attack":
							proposeNextState ( WordEntityState.IDLE , 0 );
							if ( _playerIsNear )
								Invoke( "attackAgain" , 0.5f);
						break;
				case "dying":
							proposeNextState ( WordEntityState.DEAD , 0 );
						break;
				case "dead":
						break;
			}
		}
		private void attackAgain()
		{
			proposeNextState ( WordEntityState.ATTACK , 0 );
		}
	}
}
