/*
 * Wraps the object's Rigidbody2D for forces, velocity reset and speed checks; the body is cached
 * in Start, so these calls need Start to have run. applyVelocity moves the transform along x
 * directly instead of going through physics.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Movement: MonoBehaviour
	{
		private Rigidbody2D _rigi;
		void Start ()
		{
			_rigi = GetComponent<Rigidbody2D>();
		}

		public void applyForce(float x, float y, bool isImpulsed = false)
		{
			Vector2 force = new Vector2(x, y);
			if(isImpulsed)
			{
				_rigi.AddForce(force, ForceMode2D.Impulse);
			}
			else
			{
				_rigi.AddForce(force);
			}
		}
		
		public void applyVelocity(float x, float y)
		{
			Vector2 force = new Vector2(x, y);
			Vector3 vel = this.gameObject.transform.position;
			vel.x += x*Time.smoothDeltaTime;
			this.gameObject.transform.position = vel;
		}
		
		public void cancelVelocity()
		{
			_rigi.velocity = Vector2.zero;
		}
		
		public bool isMaxVelocityX(float limit)
		{
			// The comparison is strict, so a speed equal to the limit returns false.
			return Mathf.Abs(_rigi.velocity.x) > limit;
		}
		
		public bool isMaxVelocityY(float limit)
		{
			return Mathf.Abs(_rigi.velocity.y) > limit;
		}
	}
}
