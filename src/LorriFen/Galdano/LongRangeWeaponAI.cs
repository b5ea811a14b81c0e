/*
 * Single-use item AI: when the idle animation finishes it attacks, an attack animation trigger
 * registers damage, and when the attack animation finishes it goes DEAD and finalizes itself.
 * Awake builds an ItemFSM from sibling components and caches the first effector's transform.
 * initialize and finalize toggle _initialized.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public sealed class LongRangeWeaponAI : ItemAI {

		#region PRIVATE VARS
		private Transform _projectileSpot;
		#endregion


		#region CONSTRUCTOR METHODS
		/// <summary>
		/// Initializes a new instance of the <see cref="LongRangeWeaponAI"/> class.
		/// </summary>
		public LongRangeWeaponAI(){
		
		}
		#endregion


		#region MONOBEHAVIOUR METHODS
		protected override void Awake(){
			base.Awake();
			_soundWord = GetComponent<WordEntitySounds>();
			_movement = GetComponent<ItemMovement>();
			_statesMachine = new ItemFSM(_entity, this, _animations, _movement, _soundWord);
			// The entity needs at least one effector, or this index throws during Awake.
			_projectileSpot = _entity.effector[0].transform;
		}
		#endregion


		#region OVERRIDE METHODS
		public override void initialize(){
			base.initialize();
			_initialized = true;
		}


		public override void finalize(){
			base.finalize();
			_initialized = false;
		}


		protected override void animationCompletedEvent(string animationName){

			// Every completed animation name is recorded, including names the switch ignores.
			_animationCompletedName = animationName;

			switch (animationName){
				case "idle":
					// Finishing "idle" starts the attack, so the item fires without any outside
					// call.
					proposeNextState(WordEntityState.ATTACK, 0);
					break;


				case "attack":
					proposeNextState(WordEntityState.DEAD, 0);
					// finalize runs straight after DEAD is proposed, which clears _initialized.
					finalize();
					break;
			}
		}


		protected override void animationTriggerEvent(string animationName, int triggerIndex){

			// Every trigger of the "attack" animation registers damage, whatever its index.
			switch (animationName){
				case "attack":
					registerDamageToTargets();
					break;
			}
		}
		#endregion
	}
}
