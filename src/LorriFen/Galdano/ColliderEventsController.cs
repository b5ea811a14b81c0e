/*
 * Forwards Unity's 2D and 3D collision and trigger callbacks on this object to public delegates,
 * tagging each with an integer id set by registerID. Trigger and collision enter and exit share
 * one signature. The first bool is true for triggers and false for collisions, and the second is
 * true for enter and false for exit, so one handler can serve both kinds. Of the stay events, only
 * 2D trigger stay is forwarded. enableColliders switches the colliders cached in Awake.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ColliderEventsController : MonoBehaviour
	{
		public Action <bool, bool, GameObject, int> triggerEventHandler;
		public Action <bool, bool, GameObject, int> colliderEventHandler;
		public Action <GameObject, int> stayEventHandler;

		/// <summary>
		/// Stays 0 until registerID is called.
		/// </summary>
		private int _id;
		private Collider [] _collider;
		private Collider2D [] _collider2D;

		// **************************************************
		void Awake ()
		{
			// Cached once in Awake, so colliders added later are not switched by enableColliders.
			_collider = GetComponents <Collider> ();
			_collider2D = GetComponents <Collider2D> ();
		}

		// **************************************************
		public void registerID (int id)
		{
			_id = id;
		}

		// **************************************************
		public int id
		{
			get
			{
				return _id;
			}
		}

		// **************************************************
		// Collider2D
		// **************************************************
		void OnTriggerEnter2D (Collider2D collider)
		{
			// Each callback is dropped when its handler is unset.
			if (triggerEventHandler == null)
				return;

			triggerEventHandler (true, true, collider.gameObject, _id);
		}
		
		// **************************************************
		void OnTriggerExit2D (Collider2D collider)
		{
			if (triggerEventHandler == null)
				return;

			triggerEventHandler (true, false, collider.gameObject, _id);
		}

		// **************************************************
		void OnCollisionEnter2D (Collision2D collision)
		{
			if (colliderEventHandler == null)
				return;
				
			colliderEventHandler (false, true, collision.gameObject, _id);
		}

		// **************************************************
		void OnCollisionExit2D (Collision2D collision)
		{
			if (colliderEventHandler == null)
				return;
				
			colliderEventHandler (false, false, collision.gameObject, _id);
		}

		// **************************************************
		void OnTriggerStay2D (Collider2D collider)
		{
			// Unity calls this on each physics step while the 2D trigger overlap lasts.
			if (stayEventHandler == null)
				return;

			stayEventHandler (collider.gameObject, _id);
		}

		// **************************************************
		// Collider
		// **************************************************
		void OnTriggerEnter (Collider collider)
		{
			if (triggerEventHandler == null)
				return;
			
			triggerEventHandler (true, true, collider.gameObject, _id);
		}
		
		// **************************************************
		void OnTriggerExit (Collider collider)
		{
			if (triggerEventHandler == null)
				return;

			triggerEventHandler (true, false, collider.gameObject, _id);
		}
		
		// **************************************************
		void OnCollisionEnter (Collision collision)
		{
			if (colliderEventHandler == null)
				return;
				
			colliderEventHandler (false, true, collision.gameObject, _id);
		}
		
		// **************************************************
		void OnCollisionExit (Collision collision)
		{
			if (colliderEventHandler == null)
				return;
				
			colliderEventHandler (false, false, collision.gameObject, _id);
		}

		// **********************************************
		public void enableColliders (bool value)
		{
			// GetComponents returns an empty array when there are none, so the loops then do
			// nothing.
			if (_collider != null)
			{
				// Collider
				for (int i = 0; i < _collider.Length; i++)
					_collider [i].enabled = value;
			}

			if (_collider2D != null)
			{
				// Collider2D
				for (int i = 0; i < _collider2D.Length; i++)
					_collider2D [i].enabled = value;
			}
		}
	}
}
