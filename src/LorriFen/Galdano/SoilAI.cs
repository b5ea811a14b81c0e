/*
 * Models a farming plot whose IDLE substate shows its growth stage. Using a tool plants it
 * (substate 1), water turns it into rain soil (2), light into sun soil (3), and metal on sun soil
 * zeroes its hit points and kills it. Three flags track the stage, each cleared when the next is
 * reached, and ICE clears them all back to the bare plot (substate 0). Two seconds after planting,
 * afterPlant applies the current environment's first elemental strength as if that element had
 * hit. SoilFSM turns DYING and DEAD straight back into IDLE 0.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoilAI : WallAI
	{
		/// <summary>
		/// At most one of _normalSoil, _rainSoil and _sunSoil is true at a time, since every step
		/// that sets one clears the others; all false means unplanted.
		/// </summary>
		private bool _normalSoil = false;
		private bool _rainSoil = false;
		private bool _sunSoil = false;
		private bool _canDoDamage = false;

		public SoilAI() : base ()
		{
			
		}
		
		protected override void initializeFSM()
		{
			_statesMachine = new SoilFSM( _entity , this , _animations , _sounds );
		}
		
		/// <summary>
		/// The flags are cleared before base.initialize, and the scale is forced to 100 on each
		/// axis every time the soil is set up.
		/// </summary>
		public override void initialize()
		{
			_normalSoil	  = false;
			_rainSoil	  = false;
			_sunSoil	  = false;
			_canDoDamage  = false;
			
			transform.localScale = new Vector3 ( 100, 100, 100);

			base.initialize();
		}

		/// <summary>
		/// Each element only acts on the stage before it: WATER needs planted soil, LIGHT needs
		/// rain soil, METAL needs sun soil, so seed, water, light, metal is the only path to DYING.
		/// ICE acts at any stage. Example: planted soil hit by LIGHT does nothing. The points do
		/// not affect the outcome.
		/// </summary>
		protected override void hitWithElement( float points , WordEntity.Element element , WordEntity hitEntity = null )
		{
			switch ( element ) {
				
				case WordEntity.Element.WATER:
					if ( _normalSoil ){
						Debug.Log ( "<color=blue>Va a realizar daño de tipo WATER</color>" );
						
						_canDoDamage	 = true;
						_normalSoil		 = false;
						_rainSoil		 = true;
						proposeNextState ( WordEntityState.IDLE, 2);
					}
					break;

				case WordEntity.Element.LIGHT:
					if ( _rainSoil ){
						Debug.Log ( "<color=blue>Va a realizar daño de tipo LIGHT</color>" );
						_canDoDamage	 = true;
						_rainSoil		 = false;
						_sunSoil		 = true;
						proposeNextState ( WordEntityState.IDLE, 3);
					}
					break;				

				case WordEntity.Element.ICE:
					Debug.Log ( "TIPO ICE" );
					// ICE turns the word's 2D collider back on and returns the plot to the
					// unplanted IDLE 0.
					_entity.word.GetComponent<Collider2D>().enabled = true;
					_normalSoil		 = false;
					_rainSoil		 = false;
					_sunSoil		 = false;
					_canDoDamage	 = false;
					proposeNextState ( WordEntityState.IDLE, 0);
					
					break;

				case WordEntity.Element.METAL:
					if ( _sunSoil ){
						Debug.Log ( "<color=blue>Va a realizar daño de tipo METAL</color>" );

						_entity.word.GetComponent<Collider2D>().enabled = true;

						_normalSoil		 = false;
						_rainSoil		 = false;
						_sunSoil		 = false;
						_canDoDamage	 = false;

						// Hit points go to zero before DYING is proposed; SoilFSM then passes
						// through DEAD, which adds 1 back, and on to IDLE 0.
						_entity.setHitPointsToZero();
						proposeNextState ( WordEntityState.DYING , 0 );
					}
				break;

				default:
					Debug.Log ( "No se encontro tipo de daño." );
				break;
			}
		}
		
		/// <summary>
		/// Any tool restarts the cycle at planted, whatever the current stage, hides the player's
		/// tutorial object and schedules afterPlant for 2 seconds later.
		/// </summary>
		protected override void hitByUsing( WordEntity tool )
		{
			Debug.Log( "entro al hitByUsing del SoilAI" );
			_normalSoil	  = true;
			_rainSoil	  = false;
			_sunSoil	  = false;
			_canDoDamage  = false;
			
			_entity.word.level.levelsManager.player.tutorialDetector.tutorial.SetActive(false);
			
			proposeNextState ( WordEntityState.IDLE, 1);

			Invoke( "afterPlant", 2);
			
		}

		/// <summary>
		/// Does nothing when the level has no current environment. An ICE environment undoes the
		/// planting, and a WATER environment moves planted soil to rain soil just as a WATER hit
		/// would. Any other element, or soil that is no longer just planted after 2 s, stays as it
		/// is.
		/// </summary>
		private void afterPlant()
		{
			if(_entity.word.level.currentEnvironment == null)
				return;

			if( _entity.word.level.currentEnvironment.elementalAttackStrength[0] == WordEntity.Element.ICE  )
			{
				proposeNextState ( WordEntityState.IDLE, 0);
				
				_entity.word.GetComponent<Collider2D>().enabled = true;
				
				_normalSoil		 = false;
				_rainSoil		 = false;
				_sunSoil		 = false;
				_canDoDamage	 = false;
			}
			else if (_entity.word.level.currentEnvironment.elementalAttackStrength[0] == WordEntity.Element.WATER && _normalSoil )
			{
				Debug.Log ( "<color=blue>Va a realizar daño de tipo WATER</color>" );
				
				_canDoDamage	 = true;
				_normalSoil		 = false;
				_rainSoil		 = true;
				
				proposeNextState ( WordEntityState.IDLE, 2);
			}
		}

		/// <summary>
		/// While J, K or L is held, hitWithElement is called with WATER, LIGHT or METAL and 5
		/// points on every frame.
		/// </summary>
		private void LateUpdate()
		{
			if ( Input.GetKey( KeyCode.J ) )
				hitWithElement( 5 , WordEntity.Element.WATER );
			
			if ( Input.GetKey( KeyCode.K ) )
				hitWithElement( 5 , WordEntity.Element.LIGHT );

			if ( Input.GetKey( KeyCode.L ) )
				hitWithElement( 5 , WordEntity.Element.METAL );
		}
	}
	public class SoilFSM : WallFSM
	{		
		public SoilFSM( WordEntity entity , WordEntityAI ai , WordEntityAnimations animations , WordEntitySounds soundController ) :base ( entity , ai , animations , soundController )
		{

		}
		
		/// <summary>
		/// IDLE may re-enter IDLE so the growth substate can change, and DEAD may go only to IDLE,
		/// which lets the plot revive.
		/// </summary>
		protected override bool validateNextState( WordEntityState newState , int nextSubstateIndex )
		{
			switch( currentState ) {
				
				case WordEntityState.NONE:
					if( newState == WordEntityState.APPEAR || newState == WordEntityState.IDLE )
						return true;
					break;
				
				case WordEntityState.APPEAR:
					if( newState == WordEntityState.IDLE )
						return true;
					break;
				
				case WordEntityState.IDLE:
					if ( newState == WordEntityState.HURT || newState == WordEntityState.DYING || newState == WordEntityState.IDLE)
						return true;
					break;
				
				case WordEntityState.HURT:
					if( newState == WordEntityState.IDLE || newState == WordEntityState.DYING )
						return true;
					break;
				
				case WordEntityState.DYING:
					if ( newState == WordEntityState.DEAD)
						return true;
					break;
				
				case WordEntityState.DEAD:
					if ( newState == WordEntityState.IDLE)
						return true;
					break;

				default:
					showDefaultStateMessage<SoilFSM>();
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
					break;
				
				case WordEntityState.IDLE:
					_animations.showIdle( currentSubStateId );
					_entity.enableAllColliders( true );
					break;
				
				case WordEntityState.HURT:
					_animations.showHurt( currentSubStateId );
					break;
				
				case WordEntityState.DYING:
					_sounds.play( currentState, currentSubStateId );
					// Entering DYING moves straight on to DEAD, and entering DEAD straight back to
					// IDLE substate 0, each after its own handlers, so the revived soil keeps the
					// colliders that IDLE turns on.
					_entity.enableAllColliders( false );
					_entity.ToAutonomousEntity().entityDyingHandler();
					processNextState ( WordEntityState.DEAD , 0 );
					break;
				
				case WordEntityState.DEAD:
					// Adds 1 hit point on top of the zero left by METAL before reviving into IDLE
					// 0, so the plot comes back with 1.
					_entity.modifyHitPoints ( 1 );
					_entity.ToAutonomousEntity().entityDeadHandler();
					processNextState ( WordEntityState.IDLE , 0 );
					break;

				default:
					showDefaultStateMessage<SoilFSM>();
					break;
			}
		}
	}
}
