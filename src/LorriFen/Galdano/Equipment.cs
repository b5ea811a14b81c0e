/*
 * Acts as the abstract base for equipment; by default it has no supply relation and resolves none,
 * returning false.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public abstract class Equipment : WordEntity
	{
		//FUNCTIONS
		public	virtual	bool	hasSupplyRelation(Supply supply)
		{
			return false;
		}
	
		public	virtual	bool	resolveSupplyRelation(Supply supply)
		{
			Debug.Log("<color=red>Funcion resolveSupplyRelation() no implementada.</color>");
			return false;
		}
	}
}
