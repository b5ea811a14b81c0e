/*
 * Stores a line id given during loading and exposes it read-only; initialize has no body.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class FloorLine : MonoBehaviour
	{
		[SerializeField]
		int _id;
		//...Game Loading...
		public void setConstructionData(int lineId)
		{
			_id = lineId;
		}
		
		public void initialize()
		{
			
		}
		
		//...Getters and Setters...
		public int lineId
		{
			get
			{
				return _id;
			}
		}
	}
}
