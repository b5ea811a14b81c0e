/*
 * Disables the assigned floor collider on each physics step that a Player-tagged collider stays
 * inside this trigger.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class DetectPlayerFall : MonoBehaviour 
	{
		public BoxCollider2D floor;

		void OnTriggerStay2D(Collider2D col) 
		{
			if(col.tag == "Player")
			{
				floor.enabled = false;
			}
		}
	}
}
