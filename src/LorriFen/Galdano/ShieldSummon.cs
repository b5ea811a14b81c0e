/*
 * A summoned shield whose sprites show its wear: each accepted hit lowers the life counter, then
 * the shield ignores hits for 1 s. OnEnable turns the collider back on and restores the life and
 * the first sprite.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano {

	public class ShieldSummon : MonoBehaviour {
		public event shielSummonEventDelegate shieldDestroyed;
		private int _shieldLife ;
		public	int shieldLife  = 3;

		public Sprite initImage;
		public Sprite damage1;
		public Sprite damage2;
		public Sprite damage3;

		public bool _canDamage = true;


		void OnEnable(){
			GetComponent<BoxCollider> ().enabled = true;

			if (initImage != null) {
				_image = this.transform.parent.GetComponentInChildren<SpriteRenderer> ();
				_image.sprite = initImage;
			}

			_shieldLife  = this.shieldLife ;
		}

		private SpriteRenderer _image;

		public void damageShield(){
			if (!_canDamage) return;
			Debug.Log ("Damage Shield");
			_shieldLife --;

			// Cases use absolute counts, so the sprites follow the default life of 3; with
			// shieldLife 5, the first two hits change no sprite.
			switch (_shieldLife) {
			case 2:
				if (damage1 != null) {
					_image.sprite = damage1;
				}
				break;
			case 1:
				if (damage2 != null) {
					_image.sprite = damage2;
				}
				break;
			case 0:
				if (shieldDestroyed != null) {
					this.shieldDestroyed ();
				}
				GetComponent<BoxCollider> ().enabled = false;
				if (damage3 != null) {
					_image.sprite = damage3;
					// With a destroyed sprite the parent drops 60 units and is finalized 3 s
					// later; without one it is finalized at once.
					this.transform.parent.localPosition += new Vector3 (0, -60, 0);
					Invoke ("disapear", 3);
				} else {
					disapear ();
				}
				break;
			default:
				break;
			}
			_canDamage = false;
			Invoke ("changeCanDamage", 1f);
		}

		private void disapear(){
			this.transform.parent.GetComponent<AutonomousEntity> ().finalize();
		}

		private void changeCanDamage(){
			_canDamage = true;
		}

	}

}
