/*
 * Tower supports that stop carts entering their stop zone and, when destroyed, deal 100 FIRE
 * damage to the tower entity found from a prefab at initialize.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	
	public class SheryanTowerSupportsAI : WallAI {
		[SerializeField]
		private ColliderEventsController _cartStopper;
		[SerializeField]
		private WordEntity _sheryanTowerPrefab;
		private WordEntity _sheryanTower;


		public SheryanTowerSupportsAI () {}

		protected override void Awake () {
			base.Awake ();

			this._cartStopper.triggerEventHandler = this.cartInStopZone;
		}

		public override  void initialize () {
			base.initialize ();

			// Takes the first entity built from the tower prefab; that list must hold at least one
			// entry.
			this._sheryanTower = this._entity.level.levelsManager.getEntityReferencesByPrefab(this._sheryanTowerPrefab)[0];
		}

		private void cartInStopZone (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
			Debug.Log ("<color=orange>Cart in STOP Zone 1: </color>" + hitObject.name);
			// Only enter events from objects tagged "Detector" count; the cart is stopped only
			// when its WordEntity is an artifact with a CartSheryanLvl1 component.
			if (!onEnter || hitObject.tag != "Detector") {
				return;
			}
			Debug.Log ("<color=orange>Cart in STOP Zone 2: </color>" + hitObject.name);
			
			WordEntity cart = hitObject.GetComponentInParent<WordEntity> ();
			if (cart != null && cart.isArtifact ()) {
				CartSheryanLvl1 sheryanCart = cart.GetComponent<CartSheryanLvl1> ();

				if (sheryanCart !=  null) {
					sheryanCart.stopByTowerColumns ();
				}
			}
		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity) 
		{
			// Damage applies only if the state change is accepted; a fatal hit also kills the
			// tower.
			if (this._entity.hitPoints - points > 0)
			{
				if (this.proposeNextState(WordEntityState.HURT,0))
				{
					if(this._changeColorWord != null)
					{
						this._changeColorWord.updateDamageMobWord(points);
					}
					this._entity.modifyHitPoints(-points);
				}
			}
			else
			{
				if (this.proposeNextState(WordEntityState.DYING,0))
				{
					this._entity.modifyHitPoints(-points);
					this.killSheryanTower ();
					
					if(this._changeColorWord != null)
					{
						this._changeColorWord.updateDamageMobWord(points);
					}
				}
			}
		}

		private void killSheryanTower () {
			((Summon)this._sheryanTower.ToAutonomousEntity ()).hitWithElement (100, WordEntity.Element.FIRE, null);
		}
	}
}
