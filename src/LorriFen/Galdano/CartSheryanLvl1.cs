/*
 * Drives the level's minecart artifact: its use-state flow, wheel spinning from player input, and
 * a collector that combines items placed in the cart. A torch and explosives collected in either
 * order are both finalized and replaced by the level's ignited-explosives instance at the cart's
 * pivot. The cart remembers the last collected prefab and instance until a pair completes. Each
 * entity it restyles goes into _instancesChanged, and finalize restores their sorting layer and
 * scale. stopByTowerColumns ends a ride early and keeps the dying animation from finalizing the
 * entity.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    /// <summary>
    /// AI for the minecart artifact in Sheryan level 
    /// </summary>
    public class CartSheryanLvl1 : ArtifactAI
    {
        [SerializeField]
        protected Transform[] _wheels;

        [SerializeField]
        protected float _wheelSpeed;

        [SerializeField]
        protected EntityCollector _entityCollector;

        [SerializeField]
        protected WordEntity _torch;

        [SerializeField]
        protected WordEntity _explosives;

        [SerializeField]
        protected WordEntity _ignitedExplosives;

        [SerializeField]
        protected Transform _objectPivot;

        /// <summary>
        /// Entities whose sorting layer or scale were changed while in the cart; duplicates are
        /// skipped so restartObjectsAspect touches each entity once.
        /// </summary>
        protected List<WordEntity> _instancesChanged = new List<WordEntity>();

        /// <summary>
        /// Player position minus cart position, captured when a use completes.
        /// </summary>
        protected Vector3 _distanceOffset;

        /// <summary>
        /// Prefab (_torch or _explosives) of the item waiting for its partner, or null when nothing
        /// is held.
        /// </summary>
        protected WordEntity _previousEntityCollectedPrefab;

        protected WordEntity _previousInstanceCollected;

        /// <summary>
        /// Set by stopByTowerColumns; while true, the dying animation does not finalize the entity.
        /// </summary>
        protected bool _stoppedByTowerCollumns;

        protected override void Awake()
        {
            base.Awake();
            _entityCollector.collectActionDelegate = entityCollectorHandler;
        }

        protected override void initializeFSM()
        {
            _statesMachine = new CartMineryFSM(_entity, this, _animations, _sounds);
        }

        public override void initialize()
        {
            base.initialize();
            _previousEntityCollectedPrefab = null;
            _entityCollector.setLevelReference(_entity.word.level);
            _stoppedByTowerCollumns = false;
        }

        /// <summary>
        /// Restores collected items' appearance and cancels pending Invoke calls, including a
        /// queued proposeIdleAfterUsing.
        /// </summary>
        public override void finalize()
        {
            base.finalize();
            restartObjectsAspect();
            CancelInvoke();
            _stoppedByTowerCollumns = false;
        }

        /// <summary>
        /// Flags completion before starting manipulation so startUseFinalized can choose
        /// USE_COMPLETED over USE_FAILED.
        /// </summary>
        public override void playerProcessingCompleted()
        {
            _playerCompletedUse = true;
            _entity.ToArtifact().startArtifactManipulation();
        }

        public override void startUseFinalized()
        {
            Debug.Log("use start completed: " + currentState);
            // Ignores the call unless the machine is still in USE_START, so a repeated use_start
            // event cannot propose a second outcome.
            if (currentState != WordEntityState.USE_START)
            {
                return;
            }
            if (_playerCompletedUse)
            {
                _distanceOffset = _player.transform.position - transform.position;
                proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
                _usingEndedHandler(_currentUseIndex);
                
            } else
            {
                proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
            }
            // The flag is cleared on both paths so the next use starts out failed unless the
            // player completes it again. Idle is proposed 0.5 s later in either case.
            _playerCompletedUse = false;
            Invoke("proposeIdleAfterUsing", 0.5f);
        }

        protected virtual void proposeIdleAfterUsing()
        {
            proposeNextState(WordEntityState.IDLE, currentSubStateId);
        }

        protected override void animationCompletedEvent(string animationName)
        {
            Debug.Log("<color=orange>animationCompletedEvent: </color>" + animationName);
            switch (animationName)
            {
                case "appear":
                case "use_completed":
                case "use_failed":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);
                    break;
                case "use_start":
                    startUseFinalized();
                    break;
                case "attack":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);
                    break;
                case "dying":
                    // When the cart was stopped by tower columns, the entity is left alive after
                    // dying.
                    if (!_stoppedByTowerCollumns)
                    {
                        finalizeAfterDying();
                    }
                    break;
            }
        }

        /// <summary>
        /// Only acts during USE_START; the wheels turn by -sign × _wheelSpeed × deltaTime degrees
        /// on z. For example, with speed 360, sign 1 and deltaTime 0.02, each wheel turns -7.2
        /// degrees.
        /// </summary>
        public override void setInputPosition(Vector3 position, int displacementSign)
        {
            if (_statesMachine.currentState != WordEntityState.USE_START)
            {
                return;
            }
            for (int i = 0; i < _wheels.Length; i++)
            {
                _wheels[i].Rotate(0, 0, -1 * displacementSign * _wheelSpeed * Time.deltaTime);
            }
        }

        public void showCartMovingShort()
        {
            _animations.animator.Play("Minecart_moving_short");
        }

        /// <summary>
        /// The three branches are checked in order: torch, explosives, ignited explosives; anything
        /// else is finalized at once. A second torch while a torch is held takes over the held
        /// reference, and the first stays where it was placed. The same holds for explosives.
        /// </summary>
        private void entityCollectorHandler(WordEntity entityCollected)
        {
            if (_entity.level.levelsManager.instanceIsFromPrefab(entityCollected, _torch))
            {
                // A torch arriving while explosives are held completes the pair: both are
                // finalized and the ignited version is brought in.
                if (_previousEntityCollectedPrefab == _explosives)
                {
                    _previousInstanceCollected.finalize();
                    entityCollected.finalize();
                    activateIgnitedExplosives();
                    _previousEntityCollectedPrefab = null;
                }
                else
                {
                    _previousEntityCollectedPrefab = _torch;
                    _previousInstanceCollected = entityCollected;
                    entityCollected.enabled = false;
                    // The torch is tilted to 196 degrees, moved to the pivot and put on the
                    // Default sorting layer while it sits in the cart.
                    entityCollected.transform.localEulerAngles = new Vector3(0, 0, 196f);
                    entityCollected.transform.position = _objectPivot.position;
                    entityCollected.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                    if (!_instancesChanged.Contains(entityCollected))
                    {
                        _instancesChanged.Add(entityCollected);
                    }
                }
            }
            else if (_entity.level.levelsManager.instanceIsFromPrefab(entityCollected, _explosives))
            {

                if (_previousEntityCollectedPrefab == _torch)
                {
                    _previousInstanceCollected.finalize();
                    entityCollected.finalize();
                    activateIgnitedExplosives();
                    _previousEntityCollectedPrefab = null;
                }
                else
                {
                    _previousEntityCollectedPrefab = _explosives;
                    _previousInstanceCollected = entityCollected;
                    entityCollected.transform.localEulerAngles = Vector3.zero;
                    entityCollected.transform.position = _objectPivot.position;
                    entityCollected.enabled = false;
                    entityCollected.transform.localEulerAngles = new Vector3(0, 0, 0);
                    entityCollected.GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                    // Explosives are scaled to 1.5 while in the cart; restartObjectsAspect resets
                    // them to 1.
                    entityCollected.GetComponent<SpriteRenderer>().transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                    if (!_instancesChanged.Contains(entityCollected))
                    {
                        _instancesChanged.Add(entityCollected);
                    }
                }
            }
            else if (_entity.level.levelsManager.instanceIsFromPrefab(entityCollected, _ignitedExplosives))
            {
                // An ignited charge collected directly finalizes any half-formed pair. It also
                // clears both memory fields, so no pairing continues across it.
                if (_previousInstanceCollected != null)
                {
                    _previousInstanceCollected.finalize();
                }
                entityCollected.enabled = false;
                entityCollected.transform.localEulerAngles = new Vector3(0, 0, 180f);
                entityCollected.transform.position = _objectPivot.position;
                // Ignited explosives keep their sprite on the first child of the child Animator,
                // so the layer and scale changes go there.
                entityCollected.GetComponentInChildren<Animator>().transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                entityCollected.GetComponentInChildren<Animator>().transform.GetChild(0).localScale = new Vector3(1.5f, 1.5f, 1.5f);
                _previousInstanceCollected = null;
                _previousEntityCollectedPrefab = null;
                if (!_instancesChanged.Contains(entityCollected))
                {
                    _instancesChanged.Add(entityCollected);
                }
            }
            else
            {
                entityCollected.finalize();
            }
        }

        void activateIgnitedExplosives()
        {
            // Uses the first registered instance of the ignited-explosives prefab and does nothing
            // when there is none. It is initialized only if needed, then parented to the cart at
            // the pivot.
            List<WordEntity> instances = _entity.level.levelsManager.getEntityReferencesByPrefab(_ignitedExplosives);
            if (instances.Count > 0)
            {
                WordEntity entityActivated = instances[0];
                if (!entityActivated.initialized)
                {
                    entityActivated.initialize(string.Empty);
                }
                entityActivated.transform.localScale = new Vector3(100f,100f,100f);
                entityActivated.transform.parent = transform;
                entityActivated.transform.localEulerAngles = Vector3.zero;
                entityActivated.enabled = false;
                entityActivated.transform.position = _objectPivot.position;
                entityActivated.GetComponentInChildren<Animator>().transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "Default";
                entityActivated.GetComponentInChildren<Animator>().transform.GetChild(0).localScale = new Vector3(1.5f, 1.5f, 1.5f);
                // Clearing the held instance lets the next torch or explosive start a new pair.
                // The remembered prefab is reset by the caller after combining.
                _previousInstanceCollected = null;
                if (!_instancesChanged.Contains(entityActivated))
                {
                    _instancesChanged.Add(entityActivated);
                }
            }
        }

        /// <summary>
        /// Stops a riding player's minecart and disables sensors only when the player has a
        /// minecart component. The completed and idle states are proposed either way. The flag set
        /// here suppresses finalizing on the dying animation.
        /// </summary>
        public void stopByTowerColumns()
        {
            Debug.Log("<color=red>EL CARRO SE DETIENE: stopByMineralVein</color>");
            PlayerMinecart playerMinecart = _player.toPlayerMineCart();
            if (playerMinecart != null)
            {
                playerMinecart.stopPlayerMinecartInPosition(true);
                _entity.enableSensors(false);
            }
            proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
            proposeNextState(WordEntityState.IDLE, currentSubStateId);
            _stoppedByTowerCollumns = true;
        }

        /// <summary>
        /// Moves each changed entity back to the Player sorting layer and scales explosives and
        /// ignited-explosives sprites to 1. The list is then cleared, so the next ride starts
        /// empty.
        /// </summary>
        private void restartObjectsAspect()
        {
            for (int i = 0; i < _instancesChanged.Count; i++)
            {
                if (_entity.level.levelsManager.instanceIsFromPrefab(_instancesChanged[i], _torch))
                {
                    _instancesChanged[i].GetComponent<SpriteRenderer>().sortingLayerName = "Player";
                }
                else if (_entity.level.levelsManager.instanceIsFromPrefab(_instancesChanged[i], _explosives))
                {
                    _instancesChanged[i].GetComponent<SpriteRenderer>().sortingLayerName = "Player";
                    _instancesChanged[i].GetComponent<SpriteRenderer>().transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else if (_entity.level.levelsManager.instanceIsFromPrefab(_instancesChanged[i], _ignitedExplosives))
                {
                    _instancesChanged[i].GetComponentInChildren<Animator>().transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "Player";
                    _instancesChanged[i].GetComponentInChildren<Animator>().transform.GetChild(0).localScale = new Vector3(1f, 1f, 1f);
                }
            }
            _instancesChanged.Clear();
        }

        private void finalizeAfterDying()
        {
            _entity.finalize();
        }
    }
}
