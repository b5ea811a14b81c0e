/*
 * An entity placed at a position that can be restarted, with damage and healing forwarded to
 * callbacks an owner registers. initialize runs the base setup, links animation events to sounds,
 * then records the appear position. restart reuses that position when the entity has no word. The
 * hit methods forward damage only for elements listed as weaknesses.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Summon : WordEntity
	{
		protected Vector3 _appearPosition;

		protected System.Action<WordEntity> _hitWithUsing;
		protected System.Action<float, Element, WordEntity> _hitWithElement;
		protected System.Action<float> _increaseHitPoints;

		[SerializeField]
		protected bool _initializeOnRestart = true;
		
		public event entityEventDelegate initializeEvent, deadEvent, dyingEvent;

		//...Game Loading...

		public Vector3 appearPosition
		{
			get
			{
				return _appearPosition;
			}
		}

		public string instanceParameters
		{
			get
			{
				return _instanceParameters;
			}
		}
		
		public override void initialize(Vector3 position, string instanceParameters = "")
		{
			base.initialize(instanceParameters);
			
			if (_animations != null && _sounds != null)
			{
				_animations.eventsController.initializeSoundEvents(_sounds.playSoundByEvent);
			}

			// The base initialize has already activated the object and raised initializedEvent, so
			// its handlers still see the old position.
			transform.position = _appearPosition = position;
		}

		public override void finalize()
		{
			base.finalize();
		}

		public virtual void restart()
		{
			// Only an initialized instance restarts; with _initializeOnRestart off, restart just
			// finalizes it.
			if (!_initialized) return;

			finalize();
			
			if (_initializeOnRestart)
			{
				if (_word != null)
				{
					// A linked word supplies a fresh appear position; otherwise the last recorded
					// one is reused.
					initialize(_word.getAppearPositionFromEntity(this), _instanceParameters);
				}
				else
				{
					initialize(_appearPosition, _instanceParameters);
				}
			}
		}
		
		//...Summon...
		public void registerEventHandlers(System.Action<float, Element, WordEntity> hitWithElement, System.Action<float> increaseHP, System.Action<WordEntity> hitWithUsing)
		{
			_hitWithElement = hitWithElement;
			_increaseHitPoints = increaseHP;
			_hitWithUsing = hitWithUsing;
		}

		public bool canHitWithElement(System.Collections.Generic.List<Element> elements)
		{
			for (int a = 0; a < elements.Count; a++)
			{
				if (_elementalDefenseWeakness.Contains(elements[a]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stops at the first element in the list that is a weakness. With elements [FIRE, WATER]
		/// and only WATER weak, the callback gets WATER and true is returned. With no match it
		/// returns false without calling back.
		/// </summary>
		public bool hitWithElement(float points, System.Collections.Generic.List<Element> elements, WordEntity hitEntity)
		{
			for (int a = 0; a < elements.Count; a++)
			{
				if (_elementalDefenseWeakness.Contains(elements[a]))
				{
					// registerEventHandlers must have run first, or invoking the null delegate
					// throws.
					_hitWithElement.Invoke(points, elements[a], hitEntity);
					return true;
				}
			}
			return false;
		}

		public bool hitWithElement(float points, Element element, WordEntity hitEntity = null)
		{
			if (_elementalDefenseWeakness.Contains(element))
			{
				_hitWithElement.Invoke(points, element, hitEntity);
				return true;
			}
			return false;
		}

		public void increaseHitPoints(float points)
		{
			_increaseHitPoints.Invoke(points);
		}

		public void destroyWithUsing(WordEntity entity)
		{
			_hitWithUsing.Invoke(entity);
		}
		//...Summon...

		protected void giveRewardToPlayer(WordEntity rewardEntity)
		{
			// Hand equipment, which here includes supplies and specialized hand equipment, is
			// initialized and put in the player's hand; any other reward is ignored.
			if (rewardEntity.isHandEquipment())
			{
				rewardEntity.initialize();
				_level.levelsManager.player.putItemInHand(rewardEntity.ToHandEquipment());
			}
		}

		public virtual void entityDyingHandler()
		{
			launchDyingEvent();
		}

		public virtual void entityDeadHandler()
		{
			launchDeadEvent();
		}

		protected void launchInitializeEvent()
		{
			if (initializeEvent != null)
			{
				initializeEvent(this);
			}
		}

		protected void launchDyingEvent()
		{
			if (dyingEvent != null)
			{
				dyingEvent(this);
			}
		}

		protected void launchDeadEvent()
		{
			if (deadEvent != null)
			{
				deadEvent(this);
			}
		}
	}
}
