/*
 * Turns one word of a level into a Unity component: a TextMesh whose rendered bounds size a 2D box
 * collider, and a type that sets its physics layer and what activation does. setData builds a word
 * at runtime. initialize then binds it to its WordsLevel, wires the optional WordFunction,
 * WordEffects and SummoningWaveController components, and validates the entity arrays before
 * marking the word initialized. Activation comes either from activateWord, which can return a
 * provided entity, or from a Player trigger contact for summoning and function words. Both paths
 * honour _activationEnabled. Editor helpers keep per-entity spawn spots as child transforms in
 * step with the entities array.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	[System.Serializable]
	public class Word : MonoBehaviour
	{		
		#region ENUMERATORS
		
		/// <summary>
		/// Decides how summoning and function words fire. PROXIMITY puts their collider on the
		/// EntityAttack layer and ACTIVATION on EntityDefense. isActivable counts a SUMMONER word
		/// only with ACTIVATION.
		/// </summary>
		public enum ActivationType
		{
			PROXIMITY,
			ACTIVATION
		}
		
		/// <summary>
		/// NONE disables the collider and skips effect and entity setup in initialize.
		/// </summary>
		public enum Type
		{
			// Tipos de palabra
			NONE,       //No funcion - Sin funcionalidad
			PROVIDER,   //En los objetos
			SUMMONER,   //En los enemigos
			FUNCTION,   //Palabras que interactuan con el player
			ENTITY_INDICATOR, //Palabras enemigo
		}
		
		#endregion

		#region PROPERTIES

		/// <summary>
		/// Mirrors the TextMesh text and the GameObject name, because updateText writes all three
		/// together.
		/// </summary>
		[SerializeField]
		private string _text;
		
		[SerializeField]
		private Type _type;
		
		[SerializeField]
		private int _id;
		
		/// <summary>
		/// Entities the word provides or summons. Provider fusion and replacement always use
		/// element 0 as the default entity.
		/// </summary>
		[SerializeField]
		private WordEntityData[] _entitiesData; //asignar la raiz de las entidades que representa
		
		/// <summary>
		/// Fusion rules for PROVIDER words. Validation requires both sides of each rule to be
		/// equipment or magic.
		/// </summary>
		[SerializeField]
		private RequirementData[] _requirementEntities;
		
		[SerializeField]
		private TextMesh _textMesh;

		[SerializeField]
		private Renderer _renderer;

		[SerializeField]
		private ActivationType _activationType;
		
		/// <summary>
		/// When true on a SUMMONER word, summoning goes to a SummoningWaveController instead of
		/// iterating _entitiesData.
		/// </summary>
		[SerializeField]
		private bool _useWavesController;
		
		private Rigidbody2D _rigidbody;

		private BoxCollider2D _collider;
		
		private WordEffects _effects;
		
		private WordFunction _wordFunction;
		
		private SummoningWaveController _wavesController;

		private int _lineIndex;
		
		/// <summary>
		/// Levels manager used for the player's item animations. It stays null if initialize
		/// received no level.
		/// </summary>
		private WordsLevelsManager _quest;
		
		private WordsLevel _level;
				
		/// <summary>
		/// Captured in Awake and restored by setToInitialLocalPosition.
		/// </summary>
		private Vector3 _initialLocalPosition;
		
		private bool _initialized;
		
		/// <summary>
		/// Checked by activateWord, getEntity, activateFunction and summonAllEntities, and toggled
		/// only through enableActivation.
		/// </summary>
		private bool _activationEnabled = true;

		public int id
		{
			get { return _id; }
			set
			{
				_id = value;
			}
		}
		
		public string text
		{
			get { return _text; }
			// Goes through updateText, so setting the text also renames the GameObject and resizes
			// the collider.
			set
			{
				updateText(value);
			}
		}
		
		public Type type
		{
			get { return _type; }
			// Re-reads the components, then reapplies the collider's enabled state and layer so
			// the physics match the new type.
			set
			{
				_type = value;
				
				updateWordCollider();
			}
		}
		
		/// <summary>
		/// World-space width of the rendered text. It needs _renderer, so it is valid only after
		/// setData or updateWordInternalReferences.
		/// </summary>
		public float width
		{
			get { return _renderer.bounds.size.x; }
		}
		
		public float height
		{
			get { return _renderer.bounds.size.y; }	
		}
		
		public int lineIndex
		{
			get{ return _lineIndex; }
		}
		
		public Vector2 position
		{
			get { return transform.position; }
		}
		
		/// <summary>
		/// Treats the transform as the horizontal centre of the text. For example, x 10 and width 4
		/// give edges at 8 and 12.
		/// </summary>
		public Vector2 leftSidePosition
		{
			get { return new Vector2(transform.position.x - width * 0.5f, transform.position.y); }
		}
		
		public Vector2 rightSidePosition
		{
			get { return new Vector2(transform.position.x + width * 0.5f, transform.position.y); }	
		}

		public WordEntityData[] entitiesData
		{
			get { return _entitiesData; }
			set
			{
				_entitiesData = value;
			}
		}

		public RequirementData[] requirementEntities
		{
			get { return _requirementEntities; }
			set
			{
				_requirementEntities = value;
			}
		}

		public WordEffects effects
		{
			get { return _effects; }
		}
		
		public WordsLevel level
		{
			get { return _level; }
		}
		
		public bool initialized
		{
			get { return _initialized; }
		}

		#endregion
		
		#region EVENTS

		public event wordEventDelegate wordActivatedEvent;

		#endregion
		
		#region NOTIONAL_SETUP
		
		/// <summary>
		/// Order matters: font attributes are applied with restartColliders false and the collider
		/// is created last, so its size comes from the final font bounds.
		/// </summary>
		public void setData(string text, Type type, int id, Font font, int fontSize, int fontQualityRatio, Color color, string layerName, int layerOrder)
		{				
			_textMesh = gameObject.GetComponent<TextMesh>();
			_renderer = gameObject.GetComponent<Renderer>();
			_rigidbody = gameObject.AddComponent<Rigidbody2D>();
			// A zero gravity scale keeps the word from falling under 2D physics.
			_rigidbody.gravityScale = 0; 		
			
			updateText(text);
			
			_type = type;
			_id = id;
			
			updateFontAttributes(
				font, fontSize, fontQualityRatio, color,
				layerName, layerOrder, false
			);
			
			createWordCollider();
		}
		
		public void updateText(string text, bool restartCollider = true)
		{
			// One chained assignment writes the same string to the TextMesh, _text and the
			// GameObject name. Passing restartCollider false leaves the collider at its previous
			// size.
			_textMesh.text = _text = name = text;
						
			if(restartCollider)
				restartColliderSize();
		}
		
		public void updateFontAttributes(Font font, int fontSize, int fontQualityRatio, Color color, string layerName, int layerOrder, bool restartColliders = true)
		{
			// The font size is scaled up and the character size down by the same ratio, so the
			// world size stays put while glyphs rasterize sharper. For example, size 12 with ratio
			// 4 becomes fontSize 48 at characterSize 0.25.
			float characterSize = 1.0f / fontQualityRatio;
			_textMesh.font = font;
			_textMesh.fontSize = (fontSize * fontQualityRatio);
			_textMesh.characterSize = characterSize;
			_textMesh.color = color;
			// Using the font's own material makes the mesh draw from that font's glyph texture.
			_renderer.sharedMaterial = font.material;
			
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>() as MeshRenderer;
			
			// An empty layer name falls back to the Default sorting layer with order 0.
			if(layerName.Length > 0)
			{
				meshRenderer.sortingLayerName = layerName;
				meshRenderer.sortingOrder = layerOrder;
				
				Debug.Log("<color=purple>palabra: " + this.name + " - layerName: " + layerName + " - layerOrder: " + layerOrder + "</color>");
			}
			else
			{
				meshRenderer.sortingLayerName = "Default";
				meshRenderer.sortingOrder = 0;
				
				Debug.Log("<color=purple>palabra: " + this.name + " - layerName: Default - layerOrder: 0</color>");
			}
			
			if(restartColliders)
				restartColliderSize();
		}
		
		/// <summary>
		/// NONE words still get a collider, sized to the current bounds but disabled.
		/// </summary>
		private void createWordCollider()
		{		
			_collider = gameObject.AddComponent<BoxCollider2D>();
			_collider.size = new Vector2(width, height);

			if(_type == Type.NONE)
				_collider.enabled = false;
			
			updateColliderLayer();
		}

		/// <summary>
		/// Every word is tagged "Word", while the layer depends on the type. NONE leaves the layer
		/// and trigger flag unchanged, and the named layers must be defined in the project
		/// settings.
		/// </summary>
		private void updateColliderLayer()
		{
			gameObject.tag = "Word";

			switch(_type)
			{
				case Type.PROVIDER:
					gameObject.layer = LayerMask.NameToLayer("EntityDefense");
					_collider.isTrigger = true;
				break;

				case Type.SUMMONER:
				case Type.FUNCTION:
					gameObject.layer = LayerMask.NameToLayer(_activationType == ActivationType.PROXIMITY ? "EntityAttack" : "EntityDefense");
					_collider.isTrigger = true;
				break;
				case Type.ENTITY_INDICATOR:
					gameObject.layer = LayerMask.NameToLayer("PlayerDefense");
					_collider.isTrigger = true;
				break;
			}
		}
		
		public void setLineIndex(int newLineIndex)
		{
			_lineIndex = newLineIndex;
		}
		
		public void updateWordCollider()
		{
			// Reads _collider from the GameObject instead of relying on the cached field.
			updateWordInternalReferences();
			
			if(_type == Type.NONE)
				_collider.enabled = false;
			else
				_collider.enabled = true;
						
			updateColliderLayer();
		}
		
		/// <summary>
		/// NONE words are skipped. Otherwise the box takes the current rendered size, and its
		/// offset is zeroed so it stays centred on the transform.
		/// </summary>
		public void restartColliderSize()
		{
			if(_type == Type.NONE)
				return;
			updateWordInternalReferences();
			
			_collider.size = new Vector2(width, height);
			_collider.offset = Vector3.zero;
		}
		
		/// <summary>
		/// Any component missing from the GameObject leaves its field null.
		/// </summary>
		public void updateWordInternalReferences()
		{
			_textMesh = gameObject.GetComponent<TextMesh>();
			_renderer = gameObject.GetComponent<Renderer>();
			_rigidbody = gameObject.GetComponent<Rigidbody2D>();
			_collider = gameObject.GetComponent<BoxCollider2D>();
		}
		
		#endregion
		
		#region INITIALIZATION
		
		void Awake()
		{
			_initialLocalPosition = transform.localPosition;

			// The nearest WordsLevel among the parents, which initialize may later replace.
			_level = GetComponentInParent<WordsLevel>();
		}
		
		/// <summary>
		/// Must run before activation for full behaviour. Any validation failure logs an error and
		/// returns early, leaving _initialized false.
		/// </summary>
		public void initialize(WordsLevel level)
		{
			this._level = level;
			
			if(_level != null)
			{
				this._quest = level.levelsManager;
			}
			
			updateWordInternalReferences();
			_textMesh = gameObject.GetComponent<TextMesh>();
			_renderer = gameObject.GetComponent<Renderer>();
			_rigidbody = gameObject.GetComponent<Rigidbody2D>();
			_wordFunction = GetComponent<WordFunction>();
			// Kinematic, so physics forces do not move the word while its triggers still fire.
			_rigidbody.isKinematic = true;

			if(_wordFunction != null)
				_wordFunction.initialize(this, _level, _level == null ? null : _level.levelsManager);
			
			// A missing waves controller only logs an error, and initialization continues.
			if(isSummon() && _useWavesController)
			{
				_wavesController = GetComponent<SummoningWaveController>();
				
				if(_wavesController != null)
					_wavesController.initComponent(_entitiesData);
				else
					Debug.LogError("Word.initialize: No se encontro componente SummoningWaveController en la palabra.");
			}
			
			// setEntitiesLevelReferences iterates both arrays without null checks, so any word
			// that is not NONE needs both assigned.
			if(_type != Type.NONE)
			{
				initializeWordEffects();
				setEntitiesLevelReferences();
			}
			
			switch(_type)
			{
				case Type.PROVIDER:
				
					// A PROVIDER may lack valid default entities as long as it has requirement
					// pairs. With neither it fails, and its pairs are then validated.
					if(!validateDefaultEntities())
					{
						if(_requirementEntities == null || _requirementEntities.Length == 0)
						{
							Debug.LogError("La palabra " + this + " de tipo PROVIDER no esta bien configurada, revisar las Default Entities");
							return;
						}
					}
					
					if(!validateRequirementArray())
					{
						Debug.LogError("La palabra " + this + " de tipo PROVIDER no esta bien configurada, revisar las Requirement Entities");
						return;
					}
				break;
				
				case Type.SUMMONER:
					if(!validateDefaultEntities())
					{
						Debug.LogError("La palabra " + this + " de tipo OBSTACLE no esta bien configurada, no posee entidades asignadas.");
						return;
					}
					
					// A SUMMONER needs entities, and those flagged initializeWithLevel are
					// summoned immediately.
					initializeDefaultEnemies();
				break;

				case Type.FUNCTION:
					if(_wordFunction == null)
					{
						Debug.LogError("La palabra " + this + " de tipo FUNCTION no esta bien configurada, no posee el componente WordFunction.");
						return;
					}
				break;
			}
			
			_initialized = true;
		}
		
		/// <summary>
		/// Reuses an existing WordEffects or adds one. Added effects are scaled by the level's
		/// localScale for PROVIDER, SUMMONER and ENTITY_INDICATOR words and by a fixed 28 by 28 for
		/// FUNCTION words. NONE words get none, and an existing component is not passed setData
		/// again.
		/// </summary>
		public void initializeWordEffects()
		{
			if(_type == Type.PROVIDER || _type == Type.SUMMONER || _type == Type.ENTITY_INDICATOR)
			{
				if(_effects == null)
				{
					_effects = GetComponent<WordEffects>();
					
					if(_effects == null)
					{
						_effects = gameObject.AddComponent<WordEffects>();
						_effects.setData(this, _level.transform.localScale);
						_effects.initialize();
					}
				}
			}
			else if(_type == Type.FUNCTION)
			{
				if(_effects == null)
				{
					_effects = GetComponent<WordEffects>();
					
					if(_effects == null)
					{
						_effects = gameObject.AddComponent<WordEffects>();
						_effects.setData(this, new Vector2(28, 28));
						_effects.initialize();
					}
				}
			}
		}
		
		/// <summary>
		/// Points every default entity and both sides of each requirement pair back at this level
		/// and word.
		/// </summary>
		private void setEntitiesLevelReferences()
		{
			Debug.Log("<color=orange>NAME: " + this.name + "</color>");
			//Default entity
			for(int i = 0; i < _entitiesData.Length; i++)
				_entitiesData[i].entity.setLevelReferences(_level, this);
			
			//Requirement entities
			for(int i2 = 0; i2 < _requirementEntities.Length; i2++)
			{
				_requirementEntities[i2].required.setLevelReferences(_level, this);
				_requirementEntities[i2].result.setLevelReferences(_level, this);
			}
		}
		
		public void finalize()
		{
			// Clearing the flag first makes later activateWord calls log the uninitialized
			// warning. Effects are finalized only for activable types.
			_initialized = false;
			
			if(isActivable() && _effects != null)
				_effects.finalize();
			
			if(_wordFunction != null)
				_wordFunction.finalize();
		}
		
		/// <summary>
		/// True only for a non-null, non-empty array with no null element. The entity inside each
		/// element is not checked.
		/// </summary>
		private bool validateDefaultEntities()
		{
			if(_entitiesData == null)
				return false;
			
			if(_entitiesData.Length == 0)
				return false;
			
			for(int i = 0; i < _entitiesData.Length; i++)
			{
				if(_entitiesData[i] == null)
					return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// A missing or empty list counts as valid. Otherwise each pair needs both sides set, each
		/// being equipment or magic.
		/// </summary>
		private bool validateRequirementArray()
		{
			if(_requirementEntities == null)
				return true;
			
			if(_requirementEntities.Length == 0)
				return true;
			
			for(int i = 0; i < _requirementEntities.Length; i++)
			{
				if(_requirementEntities[i].required == null)
					return false;
				if(_requirementEntities[i].required.isEquipment() == false && _requirementEntities[i].required.isMagic() == false)
					return false;
				if(_requirementEntities[i].result == null)
					return false;
				if(_requirementEntities[i].result.isEquipment() == false && _requirementEntities[i].result.isMagic() == false)
					return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// summonAllEntities skips these same initializeWithLevel entries, so each entry is
		/// summoned by one path only.
		/// </summary>
		private void initializeDefaultEnemies()
		{
			for(int i = 0; i < _entitiesData.Length; i++)
			{
				if(_entitiesData[i].initializeWithLevel == true)
					summonEntity(i);
			}
		}

		#endregion
		
		#region WORD_ACTIVATION
		
		/// <summary>
		/// Dispatches on type. PROVIDER returns an entity from getEntity, FUNCTION runs the
		/// function with the equipped entity, and SUMMONER summons. The event fires before the
		/// work, while NONE and ENTITY_INDICATOR return null without raising it. indexEntityData
		/// picks the default entity when nothing is equipped.
		/// </summary>
		public WordEntity activateWord(WordEntity equipedEntity = null, int indexEntityData = 0)
		{
			if(_initialized == false)
				Debug.Log("<color=red>El nivel no ha sido inicializado, esto puede producir varios erroes. Revisar si esta inactivo en la escena.</color>");
			
			if(!_initialized && !isActivable())
			{
				Debug.Log("retorna nulo por no estar inicializado o no ser activable. _initialized: " + _initialized + " isActivable: " + isActivable());
				return null;
			}
			
			// A disabled word returns null before raising the event.
			if(!_activationEnabled)
				return null;
			
			switch(_type)
			{
				case Type.PROVIDER :
					launchActivationEvent();
					return getEntity(equipedEntity, indexEntityData);
				
				case Type.FUNCTION :
					
					launchActivationEvent();
					
					activateFunction(equipedEntity);

					return null;
					
				case Type.SUMMONER :
					
					launchActivationEvent();
					
					summonAllEntities();
				
				return null;
			}
			
			return null;
		}
		
		/// <summary>
		/// Three outcomes are possible. With nothing equipped, the chosen default entity is
		/// activated. With a held instance matching a requirement pair, the pair's result is
		/// activated with a fusion animation. Otherwise, the default entity either feeds a supply
		/// relation of the held equipment or replaces the held item.
		/// </summary>
		private WordEntity getEntity(WordEntity equipedEntity, int indexEntityData)
		{
			if(!_activationEnabled)
			{
				Debug.Log("<color=blue>Word: " + this.name + " - Activation disabled!</color>");
				return null;
			}
			
			WordEntity resultEntity = null;
			
			if(equipedEntity == null)
			{				
				if(_entitiesData == null || _entitiesData.Length == 0)
					return null; //WARNING: Devuelvo null!
				
				// An entity that is already initialized is not handed out again while it stays
				// initialized, and the method returns null.
				if(!_entitiesData[indexEntityData].entity.initialized)
				{
					_entitiesData[indexEntityData].entity.gameObject.SetActive(true);
					_entitiesData [indexEntityData].entity.initialize(_entitiesData[indexEntityData].entityParameters);
					
					resultEntity = _entitiesData [indexEntityData].entity;
					
					if(_entitiesData[indexEntityData].entity.miniImage != null)
						_quest.player.playItemObtained(_entitiesData[indexEntityData].entity.miniImage, _entitiesData[indexEntityData].entity.colorMiniImg, _entitiesData[indexEntityData].entity.horizontalMiniImg);
				}
				else
					Debug.Log("_entitiesData [0].entity.initialized");
			}
			else
			{
				RequirementData rd = getRequirementData(equipedEntity);
				if(rd != null)
				{				
					WordEntity reqResult = rd.result;
					
					reqResult.gameObject.SetActive(true);
					reqResult.initialize(rd.entityParameters);
					resultEntity = reqResult;
					
					// With default entities, the animation shows the held item plus default 0
					// becoming the result. Without them, it uses the result's own images and
					// prefers the held item's miniImageResult when present.
					if(_entitiesData.Length != 0)
					{
						if(_entitiesData[0].entity.miniImage != null && reqResult.miniImage != null && equipedEntity.miniImage != null)
						{
							_quest.player.playItemFusion(equipedEntity.miniImage, _entitiesData[0].entity.miniImage, reqResult.miniImageResult, equipedEntity.colorMiniImg, _entitiesData[0].entity.colorMiniImg, reqResult.colorMiniImg, equipedEntity.horizontalMiniImg, _entitiesData[0].entity.horizontalMiniImg, reqResult.horizontalMiniImg);
						}
					}
					else
					{
						if(reqResult.miniImage != null && equipedEntity.miniImage != null && reqResult.miniImageResult != null)
						{
							if(equipedEntity.miniImageResult != null)
							{
								_quest.player.playItemFusion(reqResult.miniImage, equipedEntity.miniImageResult, reqResult.miniImageResult, reqResult.colorMiniImg, equipedEntity.colorMiniImg, reqResult.colorMiniImg, reqResult.horizontalMiniImg, equipedEntity.horizontalMiniImg, reqResult.horizontalMiniImg);
							}
							else
							{
								_quest.player.playItemFusion(reqResult.miniImage, equipedEntity.miniImage, reqResult.miniImageResult, reqResult.colorMiniImg, equipedEntity.colorMiniImg, reqResult.colorMiniImg, reqResult.horizontalMiniImg, equipedEntity.horizontalMiniImg, reqResult.horizontalMiniImg);
							}
						}
					}
				}
				else if(_entitiesData != null && _entitiesData.Length > 0)
				{
					// The supply path returns before any default is activated, so nothing is
					// replaced and _wordFunction does not run.
					if(_entitiesData.Length > 0 && _entitiesData[0].entity.isSupply() && equipedEntity.ToEquipment().hasSupplyRelation(_entitiesData[0].entity.ToSupply()))
					{
						bool resolved = equipedEntity.ToEquipment().resolveSupplyRelation(_entitiesData[0].entity.ToSupply());
						
						if(resolved)
							return equipedEntity;
						else
							return null;
					}
					
					_entitiesData[0].entity.gameObject.SetActive(true);
					// Initialized with an empty parameter string, unlike the unequipped path,
					// which passes entityParameters.
					_entitiesData [0].entity.initialize(string.Empty);
					resultEntity = _entitiesData [0].entity;
					
					if(_entitiesData[0].entity.miniImage != null && equipedEntity.miniImage != null)
					{
						_quest.player.playItemReplace(_entitiesData[0].entity.miniImage, equipedEntity.miniImage, _entitiesData[0].entity.colorMiniImg, equipedEntity.colorMiniImg, _entitiesData[0].entity.horizontalMiniImg, equipedEntity.horizontalMiniImg);
					}
				}
			}
			
			// The word's function, if any, runs on every returned entity, including a fusion
			// result.
			if(resultEntity != null && _wordFunction != null)
				_wordFunction.activateFunction(resultEntity);
			
			return resultEntity;
		}
		
		private void activateFunction(WordEntity equipedEntity)
		{
			if(!_activationEnabled)
				return;
			
			if(isFunction() && _wordFunction != null)
				_wordFunction.activateFunction(equipedEntity);
		}
		
		/// <summary>
		/// The first pair wins. A pair matches when the levels manager lists the given entity among
		/// its instances of the pair's required prefab.
		/// </summary>
		private RequirementData getRequirementData(WordEntity entity)
		{
			if(_requirementEntities == null)
				return null;
			
			for(int i = 0; i < _requirementEntities.Length; i++)
			{
				if(_level.levelsManager.getEntityReferencesByPrefab(_requirementEntities[i].required).Contains(entity))
				{
					return _requirementEntities[i];
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// PROXIMITY summoners are excluded because they fire through the trigger instead.
		/// </summary>
		public bool isActivable()
		{
			return 
				_type == Type.PROVIDER ||
				_type == Type.FUNCTION ||
				(_type == Type.SUMMONER && _activationType == ActivationType.ACTIVATION) ;
		}
		
		public bool isProvider()
		{
			return _type == Type.PROVIDER;
		}
		
		public bool isEnemyWord()
		{
			return _type == Type.ENTITY_INDICATOR;
		}
		
		public bool isFunction()
		{
			return _type == Type.FUNCTION;
		}
		
		public bool isSummon()
		{
			return _type == Type.SUMMONER;
		}
		
		public bool isObstacle()
		{
			return _type == Type.SUMMONER && _activationType == ActivationType.PROXIMITY;
		}
		
		public bool isNone()
		{
			return _type == Type.NONE;
		}

		/// <summary>
		/// Only the Player tag reacts. Summoning words summon whatever their activation type, and
		/// function words run with no entity. Neither raises wordActivatedEvent.
		/// </summary>
		void OnTriggerEnter2D(Collider2D collider)
		{
			if(isSummon())
			{
				if(collider.tag == "Player")
				{
					summonAllEntities();
				}
			}
			else if(isFunction())
			{
				if(collider.tag == "Player")
					activateFunction(null);
			}
		}
		
		/// <summary>
		/// With a waves controller, only the first wave starts. Otherwise each entry not flagged
		/// initializeWithLevel is summoned if it is a summon or invoked if it is magic, and other
		/// kinds are ignored.
		/// </summary>
		private void summonAllEntities()
		{
			if(!_activationEnabled)
			{
				Debug.Log("<color=blue>Word: " + this.name + " - Activation disabled!</color>");
				return;
			}
			
			if(_useWavesController)
			{
				_wavesController.startFirstWave();
				return;
			}
			
			for(int i = 0; i < _entitiesData.Length; i++)
			{
				if(_entitiesData[i].initializeWithLevel)
					continue;
				
				if(_entitiesData[i].entity.isSummon())
				{
					summonEntity(i);
				}
				else if(_entitiesData[i].entity.isMagic())
				{
					invokeMagic(i);
				}
			}
		}
		
		/// <summary>
		/// Skips already-initialized entities. When the entry lists required entities and the check
		/// passes, the player's hand item is discarded before the entity appears at its computed
		/// position.
		/// </summary>
		public void summonEntity(int index)
		{
			if(_entitiesData[index].entity.initialized)
			{
				return;
			}

			if(!resolveEntityRequirement(_entitiesData[index]))
				return;

			if(_entitiesData[index].requiredEntity.Length > 0)
			{
				_quest.player.discardHandItem();
			}
			
			Vector3 appearPos = getAppearPositionFromEntityIndex(index);
			_entitiesData[index].entity.ToSummon().initialize( appearPos, _entitiesData[index].entityParameters );
		}
		
		/// <summary>
		/// Returns Vector3.zero when the entity is not in the list.
		/// </summary>
		public Vector3 getAppearPositionFromEntity(WordEntity entity)
		{
			for(int i = 0; i < _entitiesData.Length; i++)
			{
				if(_entitiesData[i].entity == entity)
				{
					return getAppearPositionFronEntitiesData(_entitiesData[i]);
				}
			}
			
			return Vector3.zero;
		}
		
		private Vector3 getAppearPositionFromEntityIndex(int index)
		{
			if(index > _entitiesData.Length)
				return Vector3.zero;
			
			return getAppearPositionFronEntitiesData (_entitiesData [index]);
		}
		
		/// <summary>
		/// For example, a word at (5,2,0) with offsetY 1 and offsetZ -0.5 summons at (5,3,-0.5). A
		/// custom spot uses its world position, optionally taking z from the word plus offsetZ.
		/// </summary>
		private Vector3 getAppearPositionFronEntitiesData(WordEntityData entityData)
		{
			Vector3 summoningPosition;
			
			if(entityData.customPosition)
			{
				summoningPosition = entityData.entitySpot.position;
				
				if(entityData.adjustToPlayerZ)
					summoningPosition.z = transform.position.z + _level.playerSetup.offsetZ;
			}
			else
			{
				summoningPosition = transform.position;
				summoningPosition.y += _level.playerSetup.offsetY;
				summoningPosition.z += _level.playerSetup.offsetZ;
			}
			
			
			return summoningPosition;
		}
				
		/// <summary>
		/// No requirements returns true. Otherwise the player's hand item must be one of the listed
		/// entities by reference. A match is finalized and returns true, and no match shows failure
		/// feedback and returns false.
		/// </summary>
		private bool resolveEntityRequirement(WordEntityData entityData)
		{
			if(entityData.requiredEntity == null || entityData.requiredEntity.Length == 0)
				return true;
			
			Player player = _level.levelsManager.player;
			
			for(int i = 0; i < entityData.requiredEntity.Length; i++)
			{
				if(entityData.requiredEntity[i] == player.currentHandItem)
				{
					player.currentHandItem.finalize();

					return true;
				}
			}
			
			player.showFailedSummonEntity();
			
			return false;
		}
		
		private void invokeMagic(int index)
		{
			Debug.Log("<color=magenta>invokeMagic</color>");
			_entitiesData[index].entity.ToMagic().initialize(_entitiesData[index].entityParameters);
			_entitiesData[index].entity.ToMagic().invoke();
		}
		
		public bool insideWidth(float posX)
		{
			// Refreshes the text first, which also resizes the collider, before reading the
			// renderer's width.
			updateText(_text);
			
			// Both bounds are strict, so a point exactly on an edge is outside. A centre of 10 and
			// width 4 accept only 8 < posX < 12.
			if(posX > leftSidePosition.x)
			{
				if(posX < rightSidePosition.x)
				{						
					return true;
				}
			}
			
			return false;
		}
		
		public void enableActivation(bool value = true)
		{
			_activationEnabled = value;
		}
		
		private void launchActivationEvent()
		{
			if(wordActivatedEvent != null)
				wordActivatedEvent(this);
		}
		
		#endregion
		
		
		#region EDITOR_TOOLS
		
		public bool activationEnabled { get{ return _activationEnabled; } }
		
		/// <summary>
		/// Entries with customPosition but no spot gain a child spot at the word's origin, named
		/// from the text and index, with a teal indicator. Entries that turned customPosition off
		/// lose their spot.
		/// </summary>
		public void updateEntitiesDataList()
		{
			for(int i = 0; i < _entitiesData.Length; i++)
			{
				if(_entitiesData[i].customPosition && _entitiesData[i].entitySpot == null)
				{					
					_entitiesData[i].entitySpot = new GameObject("spot_" + _text + "_" + i).transform;
					_entitiesData[i].entitySpot.parent = transform;
					_entitiesData[i].entitySpot.localPosition = Vector3.zero;

					ScenePositionIndicator positionIndicator = _entitiesData[i].entitySpot.gameObject.AddComponent<ScenePositionIndicator>();
					positionIndicator.initialize(ScenePositionIndicator.SymbolColor.Teal, true);
				}
				else if(!_entitiesData[i].customPosition && _entitiesData[i].entitySpot != null)
				{
					DestroyImmediate(_entitiesData[i].entitySpot.gameObject);
					_entitiesData[i].entitySpot = null;
				}
			}
		}
		
		public void addElementToEntitiesData()
		{
			// The new slot is null until filled, which validateDefaultEntities rejects.
			System.Array.Resize(ref _entitiesData, _entitiesData.Length + 1);
		}
		
		/// <summary>
		/// Drops the last entry and destroys its spot. When the array becomes empty, it also
		/// destroys child objects of the word.
		/// </summary>
		public void removeElementToEntitiesData()
		{
			if(_entitiesData.Length == 0)
				return;
			
			if(_entitiesData[_entitiesData.Length - 1].entitySpot != null)
				DestroyImmediate(_entitiesData[_entitiesData.Length - 1].entitySpot.gameObject);
			
			System.Array.Resize(ref _entitiesData, _entitiesData.Length - 1);

			if(_entitiesData.Length == 0)
			{
				for(int i = 0; i < transform.childCount; i++)
				{
					DestroyImmediate(transform.GetChild(i).gameObject);
				}
			}
		}
		
		public void setToInitialLocalPosition()
		{
			transform.localPosition = _initialLocalPosition;			
		}
		
		#endregion
	}
	
	/// <summary>
	/// One fusion rule: activating the PROVIDER while holding an instance of required yields
	/// result, initialized with entityParameters.
	/// </summary>
	[System.Serializable]
	public class RequirementData
	{
		public WordEntity required;
		
		public WordEntity result;
		
		public string entityParameters;
	}
}
