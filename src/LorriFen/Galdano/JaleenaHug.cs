/*
 * Runs a scripted scene around this object: the player holds a button inside its trigger until a
 * ProcessButtons hold succeeds, and afterwards this object walks toward negative x and shoves the
 * player. Trigger contact sets _canPress, and Update polls button 4 through Control.
 * pressButtonToAction and releaseButtonToAction start or cancel the hold, and a successful hold
 * marks the scene complete and fires functionEvent. Two public finishers exist; completeAnimation
 * chains movePlayerFall, getOutBar, waitConversationHaimrik and pushPlayer through Invoke and
 * coroutines. Those steps share _initPosX, vel and _distanceMove, and the push logic in the
 * trigger callbacks only acts once _canMove turns false after the conversation.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{

    public class JaleenaHug : MonoBehaviour 
    {
        private Control _control;
        private Animator _playerAnimator;
        private float _initPosX;
        private float _dis;
        /// <summary>
        /// Offset from _initPosX at which the movement loops stop; completeAnimation sets it to
        /// -200, so movePlayerFall stops 200 units left of where the player stood.
        /// </summary>
        private float _distanceMove = 100f;
        /// <summary>
        /// Stays true until waitConversationHaimrik sees the player regain control; once false, the
        /// trigger callbacks push the player.
        /// </summary>
        private bool _canMove = true;
        /// <summary>
        /// True while the player is inside this trigger; gates the button polling in Update.
        /// </summary>
        private bool _canPress;
        private bool _StartTime;
        private bool _animationIsCompleted;
        /// <summary>
        /// Set by callFunction when the hold succeeds; makes press, release and most of Update
        /// no-ops.
        /// </summary>
        private bool _isComplete;
        private bool _isDefreeze;
        /// <summary>
        /// Marks a hold in progress so that closing the pause menu can cancel it.
        /// </summary>
        private bool _isProccess;
        /// <summary>
        /// Halts pushPlayer's walk while a push plays out.
        /// </summary>
        private bool _stopCorrutine;
        /// <summary>
        /// Keeps the tutorial box from being re-shown every frame once the torch is caught.
        /// </summary>
        private bool _catchTorch;
        /// <summary>
        /// Set once this object passes _initPosX - 950; after that a push no longer gives control
        /// back.
        /// </summary>
        private bool _finalicePush;
        private ProcessButtons _processButton;
        private System.Action<string> _actionFunction;

        private Player _playerComponet;
        private GameObject _playerObject;

        public Animator jaleenaAnimator;
        public GameObject blockPlayer;
        public GameObject _boxTutorial;
        public MoveMasambaTavern masambaComponent;
        public ObjectTown torchObject;
        public bool isWakeUp;
        public bool blockPlayerTown;
        public Room1 townRoom;
        /// <summary>
        /// Multiplied by 2.7 and deltaTime to give the per-frame x step, so its sign sets the
        /// direction; completeAnimation negates it and pushPlayer divides it by 1.5.
        /// </summary>
        public float vel;
        public UnityEngine.Events.UnityEvent functionEvent;
        

        /// <summary>
        /// Caches the Player found in the scene, its ProcessButtons and its child Animator; later
        /// steps use these without null checks.
        /// </summary>
        void Start() 
        {
            _control = new Control();
            _canPress = false;
            _StartTime = true;
            _animationIsCompleted = false;
            _playerObject = FindObjectOfType<Player>().gameObject;
            _playerComponet = _playerObject.GetComponent<Player>();
            _processButton = _playerComponet.processButtons;
            _playerAnimator = _playerObject.GetComponentInChildren<Animator>();
            if (isWakeUp == false)
            {
                _boxTutorial.gameObject.SetActive(false);
            }
            Invoke("enableMovement", 0.5f);
            // Removed only in OnDestroy, so the handler stays across disable and enable.
            MenuActions.PauseEvent += activePause;
        }

        private void OnDestroy()
        {
            MenuActions.PauseEvent -= activePause;
        }

        /// <summary>
        /// Closing the pause menu (value false) during a hold cancels the hold, so it must be
        /// pressed again.
        /// </summary>
        private void activePause(bool value)
        {
            if (value == false)
            {
                if (_isProccess)
                {
                    releaseButtonToAction(string.Empty);
                }
            }
        }

        /// <summary>
        /// In the wake-up variant, or when an enable comes after a finisher ran, this object starts
        /// in the faint animation.
        /// </summary>
        private void OnEnable()
        {
            if (_animationIsCompleted)
            {
                jaleenaAnimator.Play("JalennaFaint");
            }

            if (isWakeUp)
            {
                jaleenaAnimator.Play("JalennaFaint");
            }
        }

        /// <summary>
        /// Cancels every pending Invoke on this component, including queued pushes and the delayed
        /// wake-up step.
        /// </summary>
        private void OnDisable()
        {
            CancelInvoke();
        }

        private void changePress(bool value)
        {
            _isComplete = value;
        }

        /// <summary>
        /// Entering arms the button. If _canMove is already false, the push sequence starts: the
        /// impulse comes after 0.05 s, this object stops and plays its push, angry idle follows at
        /// 0.5 s, and it walks again at 2 s.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.tag == "Player")
            {
                _canPress = true;
            }

            if (col.tag == "Player" && !_canMove)
            {
                Invoke("pushPlayerForce", 0.05f);
                _stopCorrutine = true;
                _playerComponet.setCanMove(false);
                _playerComponet.animationManager.play("Haimrik__pushed", afterPushHaimrik);
                jaleenaAnimator.Play("JalennaPushing");
                Invoke("idleAfterWalk", 0.5f);
                Invoke("walkAgain", 2f);
            }
        }

        /// <summary>
        /// Same push as on enter, but only while the player reports canMove, so staying inside
        /// repeats the push only after control has come back.
        /// </summary>
        private void OnTriggerStay2D(Collider2D col)
        {
            if (col.tag == "Player" && !_canMove && _playerComponet.canMove)
            {
                Invoke("pushPlayerForce", 0.05f);
                _stopCorrutine = true;
                _playerComponet.setCanMove(false);
                _playerComponet.animationManager.play("Haimrik__pushed", afterPushHaimrik);
                jaleenaAnimator.Play("JalennaPushing");
                Invoke("idleAfterWalk", 0.5f);
                Invoke("walkAgain", 2f);
            }
        }

        /// <summary>
        /// Both branches push toward negative x with an impulse of 500; a left-facing player is
        /// flipped first.
        /// </summary>
        private void pushPlayerForce()
        {
            if (_playerComponet.isLeft)
            {
                _playerComponet.setFlip();
                _playerComponet.rigibody.AddForce(new Vector2(-500, 0), ForceMode2D.Impulse);
            }
            else
            {
                _playerComponet.rigibody.AddForce(new Vector2(-500, 0), ForceMode2D.Impulse);
            }
        }

        private void idleAfterWalk()
        {
            jaleenaAnimator.Play("JalennaAngryIdle");
        }

        /// <summary>
        /// Lets pushPlayer move again, then clears every pending Invoke, including any queued by a
        /// repeated trigger.
        /// </summary>
        private void walkAgain()
        {
            _stopCorrutine = false;
            jaleenaAnimator.Play("JalennaAngryWalk");
            CancelInvoke();
        }

        /// <summary>
        /// Callback handed to animationManager.play for the pushed animation. Control returns after
        /// 0.2 s only while this object is right of _initPosX - 950 and the push is not finalized;
        /// e.g. with _initPosX 0, a push at x -900 frees the player and one at -960 does not.
        /// </summary>
        private void afterPushHaimrik(string msg)
        {
            if(transform.position.x > _initPosX - 950f && !_finalicePush)
            {
                Invoke("playerCanMoveNow", 0.2f);
            }
            _playerComponet.animationManager.play("Idle", null);
        }

        /// <summary>
        /// Skips re-enabling if a conversation started during the delay.
        /// </summary>
        private void playerCanMoveNow()
        {
            if(_playerComponet.isInConversation == false)
            { 
                _playerComponet.setCanMove(true);
                _playerComponet.canJump = true;
            }
        }

        /// <summary>
        /// Leaving mid-hold cancels the hold, and _canPress is cleared so Update stops polling.
        /// </summary>
        private void OnTriggerExit2D(Collider2D col)
        {
            if (col.tag == "Player" && _canPress)
            {
                releaseButtonToAction(string.Empty);
                _canPress = false;
            }
        }

        /// <summary>
        /// Ignored once complete. The default variant turns the player to face left, plays the
        /// torch animation and locks movement and flipping. The wake-up variant only locks movement
        /// and passes 1 instead of 0.5. Both hand callFunction to playSquareProcess.
        /// </summary>
        private void pressButtonToAction(string message)
        {
            if(_isComplete)
            {
                return;
            }
            _isProccess = true;
            if (!isWakeUp)
            {
                if (!_playerComponet.isLeft)
                {
                    _playerComponet.setFlip();
                }
                _playerAnimator.Play("Haimrik_torchUsing");
                _playerComponet.setCanMove(false);
                _playerComponet.canFlip = false;
                _processButton.playSquareProcess(0.5f, callFunction);
            }
            else
            {
                _playerComponet.setCanMove(false);
                _processButton.playSquareProcess(1f, callFunction);
            }
        }

        /// <summary>
        /// Sets _isComplete first so later release calls cannot undo the result, then runs whatever
        /// functionEvent has wired in the inspector.
        /// </summary>
        void callFunction()
        {
            changePress(true);
            _isProccess = false;
            functionEvent.Invoke();
        }
        /// <summary>
        /// Undoes a hold: restores flipping and plays HugFinish if the torch was caught (default
        /// variant only), unlocks and idles the player, and cancels the ProcessButtons animation.
        /// </summary>
        private void releaseButtonToAction(string message)
        {
            if (_isComplete)
            {
                return;
            }
            _isProccess = false;
            if (!isWakeUp)
            {
                _playerComponet.canFlip = true;
                if (torchObject.wasCatch)
                {
                        _playerAnimator.Play("HugFinish");
                }
            }
            changePress(false);
            _playerComponet.setCanMove(true);
            _playerComponet.showIdle();
            _playerComponet.canJump = true;
            _processButton.cancelAnimations();
        }

        /// <summary>
        /// Records the player's x as _initPosX and reverses vel, so movePlayerFall runs the player
        /// 200 units toward negative x (from 500 it stops at or below 300). It hides the tutorial
        /// UI and blockPlayer, lifts the left lock, and afterAnimationWakeUp follows in 2 s.
        /// </summary>
        public void completeAnimation()
        {
            masambaComponent.beganCorrutine();
            _playerComponet.setCanMove(false);
            _playerComponet.setFlip();
            _initPosX = _playerObject.transform.position.x;
            vel *= -1;
            _distanceMove = -200f;
            if(_playerComponet.isLeft)
            {
                _playerComponet.setFlip();
            }
            _playerComponet.animationManager.play("Haimrik_movingJalenna", null);
            Invoke("afterAnimationWakeUp", 2f);
            _animationIsCompleted = true;
            _boxTutorial.gameObject.SetActive(false);
            _playerComponet.tutorialDetector.tutorial.SetActive(false);
            blockPlayer.SetActive(false);
            _playerComponet.lockLeft = false;
            _playerComponet.detectCollision.stopMovement = false;
        }

        /// <summary>
        /// Starts the player's run and this object's wake-up animation, then clears leftover
        /// timers.
        /// </summary>
        private void afterAnimationWakeUp()
        {
            Debug.Log("Entro a final de Haimrik_movingJalenna");
            StartCoroutine(movePlayerFall());
            jaleenaAnimator.Play("jeleena_wakeUp");
            CancelInvoke();
        }

        /// <summary>
        /// Alternative finisher with the same cleanup: this object plays the frozen fainting
        /// animation and the player stays put, getting movement and flipping back after 1 s through
        /// canMovePlayer.
        /// </summary>
        public void completeAnimationHug()
        {
            _playerComponet.canFlip = true;
            _playerComponet.setCanMove(false);
            _initPosX = _playerObject.transform.position.x;
            _playerComponet.animationManager.play("Idle", null);
            _animationIsCompleted = true;
            _boxTutorial.gameObject.SetActive(false);
            _playerComponet.tutorialDetector.tutorial.SetActive(false);
            jaleenaAnimator.Play("JalennaFrozenFainting");
            blockPlayer.SetActive(false);
            _playerComponet.lockLeft = false;
            _playerComponet.detectCollision.stopMovement = false;
            Invoke("canMovePlayer", 1f);
        }

        /// <summary>
        /// Runs the player toward positive x until it reaches _initPosX + _distanceMove, moving vel
        /// × 2.7 units per second and re-forcing Run if another animation took over, then flips the
        /// player back to idle.
        /// </summary>
        IEnumerator movePlayer()
        {
            _playerComponet.canFlip = true;
            _playerComponet.setFlip();
            _playerComponet.canFlip = false;
            _playerComponet.animationManager.play("Run", null);

            while (_playerObject.transform.position.x < _initPosX + _distanceMove)
            {
                if(_playerComponet.animationManager.currentAnimation != "Run")
                {
                    _playerComponet.animationManager.play("Run", null);
                }
                _dis = _playerObject.transform.position.x + (vel * 2.7f) * Time.deltaTime;
                _playerObject.transform.position = new Vector2(_dis, _playerObject.transform.position.y);
                yield return new WaitForEndOfFrame();
            }

            _playerComponet.canFlip = true;
            _playerComponet.setFlip();
            _playerComponet.canFlip = false;
            _playerComponet.finalizeDoingAction();
            _playerComponet.showIdle();
            _playerComponet.animationManager.play("Idle", null);
        }

        /// <summary>
        /// Optionally locks the town room, then runs the player while its x is above _initPosX +
        /// _distanceMove. It then re-activates blockPlayer at local x 0.8, idles the player and
        /// queues getOutBar after 2 s.
        /// </summary>
        IEnumerator movePlayerFall()
        {
            if (blockPlayerTown && townRoom != null)
            {
                townRoom.blockPlayer = true;
                townRoom.BlockChangePlayer = true;
            }
            _playerComponet.setFlip();
            _playerComponet.animationManager.play("Run", null);
            while(_playerObject.transform.position.x > _initPosX + _distanceMove)
            {
                if (_playerComponet.animationManager.currentAnimation != "Run")
                {
                    _playerComponet.animationManager.play("Run", null);
                }
                _dis = _playerObject.transform.position.x + (vel * 2.7f) * Time.deltaTime;
                _playerObject.transform.position = new Vector2(_dis, _playerObject.transform.position.y);
                yield return new WaitForEndOfFrame();
            }
            blockPlayer.transform.localPosition = new Vector3(0.8f, blockPlayer.transform.localPosition.y, blockPlayer.transform.localPosition.z);
            blockPlayer.SetActive(true);
            _playerComponet.setFlip();
            _playerComponet.finalizeDoingAction();
            _playerComponet.showIdle();
            Invoke("getOutBar", 2f);
        }

        private void getOutBar()
        {
            Debug.Log("Entro a sacar a haimrik");
            StartCoroutine(waitConversationHaimrik());
        }

        /// <summary>
        /// Shows the conversation and waits frame by frame until the player can move again.
        /// Clearing _canMove then arms the trigger pushes, the collider offset shifts and
        /// pushPlayer starts.
        /// </summary>
        IEnumerator waitConversationHaimrik()
        {
            callConversation();
            while (_canMove)
            {
                if(_playerComponet.canMove)
                {
                    _canMove = false;
                }
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("ya pudo pasar......");
            GetComponent<BoxCollider2D>().offset = new Vector2 (0.22f, 0.9f);
            StartCoroutine(pushPlayer());
        }

        /// <summary>
        /// Walks toward negative x at vel / 1.5 (vel -3 becomes -2, about 5.4 units per second)
        /// until 1200 left of _initPosX, the player's recorded x. Motion pauses while
        /// _stopCorrutine is set, and crossing _initPosX - 950 sets _finalicePush.
        /// </summary>
        IEnumerator pushPlayer()
        {
            float initTransform = transform.position.x;
            vel = vel / 1.5f;
            jaleenaAnimator.Play("JalennaAngryWalk");
            if (_playerComponet.isLeft)
            {
                _playerComponet.setFlip();
            }
            while (transform.position.x > _initPosX - 1200f)
            {
                if(!_stopCorrutine)
                {
                    _dis = transform.position.x + (vel * 2.7f) * Time.deltaTime;
                    transform.position = new Vector2(_dis, transform.position.y);
                }
                if(transform.position.x < _initPosX - 950f)
                {
                    _finalicePush = true;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        private void canMovePlayer()
        {
            _playerComponet.setCanMove(true);
            _playerComponet.canFlip = true;
        }

        /// <summary>
        /// Sets scale to 100 on both axes and opens the ConversationController's conversation;
        /// _isDefreeze makes Update replay the de-freeze idle every frame in the default variant.
        /// </summary>
        private void callConversation()
        {
            transform.localScale = new Vector2(100, 100);
            GetComponent<ConversationController>().canShowConversationEvent = true;
            GetComponent<ConversationController>().showConversation(string.Empty);
            _isDefreeze = true;
        }

        /// <summary>
        /// Once the conversation starts, the de-freeze idle overrides everything, and completion
        /// stops all input. The torch check shows the tutorial box once, and button 4 is polled
        /// only inside the trigger before any finisher ran.
        /// </summary>
        void Update()
        {
            if (_isDefreeze && !isWakeUp)
            {
                jaleenaAnimator.Play("JalennaDeFreezeIdle");
                return;
            }

            if (_isComplete)
            {
                return;
            }

            if(!_catchTorch && torchObject != null)
            {
                if(torchObject.wasCatch)
                {
                    _boxTutorial.gameObject.SetActive(true);
                    _catchTorch = true;
                }
            }

            if (_canPress && !_animationIsCompleted)
            {
                // In the default variant a press counts only after the torch is caught; release is
                // polled either way, so letting go always cancels.
                if(!isWakeUp)
                {
                    if (torchObject.wasCatch)
                    {
                        _control.detectButton(4, pressButtonToAction);
                    }
                }
                else
                {
                    _control.detectButton(4, pressButtonToAction);
                }

                _control.detectButtonUp(4, releaseButtonToAction);
            }
        }
    }
}
