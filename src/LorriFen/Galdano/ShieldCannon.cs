/*
 * A shield that absorbs shieldLife hits, reset on each enable, with 1 s of immunity after every
 * hit that leaves it standing; at zero it finalizes the parent's AutonomousEntity.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano {
	public class ShieldCannon : MonoBehaviour {
		private int _shieldLife ;
		public	int shieldLife  = 3;
		private bool _canDamage = true;
		private void OnEnable(){
			_shieldLife  = this.shieldLife ;
		}

		public void damageShield(){
			if (!_canDamage) return;
			Debug.Log ("Damage Shield");
			_shieldLife --;
			// With the default of 3, the third accepted hit ends the shield.
			if (_shieldLife  == 0) {
				disapear ();
			}else{
				_canDamage = false;
				Invoke ("changeCanDamage", 1f);
			}
		}

		private void disapear(){
			this.transform.parent.GetComponent<AutonomousEntity> ().finalize();
		}

		private void changeCanDamage(){
			_canDamage = true;
		}
	}

}
