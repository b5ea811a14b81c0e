/*
 * Holds the shared state of the player character as a Unity component: dozens of protected flags
 * for movement, combat, death and context actions, mostly exposed through plain get/set
 * properties, plus virtual hooks that are empty or minimal here so subclasses supply the
 * behaviour. The base class does a few concrete jobs itself. Each frame in a words level it shows
 * or hides the use tutorial based on the danger word, the hand item and which way the player
 * faces. It raises rebirth and death events, and it listens to the pause menu from Awake until
 * OnDestroy. It can briefly hide the particles on hand items, and it writes health, speed, jump
 * power, position and two flags to a JSON fragment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Outside code reads and writes state through the properties, while subclasses override the
    /// empty hooks and write the protected fields directly; the toPlayerMineCart, toPlayerBase and
    /// toPlayerTailor helpers give access to subclass members.
    /// </summary>
    public class Player:MonoBehaviour
    {
        /// <summary>
        /// Starting value of _speed; changeSpeed overrides and the speed setter can move _speed
        /// away from it, and data() saves the current _speed, not this constant.
        /// </summary>
        public const float NORMAL_SPEED = 500;
        protected float _speed = NORMAL_SPEED;
        protected float _inputX;
        protected float _inputY;
        protected int _currentLine;
        /// <summary>
        /// Saved by data() under the key JUMP_POWER; it is an instance field rather than a const,
        /// so each instance can hold its own value.
        /// </summary>
        protected int JUMP_POWER = 600;
        protected Control _control;
        protected bool _canDown = true;
        protected bool _canFlip = true;
        protected bool _modeTown;
        protected bool _isLoadedAwake;
        protected bool _canIdle = true;
        protected bool _canDash = true;
        protected bool _isGrounded = true;
        protected bool _canAttack = true;
        protected bool _canDamage = true;
        protected const int INITIAL_HEALTH = 12;
        /// <summary>
        /// Starts at INITIAL_HEALTH (12); isLive reads true only while this stays above 0, so a
        /// health of 0 or any negative value counts as not alive there.
        /// </summary>
        protected int _health = INITIAL_HEALTH;
        protected float _sentToMoveStair = 1f;

        /// <summary>
        /// blockMovement sets exactly one of _lockLeft and _lockRight from the facing direction;
        /// nothing in this class writes _lockUp or _lockDown.
        /// </summary>
        protected bool _lockUp = false;
        protected bool _lockDown = false;
        protected bool _lockLeft = false;
        protected bool _lockRight = false;
        protected bool _init = false;
        protected bool _isTrapFall = false;
        protected bool _isIdle = false;
        protected bool _isIdleUp;
        protected bool _isRun = false;
        protected bool _canJump = false;
        protected bool _isAttack2 = false;
        protected bool _isThrow = false;
        /// <summary>
        /// True when facing left; showTutorialUseInWordsLevel and blockMovement use it to decide
        /// which side is in front of the player.
        /// </summary>
        protected bool _isLeft = false;
        protected bool _isWalk = false;
        protected bool _isFailed = false;
        protected bool _isCover = false;
        protected bool _canMove = false;
        protected bool _isDead;
        protected bool _isJump = false;
        protected bool _isDown = false;
        protected bool _isDashing = false;
        protected bool _isUsing = false;
        protected bool _isAppear = false;
        protected bool _isRespawn = false;
        protected bool _isDying = false;
        protected bool _isRebirth = false;
        protected bool _isAttack = false;
        protected bool _isDamage = false;
        protected bool _isAttack3 = false;
        protected bool _isFalling = false;
        protected bool _doingAction = false;
        protected bool _isPlatform;
        protected bool _isMounting;
        protected bool _inZoomMode;
        protected bool _isCutScene;
        protected bool _getFirstDown = false; //this variable is true when the first down in combo attack has been complete, so you can't enter at combo with 2 attack.
        protected bool _inWordsLevel;
        protected bool _isAttackHand;
        protected bool _isChangedSpeed;
        protected bool _isFallingObstacle;
        protected bool _canStartTargetMode;
        protected bool _showingProcessButton;
        protected bool _inCustomAttackAnimation;  // for use custom attack animation, only set from another instance (Ex: PlayerDefoliate)
        protected bool _inCustomUpAttack;  //for use custom attributes for state Up in the combo attack, only set from another instance (Ex: PlayerBase)
        protected bool _stopMovementSquareProcess; // when is true, this block the manual movement after end the square process
        protected bool _mixInputMovement = false; // when is true, this mix the inputs for up and down
        protected bool _isInConversation;

        protected bool _isMovingLeft;
        protected bool _isMovingRight;
        protected bool _isActiveMovement;
        protected bool _downPressCompleted;
        protected bool _isPaused;
        protected string _customAnimationName;
        protected LifeBar2 _lifeBar2;

        public LifeBarSprites lifeBar;

        /// <summary>
        /// Set _overWord and _overDanger through their properties when the tutorial handlers must
        /// hear of the change; assigning the fields directly skips the handlers.
        /// </summary>
        protected Word _overWord;
        protected Word _overDanger;
        protected Word _lastWordOver;
        /// <summary>
        /// These three handlers are public fields and can be null; the overDanger and overWord
        /// setters call theirs, checking for null first.
        /// </summary>
        public System.Action<Word> _overDangerHandler;
        public System.Action<Word> _overWordHandler;
        public System.Action<Word> _wordTakenHandler;

        /// <summary>
        /// Parameterless events fired through the launch methods below; deathStartEvent is also
        /// fired by killHimself.
        /// </summary>
        public event playerEventDelegate rebirthStartEvent;
        public event playerEventDelegate rebirthEndEvent;
        public event playerEventDelegate deathStartEvent;
        public event playerEventDelegate deathEndEvent;

        public GameObject hand;
        protected Rigidbody2D _rigi;
        protected ProcessButtons _processButtons;
        protected SniperMode _sniperMode;
        public PlayerTutorialDetector tutorialDetector;

        public TextLifeBar nameLifeBar;

        protected Animator oi;
        protected WordsLevelsManager _levelsManager;

        protected Magic _currentMagic;
        protected Mount _currentMount;
        protected Collider2D _physicCollider;
        protected HandCollision _handCollision;    
        protected StateManager _animationManager;
        protected DetectCollision _detectCollision;

        /// <summary>
        /// Together with _currentMount and _currentHandItem, released by finalizeCurrentEntities;
        /// only the hand item and the mount get finalize called on them there.
        /// </summary>
        protected Artifact _currentArtifact;
        protected HandEquipment _currentHandItem;
        protected WordEntity.Element _currentTypeDamage;

        protected ScenaryEntity _currentScenaryEntity;
        protected PlayerGrab _grapComponent;
        protected PlayerLaid _laidComponent;

        //for player sounds
        protected SoundControllerPlayer _soundComponent;
        /// <summary>
        /// Fetched from this GameObject by unMute when nothing has assigned it yet through
        /// soundControllerEntity.
        /// </summary>
        protected WordEntitySounds _soundControllerEntity;

        //for context manipulation
        protected bool _inActionZone;
        protected ActionZones _currentActionZone;
        protected System.Func<bool> _actionDelegate;

        public typeOfStep currentTypeOfStep;

        /// <summary>
        /// Looks up WordEntitySounds on first use and caches it in _soundControllerEntity, so later
        /// calls skip the GetComponent lookup; it then clears the mute on that component.
        /// </summary>
        public void unMute()
        {

            if (_soundControllerEntity == null)
            {
                _soundControllerEntity = GetComponent<WordEntitySounds>();
            }

            _soundControllerEntity.mute(false);
        }

        /// <summary>
        /// The tutorial check runs every frame but only while inWordsLevel is true; outside words
        /// levels the tutorial keeps whatever state it had.
        /// </summary>
        protected void Update()
        {
            if (_inWordsLevel)
            {
                showTutorialUseInWordsLevel();
            }
        }

        /// <summary>
        /// Dying hides the tutorial at once. Otherwise it shows only when a danger word is set, the
        /// held item can be used on it and the player faces it; in every other case it is hidden
        /// unless the player is inside an action zone.
        /// </summary>
        private void showTutorialUseInWordsLevel()
        {
            // Checked first so a dying player loses the tutorial even inside an action zone.
            if (_isDying)
            {
                tutorialDetector.tutorialF(false);
                return;
            }
            if (_overDanger != null)
            {
                // With no hand item, or one whose canActivateUse rejects this danger, control
                // falls to the hide branch below.
                if (_currentHandItem != null && _currentHandItem.canActivateUse(_overDanger))
                {
                    // Facing test: with the player at x = 2 and the danger at x = 5, facing right
                    // (_isLeft false) passes and facing left fails; at equal x neither side
                    // matches, so it counts as not facing.
                    if ((this.transform.position.x < _overDanger.position.x && !_isLeft) || (this.transform.position.x > _overDanger.position.x && _isLeft))
                    {
                        if (_overDanger.entitiesData[0] != null && _overDanger.entitiesData[0].entity != null)
                        {
                            // For these two entity names the method returns without calling
                            // tutorialF, so the tutorial keeps its previous state instead of being
                            // shown.
                            if (_overDanger.entitiesData[0].entity.name == "door(Clone)" || _overDanger.entitiesData[0].entity.name == "Hole(Clone)")
                            {
                                return;
                            }
                        }
                        tutorialDetector.tutorialF(true);

                    }
                    else if (!_inActionZone)
                    {
                        tutorialDetector.tutorialF(false);
                    }
                }
                else if (!_inActionZone)
                {
                    tutorialDetector.tutorialF(false);
                }
            }
            else if (!_inActionZone)
            {
                tutorialDetector.tutorialF(false);
            }
        }

        public virtual void finalice(){}
        public virtual void showDrowned(){}
        public virtual void setFlip(){}
        public virtual void showIdle(){}
        public virtual void showRun(){}
        public virtual void showJump(string message = ""){}
        public virtual void restart(){}
        public virtual void showCover(){}
        public virtual void throwItem(){}
        /// <summary>
        /// Locks movement toward the side the player faces and frees the other side: facing left
        /// sets lockLeft true and lockRight false, facing right the reverse.
        /// </summary>
        public virtual void blockMovement()
        {
            if (_isLeft)
            {
                _lockLeft = true;
                _lockRight = false;
            }else{
                _lockLeft = false;
                _lockRight = true;
            }

            Debug.Log("Player.blockMovement LockLeft: "+_lockLeft);
            Debug.Log("Player.blockMovement LockRight: "+_lockRight);

        }

        public virtual void showRebirth(){}
        public virtual void resetAttack(){}
        public virtual void activateWord(){}
        public virtual void resetCollision(){}
        public virtual void showCannonIdle(){}
        public virtual void activeMovement(bool move){}
        public virtual void setPause(bool value){}

        /// <summary>
        /// Releases held entities in a fixed order: the hand item is finalized and dropped and
        /// target mode disabled, then the mount is finalized and mounting cleared, then the
        /// artifact reference is dropped.
        /// </summary>
        public virtual void finalizeCurrentEntities()
        {
            if (_currentHandItem != null)
            {
                _currentHandItem.finalize();
                _currentHandItem = null;
                _canStartTargetMode = false;
            }
            if (_currentMount != null)
            {
                _currentMount.finalize();
                _currentMount = null;
                _isMounting = false;
            }
            // The artifact is only forgotten here, not finalized, and the action zone goes back to
            // NONE only when an artifact was held.
            if (_currentArtifact != null)
            {
                _currentArtifact = null;
                _currentActionZone = ActionZones.NONE;
            }
        }

        public virtual void showCannonUsing(){}
        public virtual void discardHandItem(){}
        public virtual void discardHandItemWithoutFinalize(){}
        public virtual void playerDeathByBoss(){}
        public virtual void startConversation(){}

        public virtual void customAttackTrigger(){}
        public virtual void finalizeDoingAction(){}
        public virtual void cancelProccessDown(){}

        public virtual void startTrapFall(){}
        public virtual void cancelDash(){}

        public virtual int getFlip(){return 0;}
        public virtual void setCanMove(bool value){}
        public virtual void activateSniper(bool value){}


		public virtual void endConversation(bool value){}
        public virtual void changeSpeed(float newSpeed){}

        /// <summary>
        /// Each launch method checks its event for null, so raising it with no subscribers does
        /// nothing.
        /// </summary>
        public void launchRebirthStartEvent()
        {
            if (rebirthStartEvent != null)
            {
                rebirthStartEvent();
            }
        }

        public void launchRebirthEndEvent()
        {
            if (rebirthEndEvent != null)
            {
                rebirthEndEvent();
            }
        }

        public void launchDeathStartEvent()
        {
            if (deathStartEvent != null)
            {
                deathStartEvent();
            }

        }

        /// <summary>
        /// Notifies GeneralInformation first, when its instance exists, and only then fires
        /// deathEndEvent, so subscribers run after the global death call.
        /// </summary>
        public void launchDeathEndEvent()
        {
            if (GeneralInformation.instance != null)
            {
                GeneralInformation.instance.diePlayer();
            }

            if (deathEndEvent != null)
            {
                deathEndEvent();
            }
        }
        public virtual void showDying(bool showAnim = true){}

        public virtual bool canStartSniperMode(){return false;}
        public virtual void putItemInHand(HandEquipment handEquipment){}

        public virtual void setTutorialWordsHandlers(System.Action<Word> overDangerHandler, System.Action<Word> overWordHandler, System.Action<Word> wordTakenHandler){}

        /// <summary>
        /// The setter calls _overDangerHandler with the new value on every assignment, including
        /// null and repeated values; showTutorialUseInWordsLevel reads the field each frame.
        /// </summary>
        public Word overDanger
        {
            get
            {
                return _overDanger;
            }
            set{
                _overDanger = value;
                if(_overDangerHandler != null)
                    _overDangerHandler(value);
            }
        }

        public bool downPressCompleted
        {
            get
            {
                return this._downPressCompleted;
            }
            set
            {
                this._downPressCompleted = value;
            }
        }
        public bool showingProcessButton
        {
            get
            {
                return _showingProcessButton;
            }
            set{
                _showingProcessButton = value;
            }
        }

        public virtual void activateActionZone(){}

        public virtual void completedRebirth(string name){}
        public virtual void startAtifactManipulation(){}
        public virtual void endArtifactManipulation(){}
        public virtual void startEntityPickerProcessing(){}

        /// <summary>
        /// Activates or deactivates the GameObject holding oi, so every component on that object is
        /// switched along with it.
        /// </summary>
        public void activeAnimator(bool show)
        {
            oi.gameObject.SetActive(show);
        }

        /// <summary>
        /// Each of these casts returns null when this player is not of the requested subclass, so
        /// callers must check the result.
        /// </summary>
        public PlayerMinecart toPlayerMineCart()
        {
            return this as PlayerMinecart;
        }

        public PlayerBase toPlayerBase()
        {
            return this as PlayerBase;
        }

        public PlayerTailor toPlayerTailor()
        {
            return this as PlayerTailor;
        }

        /// <summary>
        /// StartCoroutine with a string finds the private hideParticlesChild iterator by name, so
        /// the string must match the method name exactly.
        /// </summary>
        protected void hideItemsHands()
        {
            StartCoroutine("hideParticlesChild");
        }

        /// <summary>
        /// Scans the hand two levels deep under each child that has HandEquipment: particle systems
        /// directly under the item, or one level further under a non-particle child. Each found
        /// system is marked prewarm and deactivated, and 0.2 seconds later all are reactivated.
        /// </summary>
        private IEnumerator hideParticlesChild()
        {
            List<ParticleSystem> particlesInTheHand = new List<ParticleSystem>();
            ParticleSystem.MainModule tempParticles;

            foreach (Transform child in hand.transform)
            {
                Debug.Log("<color=white>hand of child: " + child.name + "</color>");
                if (child.GetComponent<HandEquipment>())
                {
                    foreach (Transform item in child.transform)
                    {
                        if (item.GetComponent<ParticleSystem>())
                        {
                            Debug.Log("<color=green>hand of childItem : " + item.name + "</color>");
                            // MainModule is a struct, but its setters write through to the
                            // particle system, so changing prewarm on this copy changes the system
                            // itself.
                            tempParticles = item.GetComponent<ParticleSystem>().main;
                            tempParticles.prewarm = true;
                            particlesInTheHand.Add(item.GetComponent<ParticleSystem>());
                            // Deactivation hides the effect; for a looping system, prewarm set
                            // beforehand makes it restart as though it had already run a full
                            // cycle when reactivated.
                            item.gameObject.SetActive(false);
                        }
                        else
                        {
                            foreach (Transform subItem in item)
                            {
                                if (subItem.GetComponent<ParticleSystem>())
                                {
                                    Debug.Log("<color=green>hand of childItem : " + item.name + "</color>");
                                    tempParticles = subItem.GetComponent<ParticleSystem>().main;
                                    tempParticles.prewarm = true;
                                    particlesInTheHand.Add(subItem.GetComponent<ParticleSystem>());
                                    subItem.gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }

            // Deactivation and reactivation straddle this wait, so the particles stay hidden for
            // 0.2 seconds of scaled game time.
            yield return new WaitForSeconds(0.2f);

            // Every collected system comes back active, and prewarm ends false whatever it was
            // before the scan.
            for (int i = 0; i < particlesInTheHand.Count; i++)
            {
                particlesInTheHand[i].gameObject.SetActive(true);
                tempParticles = particlesInTheHand[i].main;
                tempParticles.prewarm = false;
            }
        }

        /// <summary>
        /// Produces a key/value fragment rather than a full JSON object, so the caller must place
        /// it inside enclosing braces; the doubled braces in the format string emit literal ones.
        /// With health 12, speed 500, jump 600 and x = 1.5 it begins "Player": {"health": 12,
        /// "speed": 500, "JUMP_POWER": 600, "positionX": 1.5.
        /// </summary>
        public string data()
        {
            // Read fresh from GlobalValues on each call rather than from a player field, and
            // lowercased like modeTown so it reads as a JSON boolean.
            string canShowQuest = GlobalValues.getBool(ConstValues.CAN_SHOW_QUEST).ToString().ToLower();
            // Placeholders 6 and 7 are swapped relative to the argument order: {7} is canShowQuest
            // and {6} is modeTown. Booleans are lowercased to be valid JSON. Floats are written
            // with the invariant culture, so the decimal separator is always a dot.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "\"Player\": {{\"health\": {0}, \"speed\": {1}, \"JUMP_POWER\": {2}, \"positionX\": {3}, \"positionY\": {4} , \"positionZ\": {5}, \"canShowQuest\": {7}, \"modeTown\": {6}}}",
                _health, _speed, JUMP_POWER, transform.position.x, transform.position.y, transform.position.z, _modeTown.ToString().ToLower(), canShowQuest);
        }

        public bool isMovingRight
        {
            get
            {
                return _isMovingRight;
            }
            set{
                _isMovingRight = value;
            }
        }
        public bool isMovingLeft
        {
            get
            {
                return _isMovingLeft;
            }
            set{
                _isMovingLeft = value;
            }
        }

        public virtual bool isActiveMovement
        {
            get
            {
                return _isActiveMovement;
            }
            set{
                _isActiveMovement = value;
            }
        }
        public bool canMove
        {
            get
            {
                return _canMove;
            }
            set{
                _canMove = value;
            }
        }

        public bool canJump
        {
            get
            {
                return _canJump;
            }
            set{
                _canJump = value;
            }
        }

        public bool isDashing
        {
            get{
                return _isDashing;
            }
            set{
                _isDashing = value;
            }
        }

        public string customAnimationName
        {
            get{
                return _customAnimationName;
            }
            set{
                _customAnimationName = value;
            }
        }

        public bool canDown
        {
            get{
                return _canDown;
            }
            set{
                _canDown = value;
            }
        }

        public Artifact currentArtifact
        {
            get{
                return _currentArtifact;
            }
            set{
                _currentArtifact = value;
            }
        }
        public bool isCover
        {
            get
            {
                return _isCover;
            }
            set{
                _isCover = value;
            }
        }

        public  HandEquipment currentHandItem
        {
            get{
                return _currentHandItem;
            }
            set{
                _currentHandItem = value;
            }
        }

        public bool isGrounded
        {
            get{
                return _isGrounded;
            }
            set
            {
                _isGrounded = value;
            }
        }

        public bool isDying
        {
            get{
                return _isDying;
            }
            set
            {
                _isDying = value;
            }
        }

        public DetectCollision detectCollision
        {
            get{
                return _detectCollision;
            }
        }
        public bool isCutScene
        {
            get
            {
                return _isCutScene;
            }
            set{
                _isCutScene = value;
            }
        }

        /// <summary>
        /// Reads and writes the same _canMove field as canMove, so the two properties are
        /// interchangeable.
        /// </summary>
        public bool onlyCanMove
        {
            get{
                return _canMove;
            }
            set{
                _canMove = value;
            }
        }
        public bool isLeft
        {
            get{
                return _isLeft;
            }
            set{
                _isLeft = value;
            }
        }

        public bool inCustomAttackAnimation
        {
            get{
                return _inCustomAttackAnimation;
            }
            set{
                _inCustomAttackAnimation = value;
            }
        }
        public bool inCustomUpAttack
        {
            get{
                return _inCustomUpAttack;
            }
            set{
                _inCustomUpAttack = value;
            }
        }

        public bool isDamage
        {
            get{
                return _isDamage;
            }
            set{
                _isDamage = value;
            }
        }

        public bool isAttack
        {
            get{
                return _isAttack;
            }
            set{
                _isAttack = value;
            }
        }

        public bool isAttackHand
        {
            get{
                return _isAttackHand;
            }
            set{
                _isAttackHand = value;
            }
        }

        public bool isThrow
        {
            get{
                return _isThrow;
            }
            set{
                _isThrow = value;
            }
        }

        public bool canIdle
        {
            get{
                return _canIdle;
            }
            set{
                _canIdle = value;
            }
        }

        public bool isDead
        {
            get{
                return _isDead;
            }
            set{
                _isDead = value;
            }
        }

        public System.Func<bool> actionDelegate
        {
            get
            {
                return _actionDelegate;
            }
            set
            {
                _actionDelegate = value;
            }
        }

        public virtual void setArtifact(Artifact artifact, ActionZones actionZone = ActionZones.NONE){}
        public virtual void currentArtifactUseCompleted(){}
        public virtual void currentArtifactUseFailed(){}
        public virtual void enterToPlaySoundWalk(WordEntityState stateSound){}
        public virtual void showCelebration(){}

        public StateManager animationManager
        {
            get
            {
                return _animationManager;
            }
        }

        public bool isIdle
        {
            get{
                return _isIdle;
            }
            set{
                _isIdle = value;
            }
        }

        /// <summary>
        /// Read-only like isInConversation, sniperMode and rigibody: outside code can observe
        /// these, but only this class and its subclasses can change them.
        /// </summary>
        public bool isIdleUp
        {
            get{
                return _isIdleUp;
            }
        }

        public SniperMode sniperMode
        {
            get{
                return _sniperMode;
            }
        }

        public bool canFlip
        {
            get{
                return _canFlip;
            }
            set{
                _canFlip = value;
            }
        }

        public virtual bool isJump{
            get{
                return _isJump;
            }
            set{
                _isJump = value;
            }
        }

        public bool isAppear
        {
            get{
                return _isAppear;
            }
            set{
                _isAppear = value;
            }
        }

        public bool isInConversation
        {
            get{
                return _isInConversation;
            }
        }

        public bool canDamage
        {
            get{
                return _canDamage;
            }
            set{
                _canDamage = value;
            }
        }

        public bool canDash
        {
            get{
                return _canDash;
            }
            set{
                _canDash = value;
            }
        }

        public bool canStartTargetMode
        {
            get{
                return _canStartTargetMode;
            }
            set{
                _canStartTargetMode = value;
            }
        }

        public float speed
        {
            get{
                return _speed;
            }
            set{
                _speed = value;
            }
        }

        public int currentLine
        {
            get{
                return _currentLine;
            }
            set{
                _currentLine = value;
            }
        }
        public int health
        {
            get{
                return _health;
            }
            set{
                _health = value;
            }
        }
        public bool modeTown
        {
            get{
                return _modeTown;
            }
            set{
                _modeTown = value;
            }
        }
        public bool lockLeft
        {
            get{
                return _lockLeft;
            }
            set{
                _lockLeft = value;
            }
        }
        public ActionZones currentActionZone
        {
            get
            {
                return _currentActionZone;
            }
            set
            {
                _currentActionZone = value;
            }
        }
        public Rigidbody2D rigibody
        {
            get{
                return _rigi;
            }
        }
        public bool lockRight
        {
            get{
                return _lockRight;
            }
            set{
                _lockRight = value;
            }
        }
        public bool isTrapFall
        {
            get{
                return _isTrapFall;
            }
            set{
                _isTrapFall = value;
            }
        }

        public bool isFalling
        {
            get{
                return _isFalling;
            }
            set{
                _isFalling = value;
            }
        }

        public bool isFallingObstacle
        {
            get{
                return _isFallingObstacle;
            }
            set{
                _isFallingObstacle = value;
            }
        }

        public bool doingAction
        {
            get{
                return _doingAction;
            }
            set{
                _doingAction = value;
            }
        }

        public virtual float inputX
        {
            get{
                return _inputX;
            }
        }

        public virtual float inputY
        {
            get{
                return _inputY;
            }
        }
        public bool isWalk
        {
            get{
                return _isWalk;
            }
            set{
                _isWalk = value;
            }
        }
        public bool isRun
        {
            get{
                return _isRun;
            }
            set
            {
                _isRun = value;
            }
        }
        public bool isRebirth
        {
            get{
                return _isRebirth;
            }
            set{
                _isRebirth = value;
            }
        }
        public Magic currentMagic
        {
            get{
                return _currentMagic;
            }
            set{
                _currentMagic = value;
            }
        }
        public ProcessButtons processButtons
        {
            get{
                return _processButtons;
            }
        }

        /// <summary>
        /// Like overDanger, calls _overWordHandler on every assignment; lastWordOver has no
        /// handler, so setting it notifies nobody.
        /// </summary>
        public Word overWord
        {
            get{
                return _overWord;
            }
            set{
                _overWord = value;
                if(_overWordHandler != null)
                    _overWordHandler(value);
            }
        }

        public Word lastWordOver
        {
            get{
                return _lastWordOver;
            }
            set{
                _lastWordOver = value;
            }
        }

        public bool getFirstDown
        {
            get
            {
                return _getFirstDown;
            }
            set
            {
                _getFirstDown = value;
            }
        }
		public ScenaryEntity currentScenaryEntity
		{
            get
            {
                return _currentScenaryEntity;
            }
        }

        public WordsLevelsManager levelsManager
        {
            get
            {
                return _levelsManager;
            }
            set
            {
                _levelsManager = value;
            }
        }
        /// <summary>
        /// Derived from _health each time, not stored: 12 gives true, while 0 or -3 gives false.
        /// </summary>
        public bool isLive
        {
            get
            {
                return _health > 0;
            }
        }

        public Control control
        {
            get
            {
                return _control;
            }
        }
        public bool isDown
        {
            get
            {
                return _isDown;
            }
            set{
                _isDown = value;
            }
        }
        public HandCollision handCollision
        {
            get
            {
                return _handCollision;
            }
        }

        public Collider2D physicCollider
        {
            get
            {
                return _physicCollider;
            }
        }

        public SoundControllerPlayer soundComponent
        {
            get
            {
                return _soundComponent;
            }
            set{
                _soundComponent = value;
            }
        }

        public WordEntitySounds soundControllerEntity
        {
            get
            {
                return _soundControllerEntity;
            }
            set
            {
                _soundControllerEntity = value;
            }
        }

        public bool inActionZone
        {
            get{
                return _inActionZone;
            }
            set{
                _inActionZone = value;
            }
        }

        public PlayerGrab grapComponent
        {
            get{
                return _grapComponent;
            }
        }
        public bool inWordsLevel
        {
            get{
                return _inWordsLevel;
            }
            set{
                _inWordsLevel = value;
            }
        }
        public bool stopMovementSquareProcess
        {
            get{
                return _stopMovementSquareProcess;
            }
            set{
                _stopMovementSquareProcess = value;
            }
        }
        public bool mixInputMovement
        {
            get{
                return _mixInputMovement;
            }
            set{
                _mixInputMovement = value;
            }
        }

        /// <summary>
        /// The base returns null for playerDamage and playerDying and false for isAiming; code
        /// using these on a plain Player gets those values unless a subclass overrides them.
        /// </summary>
        public virtual PlayerDamage playerDamage
        {
            get{
                return null;
            }
        }
        public virtual PlayerDying playerDying
        {
            get{
                return null;
            }
        }

        public virtual bool isAiming
        {
            get{
                return false;
            }
        }
    
        /// <summary>
        /// True once dying has begun or death is complete, so it stays true for as long as either
        /// flag stays set.
        /// </summary>
        public bool inDyingProcess
        {
            get{
                return isDying || isDead;
            }
        }

        public virtual void startInLevel(int startLine = 0){}
        public virtual void initInWorldsLevel(WordsLevelsManager levelsManager){}

        public virtual void changeLine(int newLineIndex, bool isLeftTeleporter, bool flip)
        {
        }

        public virtual void moveToPoint(Vector3 pos){}
        public virtual void forceStopMovementAfterCompleteSquareProcess(bool enable){}

        public virtual void activeFlip(bool active){}

        public virtual void mixMove(bool value, float vel)
        {
        }

        /// <summary>
        /// Subscribes to the static pause menu event for the component's lifetime; the matching
        /// removal is in OnDestroy.
        /// </summary>
        protected void Awake()
        {
            MenuActions.PauseEvent += new MenuActions.PauseMenuEvent(pauseActivated);
        }

        /// <summary>
        /// Removing with a new delegate works because delegates with the same target and method
        /// compare equal; without this the static event would keep a reference to the destroyed
        /// player.
        /// </summary>
        protected void OnDestroy()
        {
            Debug.Log("<color=green> Entro a destruir el player y a desactivar la pausa </color>");
            MenuActions.PauseEvent -= new MenuActions.PauseMenuEvent(pauseActivated);
        }

        /// <summary>
        /// Only logs in the base; subclasses override it to react to the pause menu opening or
        /// closing.
        /// </summary>
        public virtual void pauseActivated(bool pauseOpen)
        {
            Debug.Log("Player.PausedActived");
        }

        public virtual void OnCollisionEnter2D(Collision2D col){}


        public virtual void initZoomCameraEffect(){}
        public virtual void finishedZoomCameraEffect(){}




        public virtual void disableArtifact()
        {
        }

        /// <summary>
        /// The base version only fires deathStartEvent, without the GeneralInformation call or
        /// deathEndEvent; showAnim is ignored here.
        /// </summary>
        public virtual void killHimself(bool showAnim = true)
        {
            if (deathStartEvent != null)
            {
                deathStartEvent();
            }
        }

        /// <summary>
        /// Both overloads are empty here; hitpoint defaults to 1 and showAnim to true, and the
        /// second overload also receives the attacking entity.
        /// </summary>
        public virtual void showDamage(WordEntity.Element damageType, int hitpoint = 1, bool showAnim = true)
        {
        }

        public virtual void showDamage(WordEntity.Element damageType, WordEntity attacker, int hitpoint = 1, bool showAnim = true)
        {
        }

        public virtual void showFalling()
        {
        }
        public virtual void showRisingUp()
        {
        }

        public virtual void showFallingHelp(){
        }

        public virtual void showAnimFalling(){
        }

        public virtual void showAttackMasamba()
        {
        }

        public virtual void showFallingByObstacle()
        {
        }

        public virtual void showFallingByObstacle(Vector2 fallingForce, System.Action<string> callback = null)
        {
        }

        public virtual void resetShowFallingByObstacle(){
        }


        public virtual void showMountIdle(){}
        public virtual void showMountRun(){}
        public virtual void disableActionZone(){}
        /// <summary>
        /// Empty in the base, so setting an action zone on a plain Player stores nothing;
        /// _currentActionZone and _actionDelegate stay unchanged unless a subclass assigns them.
        /// </summary>
        public virtual void setActionZone(ActionZones action, Func<bool> actionDelegate, ScenaryEntity entityReference)
        {
        }

        public virtual void playItemFusion(Sprite newImage, Sprite oldImage, Sprite resultImage, Color colorNewImg, Color colorOldImg
                                           , Color colorResultImg, bool newIsHori, bool oldIsHori,
                                           bool resulIsHori)
        {
        }

        public virtual void playItemReplace(Sprite newImage, Sprite oldImage, Color colorNewImg, Color colorOldImg, bool newIsHori,
                                            bool oldIsHori)
        {
        }

        public virtual void playItemObtained(Sprite miniImage, Color imgColor, bool isHorizontal)
        {
        }

        public virtual void showFailedSummonEntity(){}

        public virtual void setInitialEntity(WordEntity entity)
        {
        }
    }
}
