/*
 * Acts as hand equipment driven by an ItemAI. initialize() marks it as specialized, starts the AI
 * and turns its sensors off. finalize() runs only on an initialized item and takes it out of the
 * player's hand if it is held there. launchExplosionCallback() raises explosionCallback when one
 * is set.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class TimerContactExplosive : HandEquipment
	{
		protected 	ItemAI 	_itemAI 			= null;

		public System.Action explosionCallback;

		//PROPERTIES
		public float damage{ get{ return _damage; }}

		//FUNCTIONS
		protected override void Awake()
		{
			base.Awake();

			_itemAI = GetComponent<ItemAI>();
		}

		public override	void initialize(string instanceParameters = "")
		{
			base.initialize(instanceParameters);

			_type	=	Type.SPECIALIZED_HAND_EQUIPMENT;
			_itemAI.initialize();
			enableSensors(false);
		}

		public override	void finalize()
		{
			// An item that is not initialized returns here without finalizing.
			if(!_initialized)
			{
				return;
			}
				
			base.finalize();

			if(_player.currentHandItem	==	this)
			{
				_player.discardHandItem();
			}
		}

		/// <summary>
		/// This three-parameter method is a separate overload. The effector triggers wired in
		/// HandEquipment.initialize use the four-parameter handler.
		/// </summary>
		protected virtual void damageRegister(bool isTrigger, bool onEnter, GameObject targetObject)
		{
			if(!_damageActivated ||!onEnter)
			{
				return;
			}

			if(targetObject.tag	==	"WordEntity" && onEnter && targetObject.GetComponentInParent<WordEntity>().type == WordEntity.Type.AUTONOMOUS_ENTITY)
			{
				targetObject.GetComponentInParent<AutonomousEntity>().hitWithElement(_damage, _elementalAttackStrength, this);
			}
		}

		public void launchExplosionCallback()
		{
			if(explosionCallback	!=	null)
				explosionCallback();
		}
	}
}
