/*
 * Acts as hand equipment carrying an inspector-set number of supplied units, exposed read-only.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Supply : HandEquipment
	{
		//INSPECTOR PROPERTIES
		[SerializeField]
		private int _numUnitsSupplied;

		//PROPERTIES
		public int numUnitsSupplied{get{return _numUnitsSupplied;}}
	}
}
