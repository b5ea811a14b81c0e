/*
 * Runs a level object that the player can use, or can take control of, depending on its subtype.
 * Sensors report when an object tagged "Activator" enters or leaves, and the artifact registers or
 * unregisters itself with the player, together with its action zone. To use it,
 * resolveUsingRequirement picks a usingData entry that matches the player's hand equipment, and
 * the AI checks it and starts the use. The returned ArtifactPlayerUsageData tells the player which
 * animation, time, button and usage mode to apply. When the AI reports that a use ended, a usable
 * artifact gives that entry's result to the player, while a manipulable one relays input to the AI
 * until the button is released.
 */
using UnityEngine;
using System;

namespace LorriFen.Galdano
{
    public class Artifact : Summon
    {
        /// <summary>
        /// USABLE artifacts give a reward when a use ends. MANIPULABLE ones skip reward setup and
        /// end their manipulation when the action button is released.
        /// </summary>
        public enum Subtype { USABLE, MANIPULABLE };
        /// <summary>
        /// Sets which way the player must face while using the artifact. setPlayerFlip turns the
        /// player when their facing does not match.
        /// </summary>
        public enum PlayerFlip { BOTH, ONLY_LEFT, ONLY_RIGHT }
        public enum ActivationButton { Action, Aim_Trigger }
        
        [SerializeField]
        protected Subtype _subtype;

        /// <summary>
        /// These are the possible ways to use the artifact. Order matters, because
        /// resolveUsingRequirement returns the first entry that matches.
        /// </summary>
        [SerializeField]
        protected ArtifactUsingData[] _usingData;

        [SerializeField]
        protected PlayerFlip _playerFlip;

        [SerializeField]
        protected ActionZones _actionZone;

        [SerializeField]
        protected bool _receiveDamage;

        protected Action<WordEntity> _destroyByUsing;
        protected Action<float, WordEntity.Element> _reduceHitPoints;
        protected Action<float> _increaseHitPoints;
        /// <summary>
        /// Holds the sensor index last entered by an Activator, which is passed to the AI when a
        /// use starts.
        /// </summary>
        protected int _lastRegisteredActivator;
        protected bool _inSniperMode;
        /// <summary>
        /// A value of -1 means no use has started since the last initialize. It is updated only
        /// when a use succeeds.
        /// </summary>
        protected int _lastUsingID = -1;
        
        /// <summary>
        /// Requires a WordEntityAI that can be converted to ArtifactAI. Each sensor's array index
        /// becomes its id, and that id comes back as colliderId in sensorTrigged.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _ai = GetComponent<WordEntityAI>();
            _ai.ToArtifactAI().registerEventsHandler(usingEndedHandler);

            for (int i = 0; i < _sensor.Length; i++)
            {
                _sensor[i].registerID(i);
                _sensor[i].triggerEventHandler = sensorTrigged;
            }
        }

        public override void setLevelReferences(WordsLevel level, Word word)
        {
            base.setLevelReferences(level, word);

            // Manipulable artifacts return here, so their result entities never receive level
            // references.
            if (_subtype == Subtype.MANIPULABLE)
                return;

            for (int i = 0; i < _usingData.Length; i++)
            {
                if (_usingData[i].result != null)
                    _usingData[i].result.setLevelReferences(level, word);
            }
        }

        public void registerEventHandlers(Action<float, WordEntity.Element, WordEntity> hitWithElement, Action<float> increaseHP)
        {
            _hitWithElement = hitWithElement;
            _increaseHitPoints = increaseHP;
        }

        /// <summary>
        /// The type is forced to ARTIFACT after the base setup runs. The per-use state and every
        /// entry's step counter are reset so that a restarted artifact starts fresh.
        /// </summary>
        public override void initialize(Vector3 position, string instanceParameters = "")
        {
            base.initialize(position, instanceParameters);
            _type = WordEntity.Type.ARTIFACT;
            _lastUsingID = -1;
            _inSniperMode = false;

            for (int i = 0; i < _usingData.Length; i++)
                _usingData[i].initialize();

            if (_ai != null)
                _ai.initialize();
        }

        public override void finalize()
        {
            base.finalize();

            if (_ai != null)
                _ai.finalize();
        }

        /// <summary>
        /// Does nothing if the artifact was never initialized. Otherwise it finalizes and, when
        /// _initializeOnRestart is set, initializes again at the stored appear position with the
        /// default instance parameters.
        /// </summary>
        public override void restart()
        {
            if (!_initialized)
                return;

            finalize();

            if (_initializeOnRestart)
                initialize(_appearPosition);
        }

        /// <summary>
        /// Only objects tagged "Activator" count, and isTrigger is not read. Entering registers the
        /// sensor that fired. Any exit, from any sensor, disables the player's artifact.
        /// </summary>
        private void sensorTrigged(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            if (hitObject.tag != "Activator")
                return;

            if (onEnter)
            {
                _player.setArtifact(this, _actionZone);
                _lastRegisteredActivator = colliderId;
            }
            else
                _player.disableArtifact();
        }

        /// <summary>
        /// Returns false without asking the AI when no usingData entry matches the equipment.
        /// </summary>
        public virtual bool canUse(HandEquipment playerHandEquipment)
        {
            int usingID = resolveUsingRequirement(playerHandEquipment);

            if (usingID == -1)
                return false;
            
            return _ai.canUse(usingID);
        }

        /// <summary>
        /// Has three outcomes. It returns null when no entry matches. It returns success data with
        /// the entry's animation, time and usage settings when the AI accepts. It returns failure
        /// data with the fail animation, zero time, PROCESSING and 0 steps when the AI refuses.
        /// </summary>
        public virtual ArtifactPlayerUsageData use(Player user, HandEquipment playerHandEquipment)
        {
            int usingID = resolveUsingRequirement(playerHandEquipment);

            if (usingID == -1)
            {
                Debug.Log("<color=blue>El Player no reune los requisitos para usar el Artifact: " + gameObject.name + " </color>");
                return null;
            }

            if (_ai.canUse(usingID))
            {
                // Turns the player before the AI starts the use, so the use begins with the
                // required facing.
                setPlayerFlip();
                _ai.startUse(user, usingID, _lastRegisteredActivator, playerHandEquipment);
                _lastUsingID = usingID;

                return new ArtifactPlayerUsageData(true, _usingData[usingID].playerAnimations.usingAnimation, _usingData[usingID].usingTime, _usingData[usingID].activationButton, 
                    usingID, _usingData[usingID].usageType, _usingData[usingID].usageSteps);
            }
            else
            {
                Debug.Log("<color=blue>El Player no puede usar el Artifact " + gameObject.name + " por validacion con la ArtifactAI.</color>");
                return new ArtifactPlayerUsageData(false, _usingData[usingID].playerAnimations.failAnimation, 0f, _usingData[usingID].activationButton, 
                    usingID, ArtifactUsingData.UsageType.PROCESSING, 0);
            }
        }

        /// <summary>
        /// Finaliza el proceso de uso del artefacto que realiza el player.
        /// </summary>
        public virtual void finalizedPlayerProcess()
        {
            _ai.playerProcessingCompleted();
        }

        /// <summary>
        /// Called by the AI when a use ends. Only USABLE artifacts give a reward here.
        /// </summary>
        protected virtual void usingEndedHandler(int usingID)
        {
            if (_subtype == Subtype.USABLE)
            {
                giveRewardAfterUsing(usingID);
            }
        }

        /// <summary>
        /// Does nothing when the entry has no result. Otherwise it passes the configured result
        /// entity, the same reference stored in usingData, to giveRewardToPlayer.
        /// </summary>
        public virtual void giveRewardAfterUsing(int usingID)
        {
            if (_usingData[usingID].result == null)
                return;

            WordEntity instanceResult = _usingData[usingID].result;
            giveRewardToPlayer(instanceResult);
        }

        public virtual void startArtifactManipulation()
        {
            _player.startAtifactManipulation();
        }

        /// <summary>
        /// Checks the entries in order. An entry with no requirement matches at once. Otherwise the
        /// level manager's registered instances of the required prefab must contain the held
        /// equipment. For example, with entry 0 needing a sword and entry 1 needing nothing,
        /// holding the sword gives 0 and holding anything else gives 1. An entry whose required
        /// prefab has no instances is logged and skipped. If nothing matches, the result is -1.
        /// </summary>
        protected int resolveUsingRequirement(HandEquipment playerHandEquipment)
        {
            for (int i = 0; i < _usingData.Length; i++)
            {
                if (_usingData[i].required == null)
                    return i;
                
                var requiredEntities = _word.level.levelsManager.getEntityReferencesByPrefab(_usingData[i].required);

                if (requiredEntities == null)
                {
                    Debug.Log("<color=red>Error en Artifact.resolveUsingRequirement: no se encontro una instancia de la entidad requerida para el usingID: " + i + "</color>");
                    continue;
                }

                if (requiredEntities.Contains(playerHandEquipment))
                    return i;
            }

            Debug.Log("<color=blue>Artifact.resolveUsingRequirement: no se encontro un using para el artefacto.</color>");
            return -1;
        }

        private void setPlayerFlip()
        {
            if (_playerFlip == PlayerFlip.BOTH)
                return;

            // Flips the player only when ONLY_RIGHT meets a flip of -1, or when ONLY_LEFT meets a
            // flip of 1.
            if (_playerFlip == PlayerFlip.ONLY_RIGHT && _player.getFlip() == -1 ||
                _playerFlip == PlayerFlip.ONLY_LEFT && _player.getFlip() == 1)
                _player.setFlip();
        }

        /// <summary>
        /// This method and the three after it pass player input and position straight to the AI
        /// while the artifact is being manipulated.
        /// </summary>
        public void setInputMovement(float horizontal, float vertical)
        {
            _ai.setInputMovement(horizontal, vertical);
        }

        public void setInputAction(int rewiredAction, bool valueBool, float valueFloat)
        {
            _ai.setInputAction(rewiredAction, valueBool, valueFloat);
        }

        public void setInputPosition(Vector3 playerPosition, int displacementSign)
        {
            _ai.setInputPosition(playerPosition, displacementSign);
        }

        public void artifactStand()
        {
            _ai.artifactStand();
        }

        /// <summary>
        /// Acts only for manipulable artifacts. It ends the player's manipulation first and then
        /// tells the ArtifactAI to finalize the use.
        /// </summary>
        public void releaseActionButton(Artifact.ActivationButton button)
        {
            if (subtype == Artifact.Subtype.MANIPULABLE)
            {
                Debug.Log("releaseActionButton");
                _player.endArtifactManipulation();
                (_ai as ArtifactAI).startUseFinalized();
            }
        }

        public Vector3 appearPosition
        {
            get { return _appearPosition; }
        }

        public string instanceParameters
        {
            get { return _instanceParameters; }
        }

        public Subtype subtype
        {
            get { return _subtype; }
        }

        public bool inSniperMode
        {
            get { return _inSniperMode; }
        }

        public ArtifactUsingData[] usingData
        {
            get { return _usingData; }
        }

        public bool isUsable
        {
            get { return _subtype == Subtype.USABLE; }
        }

        public bool isManipulable
        {
            get { return _subtype == Subtype.MANIPULABLE; }
        }

        public int lastUsingID
        {
            get { return _lastUsingID; }
        }

        public ActionZones actionZone
        {
            get { return _actionZone; }
        }

        public bool receiveDamage
        {
            get { return _receiveDamage; }
        }
    }


    /// <summary>
    /// Describes one way to use an artifact. A null required means no equipment is needed, and
    /// result is the entity given as a reward. currentUsingSteps is a working counter that is reset
    /// to usageSteps on each initialize.
    /// </summary>
    [Serializable]
    public class ArtifactUsingData
    {
        public WordEntity required;
        public WordEntity result;
        public float usingTime;
        public Artifact.ActivationButton activationButton;
        public PlayerCustomAnimationData playerAnimations;
        public UsageType usageType;
        public int usageSteps;
        public int currentUsingSteps;

        public enum UsageType { PROCESSING, STEPS }

        public void initialize()
        {
            currentUsingSteps = usageSteps;
        }
    }
}
