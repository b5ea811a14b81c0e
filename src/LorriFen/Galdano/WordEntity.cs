/*
 * Base component for every level entity. The serialized type tag drives the classification
 * predicates, and the To methods downcast the instance. initialize restores hit points from the
 * Awake snapshot, activates the object and raises initializedEvent. finalize moves the object
 * under the level's container, deactivates it and raises finalizedEvent. setLevelReferences must
 * run before anything that reaches the level or player. Collider groups can be toggled together,
 * and the AI can be swapped at runtime.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
	public abstract class WordEntity : MonoBehaviour
	{
		public enum Element {NONE, NEUTRAL, FIRE, WATER, WIND, EART, LIGHT, DARK, ICE, THUNDER, METAL, WOOD, BITE, LIQUEUR};
		public enum Type
		{
			NONE,
			HAND_EQUIPMENT,
			SPECIALIZED_HAND_EQUIPMENT,
			ENVIRONMENT,
			AUTONOMOUS_ENTITY,
			PARTNER,
			TARGET_SPELL,
			SUMMON_SPELL,
			SUPPLY,
			MOUNT,
			ARTIFACT
		}

		[SerializeField]
		protected Type _type;

		[SerializeField]
		protected float _hitPoints;
		
		[SerializeField]
		protected List<Element> _elementalDefenseWeakness;
		[SerializeField]
		protected List<Element> _elementalAttackStrength;

		[SerializeField]
		protected ColliderEventsController[] _defense;
		[SerializeField]
		protected ColliderEventsController[] _sensor;
		[SerializeField]
		protected ColliderEventsController[] _effector;
		[SerializeField]
		protected Collider2D[] _blocker;

		[SerializeField]
		protected Sprite _miniImage;
		[SerializeField]
		protected Sprite _miniImageResult;
		[SerializeField]
		protected Color _colorMiniImg = Color.white;
		[SerializeField]
		protected bool _horizontalMiniImg;

		[SerializeField]
		protected List<WordEntity> _existingEntityReferences;
		[SerializeField]
		protected List<WordEntity> _newEntityReferences;

		protected WordsLevel _level;
		protected Word _word;
		protected WordEntityAI _ai;
		protected WordEntityAnimations _animations;
		protected WordEntitySounds _sounds;

		protected float _initialHitPoints;
		protected string _instanceParameters;
		protected bool _initialized;

		public event entityEventDelegate initializedEvent, finalizedEvent;

		//...Game Loading...

		protected virtual void Awake()
		{
			// Snapshot of the serialized hit points; every initialize resets _hitPoints to it, so
			// damage does not carry over between uses.
			_initialHitPoints = _hitPoints;
			_animations = GetComponent<WordEntityAnimations>();
			_sounds = GetComponent<WordEntitySounds>();
		}

		public virtual void setLevelReferences(WordsLevel level, Word word)
		{
			_level = level;
			_word = word;
		}

		public virtual void initialize(string instanceParameters = "")
		{
			// The parameters are kept so Summon.restart can pass the same ones back into
			// initialize.
			_hitPoints = _initialHitPoints;
			_instanceParameters = instanceParameters;

			// Activation and the flag are set before the event, so handlers see a ready entity.
			gameObject.SetActive(true);
			_initialized = true;

			launchInitializedEvent();
		}

		/// <summary>
		/// This overload does nothing here; positioned entities such as Summon override it.
		/// </summary>
		public virtual void initialize(Vector3 appearPosition, string instanceParameters = "")
		{
			
		}
		//...Game Loading...


		//...Game logic...

		public void modifyHitPoints(float points)
		{
			if (!isDestructible())
			{
				Debug.LogError("Advertencia: se esta intentado destruir una entidad que no puede ser destruida. Tipo de entidad: " + _type.ToString());
				return;
			}
			// Damage is a negative points value and nothing is clamped: 10 hit points plus -15
			// gives -5, which isLive reports as dead.
			_hitPoints += points;
		}

		public virtual void setHitPointsToZero()
		{
			_hitPoints = 0;
		}

		
		//...Game logic...
		
		//...Equipment(1.1)...
		public bool isEquipment()
		{
			return isHandEquipment() || isSpecializedHandEquipment() || isMount();
		}

		public bool isHandEquipment()
		{
			// Supplies and specialized hand equipment also count as hand equipment, so isEquipment
			// covers those plus mounts.
			return _type == Type.HAND_EQUIPMENT || _type == Type.SUPPLY || isSpecializedHandEquipment();
		}

		public bool isSpecializedHandEquipment()
		{
			return _type == Type.SPECIALIZED_HAND_EQUIPMENT;
		}

		public bool isLongRangeWeapon()
		{
			// Needs both the type tag and the runtime class to agree.
			return isSpecializedHandEquipment() && this is LongRangeWeapon;
		}

		public bool isSupply()
		{
			return _type == Type.SUPPLY;
		}

		public bool isMount()
		{
			return _type == Type.MOUNT;
		}

		//...allows to know when the player can throw the item
		public bool isEquipmentOrMagic()
		{
			return isEquipment() || isMagic();
		}
		//...Equipment(1.1)...

		
		//...Destructible...
		public bool isDestructible()
		{
			// An entity tagged ARTIFACT must be an Artifact, since ToArtifact returns null
			// otherwise and receiveDamage would then be read on null.
			if (_type == Type.AUTONOMOUS_ENTITY || (_type == Type.ARTIFACT && ToArtifact().receiveDamage))
			{
				return true;
			}
			return false;
		}
		//...Destructible...

		//...Summon...
		public bool isSummon()
		{
			// Autonomous entities and artifacts count as summons, the same two types
			// isDestructible can accept.
			return isAutonomousEntity() || isArtifact();
		}

		public bool isAutonomousEntity()
		{
			return _type == Type.AUTONOMOUS_ENTITY;
		}

		public bool isArtifact()
		{
			return _type == Type.ARTIFACT;
		}

		public bool isInvokable()
		{
			return isAutonomousEntity() || isMagic();
		}
		//...Summon...

		//...Magic...
		public bool isEnvironment()
		{
			return _type == Type.ENVIRONMENT;
		}

		public bool isWeapon()
		{
			// Same test as isSpecializedHandEquipment.
			return _type == Type.SPECIALIZED_HAND_EQUIPMENT;
		}

		public bool isMagic()
		{
			// ENVIRONMENT counts as magic, so isEquipmentOrMagic and isInvokable also accept
			// environment entities.
			return _type == Type.ENVIRONMENT || _type == Type.TARGET_SPELL || _type == Type.SUMMON_SPELL;
		}

		public bool isSummonSpell()
		{
			return _type == Type.SUMMON_SPELL;
		}
		//...Magic...

		//...Scenary...
		public bool isScenaryEntity()
		{
			return false;
		}
		//...Scenary...

		//...Other...
		public TimerContactExplosive weapon
		{
			get
			{
				// A direct cast: it throws InvalidCastException unless this entity is a
				// TimerContactExplosive, unlike the To methods below.
				return  (TimerContactExplosive)this;
			}
		}

		public Environment ToEnvironment()
		{
			// Each To method uses as, returning null rather than throwing when the runtime class
			// differs; check the type predicate or the result before use.
			return this as Environment;
		}

		public Summon ToSummon()
		{
			return this as Summon;
		}

		public AutonomousEntity ToAutonomousEntity()
		{
			return this as AutonomousEntity;
		}

		public Magic ToMagic()
		{
			return this as Magic;
		}

		public HandEquipment ToHandEquipment()
		{
			return this as HandEquipment;
		}

		public Supply ToSupply()
		{
			return this as Supply;
		}

		public Equipment ToEquipment()
		{
			return this as Equipment;
		}

		public SummonSpell ToSummonSpell()
		{
			return this as SummonSpell;
		}

		public LongRangeWeapon ToLongRangeWeapon()
		{
			return this as LongRangeWeapon;
		}

		public Mount ToMount()
		{
			return this as Mount;
		}

		public Artifact ToArtifact()
		{
			return this as Artifact;
		}
		//...Other...
		
		
		public virtual void setExistingEntityReferences(List<WordEntity> entityReferences)
		{
			// Stores the caller's list itself, so later changes to that list show here.
			_existingEntityReferences = entityReferences;
		}
		
		public virtual void setNewEntityReferences(List<WordEntity> entityReferences)
		{
			_newEntityReferences = entityReferences;
		}
		
		//...Garbage Collection...
		
		public virtual void finalize()
		{
			if (_level != null)
			{
				// Reparenting keeps the world position and gathers finalized entities under the
				// level; without a level the parent is left as it is.
				transform.parent = _level.entitiesContainer;
			}

			gameObject.SetActive(false);
			

			_initialized = false;

			// Raised after deactivation and with initialized already false, so handlers such as
			// ExternalEntityFinalizer see the entity fully finalized.
			launchFinalizedEvent();
		}
		//...Garbage Collection...

		//...Utils...
		protected void launchInitializedEvent()
		{
			if (initializedEvent != null)
			{
				initializedEvent(this);
			}
		}
		
		protected void launchFinalizedEvent()
		{
			if (finalizedEvent != null)
			{
				finalizedEvent(this);
			}
		}

		protected Player _player
		{
			get
			{
				// Needs _level set through setLevelReferences.
				return _level.levelsManager.player;
			}
		}

		public void putInEntitiesContainer()
		{
			// worldPositionStays is true, so the entity keeps its place in the world while
			// changing parent.
			transform.SetParent(_level.entitiesContainer, true);
		}

		//...Utils...

		//...Getters and Setters...

		public float hitPoints
		{
			get
			{
				return _hitPoints;
			}
		}

		public bool initialized
		{
			get
			{
				return _initialized;
			}
		}
		
		public Word word
		{
			get
			{
				return _word;
			}
		}

		public List<Element> elementalDefenseWeakness
		{
			get
			{
				return _elementalDefenseWeakness;
			}
		}

		public List<Element> elementalAttackStrength
		{
			get
			{
				return _elementalAttackStrength;
			}
		}

		public bool isLive
		{
			get
			{
				// Zero or less counts as dead, so setHitPointsToZero makes an entity not live.
				return _hitPoints > 0;
			}
		}

		public float initialHitPoints
		{
			get
			{
				return _initialHitPoints;
			}
		}
		
		public List<WordEntity> existingEntityReferences
		{
			get
			{
				return _existingEntityReferences;
			}
		}
		
		public List<WordEntity> newEntityReferences
		{
			get
			{
				return _newEntityReferences;
			}
		}

		public Type type
		{
			get
			{
				return _type;
			}
		}

		public WordEntityAI ai
		{
			get
			{
				return _ai;
			}
		}

		public ColliderEventsController[] defense
		{
			get
			{
				return _defense;
			}
			set
			{
				_defense = value;
			}
		}
		public ColliderEventsController[] sensor
		{
			get
			{
				return _sensor;
			}
			set
			{
				_sensor = value;
			}
		}
		public ColliderEventsController[] effector
		{
			get
			{
				return _effector;
			}
			set
			{
				_effector = value;
			}
		}
		public Collider2D[] blocker
		{
			get
			{
				return _blocker;
			}
			set
			{
				_blocker = value;
			}
		}

		public Sprite miniImage
		{
			get
			{
				return _miniImage;
			}
		}
		public Sprite miniImageResult
		{
			get
			{
				return _miniImageResult;
			}
		}
		public Color colorMiniImg
		{
			get
			{
				return _colorMiniImg;
			}
		}
		public bool horizontalMiniImg
		{
			get
			{
				return _horizontalMiniImg;
			}
		}

		public string instanceParameters
		{
			get
			{
				return _instanceParameters;
			}
		}

		public WordsLevel level
		{
			get
			{
				return _level;
			}
		}

		public bool playerIsLive
		{
			get
			{
				// Needs the level chain set; returns true while the player is not dead.
				return !level.levelsManager.player.isDead;
			}
		}
		
		public virtual void teleported(int destinationIndex)
		{
			// The default only logs; subclasses that support teleporting override it.
			Debug.Log("<color=red>funcion virtual WordEntity.teleported no implementada.</color>");
		}

		public void enableDefenses(bool option)
		{
			// A null array is skipped; each element's own GameObject is switched, so anything else
			// on that object is switched with the collider.
			if (_defense == null) return;
			for (int a = 0; a < _defense.Length; a++)
			{
				_defense[a].gameObject.SetActive(option);
			}
		}
		
		public void enableSensors(bool option)
		{
			if (_sensor == null) return;
			for (int a = 0; a < _sensor.Length; a++)
			{
				_sensor[a].gameObject.SetActive(option);
			}
		}
		
		public void enableEffectors(bool option)
		{
			if (_effector == null) return;
			for (int a = 0; a < _effector.Length; a++)
			{
				_effector[a].gameObject.SetActive(option);
			}
		}
		
		public void enableBlokers(bool option)
		{
			if (_blocker == null) return;
			for (int a = 0; a < _blocker.Length; a++)
			{
				_blocker[a].gameObject.SetActive(option);
			}
		}
		
		/// <summary>
		/// Switches all four groups with the same option; each null group is skipped.
		/// </summary>
		public void enableAllColliders(bool option)
		{
			enableDefenses(option);
			enableBlokers(option);
			enableSensors(option);
			enableEffectors(option);
		}

		public virtual void swapAI(WordEntityAI newAI, WordEntityState initialState = WordEntityState.APPEAR, int initialSubstate = 0)
		{//solo es posible usar esto para remover uno de los aii adicionales que no estan ligados a estados (como MobAI, mas no a aiis como BanditAI)
			//, antes de invocar este metodo, se debe de investigar co que aii maneja la aii actual, y seleccionar los estados adecuados para enlazar cón la aii siguiente...
			Debug.Log("swapAI - _ai.initialized: " + _ai.initialized);
			// Read from the old AI before it is replaced, so a running AI hands over to a running
			// one and an idle one stays idle. The current _ai must be non-null, because the log
			// above already reads it.
			bool initialized = _ai.initialized;

			_ai = newAI;

			// Called on every swap, before the optional initialize, even when the old AI was not
			// initialized.
			_ai.updateEventHandlers();

			if (initialized)
			{
				_ai.initialize(initialState, initialSubstate);
			}
			
			if (_ai is BanditAI)
			{
				Debug.Log("<color=purple> --  LA AI es BanditAI</color>");
			}
			else
			{
				Debug.Log("<color=purple> --  LA AI NO es BanditAI</color>");
			}
			
			if (_ai is MobAI)
			{
				Debug.Log("<color=purple> --  LA AI es MobAI</color>");
			}
			else
			{
				Debug.Log("<color=purple> --  LA AI NO es MobAI</color>");
			}
		}
	}
}
