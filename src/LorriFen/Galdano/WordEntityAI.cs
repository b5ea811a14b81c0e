/*
 * Provides the abstract base for AI components that sit on a WordEntity's GameObject. Awake finds
 * the WordEntity and registers this AI's hit and heal callbacks on it, but only for autonomous
 * entities and target spells; both initialize overloads set the initialized flag, hook an optional
 * ChangeColorWord child to the word's text colour and cache the main camera's FlashLigth. The
 * remaining virtual members are defaults that do nothing, refuse use or zero hit points, for
 * subclasses to override, and the To... helpers cast to concrete AI types.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;

    public abstract class WordEntityAI : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake from the same GameObject; most members dereference it without a null check.
        /// </summary>
        protected WordEntity _entity;

        /// <summary>
        /// Bound to the empty EnemyDie and passed to ChangeColorWord.initMob as its death callback.
        /// </summary>
        System.Action _dieEnemy;
        protected ChangeColorWord _changeColorWord;

        TextMesh wordText;

        Color wordColor;

        FlashLigth _componetFlash;

        protected string _animationCompletedName;

        protected LifeBar _lifeBar;

        protected bool _initialized;

        public bool initialized
        {
            get
            {
                return _initialized;
            }
        }

        public string animationCompletedName
        {
            get
            {
                return _animationCompletedName;
            }
        }

        /// <summary>
        /// Resolved on every access through the entity's level, so the entity must already have a
        /// level.
        /// </summary>
        protected Player player
        {
            get
            {
                return _entity.level.levelsManager.player;
            }
        }


        protected virtual void Awake()
        {
            _entity = GetComponent<WordEntity>();

            // Entities of any other type get no handlers registered here.
            if(_entity.type == WordEntity.Type.AUTONOMOUS_ENTITY)
            {
                AutonomousEntity autonomous = _entity.ToAutonomousEntity();
                autonomous.registerEventHandlers(hitWithElement, increaseHitPoints, hitByUsing);
            }
            else if(_entity.type == WordEntity.Type.TARGET_SPELL)
            {
                
                Magic magic = _entity.ToMagic();
                magic.initializeEventHandlers(hitByUsing, entityHitByElement);
            }

            // First LifeBar on this object or its children, or null; hideLifeBar checks for null.
            _lifeBar = GetComponentInChildren<LifeBar>();
        }

        public virtual void initialize()
        {
            _initialized = true;

            _dieEnemy = EnemyDie;

            _changeColorWord = GetComponentInChildren<ChangeColorWord>();

            if(_changeColorWord != null){
            
                // Needs an AutonomousEntity on this object whose word has a TextMesh whenever a
                // ChangeColorWord child exists; otherwise these lines throw a
                // NullReferenceException.
                wordColor = gameObject.GetComponent<AutonomousEntity>().word.gameObject.GetComponent<TextMesh>().color;
                
                _changeColorWord.FontColor = wordColor;
                
                wordText = gameObject.GetComponent<AutonomousEntity>().word.gameObject.GetComponent<TextMesh>();
                _changeColorWord.initMob(_entity, _dieEnemy);
            }
            // Camera.main is the first enabled camera tagged MainCamera; GetComponent fails with
            // an exception if there is none.
            _componetFlash = Camera.main.gameObject.GetComponent<FlashLigth>();
        }

        /// <summary>
        /// Does the same setup as the parameterless overload; initialState and initialSubstate are
        /// not used here.
        /// </summary>
        public virtual void initialize(WordEntityState initialState, int initialSubstate)
        {
            Debug.Log("se ejecuta WordEntityAI.initialize");

            _initialized = true;

            _dieEnemy = EnemyDie;

            _changeColorWord = GetComponentInChildren<ChangeColorWord>();

            if(_changeColorWord != null){
            
                wordColor = gameObject.GetComponent<AutonomousEntity>().word.gameObject.GetComponent<TextMesh>().color;

                _changeColorWord.FontColor = wordColor;
                
                wordText = gameObject.GetComponent<AutonomousEntity>().word.gameObject.GetComponent<TextMesh>();
                _changeColorWord.initMob(_entity, _dieEnemy);
            }
            _componetFlash = Camera.main.gameObject.GetComponent<FlashLigth>();
        }

        void EnemyDie()
        {
        }

        
        public virtual void finalize()
        {
            // Only clears the flag; cached components and registered handlers stay as they are.
            _initialized = false;
        }
        
        protected virtual void increaseHitPoints(float points)
        {
            _entity.modifyHitPoints(points);
        }

        protected virtual void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
        {
            // The default only logs a warning, so element hits have no effect unless a subclass
            // overrides this.
            Debug.Log("<color=orange>Advertencia: funcion virtual WordEntityAI.hitWithElement no implementada.</color>");
        }

        protected virtual void hitByUsing(WordEntity tool)
        {
            // By default any tool use destroys the entity by zeroing its hit points.
            _entity.setHitPointsToZero();
        }

        protected virtual void entityHitByElement(WordEntity.Element element)
        {
            // Same default for an element hit on a target spell: hit points go straight to zero.
            _entity.setHitPointsToZero();
        }

        public void hideLifeBar()
        {
            if(_lifeBar != null)
            {
                _lifeBar.show(false);
            }
        }

        /// <summary>
        /// Default refuses the use; subclasses that accept uses override this together with canUse.
        /// </summary>
        public virtual bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null)
        {
            return false;
        }

        public virtual void playerProcessingCompleted()
        {

        }

        public virtual void setInputMovement(float horizontal, float vertical)
        {

        }

        public virtual void setInputAction(int rewiredAction, bool valueBool, float valueFloat)
        {

        }

        public virtual void setInputPosition(Vector3 position, int displacementSign)
        {
            
        }

        //No tiene que hacer nada el artefacto
        public virtual void artifactStand()
        {

        }

        public virtual bool canUse(int useIndex)
        {
            return false;
        }

        public virtual void teleported(int destinationIndex)
        {
            Debug.Log("<color=red>funcion virtual WordEntityAI.teleported no implementada.</color>");
        }

        

        /// <summary>
        /// Repeats the registration done in Awake, so handlers can be bound again after Awake, for
        /// example once the entity's type has been set.
        /// </summary>
        public virtual void updateEventHandlers()
        {
            if(_entity.type == WordEntity.Type.AUTONOMOUS_ENTITY)
            {
                AutonomousEntity autonomous = _entity.ToAutonomousEntity();
                autonomous.registerEventHandlers(hitWithElement, increaseHitPoints, hitByUsing);
            }
            else if(_entity.type == WordEntity.Type.TARGET_SPELL)
            {
                Magic magic = _entity.ToMagic();
                magic.initializeEventHandlers(hitByUsing, entityHitByElement);
            }
        }

        /// <summary>
        /// These casts throw InvalidCastException when this AI is not of the requested subclass.
        /// </summary>
        public FSMBasedAI ToFSMBasedAI()
        {
            return (FSMBasedAI)this;
        }

        public ItemAI ToItemAI()
        {
            return (ItemAI)this;
        }

        public ArtifactAI ToArtifactAI()
        {
            return (ArtifactAI)this;
        }
    }
}
