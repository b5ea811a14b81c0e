/*
 * Runs the final farming plot, where tools rather than LIGHT drive the later stage. Seeds plant
 * it, environmental or direct WATER turns it into rain soil, and then Fertilizer or Fungus turns
 * it into sun soil; Fungus also marks it as poison soil and tints its reward with _poisonColor.
 * _finalStep blocks further planting and fertilizing once sun soil is reached, until METAL kills
 * it or an ICE environment resets it after planting. METAL on sun soil zeroes the hit points and
 * proposes DYING, and SoilFinalFSM revives the plot to IDLE 0 with 1 hit point.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoilFinalAI : WallAI
	{
		private bool _normalSoil = false;
		private bool _rainSoil = false;
		private bool _sunSoil = false;
		private bool _canDoDamage = false;
		/// <summary>
		/// initialize does not clear this flag; it changes only when Fertilizer (false) or Fungus
		/// (true) reaches sun soil, and it is read through poisonSoil.
		/// </summary>
		private bool _poisonSoil = false;
		/// <summary>
		/// Reward tint used for Fungus; being public, it is set in the Unity inspector.
		/// </summary>
		public Color _poisonColor;
		private bool _finalStep = false;

		public SoilFinalAI() : base ()
		{
			
		}
		
		protected override void initializeFSM()
		{
			_statesMachine = new SoilFinalFSM( _entity , this , _animations , _sounds );
		}
		
		public override void initialize()
		{
			_normalSoil	  = false;
			_rainSoil	  = false;
			_sunSoil	  = false;
			_canDoDamage  = false;
			_finalStep    = false;

			transform.localScale = new Vector3 ( 100, 100, 100);

			base.initialize();
		}

		/// <summary>
		/// Only WATER on planted soil and METAL on sun soil have an effect; unlike SoilAI, LIGHT
		/// and ICE fall through to the default log here.
		/// </summary>
		protected override void hitWithElement( float points , WordEntity.Element element , WordEntity hitEntity = null )
		{
			switch ( element ) {

				case WordEntity.Element.WATER:
					if ( _normalSoil ){
						
						_canDoDamage	 = true;
						_normalSoil		 = false;
						_rainSoil		 = true;
						proposeNextState ( WordEntityState.IDLE, 2);
					}
					break;

			case WordEntity.Element.METAL:
					
					if ( _sunSoil ){
						
						_entity.word.GetComponent<Collider2D>().enabled = true;
						
						_normalSoil		 = false;
						_rainSoil		 = false;
						_sunSoil		 = false;
						_canDoDamage	 = false;
						
						_entity.setHitPointsToZero();
						proposeNextState ( WordEntityState.DYING , 0 );

						_finalStep = false;
					}
				break;

				default:
					Debug.Log ( "No se encontro tipo de daño." );
				break;
			}
		}
		
		protected override void hitByUsing( WordEntity tool )
		{
			// Tools are told apart by instance name, so only clones named exactly Seeds(Clone),
			// Fertilizer(Clone) or Fungus(Clone) act, and any other tool does nothing.
			if( tool.name == "Seeds(Clone)"){

				// Seeds act only when the plot is neither planted nor rain soil and has not passed
				// the final step.
				if( _normalSoil || _rainSoil || _finalStep)
					return;
				_normalSoil	  = true;
				_rainSoil	  = false;
				_sunSoil	  = false;
				_canDoDamage  = false;
				
				_entity.word.level.levelsManager.player.tutorialDetector.tutorial.SetActive(false);
				
				proposeNextState ( WordEntityState.IDLE, 1);
			
				Invoke( "afterPlant", 2);
			
			}else if(tool.name == "Fertilizer(Clone)"){
			
				// Fertilizer turns rain soil into plain sun soil (IDLE 3), clears the poison mark
				// and resets the reward tint to white.
				if( _rainSoil && !_finalStep)
				{
					_canDoDamage     = true;
					_rainSoil		 = false;
					_sunSoil		 = true;
					_poisonSoil		 = false;
					_finalStep       = true;
					
					((AutonomousEntity)GetComponent<AutonomousEntity>()).changeColorReward( Color.white );
					proposeNextState ( WordEntityState.IDLE, 3);
				}
			
			}else if( tool.name == "Fungus(Clone)" )
			{
				//RainSoil
				if( _rainSoil && !_finalStep)
				{
					// Fungus takes the same rain-soil step but into IDLE 4, marks the soil as
					// poison and tints the reward with _poisonColor.
					_canDoDamage     = true;
					_rainSoil		 = false;
					_sunSoil		 = true;
					_poisonSoil		 = true;
					_finalStep       = true;
					
					((AutonomousEntity)GetComponent<AutonomousEntity>()).changeColorReward( _poisonColor );

					proposeNextState ( WordEntityState.IDLE, 4);
				}
			}
		}
		
		/// <summary>
		/// Works like the timed follow-up in SoilAI, except that the ICE reset also clears
		/// _finalStep so the plot can be seeded again.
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
				_finalStep       = false;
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
		/// Tells whether the last sun-soil step used Fungus.
		/// </summary>
		public bool poisonSoil
		{
			get{
				return _poisonSoil;
			}
		}
	}
	
	
	public class SoilFinalFSM : WallFSM
	{		
		public SoilFinalFSM( WordEntity entity , WordEntityAI ai , WordEntityAnimations animations , WordEntitySounds soundController ) :base ( entity , ai , animations , soundController )
		{
			
		}
		
		/// <summary>
		/// IDLE may re-enter IDLE for stage changes, and DEAD may go only back to IDLE so the plot
		/// can revive.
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
					showDefaultStateMessage<SoilFinalFSM>();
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
				
				// Unlike SoilFSM, entering IDLE also plays the sound for the substate, so each
				// growth stage has its own sound.
				case WordEntityState.IDLE:
					_animations.showIdle( currentSubStateId );
					_sounds.play( currentState, currentSubStateId );
					_entity.enableAllColliders( true );
					break;
				
				case WordEntityState.HURT:
					_animations.showHurt( currentSubStateId );
				break;
				
				// DYING chains into DEAD and DEAD into IDLE 0 inside these enter handlers; DEAD
				// adds 1 hit point, so after METAL zeroed them the plot revives with 1.
				case WordEntityState.DYING:
					_sounds.play( currentState, currentSubStateId );
					_entity.enableAllColliders( false );
					_entity.ToAutonomousEntity().entityDyingHandler();
					processNextState ( WordEntityState.DEAD , 0 );
				break;
				
				case WordEntityState.DEAD:
					_entity.modifyHitPoints ( 1 );
					_entity.ToAutonomousEntity().entityDeadHandler();
					processNextState ( WordEntityState.IDLE , 0 );
				break;
					
				default:
					showDefaultStateMessage<SoilFinalFSM>();
				break;
			}
		}
	}
}
