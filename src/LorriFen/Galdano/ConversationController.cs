/*
 * Drives one NPC's ordered list of conversations. The init coroutine wires up the player, the
 * shared conversation UI and each ConversationInfo. After that, trigger callbacks and button
 * presses checked in Update decide when showConversation hands the current entry to the UI. The UI
 * calls completedConversation back, which hands out a pending quest, restores the player's
 * movement and jumping, and then either restarts a looping entry or advances _index. Once the list
 * runs out, the component disables itself and ignores later trigger entries. The flags
 * _canShowConversation, _outConversation, _isShowConversation and _isInCollider are shared by the
 * triggers, Update and the completion callback, and all of them expect init to have run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    [Serializable]
    public class ConversationController : MonoBehaviour
    {
        public GameObject detectTutorialF;

        /// <summary>
        /// Chooses how a conversation starts. EVENT waits for a button press and also needs
        /// canShowConversationEvent set from outside. ZONE_EVENT becomes available while the player
        /// is inside the trigger and still waits for a press. ZONE_FORCE shows as soon as the
        /// player enters the trigger.
        /// </summary>
        public enum ActivationType
        {
            EVENT,
            ZONE_EVENT,
            ZONE_FORCE
        }

        public ActivationType _activationType;
        public List<ConversationInfo> _listConversation;
        /// <summary>
        /// Copied into the player's canJump when a conversation completes and the player is not
        /// mid-jump.
        /// </summary>
        public bool finalJump;
        /// <summary>
        /// When true, the player is left unable to move after a conversation completes; when false,
        /// movement is restored.
        /// </summary>
        public bool stopWalk;
        public bool playerLookNpc;
        /// <summary>
        /// Overwritten by GameController.secondTown only when this controller has to create the
        /// conversation UI itself.
        /// </summary>
        public bool isSecondTown = false;
        /// <summary>
        /// When true, completedConversation leaves the player's movement state alone, and the flag
        /// is also passed to the UI with each message.
        /// </summary>
        public bool changeAnim;
        /// <summary>
        /// When true, the first ZONE_FORCE show is delayed by 0.2 seconds through waitForEnd, after
        /// which the flag is cleared.
        /// </summary>
        public bool haveTime = false;

        protected ConversationInterface _conversationUI;
        protected ConversationInfo _currentConverInfo;

        protected TownNPC _npc;
        protected QuestController _questController;
        protected QuestUIList _questUI;
        protected GameObject _objectAnimator;

        /// <summary>
        /// Position in _listConversation; completedConversation resets it to 0 once the list is
        /// finished.
        /// </summary>
        protected int _index;
        protected bool _canShowConversation;
        protected bool _canShowConversationForce;
        protected bool _canShowConversationEvent;
        protected bool _isInCollider;
        protected bool _isInProcess;
        protected bool _isShowConversation;
        /// <summary>
        /// Set when the last conversation completes; from then on OnTriggerEnter2D ignores the
        /// player.
        /// </summary>
        protected bool _finishConv;
        /// <summary>
        /// Marks that a ZONE_EVENT conversation has been shown during this stay, so a later press
        /// can reopen it.
        /// </summary>
        protected bool _outConversation;
        protected Action _actionHoldButton;

        protected GameObject _player;
        protected Player _playerComponent;
        protected GameObject _tutorialPlayer;

        protected Control _control;
        protected GameController _gameController;

        protected ProcessButtons _processButtons;
        protected BoxCollider2D _boxCollider;

        /// <summary>
        /// These four values are recorded only when init creates the UI itself; otherwise they keep
        /// their defaults (zero vectors, null and 0).
        /// </summary>
        protected Vector3 _initScale;
        protected Vector3 _initPosUi;
        protected Transform _initParentUi;
        protected int _maxWidth;

        private bool _initParentEnable;
        private bool _initEnable;
        /// <summary>
        /// Blocks re-entry to showConversation while the waitForEnd delay is pending.
        /// </summary>
        private bool _isInCoroutine = false;

        /// <summary>
        /// Handler for DataController.afterLoad. It unsubscribes itself so each subscription fires
        /// once, then re-reads _index. A value assigned through the index property before the event
        /// therefore selects the matching entry; an out-of-range index just hides detectTutorialF.
        /// </summary>
        protected virtual void setTextIndex()
        {
            DataController.afterLoad -= setTextIndex;
            Debug.Log("<color=red>setTextIndex en ConversationController</color>");
            if (_listConversation.Count > _index)
            {
                _currentConverInfo = _listConversation[_index];
            }
            else
            {
                if (detectTutorialF != null)
                {
                    detectTutorialF.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Caches the player, its buttons and its tutorial object, and reuses the
        /// ConversationInterface singleton or instantiates the UI prefab under the main camera. It
        /// then initialises every ConversationInfo, picks the entry at _index, finds the indicator
        /// animator and subscribes to load and pause events. The order matters: the per-entry init
        /// loop runs with this object and the NPC room forced active, and only afterwards restores
        /// their saved states.
        /// </summary>
        public virtual IEnumerator init(TownNPC npc)
        {
            _npc = npc;

            _gameController = GameController.instance;
            _control = new Control();
            _player = FindObjectOfType<Player>().gameObject;
            _playerComponent = _player.GetComponent<Player>();
            _processButtons = _playerComponent.processButtons;
            _tutorialPlayer = _playerComponent.tutorialDetector.tutorial;
            _conversationUI = ConversationInterface.instance;



            if (_conversationUI == null)
            {
                GameObject fixeGo = Instantiate((GameObject)PrefabsLoader.getPrefab("ConsersationUI"));
                _conversationUI = fixeGo.GetComponent<ConversationInterface>();
                _conversationUI.transform.parent = Camera.main.transform;

                isSecondTown = _gameController.secondTown;

                // Places the UI in front of the camera, using a different depth for orthographic
                // and perspective cameras.
                if (Camera.main.orthographic)
                {
                    _conversationUI.transform.localPosition = new Vector3(0, -100f, -50f);
                }
                else
                {
                    _conversationUI.transform.localPosition = new Vector3(0, -100f, 900f);
                }

                _initScale = _conversationUI.transform.localScale;
                _initPosUi = _conversationUI.transform.localPosition;
                _initParentUi = _conversationUI.transform.parent;
                _maxWidth = _conversationUI.maxWidthMessage;
            }

			_conversationUI.init(null, isSecondTown);

            // Sin esto no se inicializan las conversaciones
            _initEnable = gameObject.activeSelf;
            gameObject.SetActive(true);

            // The room's own active state is saved as well, because an inactive parent keeps this
            // object inactive in the hierarchy even after SetActive(true).
            if (_npc.room != null)
            {
                _initParentEnable = _npc.room.gameObject.activeSelf;
                _npc.room.gameObject.SetActive(true);
            }

            // Each entry parses the conversation file on its own, and the yield spreads that work
            // out with a 0.01667-second wait between entries.
            foreach (ConversationInfo converInfoTemp in _listConversation)
            {
                converInfoTemp.init();
                yield return new WaitForSeconds(0.01667f);
            }

            gameObject.SetActive(_initEnable);

            if (_npc.room != null)
            {
                _npc.room.gameObject.SetActive(_initParentEnable);
            }

            if (GameObject.Find("ListQuestUI") != null)
            {
                _questUI = GameObject.Find("ListQuestUI").GetComponent<QuestUIList>();
            }

            // Only children tagged IndicatorConversation count, and each one's first child becomes
            // _objectAnimator. If several match, the last one wins.
            foreach (Transform child in transform)
            {
                if (child.tag == "IndicatorConversation")
                {
                    _objectAnimator = child.GetChild(0).gameObject;
                }
            }

            // An empty list, or an _index past its end, leaves _currentConverInfo null, which
            // keeps Update from reacting to the button at all.
            if (_listConversation.Count > _index)
            {
                _currentConverInfo = _listConversation[_index];
            }
            else
            {
                if (detectTutorialF != null)
                {
                    detectTutorialF.SetActive(false);
                }
            }

            // Adds the pause subscription on every call to init; afterLoad is subscribed once and
            // both are removed in OnDestroy.
            DataController.afterLoad -= setTextIndex;
            DataController.afterLoad += setTextIndex;
            MenuActions.PauseEvent += activePause;
        }

        /// <summary>
        /// Removes both event handlers so the static events do not call into a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("<color=red>initConversation _listConversation </color>");
            DataController.afterLoad -= setTextIndex;
            MenuActions.PauseEvent -= activePause;
        }

        /// <summary>
        /// Repeats init's per-entry loop with logging and then restores the active state saved in
        /// _initEnable. It therefore depends on init having stored that value first.
        /// </summary>
        IEnumerator initConversation()
        {
            Debug.Log("<color=red>initConversation _listConversation </color>" + _listConversation.Count + " nombre " + gameObject.name);
            foreach (ConversationInfo converInfoTemp in _listConversation)
            {
                Debug.Log("<color=blue>_initEnable " + _initEnable + " activeInHierarchy </color>" + gameObject.activeInHierarchy + " nombre " + gameObject.name);                
                converInfoTemp.init();
                Debug.Log("<color=green>_initEnable" + _initEnable + " activeInHierarchy </color>" + gameObject.activeInHierarchy + " nombre " + gameObject.name);
                yield return new WaitForSeconds(0.01667f);
                Debug.Log("<color=orange>_initEnable2 " + _initEnable + " activeInHierarchy </color>" + gameObject.activeInHierarchy + " nombre " + gameObject.name);
            }

            Debug.Log("<color=magenta>_initEnable " + _initEnable + " activeInHierarchy </color>" + gameObject.activeInHierarchy + " nombre " + gameObject.name);
            gameObject.SetActive(_initEnable);
        }

        /// <summary>
        /// A pause event carrying false cancels a hold-to-talk that is still in progress, through
        /// the same path as releasing the button.
        /// </summary>
        protected virtual void activePause(bool value)
        {
            if (value == false)
            {
                if (_isInProcess)
                {
                    cancelButton(string.Empty);
                }
            }
        }

        /// <summary>
        /// The parent is assigned before localPosition, so the given position is read in the new
        /// parent's space.
        /// </summary>
        public virtual void changeConversationUi(Vector3 scale, Vector3 pos, Transform parent, int maxWidth)
        {
            _conversationUI.transform.localScale = scale;
            _conversationUI.transform.parent = parent;
            _conversationUI.transform.localPosition = pos;
            _conversationUI.maxWidthMessage = maxWidth;
        }

        /// <summary>
        /// Advances without checking isLoop or touching detectTutorialF. For example, with two
        /// entries and _index 1, the index becomes 2 and the current entry becomes null.
        /// </summary>
        public virtual void nextConversation()
        {
            _index = _index + 1;

            if (_listConversation.Count > _index)
            {
                _currentConverInfo = _listConversation[_index];
            }
            else
            {
                _currentConverInfo = null;
            }
        }

        /// <summary>
        /// Callers should check this before using animatorActive, because that property
        /// dereferences _objectAnimator directly.
        /// </summary>
        public virtual bool isAnimator()
        {
            if (_objectAnimator != null)
            {
                return true;
            }

            return false;
        }

        public virtual bool animatorActive
        {
            set
            {
                _objectAnimator.SetActive(value);
            }

            get
            {
                return _objectAnimator.activeSelf;
            }
        }

        /// <summary>
        /// Called by the UI when a conversation ends. It settles the player state first, then
        /// quests, then chooses the next entry. A looping entry restarts and returns early, which
        /// skips hiding the player's tutorial and resetting _outConversation. Otherwise _index
        /// advances; past the end, the component disables itself, marks itself finished and resets
        /// _index to 0.
        /// </summary>
        public virtual void completedConversation(string price)
        {
            // Skipped while the player is jumping, so landing logic is not overridden mid-air.
            if (changeAnim == false && _playerComponent.isJump == false)
            {
                _playerComponent.setCanMove((stopWalk == false) ? true : false);
            }

            if (_playerComponent.isJump == false)
            {
                _playerComponent.canJump = finalJump;
            }

            if (_objectAnimator != null)
            {
                _objectAnimator.SetActive(false);
            }

            // If the player left the trigger while the conversation was open, the zone flags are
            // cleared here rather than in OnTriggerExit2D.
            if (_isInCollider == false)
            {
                _canShowConversation = false;
                _outConversation = false;
            }

            _questController = QuestController.instance();
            _isShowConversation = false;

            // Restores the entry when nextConversation or a setter has cleared it, reading the
            // list at the current _index.
            if (_currentConverInfo == null)
            {
                _currentConverInfo = _listConversation[_index];
            }
            // The OK quest is handed to the player only once, because its state leaves ACTIVED
            // (in progress) and a later talk skips it.
            if (_currentConverInfo._optionalQuestOk.infoQuest != null)
            {
                // Quest states are stored as text holding the enum's integer value, so both sides
                // of the comparison are built from the enum the same way.
                if (_currentConverInfo._optionalQuestOk.infoQuest.state == ((int)Quest.QuestState.ACTIVED).ToString())
                {
                    _questController.setQuestPlayer(_currentConverInfo._optionalQuestOk);
                    _currentConverInfo._optionalQuestOk.infoQuest.state = ((int)Quest.QuestState.INPROGRESS).ToString();
                }
            }
            // Lets the quest system check objectives tied to this NPC after every completed
            // conversation, looping ones included.
            _questController.checkObjetiveNPC(_npc);

            if (_currentConverInfo.isLoop)
            {
                if (detectTutorialF != null)
                {
                    detectTutorialF.SetActive(true);
                }

                _currentConverInfo.conversation.restart();
                return;
            }
            else
            {
                // For example, with three entries and _index 1, the index becomes 2 and entry 2
                // becomes current. With _index 2, the index becomes 3, which is not less than 3,
                // so the end-of-list branch runs.
                _index = _index + 1;

                if (_listConversation.Count > _index)
                {
                    if (detectTutorialF != null)
                    {
                        detectTutorialF.SetActive(true);
                    }

                    _currentConverInfo = _listConversation[_index];
                }
                else
                {
                    _canShowConversation = false;

                    if (detectTutorialF != null)
                    {
                        detectTutorialF.SetActive(false);
                    }

                    _currentConverInfo = null;
                    // Disabling the component stops Update, so the button no longer opens
                    // anything.
                    enabled = false;
                    _finishConv = true;
                    _index = 0;
                }
            }

            if (_tutorialPlayer != null)
            {
                _tutorialPlayer.SetActive(false);
            }

            _outConversation = false;
        }

        /// <summary>
        /// The message argument is ignored. The guard stops calls once _index is past the list;
        /// with an empty list, _index 0 is greater than -1, so the method returns at once.
        /// </summary>
        public virtual void showConversation(string messsage)
        {
            if (_index > _listConversation.Count - 1)
            {
                return;
            }

            switch (_activationType)
            {
                case ConversationController.ActivationType.EVENT:
                    // Only EVENT registers completedConversation here. The zone types rely on
                    // OnTriggerEnter2D having registered it.
                    if (_canShowConversationEvent)
                    {
                        if (playerLookNpc)
                        {
                            selectDirection();
                        }

                        _isShowConversation = true;
                        _playerComponent.tutorialDetector.tutorial.SetActive(false);

                        if (detectTutorialF != null)
                        {
                            detectTutorialF.SetActive(false);
                        }

                        _conversationUI.setComplete(completedConversation);
                        _conversationUI.showMessage2(_currentConverInfo, changeAnim);
                    }
                    break;

                case ConversationController.ActivationType.ZONE_EVENT:
                    // A repeat press after an earlier show in this stay re-enables the
                    // conversation even if a previous exit cleared _canShowConversation.
                    if (_outConversation)
                    {
                        _canShowConversation = true;
                    }

                    if (_canShowConversation)
                    {
                        _outConversation = true;
                        _isShowConversation = true;
                        _playerComponent.tutorialDetector.tutorial.SetActive(false);

                        if (detectTutorialF != null)
                        {
                            detectTutorialF.SetActive(false);
                        }

                        _conversationUI.showMessage2(_currentConverInfo, changeAnim);
                    }
                    break;

                case ConversationController.ActivationType.ZONE_FORCE:
                    // While the delayed show is pending, further calls return immediately. Once
                    // the delay runs, haveTime is false, so the next call goes straight to the
                    // display branch.
                    if (_isInCoroutine)
                    {
                        return;
                    }
                    if (haveTime)
                    {
                        _isInCoroutine = true;
                        StartCoroutine(waitForEnd());
                        return;
                    }

                    // ZONE_FORCE neither sets _isShowConversation nor touches detectTutorialF,
                    // unlike the other two types.
                    if (_canShowConversationForce)
                    {
                        if (playerLookNpc)
                        {
                            selectDirection();
                        }

                        _playerComponent.tutorialDetector.tutorial.SetActive(false);

                        _conversationUI.showMessage2(_currentConverInfo, changeAnim);
                    }
                    break;
            }
        }

        /// <summary>
        /// Clears both flags before calling showConversation again, so the recursive call takes the
        /// normal ZONE_FORCE path instead of scheduling another delay.
        /// </summary>
        IEnumerator waitForEnd()
        {
            Debug.Log("----->>>>Entro a llamar el waitForEnd<<<<------");
            yield return new WaitForSeconds(0.2f);
            haveTime = false;
            _isInCoroutine = false;
            showConversation(string.Empty);
        }

        /// <summary>
        /// Turns the player toward this NPC by negating the x scale and updating isLeft. For
        /// example, NPC x 5 and player x 2 give a difference of 3; a left-facing player is flipped
        /// to face right. A difference of exactly 0 counts as the NPC being on the left.
        /// </summary>
        protected virtual void selectDirection()
        {
            float diference = transform.position.x - _player.transform.position.x;

            if (diference > 0f)
            {
                if (_playerComponent.isLeft)
                {
                    Vector3 scale = _player.transform.localScale;
                    scale.x *= -1;
                    _player.transform.localScale = scale;
                    _playerComponent.isLeft = false;
                }
            }
            else
            {
                if (_playerComponent.isLeft == false)
                {
                    Vector3 scale = _player.transform.localScale;
                    scale.x *= -1;
                    _player.transform.localScale = scale;
                    _playerComponent.isLeft = true;
                }
            }
        }

        /// <summary>
        /// Starts hold-to-talk: it hides the tutorial prompts, starts the player's conversation
        /// state, and runs a one-second square process that calls callShow if it completes.
        /// </summary>
        protected virtual void holdButton(string message)
        {
            _playerComponent.tutorialDetector.tutorial.SetActive(false);
            _isInProcess = true;
            _tutorialPlayer.SetActive(false);
            _actionHoldButton = callShow;
            _player.GetComponent<Player>().startConversation();
            _processButtons.playSquareProcess(1f, _actionHoldButton);
        }

        /// <summary>
        /// Undoes holdButton: it shows the tutorial again, ends the player's conversation, blocks
        /// jumping and stops the process animation before it can call callShow.
        /// </summary>
        protected virtual void cancelButton(string message)
        {
            _tutorialPlayer.SetActive(true);
            _player.GetComponent<Player>().endConversation(false);
            _player.GetComponent<Player>().canJump = false;
            _processButtons.cancelAnimations();
            _isInProcess = false;
        }

        protected virtual void callShow()
        {
            showConversation(string.Empty);
            _isInProcess = false;
        }

        /// <summary>
        /// Polls button 4 every frame while a current entry exists. Only an object named Item_Book
        /// uses hold-to-talk; every other object shows on a plain press.
        /// </summary>
        protected virtual void Update()
        {
            if (_currentConverInfo != null)
            {
                if (gameObject.name != "Item_Book")
                {
                    _control.detectButtonDown(4, showConversation, false);
                }
                else
                {
                    // Hold-to-talk applies only before the conversation is showing; once it is
                    // showing, a press goes to showConversation again.
                    if (_canShowConversation && !_isShowConversation)
                    {
                        _control.detectButtonDown(4, holdButton, false);
                        _control.detectButtonUp(4, cancelButton);
                    }
                    else
                    {
                        _control.detectButtonDown(4, showConversation, false);
                    }

                    // Leaving the trigger while still holding cancels the hold, so a completed
                    // hold cannot open the conversation from outside the zone.
                    if (_isInCollider == false)
                    {
                        if (_isInProcess)
                        {
                            cancelButton(string.Empty);
                        }
                    }
                }
            }
        }

        protected virtual void OnTriggerEnter2D(Collider2D col)
        {
            if (col.gameObject.tag == "Player" && _finishConv == false)
            {
                _isInCollider = true;
                // Registers the completion callback on every entry, because the UI is shared and
                // another controller may have registered its own.
                _conversationUI.setComplete(completedConversation);

                if (_activationType == ConversationController.ActivationType.ZONE_FORCE)
                {
                    _canShowConversationForce = true;
                    showConversation(string.Empty);
                }

                if (_activationType == ConversationController.ActivationType.ZONE_EVENT)
                {
                    _canShowConversation = true;
                }
            }
        }

        protected virtual void OnTriggerExit2D(Collider2D col)
        {
            if (col.gameObject.tag == "Player")
            {
                _isInCollider = false;

                // While message text is visible, the player-side portrait in the UI returns to its
                // idle state.
                if (_conversationUI.imagenText.gameObject.activeInHierarchy)
                {
                    _conversationUI.componetPlayerTown.showIdle();
                }

                // The flags stay set while the options panel or a conversation is open, so leaving
                // mid-conversation does not cut it off; completedConversation clears them later.
                if (_conversationUI.optionUi.gameObject.activeInHierarchy == false && _isShowConversation == false)
                {
                    _outConversation = false;
                    _canShowConversation = false;
                }
            }
        }

        /// <summary>
        /// Gate read only by the EVENT activation type; other code must set it before a press can
        /// open the conversation.
        /// </summary>
        public virtual bool canShowConversationEvent
        {
            set
            {
                _canShowConversationEvent = value;
            }

            get
            {
                return _canShowConversationEvent;
            }
        }

        public bool canShowConversation
        {
            get
            {
                return _canShowConversation;
            }
        }


        /// <summary>
        /// The setter changes only the position; _currentConverInfo follows it only through
        /// setTextIndex, nextConversation or completedConversation.
        /// </summary>
        public int index
        {
            set
            {
                _index = value;
            }

            get
            {
                return _index;
            }
        }

        public ConversationInfo currentConverInfo
        {
            set
            {
                _currentConverInfo = value;
            }

            get
            {
                return _currentConverInfo;
            }
        }

        public QuestController questController
        {
            get
            {
                return _questController;
            }
        }

        /// <summary>
        /// These getters expose the UI layout recorded by init, so callers can restore it after
        /// changeConversationUi.
        /// </summary>
        public Vector3 initScale
        {
            get
            {
                return _initScale;
            }
        }

        public Vector3 initPosUi
        {
            get
            {
                return _initPosUi;
            }
        }

        public Transform initParentUi
        {
            get
            {
                return _initParentUi;
            }
        }

        public int maxWidth
        {
            get
            {
                return _maxWidth;
            }
        }

        public ConversationInterface conversationUI
        {
            get
            {
                return _conversationUI;
            }
        }
    }
}
