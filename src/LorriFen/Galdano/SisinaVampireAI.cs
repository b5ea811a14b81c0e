/*
 * Specialises the halberdier AI so that any hit kills it, and its attack damages only the player
 * entity and plays attack sound substate 1.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SisinaVampireAI : HalberdierSoldierMadeleineAI
	{
		public SisinaVampireAI()  : base ()
		{
			
		}

		protected override void hitWithElement( float points , WordEntity.Element element , WordEntity hitEntity)
		{
			// Neither the element nor the points choose the outcome: any hit proposes DYING, and
			// only when that is accepted is the colour word, if present, updated with the points.
			if ( proposeNextState ( WordEntityState.DYING , 0 ) )
				if( _changeColorWord != null )
					_changeColorWord.updateDamageMobWord(points);
		}

		protected override void registerDamageToTargets()
		{
			if( _playerMadeleine != null)
			{
				_playerMadeleine.registerDamage( (int)_entity.ToAutonomousEntity().damage , true );
				_sounds.play( WordEntityState.ATTACK , 1 );
			}
		}
	}
}
