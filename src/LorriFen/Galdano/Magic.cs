/*
 * Acts as the abstract base for spells. It holds damage, the effect delay, and whether
 * uninitialized targets are skipped. finalize() hides the object, finalizes any AI and cancels
 * pending invokes, so delayed effects never fire after it. Subclasses must implement invoke().
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public abstract class Magic : WordEntity
	{
		public enum	Subtype
		{
			ENVIRONMENT,
			TARGET_SPELL
		}

		//INSPECTOR PROPERTIES
		[SerializeField]
		protected 	float						_damage						=	0.0f;
		[SerializeField]
		protected 	float						_effectDelay				=	0.0f;
		[SerializeField]
		protected	bool						_ignoreNonInitialized		=	false;

		//EVENTS HANDLERS
		protected	System.Action<Element>		_hitByElement;
		protected	System.Action<WordEntity>	_hitByTool;

		//FUNCTIONS
		public	override void initialize(string instanceParameters = "")
		{
			base.initialize		(instanceParameters);
		}
		
		public override	void finalize()
		{
			base.finalize();

			
			gameObject.SetActive(false);
			if(_ai != null)
			{
				_ai.finalize();
			}
			
			CancelInvoke();
		}
		
		/// <summary>
		/// Stores tool-hit and element-hit callbacks for subclasses to raise.
		/// </summary>
		public	void	initializeEventHandlers(System.Action<WordEntity> hitByTool, System.Action<WordEntity.Element>	hitByElement)
		{
			_hitByTool			=	hitByTool;
			_hitByElement		=	hitByElement;
		}
		
		public abstract	void invoke();
		
		protected virtual	void invokeDelayed()
		{
			return;
		}
		
		//PROPERTIES
		public float damage{ get{ return _damage; }}
		
		public float effectDelay{ get{ return _effectDelay; }}
	}
}
