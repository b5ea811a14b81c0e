/*
 * A spell holding an array of entity data for what it summons. It waits _effectDelay seconds
 * before acting through invokeDelayed, which has no body here. Editor-facing helpers grow or
 * shrink the array by one element and keep a child spot transform in step with each entry's
 * customPosition flag.
 */
using UnityEngine;
using System;

namespace LorriFen.Galdano
{
	public class SummonSpell : Magic
	{
		[SerializeField]
		protected WordEntityData[] _summonEntitiesData;
		
		//...Game Loading...

		protected override void Awake()
		{
			base.Awake();
			_type = Type.SUMMON_SPELL;
		}

		public override void initialize(string instanceParameters = "")
		{
			base.initialize(instanceParameters);
		}

		public override void invoke()
		{
			base.Invoke("invokeDelayed", _effectDelay);
		}

		protected virtual void invokeDelayed()
		{
		}

		//...Magic...
		public WordEntityData[] summonEntities
		{
			get
			{
				return _summonEntitiesData;
			}
		}

		public void setSummonEntity(WordEntity entityInstance, int ind)
		{
			_summonEntitiesData[ind].entity = entityInstance;
		}

		//...SummonSpell...
		public void updateEntitiesDataList()
		{//agrego el componente que indica la posición en el mapa de la entidad cuando se añade uno nuevo a la lista, o cuando se carga una escena que ya existe (por cosas que pasan en el editor)
			for (int a = 0; a < _summonEntitiesData.Length; a++)
			{
				// An entry gains a spot only when customPosition is set and it has none, and loses
				// it when the flag is cleared, so repeated calls change nothing.
				if (_summonEntitiesData[a].customPosition && _summonEntitiesData[a].entitySpot == null)
				{
					_summonEntitiesData[a].entitySpot = new GameObject ("spot_" + name + "_" + a).transform;
					_summonEntitiesData[a].entitySpot.parent = transform;
					_summonEntitiesData[a].entitySpot.localPosition = Vector3.zero;
					// Each spot is a child placed at the spell's local origin and named by spell
					// name and index, e.g. spot_Spell_2 for the third entry of a spell named
					// Spell.
					_summonEntitiesData[a].entitySpot.gameObject.AddComponent<ScenePositionIndicator>().initialize(ScenePositionIndicator.SymbolColor.Gray, false);
				}
				else if (!_summonEntitiesData[a].customPosition && _summonEntitiesData[a].entitySpot != null)
				{
					DestroyImmediate(_summonEntitiesData[a].entitySpot.gameObject);
					_summonEntitiesData[a].entitySpot = null;
				}
			}
		}

		public void addElementToEntitiesData()
		{
			Array.Resize(ref _summonEntitiesData, _summonEntitiesData.Length + 1);
		}
		
		public void removeElementToEntitiesData()
		{
			// Resizing an empty array to -1 would throw, so an empty array is left unchanged; the
			// last entry's spot is destroyed before shrinking so it is not left in the scene.
			if (_summonEntitiesData.Length == 0)
			{
				return;
			}
			if (_summonEntitiesData[_summonEntitiesData.Length - 1].entitySpot != null)
			{
				DestroyImmediate(_summonEntitiesData[_summonEntitiesData.Length - 1].entitySpot.gameObject);
			}
			
			Array.Resize(ref _summonEntitiesData, _summonEntitiesData.Length - 1);
		}
	}
}
