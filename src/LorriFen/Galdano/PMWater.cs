using UnityEngine;

namespace LorriFen.Galdano{
	/// <summary>
	/// Movement whose animation names switch between land and swimming according to a scenery state
	/// string.
	/// </summary>
	public class PMWater : PlayerMovement {
		string _currentScenaryState = "Normal";

		/// <summary>
		/// Change to Says that scenary is modified by other actions
		/// </summary>
		/// <param name="state">State.</param>
		public void changeState(string state){
			// Only the exact string "Water" selects swim animations; any other value uses the land
			// ones.
			_currentScenaryState = state;
		}

		/// <summary>
		/// If you want to change the position or scale you must override this method
		/// Use this method if the animations are different you must override showAnimIdle, showAnimRun, showAnimWalk
		/// </summary>
		public override void setInitOptions(){
			// Sets only the speed field; no position or scale is changed here.
			_speed = 400; //Tambien se puede controlar en el componente PlayerJump.cs
		}

		/// <summary>
		/// If you want to change the animation's name you must override this method
		/// </summary>
		/// <param name="state">State.</param>
		public override void showAnimIdle (string state){
			if (_currentScenaryState == "Water") {
				// Every variant routes through base.showAnimIdle, so only the name passed in
				// decides which clip plays.
				base.showAnimIdle ("Haimrik_swimIdle");
			} else {
				base.showAnimIdle ("Idle");
			}
		}
		
		/// <summary>
		/// If you want to change the animation's name you must override this method
		/// </summary>
		/// <param name="state">State.</param>
		public override void showAnimIdleItem (string state){
			if (_currentScenaryState == "Water") {
				base.showAnimIdle ("Haimrik_swimIdleItem");
			} else {
				// Outside water the item variants reuse plain Idle and Walk clips, while run uses
				// Run_Item.
				base.showAnimIdle ("Idle");
			}
		}
		/// <summary>
		/// If you want to change the animation's name you must override this method
		/// </summary>
		/// <param name="state">State.</param>
		public override void showAnimRun(string state){
			if (_currentScenaryState == "Water") {
				base.showAnimIdle ("Haimrik_swimFast");
			} else {
				base.showAnimIdle ("Run");
			}
		}
		
		/// <summary>
		/// If you want to change the animation's name you must override this method
		/// </summary>
		/// <param name="state">State.</param>
		public override void showAnimRunItem(string state){
			if (_currentScenaryState == "Water") {
				base.showAnimIdle ("Haimrik_swimFastItem");
			} else {
				base.showAnimIdle ("Run_Item");
			}
		}
		
		/// <summary>
		/// If you want to change the animation's name you must override this method
		/// </summary>
		/// <param name="state">State.</param>
		public override void showAnimWalk(string state){
			if (_currentScenaryState == "Water") {
				base.showAnimIdle ("Haimrik_swimSlow");
			} else {
				base.showAnimIdle ("Walk");
			}

		}
		/// <summary>
		/// If you want to change the animation's name you must override this method
		/// </summary>
		/// <param name="state">State.</param>
		public override void showAnimWalkItem(string state){
			if (_currentScenaryState == "Water") {
				base.showAnimIdle ("Haimrik_swimSlowItem");
			} else {
				base.showAnimIdle ("Walk");
			}
		}
	}
	
}
