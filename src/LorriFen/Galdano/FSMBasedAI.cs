/*
 * Base for AIs driven by a WordEntityFSM. Subclasses build the machine in initializeFSM, and this
 * class routes animation completion and trigger events to overridable handlers, forwards state
 * proposals to the machine and maps damage to HURT or DYING. The state properties return NONE or
 * -1 while no machine exists. Awake fetches the animation and sound components. initialize then
 * registers the handlers, proposes APPEAR and starts the animations, while the two-argument form
 * forces a given state first.
 */
namespace LorriFen.Galdano
{
	public abstract class FSMBasedAI : WordEntityAI
	{
		protected WordEntityAnimations _animations;
		protected WordEntitySounds _sounds;

		protected WordEntityFSM _statesMachine;
		public WordEntityState currentState
		{
			get{return _statesMachine != null ? _statesMachine.currentState : WordEntityState.NONE ;}
		}
		public int currentSubStateId
		{
			get{return _statesMachine != null ? _statesMachine.currentSubStateId : -1 ;}
		}

		public WordEntityState previousState
		{
			get{return _statesMachine != null ? _statesMachine.previousState : WordEntityState.NONE ;}
		}

		public int previousSubStateId
		{
			get{return _statesMachine != null ? _statesMachine.previousSubtateId : -1 ;}
		}

		protected FSMBasedAI()
		{}

		protected override void Awake()
		{
			base.Awake();			
			_animations = GetComponent<WordEntityAnimations>();
			_sounds = GetComponent<WordEntitySounds>();
		}

		protected virtual void initializeFSM(){}

		public override void initialize()
		{
			base.initialize();
			// Handlers are registered before APPEAR is proposed, and the animations initialize
			// after the state change.
			_animations.setAnimationEventsHandlers( animationCompletedEvent, animationTriggerEvent );
			proposeNextState(WordEntityState.APPEAR);
			_animations.initialize();
		}

		public override void initialize(WordEntityState initialState, int initialSubstate)
		{
			base.initialize(initialState, initialSubstate);
			// Forcing skips validateNextState, so the given state is accepted even where a normal
			// transition would be refused.
			forceNextState(initialState, initialSubstate);
			_animations.setAnimationEventsHandlers( animationCompletedEvent, animationTriggerEvent );
			_animations.initialize();
		}

		public override void finalize()
		{
			base.finalize();
			_animations.finalize();
			// Resets the machine to NONE. CancelInvoke then drops any calls queued with Invoke on
			// this component, such as a delayed finalize.
			_statesMachine.finalize();
			CancelInvoke();
			StopAllCoroutines();
		}

		protected bool proposeNextState(WordEntityState nextState, int substateIndex = 0)
		{
			return _statesMachine.processNextState(nextState,substateIndex);
		}

		protected bool forceNextState(WordEntityState nextState, int substateIndex = 0)
		{
			return _statesMachine.forceNextState(nextState,substateIndex);
		}

		protected void showDefaultStateMessage<T>()
		{
			Debug.LogError("Estado de AI no manejado por: "+typeof(T).FullName);
		}

		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity)
		{
			// Hit points change only when the FSM accepts HURT or DYING. On DYING the damage is
			// applied before the color update, and on HURT after it.
			if (_entity.hitPoints - points > 0f) 
			{
				if (proposeNextState (WordEntityState.HURT)) 
				{
					//Si existe un cambiador de colores:
					if(_changeColorWord != null)
					{
						_changeColorWord.updateDamageMobWord(points);
					}
					_entity.modifyHitPoints(-points);
				}
			} 
			else
			{
				if(proposeNextState(WordEntityState.DYING))
				{
					_entity.modifyHitPoints(-points);

					//Si existe un cambiador de colores:
					if(_changeColorWord != null)
					{
						_changeColorWord.updateDamageMobWord(points);
					}
				}
			}
		}

		protected override void hitByUsing (WordEntity tool)
		{
			// Using a tool on the entity kills it outright whatever its hit points. Hit points are
			// set to zero even if DYING is refused.
			_entity.setHitPointsToZero();
			proposeNextState(WordEntityState.DYING);
		}

		protected override void entityHitByElement(WordEntity.Element element)
		{
			Debug.Log("<color=red>entitytKilledByElement</color>");
			_entity.setHitPointsToZero();
			proposeNextState(WordEntityState.DYING);
		}

		/// <summary>
		/// Empty by default. Subclasses override these to react to named animations.
		/// </summary>
		protected virtual void animationCompletedEvent( string animationName ){}
		protected virtual void animationTriggerEvent( string animationName, int triggerIndex ){}
		protected virtual void registerDamageToTargets(){}
	}
}
