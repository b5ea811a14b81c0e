/*
 * Moves its object along local x at speed while canWalk is set. Every frame, whether walking or
 * not, it deactivates itself once world x reaches 14000.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class WalkKing : MonoBehaviour 
	{
		private bool _canWalk;

		public float speed;
		public bool canWalk {
			get {
				return _canWalk;
			}
			set {
				_canWalk = value;
			}
		}
		
		void Update () 
		{
			if(_canWalk)
				transform.Translate(speed * Time.deltaTime,0,0);	

			if(transform.position.x >= 14000)
			{
				_canWalk = false;
				this.gameObject.SetActive(false);
			}
			
		}
	}
}
