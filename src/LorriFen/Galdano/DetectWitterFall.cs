/*
 * Reacts to a Witter entering this trigger. With _isFalling set, the witter jumps; otherwise it
 * lands at posWitter. Afterwards the trigger disables itself until reset, which also restores its
 * starting position.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class DetectWitterFall : MonoBehaviour {

		public bool _isFalling;
		public Transform posWitter;
		private Vector3 _initPos;

		private bool _canTrigger;

		void Start () {
			_initPos = base.transform.position;
		}

		void OnEnable()
		{
			_canTrigger = false;
			// Any OnTriggerEnter2D within 10 seconds of each enable is ignored. Because enter
			// fires only once per contact, a witter that enters during that window is never
			// handled.
			Invoke("canTirgger",10);
		}

		void canTirgger()
		{
			_canTrigger = true;
		}

		public void reset()
		{
			base.GetComponent<BoxCollider2D>().enabled = true;

			base.transform.position = _initPos;
		}

		void OnTriggerEnter2D(Collider2D col)
		{
			if(!_canTrigger) return;

			if(_isFalling){
				col.GetComponent<Witter>().showJump();
			}else{
				col.GetComponent<Witter>().reachFloor(posWitter.position);
			}
			base.GetComponent<BoxCollider2D>().enabled = false;
		}
	}
}
