/*
 * Tracks a plot that needs a seed, water and fertilizer and reports through readyForMorphing
 * whether all three are done. Watering can happen at any time, but fertilizer only after the seed.
 * It reuses SoilFinalFSM and shows IDLE 3 once all three steps are done.
 */
using UnityEngine;


namespace LorriFen.Galdano
{
	public class SoilMadeleineWitterAI : WallAI
	{
		private bool _wetSoil = false;
		private bool _plantedSoil = false;
		private bool _fertilizedSoil = false;

		[SerializeField] private WordEntity _seedPrefab;
		[SerializeField] private WordEntity _fertilizerPrefab;

		[SerializeField] private SpriteRenderer _soilSprite;

		public bool readyForMorphing
		{
			get {
				return _plantedSoil && _wetSoil && _fertilizedSoil;
			}
		}

		public SoilMadeleineWitterAI() : base ()
		{
			
		}
		
		protected override void initializeFSM()
		{
			_statesMachine = new SoilFinalFSM( _entity , this , _animations , _sounds );
		}
		
		public override void initialize()
		{
			_wetSoil   		= false;
			_plantedSoil   	= false;
			_fertilizedSoil = false;
			
			transform.localScale = new Vector3 ( 100, 100, 100);
			
			base.initialize();
		}

		/// <summary>
		/// WATER always marks the soil wet; if it is already planted and fertilized it moves to
		/// IDLE 3, otherwise setSoilWetColor is called.
		/// </summary>
		protected override void hitWithElement( float points , WordEntity.Element element , WordEntity hitEntity = null ){

			if( element == WordEntity.Element.WATER )
			{
				Debug.Log ( "<color=blue>Va a realizar daño de tipo WATER</color>" );
				
				_wetSoil = true;

				if( _plantedSoil && _fertilizedSoil )
					proposeNextState ( WordEntityState.IDLE , 3 );
				else
					setSoilWetColor();
			}
		}

		/// <summary>
		/// Tools are matched to prefabs through the levels manager, and each step counts once.
		/// Fertilizer before a seed is refused with the player's item-fail reaction; after a seed
		/// it shows IDLE 3 when the soil is already wet, else IDLE 2.
		/// </summary>
		protected override void hitByUsing( WordEntity tool )
		{
			if( !_plantedSoil && _entity.level.levelsManager.instanceIsFromPrefab( tool, _seedPrefab ) )
			{
				_plantedSoil = true;
				proposeNextState ( WordEntityState.IDLE, 1);
			}
			else if( !_fertilizedSoil && _entity.level.levelsManager.instanceIsFromPrefab( tool, _fertilizerPrefab ) )
			{
				if( _plantedSoil )
				{
					_fertilizedSoil  = true;
					
					if( _wetSoil )
						proposeNextState ( WordEntityState.IDLE, 3 );

					else
						proposeNextState ( WordEntityState.IDLE, 2);
				}
				else
				_entity.level.levelsManager.player.toPlayerBase().playItemFail();

			}
		}

		private void setSoilWetColor()
		{
		}
	}
}
