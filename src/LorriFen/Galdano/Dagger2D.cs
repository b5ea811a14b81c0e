/*
 * A flat dagger aimed by pointing its local right axis at the target. It flies until it touches a
 * word, then drops that word under heavy gravity and destroys itself, or it expires after 5 s.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class Dagger2D : MonoBehaviour {
		private bool _initialized;
		private float _speed;
		
		public void init(Vector3 target, Transform parent, float speed = 5000){
			GetComponentInChildren<ColliderEventsController>().triggerEventHandler = attackTriggerEvent;

			Vector3 dist = target - transform.position;
			// Example: a target at (300,0) from (0,0) gives right = (1,0), so Update moves it
			// along +X.
			transform.right = dist.normalized;
			transform.parent = parent;
			_speed = speed;
			_initialized = true;

			Invoke("finalize", 5);
		}
		
		private void attackTriggerEvent(bool isTrigger, bool onEnter, GameObject collidedObject, int colliderId){
			Debug.Log("collidedObject.tag: "+collidedObject.tag);
			if(collidedObject.tag == "Word") {
				Debug.Log("detect word");
				Rigidbody2D rig = collidedObject.GetComponent<Rigidbody2D>();
				// Turning off kinematic mode with gravity scale 100 makes the word fall sharply.
				rig.isKinematic = false;
				rig.gravityScale = 100;
				finalize();
			}
		}
		
		void Update () {
			if(!_initialized)return;
			transform.Translate(Vector3.right * (Time.deltaTime * _speed));
		}
		
		public void finalize(){
			CancelInvoke();
			_initialized = false;
			Destroy(gameObject);
		}
	}
}
