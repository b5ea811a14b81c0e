/*
 * Reparents colliding HandEquipment objects under this one so they move with it.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ParentWithLine : MonoBehaviour 
	{
		void OnCollisionEnter2D(Collision2D col)
		{
			if(col.gameObject.GetComponent<HandEquipment>() != null)
			{
				col.transform.parent = transform;
			}
		}
	}
}
