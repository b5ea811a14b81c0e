/*
 * A spell that waits _effectDelay seconds, then hits every level entity created from each listed
 * prefab with its damage and attack elements. It finalizes itself one second later. Its optional
 * AI is initialized and finalized along with it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class TargetSpell : Magic
	{
		public enum TargetSpellSubtype
		{
			NONE,
			BEAM,
			LIGHTING,
			ICEBERG
		}
		
		[SerializeField]
		protected TargetSpellSubtype _targetSpellSubtype;

		[SerializeField]
		protected List<WordEntity> _targetEntitiesPrefab;

		protected System.Action<WordEntity.Element> _killedByElement;
		protected System.Action<WordEntity> _killedByTool;

		private bool _waitForRod;

		//...Game Loading...

		protected override void Awake()
		{
			base.Awake();
			_ai = GetComponent<WordEntityAI>();
		}

		public override void initialize(string instanceParameters = "")
		{
			base.initialize(instanceParameters);

			
			if (_ai != null)
			{
				_ai.initialize();
			}

			// Set after base.initialize, so handlers of initializedEvent still see the previous
			// type.
			_type = Type.TARGET_SPELL;
		}

		public override void finalize()
		{
			base.finalize();
			gameObject.SetActive(false);
			if (_ai != null)
			{
				_ai.finalize();
			}
		}

		//...Magic...

		//...Spell...
		public override void invoke()
		{
			base.Invoke("invokeDelayed", _effectDelay);
		}

		protected override void invokeDelayed()
		{
			Debug.Log("invokeDelayed");

			for (int a  = 0; a < _targetEntitiesPrefab.Count; a++)
			{
				List<WordEntity> entitiesClass = _level.levelsManager.getEntityReferencesByPrefab(_targetEntitiesPrefab[a]);
				Debug.Log("--- i ---");

				for (int k = 0; k < entitiesClass.Count; k++)
				{
					Debug.Log("--- k ---");
					// Each entity must be an AutonomousEntity, since ToAutonomousEntity returns
					// null otherwise.
					entitiesClass[k].ToAutonomousEntity().hitWithElement(_damage, _elementalAttackStrength, this);
				}
			}
			// finalize is called by name through Invoke one second after the hits.
			Invoke("finalize", 1f);
		}
	}
}
