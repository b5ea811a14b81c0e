/*
 * A thrown dagger that, after init, turns to face its target and flies along its local forward
 * axis at the given speed. The first player contact deals 2 damage and destroys it, and a 5 s
 * timer destroys it if nothing is hit.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class Dagger : MonoBehaviour {
		
		private bool _initialized;
		private bool _canDamagePlayer;
		private bool _doDamage;
		private const int DAMAGE_PLAYER = 2;
		private float _speed;
		private WordEntitySounds _soundController;

		
		/// <summary>
		/// Update does nothing until this sets _initialized. The sound component is looked up only
		/// once and then reused.
		/// </summary>
		public void init(Vector3 target, Transform parent, float speed = 5000, bool canDamagePlayer = true){
			GetComponentInChildren<ColliderEventsController>().triggerEventHandler = attackTriggerEvent;
			transform.LookAt(target);
			_initialized = true;
			transform.parent = parent;
			_speed = speed;
			_canDamagePlayer = canDamagePlayer;
			if(_soundController == null){
				_soundController = GetComponent<WordEntitySounds>();
			}
			_soundController.play(WordEntityState.APPEAR);
			Invoke("finalize", 5);
		}

		private void attackTriggerEvent(bool isTrigger, bool onEnter, GameObject collidedObject, int colliderId){
			Debug.Log("collidedObject.tag: "+collidedObject.tag);
			// _doDamage makes damage apply once; exits are ignored.
			if(_doDamage || !onEnter) return;
			if(collidedObject.tag == "Player" && _canDamagePlayer){
				_doDamage= true;
				collidedObject.GetComponentInParent<Player>().showDamage(WordEntity.Element.NEUTRAL, DAMAGE_PLAYER, true);
				finalize();
			}
		}

		void Update () {
			if(!_initialized)return;
			transform.Translate(Vector3.forward*(Time.deltaTime*_speed));
		}

		public void finalize(){
			CancelInvoke();
			_initialized = false;
			Destroy(gameObject);
		}
	}
}
