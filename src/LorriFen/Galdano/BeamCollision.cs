/*
 * Keeps targetIn true while a collider tagged "Player" overlaps this object's 2D trigger, and
 * false after it leaves. Awake caches the parent's BeamAI and does not call the base Awake.
 * initialize and finalize leave targetIn unchanged.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class BeamCollision : GenericAI
	{
		private BeamAI _beanAI;

		public bool targetIn;

		protected override void Awake ()
		{
			this._beanAI = this.gameObject.transform.parent.GetComponent<BeamAI>();
		}

		public override void initialize ()
		{
		
		}

		public override void finalize ()
		{

		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			if(other.gameObject.tag == "Player")
			{
				this.targetIn = true;
			}
		}

		private void OnTriggerExit2D(Collider2D other)
		{
			if(other.gameObject.tag == "Player")
			{
				this.targetIn = false;
			}
		}
	}
}
